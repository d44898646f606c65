/*
 * Lets the user forward a picture, identified by the "id" query value, to a chosen set of linked
 * social accounts, with up to 140 characters of text. The constructor loads a per-account share
 * setting from isolated storage, or seeds one from the login's connect_list.
 * InitializeToggleSwitch then syncs one named ToggleSwitch per account with that list, and turning
 * a switch on for an unlinked account navigates to a login or share-setting page. The isBack flag
 * separates the first arrival from returns from those pages or from the @-friend picker, whose
 * result arrives through app.atFriend. Sending builds a quoted-name array from the checked
 * switches for app.netWork.AddForward, and the INetCallBack methods report the result and navigate
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO;
using System.Xml.Linq;
using System.Windows.Resources;

using Microsoft.Xna.Framework.Media;
using hello.Misc;
using syvinor.Misc;
using syvinor.Misc.ClassDataModel;
using syvinor.Network;

namespace syvinor.Message
{
    public partial class ForwardPage : PhoneApplicationPage,INetCallBack
    {
        /// <summary>
        /// Shared application object; it supplies login.data.connect_list, atFriend, lat/lon and
        /// netWork to this page.
        /// </summary>
        private App app = Application.Current as App;

        /// <summary>
        /// Id returned by AddForward for the pending forward request.
        /// </summary>
        private int addForwardRequestId;
        /// <summary>
        /// Picture id from the "id" query value, read only on the first OnNavigatedTo.
        /// </summary>
        private string pictrueId;
        /// <summary>
        /// Per-account share state persisted under "UserLocationSetting"; its forwardPhotoShare
        /// entries are matched against connect_list by en.
        /// </summary>
        private UserLocationSetting userLocationSetting;
        /// <summary>
        /// Indeterminate bar that also acts as the send-in-progress flag: while it is visible, a
        /// request is pending and another send is refused.
        /// </summary>
        ProgressBar bar;
        /// <summary>
        /// Sina_Checked only redirects or updates the setting while this is true.
        /// </summary>
        private bool isOpenSetSharePage = true;

        public ForwardPage()
        {
            InitializeComponent();

            Style style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (style == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar { IsIndeterminate = true, Style = style };
            LayoutRoot.Children.Add(bar);

            bar.Visibility = Visibility.Collapsed;
            // Overrides the field initializer so the first OnNavigatedTo treats the visit as a
            // fresh arrival and reads the query string.
            isBack = false;
            BulidApplicationBar();

            userLocationSetting = IsolatedStorageHelper.GetObject<UserLocationSetting>("UserLocationSetting");
            // With no saved setting, both share arrays are built as new Login1JosnConnestList
            // objects copied from connect_list, so later edits to the setting do not touch the
            // login data.
            if (userLocationSetting == null)
            {  
                userLocationSetting= new UserLocationSetting();
                userLocationSetting.isGetLocation = true;
                userLocationSetting.uploadPhotoShare = app.login.data.connect_list.Select(c => new Login1JosnConnestList { en = c.en, is_connected = c.is_connected }).ToArray();
                userLocationSetting.forwardPhotoShare = app.login.data.connect_list.Select(c => new Login1JosnConnestList { en = c.en, is_connected = c.is_connected }).ToArray();
            }
            // Saved at once, so a freshly seeded setting is on disk before any switch changes it.
            IsolatedStorageHelper.SaveObject<UserLocationSetting>("UserLocationSetting", userLocationSetting);
            // False means every linked account's switch starts checked.
            InitializeToggleSwitch(false);
                
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Persists the switch choices before leaving, for example for a login page, so the
            // next construction reads them back.
            if (userLocationSetting != null)
            {
                IsolatedStorageHelper.SaveObject<UserLocationSetting>("UserLocationSetting", userLocationSetting);
            }
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        
        /// <summary>
        /// True on every visit after the first; a return from AtFriendPage or a login page keeps
        /// the typed text and the switch states.
        /// </summary>
        bool isBack = true;
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            bar.IsIndeterminate = true;
            if (isBack)
            {
                // A friend picked on AtFriendPage is inserted at the caret, e.g. caret 5 and
                // atFriend "bob" put "@bob " at index 5.
                if (app.atFriend!=null  &&  app.atFriend!="")
                {
                    String name = "@"+app.atFriend+" ";
                    int index = textBox1.SelectionStart;
                    textBox1.Text = textBox1.Text.Insert(index,name);
                }
            }
            else
            {
                if (this.NavigationContext.QueryString.Count > 0)
                {
                    pictrueId = this.NavigationContext.QueryString["id"].ToString();
                }
                isOpenSetSharePage = false;
                isOpenSetSharePage = true;
            }
            // On returns, linked switches keep their current state instead of being reset to on.
            InitializeToggleSwitch(isBack);
            isBack = true;
            // Cleared so the same friend is not inserted again on a later return.
            app.atFriend = null;
            base.OnNavigatedTo(e);
        }

        public void BulidApplicationBar()
        {
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Send;
        }

        #region INetCallBack Members

        /// <summary>
        /// Success callback: the stream is not read, so any arrival counts as a completed forward.
        /// It shows the message and pops the page, and any exception from either step is swallowed.
        /// </summary>
        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                MessageBox.Show(AppResource.ForwardSuccess);
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            catch (Exception ex){

            }
        }

        /// <summary>
        /// Failure callback: hides the bar, prefers the server's data.msg over the generic text,
        /// and leaves the page in either case.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            if (data != null && data.msg != null)
            {
                MessageBox.Show(data.msg);
            }
            else
            {
                MessageBox.Show(AppResource.ForwardFail);
            }
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            return true;
        }

        #endregion

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Walks forwardPhotoShare and connect_list in step, up to the shorter length. Each saved
        /// entry is paired with the account at the same index, or, if their en differ, with the
        /// account found by searching for that en; if none is found, the index-matched account is
        /// used. is_connected is read with int.Parse, so a non-numeric value throws
        /// FormatException.
        /// </summary>
        private void InitializeToggleSwitch(bool isBack)//判断是否联网，转发时默认是那一个
        {
            int count = app.login.data.connect_list.Count();
            for (int i = 0; i < Math.Min(count, userLocationSetting.forwardPhotoShare.Count()); i++)
            {
                Login1JosnConnestList setTempModel = userLocationSetting.forwardPhotoShare[i];
                Login1JosnConnestList appTempModel = app.login.data.connect_list[i];

                if (appTempModel.en != setTempModel.en)
                {
                    for (int j = 0; j < count; j++)
                    {
                        if (setTempModel.en == app.login.data.connect_list[j].en)
                        {
                            appTempModel = app.login.data.connect_list[j];
                            break;
                        }
                    }
                }
                int setValue = int.Parse(setTempModel.is_connected);
                int appValue = int.Parse(appTempModel.is_connected);

                // An unlinked account is switched off in the saved setting so it is not carried
                // forward as enabled.
                if (appValue != 1)//账号未联网
                {
                    userLocationSetting.forwardPhotoShare[i].is_connected = "0";
                }
                
                #region 联网时，设置转发开关状态
                string str_EN = setTempModel.en;

                // Only these account codes have switches on the page; other entries are skipped.
                // The "163" switch is named "l163" because a XAML element name cannot begin with a
                // digit.
                if (("163" == str_EN) || ("sina2" == str_EN) || ("qq2" == str_EN) || ("kaixin2" == str_EN) || ("renren2" == str_EN) || ("sohu" == str_EN) || ("qqzone" == str_EN) || ("facebook" == str_EN) || ("twitter" == str_EN) || ("douban" == str_EN))//选择状态关联
                {

                    if (str_EN == "163")
                    {
                        str_EN = "l163";
                    }
                    // A Tag of 1 records that the account was linked at setup, which lets
                    // Sina_Checked skip its redirect.
                    if (appValue == 1)
                    {
                        (FindName(str_EN) as ToggleSwitch).Tag = appValue;
                        (FindName(str_EN) as ToggleSwitch).Content = AppResource.OpenShare;
                        // On a return, the existing checked state is re-applied, and an off switch
                        // gets the CloseShare label.
                        if (isBack)
                        {
                            if ((FindName(str_EN) as ToggleSwitch).IsChecked == true)
                            {
                                (FindName(str_EN) as ToggleSwitch).IsChecked = true;
                            }
                            else
                            {
                                (FindName(str_EN) as ToggleSwitch).IsChecked = false;
                                (FindName(str_EN) as ToggleSwitch).Content = AppResource.CloseShare;
                            }
                        }
                        else
                        {
                            (FindName(str_EN) as ToggleSwitch).IsChecked = true;
                        }
                    }
                    else
                    {
                        (FindName(str_EN) as ToggleSwitch).IsChecked = false;
                        (FindName(str_EN) as ToggleSwitch).Content = AppResource.CloseShare;
                    }
                }

                #endregion
            }
        }
        /// <summary>
        /// Runs when a switch turns off. It maps the switch name back to the account code ("l163"
        /// becomes "163") and sets is_connected to "0" on every forwardPhotoShare entry with that
        /// code.
        /// </summary>
        private void Sina_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleSwitch toggleSwitch = sender as ToggleSwitch;
            if (toggleSwitch == null)
            {
                return;
            }
            toggleSwitch.Content = AppResource.CloseShare;

            int count = userLocationSetting.forwardPhotoShare.Count();

            for (int i = 0; i < count;i++ )
            {
                string en = toggleSwitch.Name;
                if (en == "l163")
                {
                    en = "163";
                }
                if (en == userLocationSetting.forwardPhotoShare[i].en)
                {
                    userLocationSetting.forwardPhotoShare[i].is_connected = ("0");
                }
            }
        }

        /// <summary>
        /// Runs when a switch turns on. A Tag other than 1 means the account was not linked at the
        /// last setup; an unset Tag converts to 0. If connect_list still shows the account
        /// unlinked, the user is sent away to link it. Known codes go to TengxunLoginPage with an
        /// index, e.g. "renren2" gives index=renrenGuanLian, and any other name goes to
        /// SetSharePage with en set to the switch name, so 163 arrives as "l163".
        /// </summary>
        private void Sina_Checked(object sender, RoutedEventArgs e)
        {
            (sender as ToggleSwitch).Content = AppResource.OpenShare;
            if (Convert.ToInt32((sender as ToggleSwitch).Tag) != 1 && isOpenSetSharePage)
            {
                string name = (sender as ToggleSwitch).Name;

                if (!IsTheSNSConnect(name))
                {
                    if (name == "qq2")
                    {
                        string NavigationUri = "/Unlogin/TengxunLoginPage.xaml?index=1"; //qq登录
                        PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.Navigate(new Uri(NavigationUri, UriKind.Relative));
                        return;
                    }
                    else if (name == "qqzone")
                    {
                        string NavigationUri = "/Unlogin/TengxunLoginPage.xaml?index=3";//qzone登录
                        PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.Navigate(new Uri(NavigationUri, UriKind.Relative));
                        return;
                    }
                    else if (name == "facebook")
                    {
                        string NavigationUri = "/Unlogin/TengxunLoginPage.xaml?index=6";//facebook
                        PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.Navigate(new Uri(NavigationUri, UriKind.Relative));
                        return;
                    }
                    else if (name == "twitter")
                    {
                        string NavigationUri = "/Unlogin/TengxunLoginPage.xaml?index=7";//twitter
                        PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.Navigate(new Uri(NavigationUri, UriKind.Relative));
                        return;
                    }
                    else if (name == "sina2")
                    {
                        string NavigationUri = "/Unlogin/TengxunLoginPage.xaml?index=sinaGuanLian";//sinaGuanLian
                        PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.Navigate(new Uri(NavigationUri, UriKind.Relative));
                        return;
                    }
                    else if (name == "kaixin2")
                    {
                        string NavigationUri = "/Unlogin/TengxunLoginPage.xaml?index=kaixinGuanLian";//kaixinGuanLian
                        PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.Navigate(new Uri(NavigationUri, UriKind.Relative));
                        return;
                    }
                    else if (name == "douban")
                    {
                        string NavigationUri = "/Unlogin/TengxunLoginPage.xaml?index=doubanGuanLian";//doubanGuanLian
                        PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.Navigate(new Uri(NavigationUri, UriKind.Relative));
                        return;
                    }
                    else if (name == "renren2")
                    {
                        string NavigationUri = "/Unlogin/TengxunLoginPage.xaml?index=renrenGuanLian";//renrenGuanLian
                        PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                        rootFrame.Navigate(new Uri(NavigationUri, UriKind.Relative));
                        return;
                    }

                    string NavigationUrl = "/Settings/SetSharePage.xaml?en=";
                    NavigationUrl += name;
                    PhoneApplicationFrame rootFrame1 = Application.Current.RootVisual as PhoneApplicationFrame;
                    rootFrame1.Navigate(new Uri(NavigationUrl, UriKind.Relative));
                    return;
                }

                // The account is linked, so the matching saved entry is turned on.
                for (int i = 0; i < userLocationSetting.forwardPhotoShare.Count(); i++)
                {
                    string en = name;
                    if (name == "l163")
                    {
                        en = "163";
                    }
                    if (en == userLocationSetting.forwardPhotoShare[i].en)
                    {
                        userLocationSetting.forwardPhotoShare[i].is_connected = ("1");
                    }
                }            
            }
        }
        /// <summary>
        /// Finds the first connect_list entry whose code, with "163" mapped to "l163", equals the
        /// switch name. Returns true only if that entry's is_connected parses to 1, and false if no
        /// entry matches. Entries checked before the match are also parsed, so any of them can
        /// throw on a non-numeric value.
        /// </summary>
        private bool IsTheSNSConnect(string en)
        {
            Boolean isconnect = false;
            int count = app.login.data.connect_list.Count();
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                Login1JosnConnestList tempModel = app.login.data.connect_list[i];
                value = Int32.Parse(tempModel.is_connected);//账号是否连接
                string str_EN = tempModel.en;
                if (str_EN == "163")
                {
                    str_EN = "l163";
                }
                if (str_EN == en)
                {
                    if (value == 1)
                    {
                        isconnect = true;
                    }
                    else
                    {
                        isconnect = false;
                    }
                    break;
                }
            }
            return isconnect;
        }
        private void ApplicationBarIconSend_Click(object sender, EventArgs e)
        {
            // Uses the bar as the pending flag: a second tap while a forward is in flight only
            // shows MessageSending.
            if (bar.Visibility == Visibility.Collapsed)
            {
                bar.Visibility = Visibility.Visible;
            }
            else
            {
                MessageBox.Show(AppResource.MessageSending);
                return;
            }

            string description = textBox1.Text;
            // Remove(140) keeps the first 140 characters, e.g. 150 characters become 140; null or
            // empty text passes through unchanged.
            if (!String.IsNullOrEmpty(description) &&  description.Length>140)
            {
                description = description.Remove(140);
            }
            // Builds the target list in connect_list order from the switches that are checked,
            // e.g. sina2 and qq2 give ["sina2","qq2"]; the "l163" switch is written as "163".
            string list = "[";
            int count = app.login.data.connect_list.Count();
            bool bFirst = true;

            for (int i = 0; i < count; i++)
            {

                Login1JosnConnestList account = app.login.data.connect_list[i];
                int value = Int32.Parse(account.is_connected);
                string name = account.en;
                if (name == "163")
                {
                    name = "l163";
                }
                if ((FindName(name) as ToggleSwitch).IsChecked == true)
                {
                    if (name == "l163")
                    {
                        name = "163";
                    }
                    if (bFirst)
                    {
                        bFirst = false;
                        list = list + "\"" + name + "\"";
                    }
                    else
                    {
                        list = list + ",";
                        list = list + "\"" + name + "\"";
                    }
                }
            }
            list += "]";

            string is_comment;
            if (checkBox.IsChecked == true)
            {
                is_comment = "true";
            }
            else
            {
                is_comment = "false";
            }
            // "[]" has length 2, so nothing was selected; the bar is hidden again so the user can
            // choose and retry.
            if (list.Length < 3)
            {
                MessageBox.Show(AppResource.ShareListNull);
                bar.Visibility = Visibility.Collapsed;
                return;
            }

            // Sends the encoded text, the current lat/lon as strings and the comment flag; the
            // returned id is kept in addForwardRequestId.
            addForwardRequestId = app.netWork.AddForward(pictrueId, list, ConstData.GetEncodeString(description), app.lat.ToString(), app.lon.ToString(), "false", is_comment, 0, 0, this);
        }
        /// <summary>
        /// Opens the friend picker; the chosen name comes back through app.atFriend into
        /// OnNavigatedTo.
        /// </summary>
        private void ApplicationBarIconQuest_Click(object sender, EventArgs e)
        {
            String NavigationUrl = "/Message/AtFriendPage.xaml";
            PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(NavigationUrl, UriKind.Relative));
        }

        /// <summary>
        /// Caps the text at 280 as measured by StringHelper.GetStringLen, cuts it with GetSubString
        /// and moves the caret to the end so typing continues there; sending later trims to 140
        /// characters.
        /// </summary>
        private void textBox1_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            if (StringHelper.GetStringLen(textBox1.Text) > 280)
            {
                textBox1.Text = StringHelper.GetSubString(textBox1.Text, 280);
                textBox1.SelectionStart = textBox1.Text.Length;
            }
        }

    }
}
