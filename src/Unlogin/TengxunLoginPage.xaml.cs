/*
 * Hosts a WebBrowser that loads a third-party sign-in or account-linking web page, chosen by the
 * "index" query parameter, and watches each finished page load for username and password query
 * parameters. In login mode (login true) the password is encrypted and sent through
 * app.netWork.ThirdLogin. ProgressCallBack then deserializes the reply into App.login, saves it
 * under "LoginInfo" and navigates to the home page. In linking mode the matching connect_list
 * entry is marked connected through UpdataConnectsns and the page goes back. For the facebook
 * indices a WebClient first fetches a JSON object whose url field is the page to show, cached in
 * urlJson for the refresh button, while the progress bar built in the constructor is shown during
 * requests and collapsed on page load, callback or navigation away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using syvinor.Network;
using syvinor.Misc;
using syvinor.Message;
using System.Windows.Threading;
namespace syvinor.Unlogin
{
    public partial class TengxunLoginPage : PhoneApplicationPage,INetCallBack
    {
        /// <summary>
        /// Cached App instance. It is the same object that ProgressCallBack reaches through
        /// Application.Current, so login state written there is visible through this field too.
        /// </summary>
        private App app = Application.Current as App;
        /// <summary>
        /// 腾讯系绑定登录
        /// </summary>
        public string ntype = "qq2";//用户登录类型
        /// <summary>
        /// Login-mode start pages. Their uid parameter is empty, unlike the linking addresses built
        /// in the constructor, which embed user_id.
        /// </summary>
        private string qqHttpLogin = @"https://www.webview-portal.example/belrenor/webview/qq2/index.php?en=qq2&uid=&action=authlogin&platform=";
        private string qqzoneHttpLogin = @"https://www.webview-portal.example/belrenor/webview/qqzone/index.php?en=qqzone&uid=&action=authlogin&platform=";
        private string facebookHttpLogin = @"http://www.webview-portal.example/belrenor/webview/facebook3/index.php?action=authlogin";
        private string twitterHttpLogin = @"https://www.webview-portal.example/belrenor/webview/twitter/index.php?en=twitter&uid=&action=authlogin&platform=";
        private string sinaHttpLogin = @"https://www.webview-portal.example/belrenor/webview/sina/index.php?en=sina&uid=&action=authlogin&platform=WP";
        private string renrenHttpLogin = @"https://www.webview-portal.example/belrenor/webview/renren2/index.php?en=renren2&uid=&action=authlogin&platform=";

        /// <summary>
        /// Linking-mode addresses, filled by the constructor once user_id is known. The douban and
        /// kaixin entries have no login-mode counterpart, so only linking is reachable for them.
        /// </summary>
        private string qqHttpContent = "";
        private string qqzoneHttpContent = "";
        private string facebookHttpContent = "";
        private string twitterHttpContent = "";
        private string sinaHttpContent = "";
        private string doubanHttpContent = "";
        private string kaixinHttpContent = "";
        private string renrenHttpContent = "";
        /// <summary>
        /// Stays empty unless app.login.data exists when the page is constructed; in that case the
        /// linking addresses carry an empty uid.
        /// </summary>
        string user_id = string.Empty;
        /// <summary>
        /// 腾讯是否登录
        /// </summary>
        private bool isLogin = true;
        /// <summary>
        /// qqZone登录
        /// </summary>
        private bool isqqzoneLogin = true;
        /// <summary>
        /// Raw index query value kept from OnNavigatedTo so ApplicationBarIconRefresh_Click can
        /// reload the same start page.
        /// </summary>
        string index = "";
        /// <summary>
        /// Chooses the branch in webBrowser1_LoadCompleted: true sends the credentials to
        /// ThirdLogin, false only marks the account as linked locally and goes back.
        /// </summary>
        private bool login = true;//是否登录 , false关联
        /// <summary>
        ///   绑定登录
        /// </summary>
        public string userName;
        public string userPassword;
        /// <summary>
        /// Ids returned by the network layer. ProgressCallBack compares the incoming id with these
        /// to decide which JSON type to read from the stream.
        /// </summary>
        private int thirdLoginRequestId;
        private int uncheckRequestId;
        /// <summary>
        /// Parsed reply of a link request; its data.connect value decides between success and the
        /// BindingFail message.
        /// </summary>
        private Misc.ClassDataModel.SetConnectJosn connectReply;
        /// <summary>
        /// Cached result of the facebook address fetch. The refresh handler reuses its url when it
        /// is non-empty instead of fetching again.
        /// </summary>
        UrlJson urlJson;
        ProgressBar bar;
        /// <summary>
        /// Builds the linking addresses from the current user id, then creates the page's controls
        /// and adds an indeterminate progress bar. The addresses are built once here, so a later
        /// change of login does not affect an existing page instance.
        /// </summary>
        public TengxunLoginPage()
        {
            if (app.login!=null&&app.login.data!=null) {
                user_id= app.login.data.USER_ID;
            }
            qqHttpContent = "https://www.webview-portal.example/belrenor/webview/qq2/index.php?en=qq2&uid=" + user_id + "&action=&platform=";
            qqzoneHttpContent = "https://www.webview-portal.example/belrenor/webview/qqzone/index.php?en=qqzone&uid=" + user_id + "&action=&platform=";
            facebookHttpContent = "http://www.webview-portal.example/belrenor/webview/facebook3/index.php?en=facebook&uid=" + user_id + "&action=setsns";
            twitterHttpContent = "https://www.webview-portal.example/belrenor/webview/twitter/index.php?en=twitter&uid=" + user_id + "&action=&platform=";
            sinaHttpContent = "https://www.webview-portal.example/belrenor/webview/sina/index.php?en=sina&uid=" + user_id + "&action=&platform=WP";
            doubanHttpContent = "https://www.webview-portal.example/belrenor/webview/douban/index.php?en=douban&uid=" + user_id + "&action=&platform=WP";
            kaixinHttpContent = "https://www.webview-portal.example/belrenor/webview/kaixin/index.php?en=kaixin2&uid=" + user_id + "&action=setsns&platform=WP";
            renrenHttpContent = "https://www.webview-portal.example/belrenor/webview/renren2/index.php?en=renren2&uid=" + user_id + "&action=&platform=";

            // Must run before LayoutRoot is used below, because the XAML-declared elements only
            // exist after this call.
            this.InitializeComponent();
            //创建忙碌条
            var style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            // If the style resource lookup yields null, construction fails with
            // InvalidOperationException rather than showing an unstyled bar.
            if (style == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }

            this.bar = new ProgressBar() { IsIndeterminate = true, Style = style };
            LayoutRoot.Children.Add(bar);
            
        }

        /// <summary>
        /// Maps index to a mode, an ntype and a start page, then loads it. Example: "?index=3" sets
        /// login false and ntype "qqzone" and loads qqzoneHttpContent. Everything is inside a try,
        /// so a query string without an "index" key (the indexer throws) is swallowed and no page
        /// loads.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            try
            {
                bar.IsIndeterminate = true;
                // With no query string at all, nothing is loaded and index, login and ntype keep
                // their earlier values.
                if (this.NavigationContext.QueryString.Count > 0)
                {
                    index = this.NavigationContext.QueryString["index"].ToString();

                    if (!string.IsNullOrEmpty(index))
                    {
                        //index 0:QQ 1:QQ绑定 2:qqzone 3:qqzone绑定 4:facebook 5:twitter 6:facebook绑定 7:twitter绑定
                        switch (index)
                        {
                            // Indices "0", "2", "5", "sinalogin" and "renrenLogin" are login mode.
                            // The others are linking mode, whose addresses carry user_id.
                            case "0":
                                login = true;
                                ntype = "qq2";
                                this.webBrowser1.Navigate(new Uri(qqHttpLogin, UriKind.Absolute));
                                break;
                            case "1":
                                login = false;
                                ntype = "qq2";
                                this.webBrowser1.Navigate(new Uri(qqHttpContent, UriKind.Absolute));
                                break;
                            case "2":
                                login = true;
                                ntype = "qqzone";
                                this.webBrowser1.Navigate(new Uri(qqzoneHttpLogin, UriKind.Absolute));
                                break;
                            case "3":
                                login = false;
                                ntype = "qqzone";
                                this.webBrowser1.Navigate(new Uri(qqzoneHttpContent, UriKind.Absolute));
                                break;
                            // The facebook start page is not fixed: a WebClient reads a JSON reply
                            // whose url field is the page to browse. The first application bar
                            // button is disabled below for facebook, and this handler enables it
                            // again once the fetch finishes, whether or not it succeeded.
                            case "4":
                                login = true;
                                ntype = "facebook";
                                try
                                {
                                    WebClient request = new WebClient();
                                    request.OpenReadAsync(new Uri(facebookHttpLogin, UriKind.Absolute));
                                    request.OpenReadCompleted += (a, eArgs) =>
                                    {
                                        if (eArgs.Error == null)
                                        {
                                            StreamReader read = new StreamReader(eArgs.Result);
                                            DataContractJsonSerializer datacontractJsonSerializer = new DataContractJsonSerializer(typeof(UrlJson));
                                            // ReadObject reads the JSON from eArgs.Result; the url
                                            // it yields is kept in urlJson so a refresh can skip
                                            // the fetch.
                                            urlJson = datacontractJsonSerializer.ReadObject(eArgs.Result) as UrlJson;
                                            read.ReadToEnd();
                                            this.webBrowser1.Navigate(new Uri(urlJson.url, UriKind.Absolute));
                                        }
                                        else
                                        {
                                            // On a network error no page is loaded; the user only
                                            // sees the connection-failure message.
                                            MessageBox.Show(AppResource.ConnectServerFailed);
                                        }
                                        (ApplicationBar.Buttons[0] as Microsoft.Phone.Shell.ApplicationBarIconButton).IsEnabled = true;
                                    };
                                }
                                catch { }
                                break;
                            case "5":
                                login = true;
                                ntype = "twitter";
                                this.webBrowser1.Navigate(new Uri(twitterHttpLogin, UriKind.Absolute));
                                break;
                            // Same fetch as index "4", but against the linking address, which
                            // carries user_id and the setsns action.
                            case "6":
                                login = false;
                                ntype = "facebook";
                                try
                                {
                                    WebClient request = new WebClient();
                                    request.OpenReadAsync(new Uri(facebookHttpContent, UriKind.Absolute));
                                    request.OpenReadCompleted += (a, eArgs) =>
                                    {
                                        if (eArgs.Error == null)
                                        {
                                            StreamReader read = new StreamReader(eArgs.Result);
                                            DataContractJsonSerializer datacontractJsonSerializer = new DataContractJsonSerializer(typeof(UrlJson));
                                            urlJson = datacontractJsonSerializer.ReadObject(eArgs.Result) as UrlJson;
                                            read.ReadToEnd();
                                            this.webBrowser1.Navigate(new Uri(urlJson.url, UriKind.Absolute));
                                        }
                                        else
                                        {
                                            MessageBox.Show(AppResource.ConnectServerFailed);
                                        }
                                    };
                                }
                                catch { }
                                break;
                            case "7":
                                login = false;
                                ntype = "twitter";
                                this.webBrowser1.Navigate(new Uri(twitterHttpContent, UriKind.Absolute));
                                break;
                            // String indices follow the same pattern as the numeric ones, pairing
                            // a mode flag with an ntype and a start address.
                            case "sinalogin":
                                login = true;
                                ntype = "sina2";
                                this.webBrowser1.Navigate(new Uri(sinaHttpLogin, UriKind.Absolute));
                                break;
                            case "kaixinGuanLian":
                                login = false;
                                ntype = "kaixin2";
                                this.webBrowser1.Navigate(new Uri(kaixinHttpContent, UriKind.Absolute));
                                break;
                            case "sinaGuanLian":
                                login = false;
                                ntype = "sina2";
                                this.webBrowser1.Navigate(new Uri(sinaHttpContent, UriKind.Absolute));
                                break;
                            case "doubanGuanLian":
                                login = false;
                                ntype = "douban";
                                this.webBrowser1.Navigate(new Uri(doubanHttpContent, UriKind.Absolute));
                                break;
                            case "renrenLogin":
                                login = true;
                                ntype = "renren2";
                                this.webBrowser1.Navigate(new Uri(renrenHttpLogin, UriKind.Absolute));
                                break;
                            case "renrenGuanLian":
                                login = false;
                                ntype = "renren2";
                                this.webBrowser1.Navigate(new Uri(renrenHttpContent, UriKind.Absolute));
                                break;
                        }


                        // For facebook the first application bar button stays disabled until the
                        // asynchronous address fetch completes. For every other ntype the page is
                        // already navigating, so the button is enabled at once.
                        if (ntype == "facebook")
                        {
                            (ApplicationBar.Buttons[0] as Microsoft.Phone.Shell.ApplicationBarIconButton).IsEnabled = false;
                        }
                        else
                        {
                            (ApplicationBar.Buttons[0] as Microsoft.Phone.Shell.ApplicationBarIconButton).IsEnabled = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Called outside the try, so the base navigation handling runs even when the index
            // mapping threw.
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Stops the indeterminate animation and collapses the bar when the page is left, so it
        /// does not keep running while the page is not shown.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        /// <summary>
        /// 登录反馈
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="id"></param>
        #region INetCallBack 成员

        public void ProgressCallBack(Stream stream, int id)
        {
            // Handles network replies for both request ids. For the login request, the per-device
            // settings are read from the old App.login before the deserialized reply replaces it,
            // then copied back. With no previous login the defaults are isBigImage true,
            // EOnlyTile, location true, save-image true and no near friends.
            try
            {
                this.bar.Visibility = Visibility.Collapsed;
                if (thirdLoginRequestId == id)
                {
                    bool isBigImage = true;
                    PushServerEnum isToastOpen = PushServerEnum.EOnlyTile;
                    var isOpenLocation = true;
                    var isSaveImage = true;
                    List<SearchMyFollowJosnDataItme> nearAtfriend = null;

                    if ((Application.Current as App).login != null && (Application.Current as App).login.data != null)
                    {
                        isBigImage = (Application.Current as App).login.data.isBigImage;
                        isToastOpen = (Application.Current as App).login.data.isToastOpen;
                        isOpenLocation = (Application.Current as App).login.data.isOpenLocation;
                        nearAtfriend = (Application.Current as App).login.data.nearAtfriend;
                        isSaveImage = (Application.Current as App).login.data.isSaveImage;
                    }
                    // The reply replaces App.login entirely. The sid is URL-encoded, userpassword
                    // is cleared and userpassword2 gets the encrypted password set in
                    // webBrowser1_LoadCompleted. If the reply has no data, the resulting exception
                    // is swallowed by the outer catch and no navigation happens.
                    DataContractJsonSerializer datacontractJsonSerializer = new DataContractJsonSerializer(typeof(LoginJosn));
                    (Application.Current as App).login = datacontractJsonSerializer.ReadObject(stream) as LoginJosn;
                    (Application.Current as App).login.data.sid = HttpUtility.UrlEncode((Application.Current as App).login.data.sid);
                    (Application.Current as App).login.data.username = (userName);
                    (Application.Current as App).login.data.userpassword = "";
                    (Application.Current as App).login.data.userpassword2 = userPassword;
                    (Application.Current as App).login.data.isToastOpen = isToastOpen;
                    (Application.Current as App).login.data.isBigImage = isBigImage;
                    (Application.Current as App).login.data.isSaveImage = isSaveImage;
                    (Application.Current as App).login.data.isOpenLocation = isOpenLocation;
                    (Application.Current as App).login.data.nearAtfriend = nearAtfriend;
                    MainPage.ClearFTThirdSns();
                    (Application.Current as App).login.data.ntype = ntype;
                    (Application.Current as App).login.vision = "2.2.3";
                    //保存登录信息
                    IsolatedStorageHelper.SaveObject("LoginInfo", (Application.Current as App).login);
                    //设置登录状态为登录
                    app.isNeedLogin = false;
                    // On first use the user is asked once: OK turns on location and push
                    // notifications, Cancel turns both off. Either way the next step is the home
                    // page.
                    if (app.isFirstUse)
                    {
                        var result=  MessageBox.Show(AppResource.PushAndLocationServerTips, AppResource.PushAndLocationServerTips1, MessageBoxButton.OKCancel);
                        if (result==MessageBoxResult.OK)
                        {
                            app.OpenLocation();
                            app.OpenPushNotification();
                        }
                        else
                        {
                            app.CloseLocation();
                            app.ClosePushNotification();
                        }
                        String navigateUrl = "/HomePage/HomePage.xaml";
                        base.NavigationService.Navigate(new Uri(navigateUrl, UriKind.Relative));
                    }
                    else
                    {
                        String navigateUrl = "/HomePage/HomePage.xaml";
                        base.NavigationService.Navigate(new Uri(navigateUrl, UriKind.Relative));
                    }
                }
                // Link reply: only the exact string "SUCCESS" counts as success. On success the
                // local connect_list entry is marked and the page goes back if it can.
                if (uncheckRequestId == id)
                {
                    DataContractJsonSerializer datacontractJsonSerializer = new DataContractJsonSerializer(typeof(Misc.ClassDataModel.SetConnectJosn));
                    connectReply = datacontractJsonSerializer.ReadObject(stream) as Misc.ClassDataModel.SetConnectJosn;
                    if (connectReply.data.connect=="SUCCESS")
                    {
                        UpdataConnectsns();
                        if (this.NavigationService.CanGoBack)
                        {
                            this.NavigationService.GoBack();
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
            }
        }

        /// <summary>
        /// Failure callback for network requests. The UI work is queued with
        /// Dispatcher.BeginInvoke, so this returns true before the bar is collapsed or any message
        /// appears. When id equals ConstData.noNetError no message is shown; otherwise data.msg is
        /// shown when present.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.bar.Visibility = Visibility.Collapsed;

                if (id == ConstData.noNetError)
                {
                    return;//绑定腾讯 刷新页面的时候不弹框 目前只有腾讯系的可以关联 facebook需求
                }
                if (data != null && data.msg != null)
                {
                    System.Windows.MessageBox.Show(data.msg);
                }
            }));
            return true;
        }

        #endregion

        /// <summary>
        /// Runs after every page load in the browser, including intermediate pages of the
        /// third-party flow. Only a page whose query holds non-empty username and password values
        /// triggers the next step. GetUrlParams returns a Dictionary, so a query lacking either key
        /// throws KeyNotFoundException inside the try and the page is ignored.
        /// </summary>
        private void webBrowser1_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            this.bar.Visibility = Visibility.Collapsed;
            string urlstr = e.Uri.OriginalString;
            Uri uri = new Uri(urlstr);
            string query = uri.Query;
            Dictionary<string, string> urlParams = ConstData.GetUrlParams(query);
            if (urlParams != null && urlParams.Count() > 0)
            {
                try
                {
                    // A missing or empty username keeps the previous userName. The password, by
                    // contrast, is taken from every page that carries the key.
                    if (!string.IsNullOrEmpty(urlParams["username"]))
                    {
                        // Only the username is URL-decoded. For example "a%40b" becomes "a@b",
                        // while the password is used exactly as it appears in the query.
                        userName = HttpUtility.UrlDecode(urlParams["username"]);
                    }
                    userPassword = urlParams["password"];
                    if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(userPassword))
                    {
                        this.bar.Visibility = Visibility.Visible;
                        // Login mode: the plain password is replaced by its TripleDES-encrypted
                        // form before the request. The returned id lets ProgressCallBack recognise
                        // the reply.
                        if (login)
                        {
                            userPassword = EncryptHelper.EncryptTripleDES(userPassword);
                            thirdLoginRequestId = (App.Current as App).netWork.ThirdLogin(userName, userPassword, ntype, this);
                        }
                        else
                        {
                            // Linking mode makes no request here: it marks the entry locally,
                            // reports success and goes back. The progress bar made visible above
                            // is not collapsed on this path.
                            UpdataConnectsns();
                            System.Windows.MessageBox.Show(AppResource.BindingSuccess);
                            if (this.NavigationService.CanGoBack)
                            {
                                this.NavigationService.GoBack();
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

       

        /// <summary>
        /// Reloads the start page for the current index. It does not touch login or ntype, which
        /// keep the values set in OnNavigatedTo.
        /// </summary>
        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            bar.Visibility = Visibility.Visible;
            if (index == "0")
            {
                this.webBrowser1.Navigate(new Uri(qqHttpLogin, UriKind.Absolute));
            }
            if (index == "1")
            {
                this.webBrowser1.Navigate(new Uri(qqHttpContent, UriKind.Absolute));
            }
            if (index == "2")
            {
                this.webBrowser1.Navigate(new Uri(qqzoneHttpLogin, UriKind.Absolute));
            }
            if (index == "3")
            {
                this.webBrowser1.Navigate(new Uri(qqzoneHttpContent, UriKind.Absolute));
            }
            if (index == "4")
            {
                try
                {
                    // The facebook address is fetched only when no cached url exists. The cache is
                    // shared by indices "4" and "6", since both write urlJson.
                    if (urlJson == null || string.IsNullOrEmpty(urlJson.url))
                    {
                        WebClient request = new WebClient();
                        request.OpenReadAsync(new Uri(facebookHttpLogin, UriKind.Absolute));
                        request.OpenReadCompleted += (a, eArgs) =>
                        {
                            if (eArgs.Error == null)
                            {
                                StreamReader read = new StreamReader(eArgs.Result);
                                DataContractJsonSerializer datacontractJsonSerializer = new DataContractJsonSerializer(typeof(UrlJson));
                                urlJson = datacontractJsonSerializer.ReadObject(eArgs.Result) as UrlJson;

                                read.ReadToEnd();
                                this.webBrowser1.Navigate(new Uri(urlJson.url, UriKind.Absolute));
                            }
                            else
                            {
                                MessageBox.Show(AppResource.ConnectServerFailed);
                            }
                        };
                    }
                    else
                    {
                        this.webBrowser1.Navigate(new Uri(urlJson.url, UriKind.Absolute));
                    }
                }
                catch { }
            }
            if (index == "5")
            {
                this.webBrowser1.Navigate(new Uri(twitterHttpLogin, UriKind.Absolute));
            }
            if (index == "6")
            {
                try
                {
                    if (urlJson == null || string.IsNullOrEmpty(urlJson.url))
                    {
                        WebClient request = new WebClient();
                        request.OpenReadAsync(new Uri(facebookHttpContent, UriKind.Absolute));
                        request.OpenReadCompleted += (a, eArgs) =>
                        {
                            if (eArgs.Error == null)
                            {
                                StreamReader read = new StreamReader(eArgs.Result);
                                DataContractJsonSerializer datacontractJsonSerializer = new DataContractJsonSerializer(typeof(UrlJson));
                                urlJson = datacontractJsonSerializer.ReadObject(eArgs.Result) as UrlJson;

                                read.ReadToEnd();
                                this.webBrowser1.Navigate(new Uri(urlJson.url, UriKind.Absolute));
                            }
                            else
                            {
                                MessageBox.Show(AppResource.ConnectServerFailed);
                            }
                        };
                    }
                    else
                    {
                        this.webBrowser1.Navigate(new Uri(urlJson.url, UriKind.Absolute));
                    }
                }
                catch { }
            }
            if (index == "7")
            {
                this.webBrowser1.Navigate(new Uri(twitterHttpContent, UriKind.Absolute));
            }
            if (index == "sinalogin")
            {
                this.webBrowser1.Navigate(new Uri(sinaHttpLogin, UriKind.Absolute));
            }
            if (index == "sinaGuanLian")
            {
                this.webBrowser1.Navigate(new Uri(sinaHttpContent, UriKind.Absolute));
            }
            if (index == "doubanGuanLian")
            {
                this.webBrowser1.Navigate(new Uri(doubanHttpContent, UriKind.Absolute));
            }
            if (index == "kaixinGuanLian")
            {
                this.webBrowser1.Navigate(new Uri(kaixinHttpContent, UriKind.Absolute));
            }
            if (index == "renrenLogin")
            {
                this.webBrowser1.Navigate(new Uri(renrenHttpLogin, UriKind.Absolute));
            }
            if (index == "renrenGuanLian")
            {
                this.webBrowser1.Navigate(new Uri(renrenHttpContent, UriKind.Absolute));
            }

        }
        /// <summary>
        /// 更新connectsns
        /// </summary>
        public void UpdataConnectsns()
        {
            // Searches a list built from connect_list for the first entry whose en equals ntype
            // and sets its is_connected to "1", stopping at that match. No match leaves everything
            // unchanged. A missing login, data or connect_list throws; both callers run it inside
            // a try.
            List<Login1JosnConnestList> connectList = (Application.Current as App).login.data.connect_list.ToList();
            int count = connectList.Count();
            for (int i = 0; i < count; i++)
            {
                Login1JosnConnestList connect = connectList[i];
                if (connect.en == ntype)
                {
                    connect.is_connected = "1";
                    break;
                }
            }
        }

    }
    /// <summary>
    /// JSON shape read by DataContractJsonSerializer for the facebook address fetch. With no data
    /// contract attributes, the public url field maps to the reply's "url" member.
    /// </summary>
    public class UrlJson
    {
        public string url;
    }
}
