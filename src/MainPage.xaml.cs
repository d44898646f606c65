/*
 * Drives the login and registration screen. It checks what the user types, sends login,
 * third-party login, registration and device-activation requests through app.netWork, and handles
 * the replies in ProgressCallBack, which tells them apart by the request id each call returned. A
 * successful login reply replaces app.login but keeps the local preferences of the previous
 * object. It also stores the username and the password as passed through
 * EncryptHelper.EncryptTripleDES, saves the object to isolated storage under "LoginInfo" and goes
 * to the home page. The ntype field chooses between the page's own login and the in-page
 * third-party form, and it also decides what the back key does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using syvinor.Controls;
using syvinor.Message;
using syvinor.Misc;
using syvinor.Network;
using System.Net;



namespace syvinor
{
    public partial class MainPage : PhoneApplicationPage, INetCallBack
    {
        /// <summary>
        /// Shared application object. It holds the current login object and the network helper, and
        /// it is read and replaced by several methods here.
        /// </summary>
        private App app = App.Current as App;
        /// <summary>
        /// Id returned by app.netWork.Login. ProgressCallBack compares it with the incoming id to
        /// know that a reply is a normal login. It is set both by the login button and by the
        /// register reply.
        /// </summary>
        private int loginRequestId;
        private int registerRequestId;
        /// <summary>
        /// Last deserialized registration reply. Its password field is overwritten with the
        /// EncryptTripleDES form before the follow-up login.
        /// </summary>
        public RegisterJosn register;
        /// <summary>
        /// Set by the click handlers and by the register reply. ProgressCallBack copies it into the
        /// saved login data as the username.
        /// </summary>
        public string userName;
        /// <summary>
        /// Starts as the typed password and is replaced by its EncryptTripleDES form before any
        /// request is sent. ProgressCallBack stores that form as userpassword2, and OnNavigatedTo
        /// later decrypts it to refill the box.
        /// </summary>
        public string userPassword;
        /// <summary>
        /// Empty means the page's own login. It is "163" or "sohu" while the in-page third-party
        /// form is shown (set in button2_Click). It is copied into the saved login after a
        /// third-party reply.
        /// </summary>
        public string ntype;
        /// <summary>
        /// Id of the in-page third-party login request. Its reply is handled like a normal login
        /// but keeps ntype.
        /// </summary>
        private int ThirdLoginRequestId;//第三方登录获取头像用户名
        /// <summary>
        /// Id of the device activation request. When its reply arrives, the "FirstLogin" setting is
        /// written.
        /// </summary>
        private int FirstLoginRequestId;
        public MainPage()
        {
            InitializeComponent();
            // Starts with the login variant of the application bar. Pivot_SelectionChanged swaps
            // it when the user moves to the register pivot item.
            this.BuildApplicationBar("login");
            this.BackKeyPress += new EventHandler<CancelEventArgs>(MainPage_BackKeyPress);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Hides and stops the login progress bar so it is not still spinning if the user comes
            // back to this page.
            loginProgressBar.Visibility = Visibility.Collapsed;
            loginProgressBar.IsIndeterminate = false;
            loginProgressBar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try {
                // Sends device activation only while the "FirstLogin" setting is absent. Any
                // exception from it lands in the catch below, so it cannot stop the navigation.
                GetDeviceUniqueID();
                loginProgressBar.IsIndeterminate = true;
                // Arriving on this page means the user is not logged in yet, so both flags are
                // reset.
                app.isNeedLogin = false;
                app.isVerify = false;
                // Refills the fields only for a saved native login (empty ntype) and only while
                // the normal panel is shown. Third-party accounts are never put into these boxes.
                if (NormalLogin.Visibility == Visibility.Visible && app.login != null && app.login.data != null && string.IsNullOrEmpty(app.login.data.ntype) && !string.IsNullOrEmpty(app.login.data.username))
                {
                    txtUserName.Text = app.login.data.username;
                    if (!string.IsNullOrEmpty(app.login.data.userpassword2))
                    {
                        // userpassword2 holds the EncryptTripleDES form saved by ProgressCallBack,
                        // so it is decrypted here to show the plain password again.
                        this.txtPassword.Password = EncryptHelper.DecryptTripleDES(app.login.data.userpassword2);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            base.OnNavigatedTo(e);
        }

        void MainPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // Back key steps out of sub-forms first. Leaving the third-party form clears ntype and
            // its fields and shows the normal panel. Cancelling the event keeps the app open.
            if (!string.IsNullOrEmpty(ntype))
            {
                ntype = string.Empty;
                this.txtThirdUserName.Text = "";
                this.txtThirdPassword.Password = "";
                NormalLogin.Visibility = Visibility.Visible;
                thirdLogin.Visibility = Visibility.Collapsed;
                e.Cancel = true; return;
            }
            // Same for the tortabex panel: clear the normal fields, go back to the normal panel,
            // and cancel the back navigation.
            if (belrenorLogin.Visibility == Visibility.Visible)
            {
                this.txtUserName.Text = "";
                this.txtPassword.Password = "";
                belrenorLogin.Visibility = Visibility.Collapsed;
                NormalLogin.Visibility = Visibility.Visible;
                e.Cancel = true; return;
            }
            // On the main login view, empties the back stack so no earlier page can come back,
            // then asks the app to quit.
            while (this.NavigationService.CanGoBack)
            {
                this.NavigationService.RemoveBackEntry();
            }
            app.Quit();
        }
        /// <summary>
        /// 请求数据成功后执行
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="id"></param>
        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                // Ids are checked in this order: login, register, third-party, activation. An id
                // that matches none of them is ignored.
                if (loginRequestId == id)
                {
                    // Defaults used when there is no earlier login object. They become the
                    // settings of the new login.
                    bool isBigImage = true;
                    PushServerEnum isToast = PushServerEnum.EOnlyTile;
                    bool isOpenLocation = true;
                    bool isSaveImage = true;
                    List<SearchMyFollowJosnDataItme> nearAtUsers = null;
                    if (app.login != null && app.login.data != null)
                    {
                        isBigImage = app.login.data.isBigImage;
                        isToast = app.login.data.isToastOpen;
                        isOpenLocation = app.login.data.isOpenLocation;
                        isSaveImage = app.login.data.isSaveImage;
                        nearAtUsers = app.login.data.nearAtfriend;
                    }
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(LoginJosn));
                    // The reply replaces app.login entirely, so the preferences read above are
                    // written back onto it below. Otherwise they would be lost.
                    app.login = serializer.ReadObject(stream) as LoginJosn;
                    app.login.data.username = this.userName;
                    // The plain password field is always blanked. Only the EncryptTripleDES form
                    // in userpassword2 is kept.
                    app.login.data.userpassword = "";
                    app.login.data.userpassword2 = this.userPassword;
                    app.login.data.isToastOpen = isToast;
                    app.login.data.isBigImage = isBigImage;
                    app.login.data.isOpenLocation = isOpenLocation;
                    app.login.data.isSaveImage = isSaveImage;
                    app.login.data.nearAtfriend = nearAtUsers;
                    // The session id is URL-encoded once here, so later requests can put it into a
                    // URL as is.
                    app.login.data.sid = HttpUtility.UrlEncode(app.login.data.sid);
                    // An empty ntype marks this as a native login, which OnNavigatedTo needs
                    // before it refills the fields.
                    app.login.data.ntype = string.Empty;
                    app.login.vision = "2.2.3"; 
                    // Unread counts are copied into the app only when the reply has them, so empty
                    // values do not wipe the existing counts.
                    if (!string.IsNullOrEmpty(app.login.data.unread_0))
                    {
                        app.message_0 = app.login.data.unread_0;
                    }
                    if (!string.IsNullOrEmpty(app.login.data.unread_1))
                    {
                        app.message_1 = app.login.data.unread_1;
                    }
                    // Keeps only the known bound services in connect_list before the object is
                    // saved.
                    ClearFTThirdSns();
                    // The object is saved before navigating, so the stored login matches what the
                    // home page reads.
                    IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", this.app.login);
                    this.loginProgressBar.Visibility = Visibility.Collapsed;
                    app.isNeedLogin = false;
                    // On first use, asks once whether to turn on location and push. OK enables
                    // both and Cancel disables both, and either way the home page opens next.
                    if (app.isFirstUse == true)
                    {
                        MessageBoxResult mbResult = MessageBox.Show(AppResource.PushAndLocationServerTips, AppResource.PushAndLocationServerTips1, MessageBoxButton.OKCancel);
                        if (mbResult == MessageBoxResult.OK)
                        {
                            app.OpenLocation();
                            app.OpenPushNotification();
                        }
                        else
                        {
                            app.CloseLocation();
                            app.ClosePushNotification();
                        }
                        this.NavigationService.Navigate(new Uri("/HomePage/HomePage.xaml", UriKind.Relative));
                    }
                    else
                    {
                        this.NavigationService.Navigate(new Uri("/HomePage/HomePage.xaml", UriKind.Relative));
                    }
                }
                else if (registerRequestId == id)
                {
                    // A registration reply is followed at once by a login with the returned
                    // credentials.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(RegisterJosn));
                    register = serializer.ReadObject(stream) as RegisterJosn;
                    ConfigurationTools.Toast(AppResource.RegisterSuccess);
                    // The username kept for the saved login is the typed email, while the login
                    // request itself uses the user_name returned by the server.
                    this.userName = txtEmail.Text.ToString();
                    // The returned password is encrypted once and stored in both places. Login
                    // receives the same EncryptTripleDES form that the normal login button sends.
                    this.userPassword = EncryptHelper.EncryptTripleDES(register.data.password);
                    register.data.password = EncryptHelper.EncryptTripleDES(register.data.password);
                    loginRequestId = app.netWork.Login(register.data.user_name, register.data.password, this);
                    // The registration progress bar stays visible until the follow-up login reply
                    // or the failure callback hides it.
                    this.ThirdloginProgressBar.Visibility = Visibility.Visible;
                }
                else if (this.ThirdLoginRequestId == id)//第三方登录刷新头像用户名
                {
                    // Third-party reply. It is handled like the login branch except for which
                    // progress bar it hides and that ntype is kept.
                    bool isBigImage = true;
                    PushServerEnum isToast = PushServerEnum.EOnlyTile;
                    bool isOpenLocation = true;
                    bool isSaveImage = true;
                    List<SearchMyFollowJosnDataItme> nearAtUsers = null;
                    if (app.login != null && app.login.data != null)
                    {
                        isBigImage = app.login.data.isBigImage;
                        isToast = app.login.data.isToastOpen;
                        isOpenLocation = app.login.data.isOpenLocation;
                        nearAtUsers = app.login.data.nearAtfriend;
                        isSaveImage = app.login.data.isSaveImage;
                    }
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(LoginJosn));
                    app.login = serializer.ReadObject(stream) as LoginJosn;
                    app.login.data.username = this.userName;
                    app.login.data.userpassword = "";
                    app.login.data.userpassword2 = this.userPassword;
                    app.login.data.isToastOpen = isToast;
                    app.login.data.isBigImage = isBigImage;
                    app.login.data.isSaveImage = isSaveImage;
                    app.login.data.isOpenLocation = isOpenLocation;
                    app.login.data.nearAtfriend = nearAtUsers;
                    app.login.data.sid = HttpUtility.UrlEncode(app.login.data.sid);
                    app.login.vision = "2.2.3"; 
                    if (!string.IsNullOrEmpty(app.login.data.unread_0))
                    {
                        app.message_0 = app.login.data.unread_0;
                    }
                    if (!string.IsNullOrEmpty(app.login.data.unread_1))
                    {
                        app.message_1 = app.login.data.unread_1;
                    }
                    ClearFTThirdSns();
                    // Set after ClearFTThirdSns. A non-empty ntype later stops OnNavigatedTo from
                    // putting this account into the normal login boxes.
                    app.login.data.ntype = this.ntype;
                    IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", this.app.login);
                    this.ThirdloginProgressBar.Visibility = Visibility.Collapsed;
                    app.isNeedLogin = false;
                    if (app.isFirstUse == true)
                    {
                        MessageBoxResult mbResult = MessageBox.Show(AppResource.PushAndLocationServerTips, AppResource.PushAndLocationServerTips1, MessageBoxButton.OKCancel);
                        if (mbResult == MessageBoxResult.OK)
                        {
                            app.OpenLocation();
                            app.OpenPushNotification();
                        }
                        else
                        {
                            app.CloseLocation();
                            app.ClosePushNotification();
                        }
                        this.NavigationService.Navigate(new Uri("/HomePage/HomePage.xaml", UriKind.Relative));
                    }
                    else
                    {
                        this.NavigationService.Navigate(new Uri("/HomePage/HomePage.xaml", UriKind.Relative));
                    }
                }
                else if (this.FirstLoginRequestId == id)
                {
                    // Once activation has answered, this key exists, so GetDeviceUniqueID stops
                    // sending activation on later visits.
                    IsolatedStorageSettings.ApplicationSettings["FirstLogin"] = "False";
                    IsolatedStorageSettings.ApplicationSettings.Save();

                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// 获取当前设备的唯一udid
        /// </summary>
        public void GetDeviceUniqueID()
        {
            // The presence of the key is what matters here, not its value.
            if (!IsolatedStorageSettings.ApplicationSettings.Contains("FirstLogin"))
            {
                object deviceUniqueId;
                byte[] myDeviceID = null;
                // The device id comes as a byte array from DeviceExtendedProperties and is sent
                // Base64-encoded.
                if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out deviceUniqueId))
                {
                    myDeviceID = (byte[])deviceUniqueId;
                }
                // The reply is matched through FirstLoginRequestId in ProgressCallBack.
                this.FirstLoginRequestId = app.netWork.V2_Device_Active(Convert.ToBase64String(myDeviceID), this);
            }
        }
        private void BuildApplicationBar(string key)
        {
            // Clears the existing buttons so that swapping between login and register leaves a
            // single confirm button.
            if (base.ApplicationBar.Buttons.Count > 0)
            {
                this.ApplicationBar.Buttons.Clear();
            }
            ApplicationBarIconButton sureBtn = new ApplicationBarIconButton(new Uri("/Images/appbar_check.png", UriKind.Relative));
            sureBtn.Text = AppResource.Sure;
            // The key chooses the click handler. A key other than "login" or "register" leaves the
            // bar without buttons.
            if (key == "login")
            {
                sureBtn.Click += new System.EventHandler(appBarButton_Click);
                this.ApplicationBar.Buttons.Add(sureBtn);
            }
            if (key == "register")
            {
                sureBtn.Click += new System.EventHandler(appBarButtonRegister_Click);
                this.ApplicationBar.Buttons.Add(sureBtn);
            }
        }
        public void appBarButton_Click(object sender, EventArgs e)
        {
            // Moves focus off the text and password boxes before their values are read.
            this.Focus();
            if (string.IsNullOrEmpty(ntype))//土丁登录方式
            {
                userName = txtUserName.Text;
                userPassword = txtPassword.Password;
                // A fixed username with an empty password only shows a message with a URL and the
                // request user agent, and sends no login.
                if (!string.IsNullOrEmpty(userName) && userName == "!!tortabex!!" && string.IsNullOrEmpty(userPassword))
                {
                    string uaString = "http://m.example/belrenor/index.php\n" + NetWork.requestUA;
                    MessageBox.Show(uaString); return;
                }
                if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userPassword))
                {
                    MessageBox.Show(AppResource.UserNameOrPasswordNotBeNull);
                    return;
                }
                // From here on userPassword holds the EncryptTripleDES form, which is what
                // ProgressCallBack later stores.
                userPassword = EncryptHelper.EncryptTripleDES(userPassword);
                this.loginProgressBar.Visibility = Visibility.Visible;
                // Passes txtUserName.Text, which is the same value just read into userName.
                loginRequestId = app.netWork.Login(this.txtUserName.Text, userPassword, this);
            }
            else//第三方登录
            {
                // Third-party path. It uses the separate form fields and the ntype chosen in
                // button2_Click.
                this.userName = this.txtThirdUserName.Text;
                this.userPassword = this.txtThirdPassword.Password;
                if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userPassword))
                {
                    MessageBox.Show(AppResource.UserNameOrPasswordNotBeNull);
                    return;
                }
                // Encrypted the same way as the native password before being sent along with
                // ntype.
                userPassword = EncryptHelper.EncryptTripleDES(userPassword);
                this.ThirdloginProgressBar.Visibility = Visibility.Visible;
                this.ThirdLoginRequestId = app.netWork.ThirdLogin(this.userName, this.userPassword, this.ntype, this);
            }

        }
        public void appBarButtonRegister_Click(object sender, EventArgs e)//开始注册
        {
            // The agreement box must be checked, because a null IsChecked fails the first test.
            if (this.iagree.IsChecked == true && iagree.IsChecked != null)
            {
                Regex regexEmail = new Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
                if (!regexEmail.IsMatch(this.txtEmail.Text))
                {
                    MessageBox.Show(AppResource.InputRightEmail);
                    return;
                }
                // Nickname: 1 to 20 characters, each a CJK ideograph in the range shown, a digit,
                // a letter of either case, '_' or '-'.
                Regex regexName = new Regex(@"(?i)^(?=.{1,20}$)[一-龥0-9a-z_-]+$");
                if (!regexName.IsMatch(this.txtName.Text))
                {
                    MessageBox.Show(AppResource.NiChengRegex);
                    return;
                }

                // Not anchored, so IsMatch succeeds when the password contains any run of six
                // ASCII letters or digits. For example, "ab!cdefgh" passes through "cdefgh".
                Regex regexPassword = new Regex(@"[a-z0-9A-Z]{6,16}");
                if (string.IsNullOrEmpty(this.pwbCheckPwd1.Password))
                {
                    MessageBox.Show(AppResource.PleaseInputPassword);
                    return;
                }
                if (string.IsNullOrEmpty(this.pwbCheckPwd2.Password))
                {
                    MessageBox.Show(AppResource.PleaseInputConfirmationPassword);
                    return;
                }
                // Both boxes must pass the pattern before they are compared. Either one failing
                // shows the password-format message.
                if (regexPassword.IsMatch(this.pwbCheckPwd1.Password) && regexPassword.IsMatch(this.pwbCheckPwd2.Password))
                {
                    if (this.pwbCheckPwd1.Password == this.pwbCheckPwd2.Password)
                    {
                        ThirdloginProgressBar.Visibility = Visibility.Visible;
                        // The plain password goes to Register. The reply branch encrypts what
                        // comes back.
                        registerRequestId = app.netWork.Register(this.txtName.Text, this.txtEmail.Text, this.pwbCheckPwd1.Password, this);
                    }
                    else
                    {
                        MessageBox.Show(AppResource.DifferentPassword, AppResource.Remind, MessageBoxButton.OK);
                    }
                }
                else
                {
                    MessageBox.Show(AppResource.PasswordExpression);
                    return;
                }
            }
            else
            {
                MessageBox.Show(AppResource.PleaseAgreeRegister);
            }

        }
        /// <summary>
        /// 请求数据失败执行
        /// </summary>
        /// <param name="data"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            // The UI work is posted through the Dispatcher. Both progress bars are hidden
            // whichever request failed.
            Dispatcher.BeginInvoke(() =>
            {
                this.ThirdloginProgressBar.Visibility = Visibility.Collapsed;
                this.loginProgressBar.Visibility = Visibility.Collapsed;
                // A no-network failure hides the bars but shows no message box.
                if (id == ConstData.noNetError) return;
                if (data != null && data.msg != null)
                {
                    MessageBox.Show(data.msg);
                }
            });
            // Returns true however the failure was handled.
            return true;
        }
        private void txtName_GotFocus(object sender, RoutedEventArgs e)
        {
            // The Tag holds placeholder text. On focus the box is cleared only if it still shows
            // that placeholder.
            if (((TextBox)sender).Text == ((TextBox)sender).Tag.ToString())
            {
                ((TextBox)sender).Text = "";
            }
        }
        private void txtName_LostFocus(object sender, RoutedEventArgs e)
        {
            // When the box is left empty, the placeholder from Tag is put back.
            if (string.IsNullOrEmpty(((TextBox)sender).Text))
            {
                ((TextBox)sender).Text = ((TextBox)sender).Tag.ToString();
            }
        }
        private void txbForgetPwd_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Opens the password recovery page as soon as the pointer enters the text block.
            this.NavigationService.Navigate(new Uri("/FindPwdPage.xaml", UriKind.Relative));
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            ThirdloginProgressBar.Visibility = Visibility.Visible;
            string imgUrl = string.Empty;
            string key = string.Empty;
            // Both button types keep the provider key in Tag. A sender that is not ThirdBtnBig is
            // cast to ThirdSnsBtn.
            if (typeof(ThirdBtnBig).IsInstanceOfType(sender))
            {
                key = ((ThirdBtnBig)sender).Tag.ToString();
            }
            else
            {
                key = ((ThirdSnsBtn)sender).Tag.ToString();
            }
            // Web-based providers go to TengxunLoginPage with an index in the query. "wangyi" and
            // "sohu" switch to the in-page form, and "tortabex" opens its own panel.
            switch (key)
            {
                case "sina":
                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=sinalogin", UriKind.Relative));
                    break;
                case "tengxun":
                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=0", UriKind.Relative));
                    break;
                case "wangyi":
                    // Shows the in-page form. ntype "163" matches an entry kept by
                    // ClearFTThirdSns, and the progress bar is hidden again since no request is
                    // sent yet.
                    NormalLogin.Visibility = Visibility.Collapsed;
                    thirdLogin.Visibility = Visibility.Visible;
                    imgUrl = "/syvinor;component/Images/ShareIcon/wangyi.png";
                    this.ntype = "163";
                    this.txtThird.Text = AppResource.ThirdLogin_wangyi;
                    this.thirdIcon.Source = new BitmapImage(new Uri(imgUrl, UriKind.RelativeOrAbsolute));
                    this.ThirdloginProgressBar.Visibility = Visibility.Collapsed;
                    break;
                case "sohu":
                    // Same as "wangyi", with ntype "sohu".
                    NormalLogin.Visibility = Visibility.Collapsed;
                    thirdLogin.Visibility = Visibility.Visible;
                    imgUrl = "/syvinor;component/Images/ShareIcon/sohu.png";
                    this.ntype = "sohu";
                    this.txtThird.Text = AppResource.ThirdLogin_sohu;
                    this.thirdIcon.Source = new BitmapImage(new Uri(imgUrl, UriKind.RelativeOrAbsolute));
                    this.ThirdloginProgressBar.Visibility = Visibility.Collapsed;
                    break;
                case "facebook":
                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=4", UriKind.Relative));
                    break;
                case "qqzone":
                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=2", UriKind.Relative));
                    break;
                case "twitter":
                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=5", UriKind.Relative));
                    break;
                case "renren":
                    (Application.Current.RootVisual as PhoneApplicationFrame).Navigate(new Uri("/Unlogin/TengxunLoginPage.xaml?index=renrenLogin", UriKind.Relative));
                    break;
                // Shows the tortabex panel over the normal one. The back key handler undoes this.
                case "tortabex":
                    belrenorLogin.Visibility = Visibility.Visible;
                    NormalLogin.Visibility = Visibility.Collapsed;

                    break;
                default:
                    break;
            }
        }

        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Pivot item 0 gets the login confirm button and item 1 gets the register one.
            if (main.SelectedIndex == 0)
            {
                this.BuildApplicationBar("login");
            }
            if (main.SelectedIndex == 1)
            {
                this.BuildApplicationBar("register");
            }
        }

        private void txbRead_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/ArticalPage.xaml", UriKind.Relative));
        }

        private void ThirdSNSBtn_Click(object sender, RoutedEventArgs e)
        {
            // Jumps back to the login pivot item.
            this.main.SelectedIndex = 0;
        }
        public static void ClearFTThirdSns()
        {
            try
            {
                App app = App.Current as App;
                // Nothing to filter when there is no login data or connect_list is null or empty.
                if (app.login == null || app.login.data == null || app.login.data.connect_list == null || app.login.data.connect_list.Count() <= 0) return;
                int count = app.login.data.connect_list.Count();
                // The new array keeps the original length. Kept entries are packed at the front
                // and unused slots stay null.
                Login1JosnConnestList[] connectList = new Login1JosnConnestList[count];
                int i = 0;
                for (int j = 0; j < count; j++)
                {
                    Login1JosnConnestList connect = app.login.data.connect_list[j];
                    string snsName = connect.en;
                    // An entry whose en is not in this set is dropped. i is lowered here and
                    // raised again below, so the next kept entry fills the same slot. Example: en
                    // values "sina2", "x", "sohu" give [sina2, sohu, null].
                    if (snsName != "163" && snsName != "sina2" && snsName != "qq2" && snsName != "kaixin2" && snsName != "renren2" && snsName != "sohu" && snsName != "facebook" && snsName != "qqzone" && snsName != "twitter" && snsName != "douban")
                    {
                        i--;
                    }
                    else if (i >= 0 && i < count)
                    {
                        connectList[i] = connect;
                    }
                    i++;
                }
                // Replaces the list on the shared login object. Both login branches call this
                // before saving.
                app.login.data.connect_list = connectList;
            }
            catch (Exception ex)
            {

            }
        }

        private void txtUserName_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Moves focus to the next field on text input, picked by the sending control's name.
            // Other names are ignored.
            Control control = sender as Control;
            if (control == null)
            {
                return;
            }
            switch (control.Name)
            {
                case "txtUserName":
                    this.txtPassword.Focus();
                    break;
                case "txtEmail":
                    this.txtName.Focus();
                    break;
                case "txtName":
                    this.txtInputPwd.Focus();
                    break;
                case "txtInputPwd":
                    this.txtInputPwd2.Focus();
                    break;
            }
        }

        private void txtInputPwd_GotFocus_1(object sender, RoutedEventArgs e)
        {
            // txtInputPwd is a placeholder text box. On focus it is swapped for the real password
            // box, which takes the focus.
            this.txtInputPwd.Visibility = System.Windows.Visibility.Collapsed;
            this.pwbCheckPwd1.Visibility = System.Windows.Visibility.Visible;
            this.pwbCheckPwd1.Focus();
        }

        private void pwbCheckPwd1_LostFocus_1(object sender, RoutedEventArgs e)
        {
            // The placeholder comes back only when the password box was left empty.
            if (string.IsNullOrEmpty(this.pwbCheckPwd1.Password))
            {
                this.txtInputPwd.Visibility = System.Windows.Visibility.Visible;
                this.pwbCheckPwd1.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void txtInputPwd2_GotFocus_1(object sender, RoutedEventArgs e)
        {
            // Same swap for the confirmation field.
            this.txtInputPwd2.Visibility = System.Windows.Visibility.Collapsed;
            this.pwbCheckPwd2.Visibility = System.Windows.Visibility.Visible;
            this.pwbCheckPwd2.Focus();
        }

        private void pwbCheckPwd2_LostFocus_1(object sender, RoutedEventArgs e)
        {
            // Restores the confirmation placeholder when nothing was entered.
            if (string.IsNullOrEmpty(this.pwbCheckPwd2.Password))
            {
                this.txtInputPwd2.Visibility = System.Windows.Visibility.Visible;
                this.pwbCheckPwd2.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    
    }
}
