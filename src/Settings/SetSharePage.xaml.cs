/*
 * Lets the user bind one sharing connection, chosen by the "en" query value, by entering an
 * account name and password. On load the key picks the page title and, on non-English builds, the
 * account label. The send button checks both fields, shows the progress bar and sends them through
 * app.netWork.SetConnectsns, keeping the returned request id. ProgressCallBack acts only on a
 * reply with that id: on "SUCCESS" it marks the matching app.login connect_list entry as connected
 * and navigates back. The key in enName is shared by the request and the list update, so it must
 * be set on load before the button is used.
 */
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using syvinor.Misc;
using syvinor.Misc.ClassDataModel;
using syvinor.Network;
namespace syvinor.Settings
{
    public partial class SetSharePage : PhoneApplicationPage, INetCallBack
    {
          /// <summary>
          /// Shared application object; this page reads its isEnglish flag and login data and sends
          /// requests through its netWork.
          /// </summary>
          App app = App.Current as App;

        public SetSharePage()
        {
            
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PhoneApplicationPage_Loaded);
            BulidApplicationBar();
            Style progressBarPerformanceStyle = (Style)Application.Current.Resources["PerformanceProgressBar"];

            // Page construction fails here if the application resources have no
            // "PerformanceProgressBar" style.
            if (progressBarPerformanceStyle == null) throw new InvalidOperationException("The style was not found.");
            // The bar starts collapsed and is shown only while a bind request is in flight; the
            // callbacks collapse it again.
            this.bar = new ProgressBar { IsIndeterminate = true, Style = progressBarPerformanceStyle };
            LayoutRoot.Children.Add(bar);
            this.bar.Visibility = Visibility.Collapsed;
        }
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Stopping the indeterminate animation as well as hiding the bar keeps it from running
            // after the page is left.
            this.bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            this.bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        //构造创建ApplicationBar
        public void BulidApplicationBar()
        {

            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Send;

        }
        /// <summary>
        /// Service key taken from the query string; after Loaded the value "l163" has been turned
        /// into "163", which is the form sent to the server and matched against connect_list.
        /// </summary>
        private string enName;
        private ProgressBar bar;
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            bar.IsIndeterminate = true;
            if (this.NavigationContext.QueryString.Count > 0)
            {
                enName = this.NavigationContext.QueryString["en"].ToString();
               
                if (enName.Length > 0)
                {
                    // Example: the settings page navigates here with en=l163, its toggle name, so
                    // enName becomes "163", which is the en value in the login list.
                    if (enName == "l163")
                    {
                        enName = "163";
                        PageTitle.Text = AppResource.ShareWangyi;
                        if (!app.isEnglish)
                        {
                            txbZhanghao.Text = "网易账号：";
                        }
                    }
                    else
                    {
                        // A key that none of these branches match leaves the title as it is, but
                        // enName is still used unchanged for the request.
                        if (enName == "sina")
                        {
                            PageTitle.Text = AppResource.ShareSina;
                        }
                        else
                        {
                            if (enName == "sohu")
                            {
                                PageTitle.Text = AppResource.ShareSohu;
                                if (!app.isEnglish)
                                {
                                    txbZhanghao.Text = "搜狐账号：";
                                }
                            }
                            else
                            {
                                if (enName == "renren")
                                {
                                    PageTitle.Text = AppResource.ShareRenren;
                                }
                                else
                                {
                                    if (enName == "kaixin2")
                                    {
                                        PageTitle.Text = AppResource.ShareKaixin;
                                    }
                                    else
                                    {
                                        if (enName == "qq2")
                                        {
                                            PageTitle.Text = AppResource.ShareTengxun;
                                        }
                                        else
                                        {
                                            if (enName == "facebook")
                                            {
                                                PageTitle.Text = AppResource.ShareFacebook;
                                            }
                                            else
                                            {
                                                if (enName == "qqzone")
                                                {
                                                    PageTitle.Text = AppResource.Shareqqzone;
                                                }
                                                else
                                                {
                                                    if (enName == "twitter")
                                                    {
                                                        PageTitle.Text = AppResource.ShareTwitter;
                                                    }
                                                    else
                                                    {
                                                        // "sina2" gets the same title as "sina".
                                                        if (enName == "sina2")
                                                        {
                                                            PageTitle.Text = AppResource.ShareSina;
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
        #region CallBack
        /// <summary>
        /// Set from the value SetConnectsns returns; a reply carrying any other id is ignored apart
        /// from hiding the bar.
        /// </summary>
        private int connectRequestId;
        private SetConnectJosn josn;
        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                this.bar.Visibility = Visibility.Collapsed;
                if (connectRequestId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SetConnectJosn));
                    josn = (SetConnectJosn)serializer.ReadObject(stream);
                    // Only the exact string "SUCCESS" counts as bound; any other value shows the
                    // BindingFail message and the page stays open.
                    if (josn.data.connect == "SUCCESS")
                    {
                        // The list is updated before going back, so the toggle setup on the
                        // settings page, which reads connect_list, already sees this entry as
                        // connected.
                        UpdataConnectsns();
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    }
                    else
                    {
                        MessageBox.Show(AppResource.BindingFail);
                    }
                }
            }
            catch (Exception)
            {

                // Any exception while parsing or reading the reply, including a reply without
                // data, ends here and shows DataError on the UI thread.
                this.Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }

        }
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            this.bar.Visibility = Visibility.Collapsed;
            // Every failure gets the same answer: the bar is hidden and false is returned,
            // whatever the id.
            return false;
        }
        /// <summary>
        /// 将某条分享绑定更新为已绑定
        /// </summary>
        public void UpdataConnectsns()
        {
            // i holds the list count and j walks it; only the first entry whose en equals enName
            // is changed, and with no match the list is left as it was.
            for (int i = app.login.data.connect_list.Count(), j = 0; j < i; ++j)
            {
                Login1JosnConnestList item = app.login.data.connect_list[j];
                if (item.en == enName)
                {
                    // Connection state is kept as a string; the settings page reads it back with
                    // int.Parse, so "1" means connected.
                    item.is_connected = "1";
                    break;
                }
            }
        }
        #endregion
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
          
            string userName = textBox1.Text;
            string password = textBox2.Password;
            // Whitespace-only input passes this check, since only null or empty strings are
            // refused.
            if (String.IsNullOrEmpty(userName) || String.IsNullOrEmpty(password))
            {
                MessageBox.Show(AppResource.UserNameOrPasswordNotBeNull);
                return;
            }
            
            this.bar.Visibility = Visibility.Visible;
            // The id is stored when the call returns, and ProgressCallBack compares against it.
            connectRequestId = app.netWork.SetConnectsns(enName, userName, password, this);
        }
    }
}
