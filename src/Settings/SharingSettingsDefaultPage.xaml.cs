/*
 * Shows one ToggleSwitch per supported sharing connection, each set from
 * app.login.data.connect_list each time the page loads. Switching one on while idle opens a login
 * or bind page chosen by the switch name. Switching one off sends CannelConnectsns, and the reply
 * callback marks that entry "0" and sets the switches again. Two flags keep handler side effects
 * out of programmatic updates: isOpenSetSharePage is false while Loaded sets the switches, and the
 * progress bar being visible tells the handlers that a request is in flight.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using syvinor.Misc.ClassDataModel;
using syvinor.Network;
using System.IO;
namespace syvinor.Settings
{
    public partial class SharingSettingsDefaultPage : PhoneApplicationPage, INetCallBack
    {

        App app = App.Current as App;
        public SharingSettingsDefaultPage()
        {
            InitializeComponent();
            
            // Each time this page is constructed its name is appended to app.Action_Chain, with
            // ";" as the separator.
            app.Action_Chain += "SharingSettingsDefaultPage;";
            Style progressBarPerformanceStyle = (Style)Application.Current.Resources["PerformanceProgressBar"];

            if (progressBarPerformanceStyle == null) throw new InvalidOperationException("The style was not found.");
            this.bar = new ProgressBar { IsIndeterminate = true, Style = progressBarPerformanceStyle };
            this.bar.Visibility = Visibility.Collapsed;
            LayoutRoot.Children.Add(bar);
            this.Loaded += new RoutedEventHandler(PhoneApplicationPage_Loaded);
        }

       

        /// <summary>
        /// True means a switch change came from the user. Loaded clears it while
        /// InitializeToggleSwitch sets IsChecked, so the Checked and Unchecked handlers then only
        /// update the label and neither navigate nor send a request.
        /// </summary>
        bool isOpenSetSharePage = true;
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            //从登录数据取分享的状态
            isOpenSetSharePage = false;
            InitializeToggleSwitch();
            isOpenSetSharePage = true;
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// 设置分享选择器初始状态
        /// </summary>
        private void InitializeToggleSwitch()
        {
            // Only the keys listed below are handled; any other entry is skipped. A non-numeric
            // is_connected makes int.Parse throw.
            int count = app.login.data.connect_list.Count();
            int isConnected = 0;
            for (int i = 0; i < count; ++i)
            {
                Login1JosnConnestList item = app.login.data.connect_list[i];
                isConnected = int.Parse(item.is_connected);
                string name = item.en;
                if (name == "163" || name == "sina2"
                    || name == "qq2" || name == "kaixin2"
                    || name == "renren2" || name == "sohu" || name == "qqzone"
                    || name == "facebook" || name == "twitter" || name == "douban")
                {
                    // A XAML element name cannot start with a digit, so the switch for "163" is
                    // named "l163". Example: {en:"163", is_connected:"1"} finds "l163", checks it
                    // and labels it OpenShare.
                    if (name == "163")
                    {
                        name = "l163";
                    }
                    //连接状态
                    if (isConnected == 1)
                    {
                        (this.FindName(name) as ToggleSwitch).IsChecked = true;
                        ((this.FindName(name) as ToggleSwitch).Content) = AppResource.OpenShare;
                    }
                    else
                    {
                        (this.FindName(name) as ToggleSwitch).IsChecked = false;
                        ((this.FindName(name) as ToggleSwitch).Content) = AppResource.CloseShare;
                    }
                }
            }
        }
        #region 后台连接回调
        public void ProgressCallBack(Stream stream, int id)
        {
            // The reply is handled on the UI thread because it changes switches and shows message
            // boxes.
            this.Dispatcher.BeginInvoke(() =>
            {
                // Replies with other ids only hide the bar.
                if (uncheckRequestId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SetConnectJosn));
                    josn = (SetConnectJosn)serializer.ReadObject(stream);
                    if (josn.data.connect == "SUCCESS")
                    {
                        UpdataConnectsns();
                        InitializeToggleSwitch();
                        MessageBox.Show(AppResource.CannelConnectSnsSuccess);
                    }
                    else
                    {
                        // The list is unchanged on failure, so rebuilding the switches turns the
                        // one the user switched off back on.
                        InitializeToggleSwitch();
                        MessageBox.Show(AppResource.DataError);
                    }
                }
                // The bar is hidden only after InitializeToggleSwitch. While it is still visible,
                // the Checked and Unchecked events raised by the rebuild skip their handlers, so
                // no new request is sent.
                this.bar.Visibility = Visibility.Collapsed;
            });
        }
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            // As in the success path, the switches are reset while the bar is still visible, so
            // the switch goes back to its list state without sending a request.
            InitializeToggleSwitch();
            this.bar.Visibility = Visibility.Collapsed;
            return false;
        }
        /// <summary>
        /// 将取消连接的分享标记为未连接
        /// </summary>
        public void UpdataConnectsns()
        {
            // Matches on the en field that Sina_Unchecked set; only the first matching entry is
            // set to "0".
            for (int i = app.login.data.connect_list.Count(), j = 0; j < i; ++j)
            {
                Login1JosnConnestList item = app.login.data.connect_list[j];
                if (item.en == en)
                {
                    item.is_connected = "0";
                    break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Id returned by CannelConnectsns; ProgressCallBack acts only on a reply with this id.
        /// </summary>
        private int uncheckRequestId;
        private SetConnectJosn josn;
        private ProgressBar bar;
        /// <summary>
        /// Server key of the switch last turned off, kept so UpdataConnectsns can find its entry
        /// once the reply arrives.
        /// </summary>
        private string en;
        /// <summary>
        /// Shared Unchecked handler for every switch; the switch's Name gives the service. When the
        /// bar is visible the event is ignored entirely, label included.
        /// </summary>
        private void Sina_Unchecked(object sender, RoutedEventArgs e)
        {
           
            if (this.bar.Visibility == Visibility.Collapsed)
            {
                (sender as ToggleSwitch).Content = AppResource.CloseShare;
                if (isOpenSetSharePage == true)
                {
                    // Example: switch "l163" sends "163", the key used in connect_list.
                    en = (sender as ToggleSwitch).Name;
                    if (en == "l163")
                    {
                        en = "163";
                    }
                    //通知服务器取消连接
                    this.bar.Visibility = Visibility.Visible;
                    uncheckRequestId = app.netWork.CannelConnectsns(en, this);
                }
            }
        }
        /// <summary>
        /// Shared Checked handler. Some keys open TengxunLoginPage with a fixed index value; any
        /// other key, such as "l163" or "sohu", opens SetSharePage with the switch name as its en
        /// value.
        /// </summary>
        private void Sina_Checked(object sender, RoutedEventArgs e)
        {

           
            if (this.bar.Visibility == Visibility.Collapsed)
            {
                (sender as ToggleSwitch).Content = AppResource.OpenShare;
                if (isOpenSetSharePage == true)
                {
                    string name = (sender as ToggleSwitch).Name;
                    if (name == "qq2")
                    {
                        (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=1", UriKind.Relative));
                    }
                    else
                    {
                        
                        if (name == "qqzone")
                        {
                            (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=3", UriKind.Relative));
                        }
                        else
                        {
                           
                            if (name == "facebook")
                            {
                                (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=6", UriKind.Relative));
                            }
                            else
                            {
                                if (name == "twitter")
                                {
                                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=7", UriKind.Relative));
                                }
                                else
                                {
                                    if (name == "sina2")
                                    {
                                        (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=sinaGuanLian", UriKind.Relative));
                                    }
                                    else
                                    {
                                        if (name == "douban")
                                        {
                                            (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=doubanGuanLian", UriKind.Relative));
                                        }
                                        else
                                        {
                                            if (name == "kaixin2")
                                            {
                                                (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=kaixinGuanLian", UriKind.Relative));
                                            }
                                            else
                                            {
                                                if (name == "renren2")
                                                {
                                                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=renrenGuanLian", UriKind.Relative));
                                                }
                                                else
                                                {
                                                    // Example: name "sohu" gives
                                                    // "/Settings/SetSharePage.xaml?en=sohu". "l163" is
                                                    // passed as it is, and SetSharePage turns it into
                                                    // "163".
                                                    string src = "/Settings/SetSharePage.xaml?en=";
                                                    src += name;
                                                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri(src, UriKind.Relative));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
