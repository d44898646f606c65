/*
 * Sets up app-wide state when the application object is constructed. It gives the shared NetWork
 * and BelrenorPush objects a back-reference to this instance, overwrites default brush colours
 * from a theme dictionary, builds the root frame and applies the saved or resource-defined
 * language. On launch it loads the stored LoginJosn, normalises its password fields, sets the
 * first-use and verified flags, and may start location tracking. Activation and deactivation move
 * that same login object through the phone's transient State dictionary, and navigation to
 * MainPage is redirected according to isVerify and isNeedLogin. Push, location and login helpers
 * persist their changes by saving login under the "LoginInfo" key.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections;
using System.Linq;
using System.IO;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using syvinor.Network;
using System.Device.Location;
using System.Collections.Generic;
using syvinor.Misc;
using syvinor.Person;
using Microsoft.Xna.Framework.Audio;
using System.Windows.Media;

namespace syvinor
{
    public partial class App : Application
    {
        /// <summary>
        /// Exposed to other classes in the assembly; nothing in this class reads it.
        /// </summary>
        internal const string Id = "YOUR_SERVICE_APP_ID";   // 嗡嗡平台应用标识
        /// <summary>
        /// Key used only for the transient PhoneApplicationService State across deactivation,
        /// separate from the "LoginInfo" isolated-storage key used for persistence.
        /// </summary>
        private const string LoginData = "LoginData";

        public App()
        {
            // netWork already exists here because field initialisers run before the constructor
            // body.
            netWork.app = this;
            tudingpush = new BelrenorPush();
            tudingpush.app = this;

            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            //调用方法修改主题颜色
            MergeCustomColors();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
                // Memory diagnostics start only when a debugger is attached, alongside the frame
                // rate counter.
                MemoryHelper.MemoryDiagnosticsHelper.Start(true);
            }
            InitializeComponent();

            // Standard Silverlight initialization
            InitializePhoneApplication();

            // Runs after InitializeComponent and InitializePhoneApplication, so application
            // resources and RootFrame already exist when the language is applied.
            InitializeLanguage();
        }

        /// <summary>
        /// A non-empty saved "language" setting wins: it becomes the resource culture, the current
        /// culture and the UI culture. With no saved setting, the culture is left unchanged and
        /// isEnglish comes from the AaLanguage resource being exactly "english". An exception, such
        /// as an invalid culture name passed to CultureInfo, is only written to debug output. It
        /// also skips the microphone and media hooks and the netWork language call that follow it.
        /// </summary>
        public void InitializeLanguage()
        {
            try
            {
                // An empty string is the default, so a missing setting takes the else branch.
                string language = AppSettingHelper.GetValueOrDefault<string>("language", "");
                if (language != "")
                {
                    CultureInfo ci = new CultureInfo(language);
                    AppResource.Culture = ci;

                    // Only the exact value "en-US" counts as English. For example, a saved "en-GB"
                    // still sets that culture but leaves isEnglish false.
                    if (language == "en-US")
                    {
                        isEnglish = true;
                    }
                    else
                    {
                        isEnglish = false;
                    }
                    Thread.CurrentThread.CurrentCulture = ci;
                    Thread.CurrentThread.CurrentUICulture = ci;
                }
                else
                {
                    // 初始化语言
                    string aaLanguage = syvinor.AppResource.AaLanguage;
                    if (aaLanguage == "english")
                    {
                        isEnglish = true;
                    }
                    else
                    {
                        isEnglish = false;
                    }
                }

                // 录音播放
                _microphone.BufferReady += new EventHandler<EventArgs>(Microphone_BufferReady);
                // App的MediaStateChanged回调
                Microsoft.Xna.Framework.Media.MediaPlayer.MediaStateChanged += new EventHandler<EventArgs>(MediaPlayer_MediaStateChanged);
                // Tracks stop instead of looping, so MediaStateChanged reaches Stopped and
                // MediaPlayer_MediaStateChanged can restore the play icon.
                Microsoft.Xna.Framework.Media.MediaPlayer.IsRepeating = false;

                // Reached only when nothing above threw; netWork then uses the same language flag
                // as the UI.
                netWork.SetENLanguage(isEnglish);
            }
            catch (Exception e)
            {
                Debug.WriteLine("InitializeLanguage:" + e.ToString());
            }
        }


        #region 皮肤格式
        //加载Dictionary1 - 皮肤：灰黑
        private void LoadPinkTheme()
        {
            //如果已加载，进行清除
            var md = this.Resources.MergedDictionaries;
            // Clearing first keeps a single theme dictionary merged, so switching between pink and
            // default replaces the theme instead of stacking one on the other.
            md.Clear();
            string url = string.Format("/syvinor;component/Theme/AddThemeResources_pink.xaml");
            ResourceDictionary dict = new ResourceDictionary() { Source = new Uri(url, UriKind.Relative) };
            md.Add(dict);
        }

        //加载Dictionary2 - 皮肤：默认黑
        private void LoadDefaultTheme()
        {
            //如果已加载，进行清除
            var md = this.Resources.MergedDictionaries;
            md.Clear();
            string url = string.Format("/syvinor;component/Theme/AddThemeResources.xaml");
            ResourceDictionary dict = new ResourceDictionary() { Source = new Uri(url, UriKind.Relative) };
            md.Add(dict);
        }

        //合并配色
        /// <summary>
        /// 主题设置
        /// 
        /// 用自定义配色中的画刷颜色覆盖应用资源中同名画刷的颜色
        /// </summary>
        private void MergeCustomColors()
        {
            // The custom dictionary is loaded through a wrapper, and only the entries of its first
            // merged dictionary are walked.
            ResourceDictionary customRd = new ResourceDictionary();
            string url = string.Format("/syvinor;component/Theme/ThemeResources.xaml");
            ResourceDictionary dict = new ResourceDictionary() { Source = new Uri(url, UriKind.Relative) };
            customRd.MergedDictionaries.Add(dict);

            ResourceDictionary appResources = Application.Current.Resources;
            foreach (DictionaryEntry item in customRd.MergedDictionaries[0])
            {
                SolidColorBrush customBrush = item.Value as SolidColorBrush;
                // Looks up the same key in the application resources. Entries that are not a
                // SolidColorBrush on either side are skipped.
                SolidColorBrush defaultBrush = appResources[item.Key] as SolidColorBrush;

                // Changing Color on the existing brush instance, instead of replacing the resource
                // entry, affects every element that already uses that brush.
                if (defaultBrush != null && customBrush != null)
                {
                    // Update the existing SolidColorBrush Color value
                    defaultBrush.Color = customBrush.Color;
                }
            }
        }        
        #endregion


        // 应用程序启动的时候会触发Launching。
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Restores the persisted login and derives flags from it. isFirstUse is false only
            // when data exists and the stored vision equals the literal version string checked
            // below. isVerify becomes true when id is set and rsp is "1", and is cleared again if
            // neither password field holds a value. Any exception resets login, isVerify and
            // isFirstUse to logged-out defaults. InitializeGeo runs on both paths.
            try
            {
                // A null result skips everything below except InitializeGeo, leaving isVerify
                // false and isFirstUse at its initial true.
                login = IsolatedStorageHelper.GetObject<LoginJosn>("LoginInfo");
                if (login != null)
                {
                    // 下次启动程序时再进行赋值，加载图片顺序时也不会出问题
                    Misc.NetDownLoadImg.imageNum = login.imageNum;
                    // 升版
                    if (login.data != null && login.vision == "2.2.3")
                    {
                        isFirstUse = false;
                    }
                    else
                    {
                        isFirstUse = true;
                    }
                    if (login.id != null && login.rsp == "1")
                    {
                        isVerify = true;
                        // Worked cases: userpassword "abc" with userpassword2 empty gives an
                        // encrypted "abc" in userpassword2 and an empty userpassword, and isVerify
                        // stays true. Both fields empty sets both to "" and clears isVerify. Both
                        // fields filled keeps userpassword2 and empties userpassword.
                        if (string.IsNullOrEmpty(login.data.userpassword) && string.IsNullOrEmpty(login.data.userpassword2))
                        {
                            login.data.userpassword2 = string.Empty;
                            login.data.userpassword = string.Empty;
                            isVerify = false;
                        }
                        else if (!string.IsNullOrEmpty(login.data.userpassword) && string.IsNullOrEmpty(login.data.userpassword2))
                        {
                            // 只有userpassword里面有值，加密后存入userpassword2里面
                            login.data.userpassword2 = EncryptHelper.EncryptTripleDES(login.data.userpassword);
                            login.data.userpassword = string.Empty;
                        }
                        else if (!string.IsNullOrEmpty(login.data.userpassword))
                        {
                            // In this verified branch, userpassword always ends up empty. The
                            // change is held in memory only until login is next saved.
                            login.data.userpassword = string.Empty;
                        }
                    }
                }
                InitializeGeo();
            }
            catch (Exception)
            {
                // Any failure falls back to a logged-out, first-use state.
                login = null;
                isVerify = false;
                isFirstUse = true;
                InitializeGeo();
            }
        }

        /// <summary>
        /// 当应用程序切换到前台运行的时候会触发Activated；
        /// 还有，当应用程序第一次启动时(Launching被触发后),Activated也会被触发。
        ///或者Deactived后再次回到运行中，也会触发Activated。
        ///在App_Activated中读取之前通过App_Deactive 保存下来的数据。
        ///当程序关闭的时候会触发Closing；
        ///当程序双击后台按键关闭的时候，会触发Deactivated。
        ///在Application_Deactivated中保存全局变量。
        /// </summary>
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Resets the play icon and clears PlayMedia.previousUri before login is restored.
            ChangeMediaState();
            Misc.PlayMedia.previousUri = string.Empty;

            // Ensure that the login data is restored.
            if (PhoneApplicationService.Current.State.ContainsKey(LoginData))
            {
                // When State lacks the key, login is left as it is.
                login = PhoneApplicationService.Current.State[LoginData] as LoginJosn;
                // Re-links netWork to this instance together with the restored login.
                netWork.app = this;
            }
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Ensure that required application state is persisted here.
            if (PhoneApplicationService.Current.State.ContainsKey(LoginData))
            {
                // Removing first is required because Add throws if the key is already present, for
                // example after an earlier deactivation. A null login is stored as null.
                PhoneApplicationService.Current.State.Remove(LoginData);
            }
            PhoneApplicationService.Current.State.Add(LoginData, login);

        }

        // 当应用程序即将关闭的时候调用
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        /// <summary>
        /// Guards InitializePhoneApplication so the frame and its handlers are created at most
        /// once.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // A navigation has failed; break into the debugger
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Without a debugger, a failed navigation is ignored here.
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Marker exception thrown by Quit2. Application_UnhandledException returns before setting
        /// Handled for it, so it stays unhandled and ends the app.
        /// </summary>
        class QuitException : System.Exception
        {
            public QuitException()
            {
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Only QuitException is left unhandled. Every other exception is marked handled below.
            if (e.ExceptionObject is QuitException)
            {
                return;
            }

            e.Handled = true;
            // These two exception types are swallowed without a message or a log.
            if (e.ExceptionObject is NotSupportedException || e.ExceptionObject is ObjectDisposedException)
            {
                return;
            }

            // The message box and the error log go through the UI dispatcher. The log sends the
            // full exception text with code "0".
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                MessageBox.Show(AppResource.SelfException);
                // 发送异常日志
                netWork.SendErrorLog("0", e.ExceptionObject.ToString(), null);
            });

        }

        #region 应用栏设置
        private void ApplicationBarAbout_Click(object sender, EventArgs e)
        {
            // 跳转到关于界面
            PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            // The About, Help and Message handlers all open the same page.
            rootFrame.Navigate(new Uri("/Message/MessageDefault.xaml", UriKind.Relative));
        }

        private void ApplicationBarIconCamera_Click(object sender, EventArgs e)
        {
            PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri("/Camera/CameraDefault.xaml", UriKind.Relative));
        }

        private void ApplicationBarHelp_Click(object sender, EventArgs e)
        {
            PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri("/Message/MessageDefault.xaml", UriKind.Relative));
        }

        private void ApplicationBarIconMessage_Click(object sender, EventArgs e)
        {
            PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri("/Message/MessageDefault.xaml", UriKind.Relative));
        }        
        #endregion

        #region 进程管理
        /// <summary>
        /// Stores the current static NetDownLoadImg.imageNum in login and saves it;
        /// Application_Launching copies it back on the next start. This method does not end the
        /// app.
        /// </summary>
        public void Quit()
        {
            if (login != null )
            {
                login.imageNum = Misc.NetDownLoadImg.imageNum;
                IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", login);
            }
        }

        /// <summary>
        /// Saves login without refreshing imageNum, then throws QuitException so the app
        /// terminates. Code after a Quit2 call never runs.
        /// </summary>
        public void Quit2()
        {
            if (login != null)
            {

                IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", login);
            }
            throw new QuitException();
        }
        #endregion

        #region Phone application initialization
        // 避免在初始化期间抛出未经处理的异常，请不要重复添加此方法的内容。
        // 参阅 http://go.microsoft.com/fwlink/?LinkID=136549).
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // 创建框架，但不将其设置为 RootVisual；这允许
            // 使用初始化屏幕继续进行渲染
            RootFrame = new PhoneApplicationFrame();
            // CompleteInitializePhoneApplication runs after the first navigation completes. It
            // makes the frame the root visual and then unhooks itself.
            RootFrame.Navigated += new System.Windows.Navigation.NavigatedEventHandler(CompleteInitializePhoneApplication);

            // 处理导航失败
            RootFrame.NavigationFailed += new System.Windows.Navigation.NavigationFailedEventHandler(RootFrame_NavigationFailed);

            // 处理快速取消用户操作
            RootFrame.Navigating += new NavigatingCancelEventHandler(RootFrame_Navigating);

            phoneApplicationInitialized = true;
        }
        // 添加此函数，用于等待连接，防止一直刷新数据
        private void RootFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Unverified with isNeedLogin set: the request is cancelled and re-issued as MainPage
            // with an empty index query. isNeedLogin is cleared so the re-issued request, which
            // still contains MainPage.xaml, passes through instead of looping. Verified: any
            // MainPage request is cancelled and replaced by HomePage. Each replacement is queued
            // on the dispatcher so it starts after the current navigation has been cancelled.
            if (e.Uri.ToString().Contains("MainPage.xaml") && !isVerify && isNeedLogin)
            {
                e.Cancel = true;
                Uri uri = new Uri("/MainPage.xaml?index=", UriKind.Relative);

                this.RootFrame.Dispatcher.BeginInvoke(() =>
                {
                    this.RootFrame.Navigate(uri);
                });
                isNeedLogin = false;

            }
            if (e.Uri.ToString().Contains("MainPage.xaml") && isVerify)
            {
                e.Cancel = true;
                Uri uri = new Uri("/HomePage/HomePage.xaml", UriKind.Relative);
                this.RootFrame.Dispatcher.BeginInvoke(() =>
                {
                    this.RootFrame.Navigate(uri);
                });
                isVerify = true;
            }

        }

        // 请勿向此方法中添加任何初始化代码
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 设置根视觉效果以允许应用程序呈现
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 删除此处理程序，因为它已不再需要
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
        #endregion

        #region 推送管理
        /// <summary>
        /// 打开推送服务
        /// </summary>
        public void   OpenPushNotification()
        {
            // The three push methods follow the same order: record the mode in
            // login.data.isToastOpen, subscribe through tudingpush with that mode, then save
            // login. login and login.data must be non-null before any of them is called.
            login.data.isToastOpen = PushServerEnum.EOpenAllPush;
            tudingpush.SubscribeToNotifications(PushServerEnum.EOpenAllPush);
            IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", login);
        }

        /// <summary>
        /// 打开OnlyTile
        /// </summary>
        public void   OnlyTilePush()
        {
            login.data.isToastOpen = PushServerEnum.EOnlyTile;
            tudingpush.SubscribeToNotifications(PushServerEnum.EOnlyTile);
            IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", login);
        }

        /// <summary>
        /// 关闭推送服务
        /// </summary>
        public void ClosePushNotification()
        {
            login.data.isToastOpen = PushServerEnum.ECloseAllPush;
            tudingpush.SubscribeToNotifications(PushServerEnum.ECloseAllPush);            
            IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", login);

        }

        /// <summary>
        /// 更新Live Tile
        /// </summary>
        public void UpdataTile()
        {
            // First() takes the application's primary tile. Setting only Count to 0 clears the
            // badge number and leaves the other tile properties unchanged.
            ShellTile TileToFind = ShellTile.ActiveTiles.First();
            var data = new StandardTileData
            {
                Count = 0,
            };
            TileToFind.Update(data);
        }

        #endregion

        #region 订阅嗡嗡服务
        /// <summary>
        /// Assigned by other code. SubscribeToServices and processRawReceived both call it inside
        /// try blocks that swallow any exception, including one raised when it is unset.
        /// </summary>
        public IUpdateMessageCallback updatemessage;
        /// <summary>
        /// 订阅服务
        /// </summary>
        public void SubscribeToServices()
        {
            try
            {
                updatemessage.DoLogin();
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// 获取服务器发过来的数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        public void processRawReceived(object sender, Microsoft.Phone.Notification.HttpNotificationEventArgs e)
        {
            // Parsing runs on the calling thread and writes directly into the message_0 and
            // message_1 fields. UpdateMessage is then invoked on the UI dispatcher.
            ParseRAWPayload(e.Notification.Body, out message_0, out message_1);

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // FirstOrDefault yields null when no BelrenorUpdate element exists, and that
                // suppresses the callback.
                if (message_0 != null && message_1 != null)
                {
                    try
                    {
                        updatemessage.UpdateMessage();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            );

        }

        /// <summary>
        /// 将Raw数据解析成XDocument并取出消息
        /// </summary>
        /// <param name="body"></param>
        /// <param name="message_0"></param>
        /// <param name="message_1"></param>
        /// <remarks></remarks>
        public void ParseRAWPayload(Stream body, out string message_0, out string message_1)
        {
            // Only the first BelrenorUpdate element in document order is used. For example, a
            // BelrenorUpdate element with message_0 text 3 and message_1 text 1 yields "3" and
            // "1".
            XDocument xmlDoc;
            using (StreamReader reader = new StreamReader(body))
            {
                // .Replace('\0', ' ') 是为解析加入的，因为XDocument.Parse会解析失败
                xmlDoc = XDocument.Parse(reader.ReadToEnd().Replace('\0', ' '));
            }

            // 获取message_0的值
            message_0 = ((from c in xmlDoc.Descendants("BelrenorUpdate") select c.Element("message_0").Value).FirstOrDefault());
            message_1 = ((from c in xmlDoc.Descendants("BelrenorUpdate") select c.Element("message_1").Value).FirstOrDefault());
        }
        #endregion

        #region Geo处理
        /// <summary>
        /// Last reported coordinates. Both are 0 after CloseLocation or when a reading is NaN.
        /// </summary>
        public double lat;
        public double lon;
        GeoCoordinateWatcher geoWatcher;
        /// <summary>
        /// 打开Geo
        /// </summary>
        public void OpenLocation()
        {
            // Sets the flag, starts a new watcher and saves login. Each call creates a new watcher
            // with its own handlers. A MovementThreshold of 200 means PositionChanged fires only
            // after a move of about 200 metres from the last report.
            login.data.isOpenLocation = true;
            geoWatcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
            geoWatcher.MovementThreshold = 200;
            geoWatcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(geoWatcher_StatusChanged);
            geoWatcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(geoWatcher_PositionChanged);
            geoWatcher.Start();
            IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", login);
        }

        /// <summary>
        /// 关闭Geo
        /// </summary>
        public void CloseLocation()
        {
            // Stops the watcher if one was started, saves login and zeroes lat and lon, so readers
            // get 0 and not a stale position.
            login.data.isOpenLocation = false;
            if (geoWatcher != null)
            {
                geoWatcher.Stop();
            }
            IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", login);
            lat = 0;
            lon = 0;
        }
        /// <summary>
        /// 初始化Geo
        /// </summary>
        private void InitializeGeo()
        {
            try
            {
                // Location starts only when a saved login has isOpenLocation set. With no login,
                // no data or the flag off, the method returns without creating a watcher.
                if (login == null || login.data == null || !login.data.isOpenLocation)
                {
                    return;
                }
                if (login.data.isOpenLocation == true)
                {
                    OpenLocation();
                }
                else
                {
                    CloseLocation();
                }
            }
            catch (Exception e)
            {
                    OpenLocation();
                    Debug.WriteLine("InitializeGeo:" + e.ToString());
            }
        }
        void geoWatcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> args)
        {
            // A GeoCoordinate reports NaN for an unknown latitude or longitude. Mapping NaN to 0
            // keeps lat and lon numeric.
            lat = args.Position.Location.Latitude;
            lon = args.Position.Location.Longitude;
            if (Double.IsNaN(lat))
            {
                lat = 0;
            }
            if (Double.IsNaN(lon))
            {
                lon = 0;
            }
        }

        void geoWatcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            // No case changes any state; every status simply breaks.
            switch (e.Status)
            {
                case GeoPositionStatus.Disabled:
                    break;
                //通知应用程序定位硬件正在初始化
                case GeoPositionStatus.Initializing:
                    break;
                case GeoPositionStatus.NoData:
                    break;
                //表示定位硬件已准备好使用  
                case GeoPositionStatus.Ready:
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 判断是否已登录
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool JudgeIsLogined()
        {
            // Counts as logged out when there is no login, or when login.data exists with an empty
            // userpassword2. A login whose data is null counts as logged in. When logged out, it
            // shows the NotLogin prompt, navigates only on OK, and returns false in both cases.
            if (login == null || (login != null && login.data != null && string.IsNullOrEmpty(login.data.userpassword2)))
            {
                MessageBoxResult mr = MessageBox.Show(AppResource.NotLogin, "", MessageBoxButton.OKCancel);
                if (mr == MessageBoxResult.OK)
                {
                    // RootFrame_Navigating sees this request and redirects it to HomePage if
                    // isVerify is true.
                    this.RootFrame.Navigate(new Uri("/MainPage.xaml?index=", UriKind.Relative));
                }
                return false;
            }
            return true;
        }

        // 麦克风事件
        public string Action_Chain = string.Empty;

        // 录音处理
        public Microphone _microphone = Microphone.Default;
        /// <summary>
        /// Must be assigned before recording starts, because Microphone_BufferReady writes into it.
        /// </summary>
        public System.IO.MemoryStream _stream;
        /// <summary>
        /// Image whose source ChangeMediaState resets to the play icon. While it is null,
        /// ChangeMediaState changes nothing.
        /// </summary>
        public System.Windows.Controls.Image imgMedia;
        /// <summary>
        /// 存储缓存数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Microphone_BufferReady(object sender, EventArgs e)
        {
            // Drains the microphone buffer in 1024-byte chunks until GetData returns 0, appending
            // each chunk to _stream. For example, 2500 buffered bytes arrive as 1024, 1024 and
            // 452.
            byte[] buffer = new byte[1024];
            int size = _microphone.GetData(buffer, 0, 1024);
            while (size > 0)
            {
                _stream.Write(buffer, 0, size);
                size = _microphone.GetData(buffer, 0, 1024);
            }
        }

        // App的MediaStateChanged回调，停止或暂停播放后由Play改变图片
        private void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
        {
            // Only Stopped and Paused reset the icon; other state changes leave it as it is.
            if (Microsoft.Xna.Framework.Media.MediaPlayer.State == Microsoft.Xna.Framework.Media.MediaState.Stopped || Microsoft.Xna.Framework.Media.MediaPlayer.State == Microsoft.Xna.Framework.Media.MediaState.Paused)
            {
                ChangeMediaState();
            }
        }


        // 改变播放状态
        private void ChangeMediaState()
        {
            // A new play-icon bitmap is built on each call. PlayMedia.notIsPlaying is set only
            // when imgMedia is registered.
            BitmapImage playImage = new BitmapImage();
            playImage.UriSource = new Uri("/syvinor;component/Images/media_play.png", UriKind.Relative); // 播放前的图片
            if (imgMedia != null)
            {
                imgMedia.Source = playImage;
                PlayMedia.notIsPlaying = true;
            }


        }

        // 缺省头像
        // 因为默认情况下64像素的图片消耗的内存是255552Byte（255KB），
        // 如果程序里创建十几个这样的Image对象，再加上其它消耗，
        // 程序很快就会超过15M内存的限制，造成FATAL ERROR - OUT OF MEMORY的现象。
        public BitmapImage headPictrue = new BitmapImage(new Uri("../Images/headPicture75.png", UriKind.Relative));
        public BitmapImage headBigPictrue = new BitmapImage(new Uri("../Images/morendatouxiang.jpg", UriKind.Relative));
        public BitmapImage picturePlaceImage = new BitmapImage(new Uri("../Images/me_at_place.png", UriKind.Relative));
        public BitmapImage mainPicture = new BitmapImage(new Uri("../Images/placefilled1.png", UriKind.Relative));

        /// <summary>
        /// Shared placeholder bitmaps, created once with the App instance and reused wherever they
        /// are referenced.
        /// </summary>
        public BitmapImage placefilled100 = new BitmapImage(new Uri("../Images/placefilled100.png", UriKind.Relative));
        public BitmapImage placefilled214 = new BitmapImage(new Uri("../Images/place214x100.png", UriKind.Relative));
        public BitmapImage placefilled442 = new BitmapImage(new Uri("../Images/place442x100.png", UriKind.Relative));
        /// <summary>
        /// Read and cleared by RootFrame_Navigating on the first MainPage request made while
        /// unverified.
        /// </summary>
        public bool isNeedLogin = true;

        //添加其他三种图片资源的缺省图片
        public BitmapImage people_malePicture = new BitmapImage(new Uri("/syvinor;component/Images/people_male.png", UriKind.Relative));
        public BitmapImage people_femalePicture = new BitmapImage(new Uri("/syvinor;component/Images/people_female.png", UriKind.Relative));
        public BitmapImage morePicture = new BitmapImage(new Uri("/syvinor;component/Images/morephoto.png", UriKind.Relative));


        // 全局变量
        #region
        // 全局变量
        public NetWork netWork = new NetWork();
        /// <summary>
        /// Four separate downloader instances. NetDownLoadImg.imageNum, used by
        /// Application_Launching and Quit, is accessed through the type, so all four share it.
        /// </summary>
        public NetDownLoadImg netImg = new NetDownLoadImg();
        public NetDownLoadImg netImg1 = new NetDownLoadImg();
        public NetDownLoadImg netImgSquareBig = new NetDownLoadImg();
        public NetDownLoadImg netImgSquareSmall = new NetDownLoadImg();
        /// <summary>
        /// Application_Launching clears it only for a stored login that has data and the matching
        /// version string.
        /// </summary>
        public bool isFirstUse = true;
        public bool isShowLocation = true;
        //录音：album = 非0为全段显示,否则为无
        public string is_album = "0";

        // 判断是否@了人
        public int TagsChoosedNum = 0;
        #endregion

        // 推送
        public BelrenorPush tudingpush;

        // 发送消息返回的消息
        public HaveNewMessageJson msgJson;
        public bool otherPersonisneedrefresh = false;
        // 登录
        public LoginJosn login;

        /// <summary>
        /// Overwritten by ParseRAWPayload with each push's text, or null when the element is
        /// absent.
        /// </summary>
        public string message_0 = "0"; // 消息数量
        public string message_1 = "0"; // 提醒数量
        public string atFriend;
        /// <summary>
        /// Set by Application_Launching. It decides whether RootFrame_Navigating sends MainPage
        /// requests to the login page or to HomePage.
        /// </summary>
        public bool isVerify = false;
        /// <summary>
        /// Set by InitializeLanguage and passed to netWork.SetENLanguage.
        /// </summary>
        public bool isEnglish = false;

        public bool isMediaImage = false;

        /// <summary>
        /// Created once in InitializePhoneApplication. It becomes RootVisual only after its first
        /// navigation completes.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }
    }
}
