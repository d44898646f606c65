/*
 * Runs the app's home page with three pivot tabs: a feed of events from followed users, a square
 * of twelve picture categories, and the signed-in user's own profile. Network replies come back
 * through ProgressCallBack, which tells them apart by comparing the callback id with the
 * request-id field saved when each request was sent, then deserializes the JSON and rebuilds the
 * matching tab. Image downloads arrive through ProgressImgCallback and are matched by image id in
 * the same way. On the first arrival Load either logs in again or shows the cached feed from
 * isolated storage and then refreshes it. Feed rows in fellowEventListItems are built index by
 * index from fellowEventList.data.data, and every tap handler relies on that after climbing the
 * visual tree to a ListBoxItem. A one-minute timer polls for unread counts, a one-second one-shot
 * timer starts the square's chained tile animations, and GotoLoginPage tears all of this down on
 * sign-out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using syvinor.Controls;
using syvinor.Ground;
using syvinor.Message;
using syvinor.Misc;
using syvinor.Misc.ClassDataModel;
using syvinor.Network;
using syvinor.Person;
using LazyListBox;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace syvinor.HomePage
{
    /// <summary>
    /// Implements four callback interfaces, so passing this to the network layer, the image loaders
    /// and the square controls routes their results back here: ProgressCallBack and
    /// ProgressCallBackFail take JSON replies, ProgressImgCallback takes downloaded bitmaps,
    /// UpdateMessage takes unread-count pushes and AnimateEnd hears that a tile animation finished.
    /// </summary>
    public class Homepage : PhoneApplicationPage, INetCallBack,
                            INetImgCallback, IUpdateMessageCallback,
                            IAnimateEnd
    {
        /// <summary>
        /// Shared session state lives on the App object rather than on the page: login data, the
        /// network and image loaders, unread counters, the action log and the placeholder bitmaps
        /// shown before downloads finish.
        /// </summary>
        private App app = Application.Current as App;
        /// <summary>
        /// Id returned by app.netWork.Login. ProgressCallBack compares each reply's id with this
        /// and the other request-id fields to decide how to parse the stream.
        /// </summary>
        private int loginRequestId;
        /// <summary>
        /// Id of the third-party login request. ProgressCallBackFail treats a failure with this id
        /// like a failed password login and signs the user out.
        /// </summary>
        private int thirdloginRequestId;
        /// <summary>
        /// This field and the three below describe the feed row whose More button was tapped last.
        /// MoreBtn_Click fills them, and the popup actions (report, delete, send message, save
        /// photo) read them afterwards.
        /// </summary>
        private string placeId;
        private string userId;
        private string placeUrl;
        private string displayName;
        /// <summary>
        /// Stays true until Load has run once without throwing. Later arrivals on the page skip the
        /// login, the back-stack clearing and the initial feed fetch.
        /// </summary>
        private bool isNeedLoaded;
        /// <summary>
        /// Guards against re-entry on the back key: while the exit confirmation box is showing, a
        /// further back press is cancelled instead of opening a second box.
        /// </summary>
        private bool isDoubleClick;
        private List<Image> pkgs = new List<Image>();
        private List<int> idPkgs = new List<int>();
        /// <summary>
        /// Holds the value of the jump query parameter from a notification. It is cleared when the
        /// user navigates away, so the redirect fires only once per arrival.
        /// </summary>
        private string jump = string.Empty;
        /// <summary>
        /// The indeterminate progress bar is built in the constructor. Its Visibility also serves
        /// as a busy flag: scroll handling and double-tap liking are ignored while it is visible.
        /// </summary>
        private ProgressBar bar;
        /// <summary>
        /// Static, so the lock in fellowEventstlist_ScrollingStateChanged is shared by every
        /// Homepage instance, not only by this one.
        /// </summary>
        static object lockObj = new object();
        /// <summary>
        /// Reused by the initial load, refresh, login, delete and report paths, so whichever of
        /// their replies arrives last replaces the whole feed.
        /// </summary>
        private int fellowEventRequestId;
        /// <summary>
        /// Id of the paging request made by EventListAddMore. Its reply is appended to the existing
        /// feed instead of replacing it.
        /// </summary>
        private int addFellowEventRequestId;
        private int delPicRequestId;
        /// <summary>
        /// Index into fellowEventList.data.data from which InitializeFelloEventList starts creating
        /// rows. It is 0 for a full rebuild, and the previous entry count when a page is appended.
        /// </summary>
        private int fellowEventOffset;
        private int reportRequestId;
        /// <summary>
        /// Extra rows added on the leading side when RefreshLoadMainImg loads pictures, and on both
        /// sides of the old window that it clears.
        /// </summary>
        private int errorDistanceItem = 2; //计数误差
        /// <summary>
        /// Position read by the parameterless GetScrollItemIndex. At its default of 0 the computed
        /// row index is -1.
        /// </summary>
        private double listScrollPosition;
        /// <summary>
        /// Rows on each side of the current index that keep their main picture once scrolling has
        /// stopped. scrollRollDistanceItem below is the wider window used while rolling.
        /// </summary>
        private int scrollStopDistanceItem = 3;
        private int scrollRollDistanceItem = 10;
        /// <summary>
        /// Divisor that turns a scroll position into a row count. GetScrollItemIndex shows a worked
        /// example.
        /// </summary>
        private double defaultScrollItemHigh = 0.95;
        /// <summary>
        /// Records whether the previous RefreshLoadMainImg call used the rolling window or the
        /// stopped one, so the next call knows how wide an old window it must clear.
        /// </summary>
        private LastTimeStatus lastTimeStatus;
        /// <summary>
        /// Bound rows shown in fellowEventstlist. Row i is built from fellowEventList.data.data[i],
        /// and the tap handlers map a container index back to server data through that
        /// correspondence.
        /// </summary>
        private ObservableCollection<hello.Misc.EventListItem> fellowEventListItems = new ObservableCollection<hello.Misc.EventListItem>();
        /// <summary>
        /// The parsed feed from the last full load plus any appended pages. It is also saved under
        /// FellowEventList, so a later start can show it before the network answers.
        /// </summary>
        private EventListJosn fellowEventList;
        /// <summary>
        /// Used by PersonBtn_Click to pick a new head photo. Its Completed handler is hooked once,
        /// in the constructor.
        /// </summary>
        private PhotoChooserTask photoChooserTask = new PhotoChooserTask();
        private int calendarRequestId;
        /// <summary>
        /// Profile data for the third tab. Setting it to null, as the delete path does, makes
        /// Panorama_SelectionChanged fetch it again the next time that tab is selected.
        /// </summary>
        private MyDetailJosn myDetailJosn;
        /// <summary>
        /// A new instance is created for every head-image upload in photoChooserTask_Completed.
        /// </summary>
        private NetUploadImg uploadImg;
        private int uploadImageRequestId;
        /// <summary>
        /// Shared by the two polling requests, the action-log upload and the unread-count check, so
        /// both replies are parsed as HaveNewMessageJson by one branch.
        /// </summary>
        private int disTimerRequestId;
        /// <summary>
        /// Sixty-second poll. It is started in the constructor and stopped either in GotoLoginPage
        /// or when distimer_Tick finds the session id empty.
        /// </summary>
        private DispatcherTimer distimer = new DispatcherTimer();
        /// <summary>
        /// Feed scroll offset as last passed to RefreshLoadMainImage. Only rows whose index is
        /// within 2 of it may show their real main picture.
        /// </summary>
        private double valueoffset = 0;
        /// <summary>
        /// Id of the square request; its reply fills placeSquareJosn.
        /// </summary>
        private int placeSquerRequestId;
        /// <summary>
        /// One-second delay timer. timer_Tick stops it before starting the square animations, so
        /// each Start produces exactly one ShowAnimate.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Square data for the second tab. It is null until fetched, and PlaceSuqareImageCallback
        /// returns false while it is null.
        /// </summary>
        private PlaceSquareJosn placeSquareJosn;
        /// <summary>
        /// True between ShowAnimate and the next StopAnimate. StopAnimate returns immediately when
        /// it is false, so calling it repeatedly costs nothing.
        /// </summary>
        private bool isPlaceSquareAnimate = false;
        /// <summary>
        /// Consent saved under AllowUploadImg, checked before the album picker opens.
        /// </summary>
        private bool isAllowUploadImg;
        /// <summary>
        /// This field and the others down to cancelReplyComment are bound to named XAML elements by
        /// InitializeComponent. They stay null until it runs.
        /// </summary>
        internal Storyboard Animation1;
        internal Grid LayoutRoot;
        internal TitlePictureControl TitleControl;
        internal StackPanel BodyPanel;
        internal Pivot HomePanorama;
        internal LazyListBox.LazyListBox fellowEventstlist;
        internal StackPanel noEventLists;
        internal ScrollViewer scroll1;
        internal StackPanel tudingsquare;
        /// <summary>
        /// The twelve square controls. PlaceSuqareImageCallback and InitializePlaceSuqare tie each
        /// one to a fixed index of placeSquareJosn.data.list, from tuijian at 0 to shenghuo at 11.
        /// </summary>
        internal ImageGroupControl298 suibiankankan;
        internal ImageGroupControl1 xingkezhan;
        internal ImageGroupControl1 fashion;
        internal ImageGroupControl1 chongwu;
        internal ImageGroupControl2 tuijian;
        internal ImageGroupControl1 remenpaike;
        internal ImageGroupControl298 meinv;
        internal ImageGroupControl2 renqi;
        internal ImageGroupControl1 jietou;
        internal ImageGroupControl1 feilin;
        internal ImageGroupControl298 shenghuo;
        internal ImageGroupControl1 fujindingyou;
        internal ScrollViewer MyDataScroll;
        internal PersonTitleControl pictureTitle;
        internal Image jiangshiImage;
        internal BelrenorTextPicturesBtn MyPlaceBtn;
        internal BelrenorSimpleBtn FellowBtn;
        internal BelrenorSimpleBtn FansBtn;
        internal BelrenorSimpleBtn VisitorBtn;
        internal Image priseImage2;
        /// <summary>
        /// Action popup for another user's picture (report, send message, save, cancel).
        /// ProgressPopupSelf below is the popup for the user's own picture (delete, save, cancel).
        /// </summary>
        internal Popup ProgressPopupOther;
        internal TextBlock report;
        internal TextBlock sendmsg;
        internal TextBlock savePhoto;
        internal TextBlock cancelOther;
        internal Popup ProgressPopupSelf;
        internal TextBlock delete;
        internal TextBlock savePhoto1;
        internal TextBlock cancelMe;
        /// <summary>
        /// Popup opened by the inline comment buttons. replyComment and visitHome carry their
        /// targets in Tag.
        /// </summary>
        internal Popup ppReplyComment;
        internal TextBlock replyComment;
        internal TextBlock visitHome;
        internal TextBlock cancelReplyComment;
        /// <summary>
        /// Makes InitializeComponent load the XAML only once.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Builds the page once. It binds the XAML, registers for unread-count pushes, prepares the
        /// progress bar and app bar, hooks the square controls' animation-end callbacks, sets up
        /// both timers and starts the one-minute poll.
        /// </summary>
        public Homepage()
        {
            // Must come first: every named control used below is null until the XAML has been
            // loaded.
            InitializeComponent();
            // Registers this page as the IUpdateMessageCallback target, so unread counts pushed
            // from elsewhere reach UpdateMessage.
            app.updatemessage = this;
            // Reads the consent that ApplicationBarIconFolder_Click saved on an earlier run.
            isAllowUploadImg = IsolatedStorageHelper.GetObject<bool>("AllowUploadImg");
            // Arms Load so it does its one-time work on the first OnNavigatedTo.
            isNeedLoaded = true;
            // The app bar comes from the page resources. BulidApplicationBar addresses its buttons
            // and menu items by position, so the order in that resource matters.
            ApplicationBar = (ApplicationBar)Resources["AppBar1"];

            // The shared PerformanceProgressBar style is required; without it, construction fails
            // with InvalidOperationException.
            Style style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (style == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            ProgressBar bar1 = new ProgressBar();
            bar1.IsIndeterminate = true;
            bar1.Style = style;
            bar = bar1;
            // Added as the last child of LayoutRoot, so it is drawn above the page content.
            LayoutRoot.Children.Add(bar);
            // The back key goes to Homepage_BackKeyPress, which closes popups first and otherwise
            // asks before quitting.
            BackKeyPress += new EventHandler<CancelEventArgs>(Homepage_BackKeyPress);

            // Localizes the labels and decides whether the pin-to-start menu entry is needed.
            BulidApplicationBar();
            photoChooserTask.Completed += photoChooserTask_Completed;
            // Only these nine controls are given this page as their animation-end target;
            // xingkezhan, fujindingyou and remenpaike are not registered here.
            renqi.SetAnimateEnd(this);
            fashion.SetAnimateEnd(this);
            chongwu.SetAnimateEnd(this);
            tuijian.SetAnimateEnd(this);
            meinv.SetAnimateEnd(this);
            shenghuo.SetAnimateEnd(this);
            jietou.SetAnimateEnd(this);
            feilin.SetAnimateEnd(this);
            suibiankankan.SetAnimateEnd(this);
            // Hooked once. Each later Start (on arrival, on a tab switch, after a square reload)
            // schedules a single ShowAnimate one second later.
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += timer_Tick;
            // Polling begins right away, before any login completes. distimer_Tick stops it once
            // it sees an empty session id.
            distimer.Interval = TimeSpan.FromSeconds(60);
            distimer.Tick += distimer_Tick;
            distimer.Start();
        }

        /// <summary>
        /// Every 60 seconds it stops polling if the user is signed out (empty sid). Otherwise it
        /// sends the accumulated action log if there is one, or else asks for unread counts.
        /// </summary>
        private void distimer_Tick(object sender, EventArgs e)
        {
            if (app.login.data.sid == string.Empty)
            {
                distimer.Stop();
                return;
            }
            // The action log gains one entry each time Load runs, and only a poll reply empties
            // it. A failed upload is therefore sent again, longer, on the next tick.
            if (!string.IsNullOrEmpty(app.Action_Chain))
            {
                // Sending the log takes the place of the unread check for this tick. Its reply is
                // still parsed as HaveNewMessageJson under disTimerRequestId.
                disTimerRequestId = app.netWork.UpLoadAction_Chain(app.Action_Chain, this);
            }
            else
            {
                disTimerRequestId = app.netWork.GetHaveNewMessage(this);
            }
        }

        /// <summary>
        /// Sets localized text on the four icon buttons, the menu, the page controls and the
        /// popups. It keeps the pin-to-start menu entry only while no start tile with id=0 in its
        /// URI exists. It runs from the constructor and on every OnNavigatedTo, so pinning the tile
        /// and coming back removes the entry. Any exception, such as an app bar with fewer items
        /// than are indexed, is swallowed and leaves the later labels unset.
        /// </summary>
        public void BulidApplicationBar()
        {
            try
            {
                // Icon buttons by position: refresh, camera, album and messages.
                var button = ((ApplicationBarIconButton)ApplicationBar.Buttons[0]);
                button.Text = AppResource.Refresh;
                button = ((ApplicationBarIconButton)ApplicationBar.Buttons[1]);
                button.Text = AppResource.Camera;
                button = ((ApplicationBarIconButton)ApplicationBar.Buttons[2]);
                button.Text = AppResource.ChoosePhoto;
                button = ((ApplicationBarIconButton)ApplicationBar.Buttons[3]);
                button.Text = AppResource.Message;
                // The tile created by ApplicationBarPutToStar_Click points to a URI containing
                // id=0. That is how it is recognised here and in GotoLoginPage.
                var shortCut = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("id=0"));
                if (shortCut == null)
                {
                    //如果没有，才创建
                    if (ApplicationBar.MenuItems.Count <= 8)
                    {
                        // The base menu is expected to hold eight items. With eight or fewer, the
                        // pin entry is inserted at index 0 and pushes the others down, giving the
                        // nine items labelled below.
                        var menuItem = new ApplicationBarMenuItem();
                        menuItem.Click += this.ApplicationBarPutToStar_Click;
                        menuItem.Text = AppResource.PutToStart;
                        ApplicationBar.MenuItems.Insert(0, menuItem);
                    }
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[0]).Text = AppResource.PutToStart;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[1]).Text = AppResource.Search;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[2]).Text = AppResource.SharingSettings;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[3]).Text = AppResource.GeneralSettings;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[4]).Text = AppResource.ApplyAddStar;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[5]).Text = AppResource.YourOpinion;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[6]).Text = AppResource.Privacy_Statement;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[7]).Text = AppResource.AboutBelrenor;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[8]).Text = AppResource.TurnOff;
                }
                else
                {
                    // The tile is already pinned. A ninth item means the pin entry is still at
                    // index 0 from an earlier call, so it is removed and the remaining eight are
                    // relabelled from index 0.
                    if (ApplicationBar.MenuItems.Count >= 9)
                    {
                        ApplicationBar.MenuItems.RemoveAt(0);
                    }
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[0]).Text = AppResource.Search;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[1]).Text = AppResource.SharingSettings;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[2]).Text = AppResource.GeneralSettings;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[3]).Text = AppResource.ApplyAddStar;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[4]).Text = AppResource.YourOpinion;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[5]).Text = AppResource.Privacy_Statement;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[6]).Text = AppResource.AboutBelrenor;
                    ((ApplicationBarMenuItem)ApplicationBar.MenuItems[7]).Text = AppResource.TurnOff;
                }
                // Besides the app bar, this also sets the title, the profile buttons, the pivot
                // headers and the popup labels.
                TitleControl.SetTitleName(AppResource.belrenor);
                FellowBtn.SetTextValue(AppResource.Fellow);
                FansBtn.SetTextValue(AppResource.Fans);
                VisitorBtn.SetTextValue(AppResource.Visitors);
                MyPlaceBtn.TextValue = AppResource.Picture;
                pictureTitle.SetPersonBtnText(AppResource.ChangePhoto);
                pictureTitle.SetPersonSelfSigned(AppResource.PersonSigned);
                (HomePanorama.Items[0] as PivotItem).Header = AppResource.Attention;
                (HomePanorama.Items[1] as PivotItem).Header = AppResource.SquareHot;
                (HomePanorama.Items[2] as PivotItem).Header = AppResource.MyPage;
                report.Text = AppResource.Report;
                sendmsg.Text = AppResource.SendPrivateLetter;
                savePhoto.Text = AppResource.SavePhoto;
                cancelOther.Text = AppResource.Cancel;
                delete.Text = AppResource.Delete;
                savePhoto1.Text = AppResource.SavePhoto;
                cancelMe.Text = AppResource.Cancel;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// One-time page setup, run from OnNavigatedTo. Each call first records a visit in
        /// app.Action_Chain. Only on the first call does it empty the back stack and either log in
        /// again or show the cached feed and request a fresh one. isNeedLoaded is cleared only when
        /// the whole sequence completes; an exception leaves it set, so the next arrival tries
        /// again.
        /// </summary>
        void Load()
        {
            // Appended before the early return, so every arrival is recorded, not only the first.
            app.Action_Chain += "Homepage;";
            if (isNeedLoaded == false)
            {
                return;
            }
            try
            {
                // Empties the history, so the back key on this page reaches the quit prompt in
                // Homepage_BackKeyPress instead of returning to an earlier page.
                while (NavigationService.CanGoBack)
                {
                    NavigationService.RemoveBackEntry();
                }
                // When set, the session must be re-established before the feed can be fetched.
                // DoLogin shows the cached feed in the meantime.
                if (app.isNeedLogin)
                {
                    DoLogin();
                }
                else
                {
                    // Queued on the dispatcher, so it runs after this navigation handler returns.
                    // The cached list is bound first, and the reply to the fresh request later
                    // replaces it under fellowEventRequestId.
                    Dispatcher.BeginInvoke(() =>
                                               {
                                                   fellowEventList = IsolatedStorageHelper.GetObject<EventListJosn>(
                                                       "FellowEventList");
                                                   InitializeFelloEventList(true);
                                                   bar.Visibility = Visibility.Visible;
                                                   fellowEventRequestId = app.netWork.GetEventList(
                                                       "", "follow", app.lon.ToString(), app.lat.ToString(), ConstData.FELLOWEVENTLISTNUM, 0, this);
                                               });
                }
                app.UpdataTile();
                isNeedLoaded = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Leaves the page quiet. It forgets the notification redirect so returning does not repeat
        /// it, stops any playing feed audio, hides the progress bar, and halts the square
        /// animations and their start timer.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            jump = string.Empty;
            // The key is removed as well as the field because GetNotification reads the query
            // string again on every OnNavigatedTo.
            NavigationContext.QueryString.Remove("jump");
            if (app.imgMedia != null && !string.IsNullOrEmpty(PlayMedia.previousUri))
            {
                MediaPlayer.Stop();
            }
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            StopAnimate();
            timer.Stop();
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Redirects from a notification. The jump value is split on '/'; when the first part is
        /// place or user and the second is detail, the third part becomes the target id. For
        /// example, place/detail/123 opens /PlaceDetail/PlaceDetailDefault.xaml?id=123, and
        /// user/detail/123 opens /Person/OtherPersonPage.xaml?id=123. Any other shape is ignored.
        /// </summary>
        private void GetNotification()
        {
            try
            {
                // Any query parameter at all lets this branch run. A query without a jump key
                // therefore throws at the indexer, and so does a matching kind with fewer than
                // three parts; the empty catch absorbs both.
                if (NavigationContext.QueryString.Count > 0)
                {
                    jump = NavigationContext.QueryString["jump"].ToString();
                    if (!string.IsNullOrEmpty(jump))
                    {
                        string[] jumpParts = jump.Split('/');
                        string gotoUri;
                        switch (jumpParts[0])
                        {
                            case "place":
                                if (jumpParts[1] == "detail")
                                {
                                    gotoUri = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
                                    gotoUri += jumpParts[2];
                                    // Place redirects navigate through the root frame, and user
                                    // redirects through the page's NavigationService.
                                    var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                                    rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
                                }
                                break;
                            case "user":
                                if (jumpParts[1] == "detail")
                                {
                                    string userUri = "/Person/OtherPersonPage.xaml?id=";
                                    userUri += jumpParts[2];
                                    NavigationService.Navigate(new Uri(userUri, UriKind.Relative));
                                }
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on every arrival, in this order: Load (real work only on the first arrival,
        /// possibly starting a login), GetNotification (may navigate straight on), a refresh of the
        /// location settings, the labels, then the square timer and the title counters.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Re-enables the page body in case a popup had disabled it before the user left.
            BodyPanel.IsHitTestVisible = true;

            Load();
            GetNotification();
            InitializeLocationSetting();
            bar.IsIndeterminate = true;
            BulidApplicationBar();
            GC.Collect();
            // isNeedLoaded is false here unless Load threw, so the square animation normally
            // restarts one second after each arrival.
            if (isNeedLoaded == false)
            {
                timer.Start();
            }
            TitleControl.SetRemindNum(app.message_1);
            TitleControl.SetMessageNum(app.message_0);
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Re-establishes the session from stored credentials on the UI thread. The cached feed is
        /// shown first so the page is not empty while waiting. A missing username or password leads
        /// straight to the sign-out path. Otherwise ntype decides between a password login and a
        /// third-party login, whose replies ProgressCallBack handles under loginRequestId and
        /// thirdloginRequestId.
        /// </summary>
        public void DoLogin()
        {
            Dispatcher.BeginInvoke(() =>
                                       {
                                           try
                                           {
                                               fellowEventList = IsolatedStorageHelper.GetObject<EventListJosn>("FellowEventList");
                                               if (fellowEventList != null && fellowEventList.data != null)
                                               {
                                                   InitializeFelloEventList(true);
                                               }

                                               // Both fields must be non-null and non-empty; a null
                                               // or an empty value counts as no stored credentials.
                                               if (app.login.data.username == null || app.login.data.userpassword2 == null || app.login.data.userpassword2.Length <= 0 ||
                                                   app.login.data.username.Length <= 0)
                                               {
                                                   MessageBox.Show(AppResource.LoginFail);
                                                   GotoLoginPage();
                                               }
                                               else
                                               {
                                                   if (string.IsNullOrEmpty(app.login.data.ntype))
                                                   {
                                                       // Password login using the stored username and
                                                       // userpassword2.
                                                       loginRequestId = app.netWork.Login(app.login.data.username,
                                                                                          app.login.data.
                                                                                              userpassword2, this);
                                                   }
                                                   else
                                                   {
                                                       // The third-party login is chosen whenever ntype is
                                                       // set, and it passes ntype along too.
                                                       thirdloginRequestId = app.netWork.ThirdLogin(
                                                           app.login.data.username,
                                                           app.login.data.userpassword2, app.login.data.ntype, this);
                                                   }
                                               }
                                           }
                                           catch (Exception)
                                           {
                                           }
                                       });
        }

        /// <summary>
        /// Applies a password-login reply. The deserialized LoginJosn replaces app.login entirely,
        /// so the credentials and local preferences are copied out first and written back
        /// afterwards. The plain userpassword is blanked, while userpassword2 is kept for the next
        /// automatic login. The feed is requested when isNeedLogin is still set or no cached feed
        /// is loaded.
        /// </summary>
        public void ProcessLogin(Stream str)
        {
            // Fields that must survive the replacement of app.login below.
            string name = app.login.data.username;
            string pass = app.login.data.userpassword2;
            bool isBigImage = app.login.data.isBigImage;
            PushServerEnum isToastOpen = app.login.data.isToastOpen;
            bool isOpenLocation = app.login.data.isOpenLocation;
            bool isSaveImage = app.login.data.isSaveImage;
            List<SearchMyFollowJosnDataItme> nearAtfriend = app.login.data.nearAtfriend;
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(LoginJosn));
            app.login = (LoginJosn)ser.ReadObject(str);
            app.login.data.username = name;
            app.login.data.userpassword = "";
            app.login.data.userpassword2 = pass;
            app.login.data.isToastOpen = isToastOpen;
            app.login.data.isBigImage = isBigImage;
            app.login.data.isSaveImage = isSaveImage;
            app.login.data.isOpenLocation = isOpenLocation;
            app.login.data.nearAtfriend = nearAtfriend;
            // Stamps the current version string on the login object before it is saved.
            app.login.vision = "2.2.3";
            MainPage.ClearFTThirdSns();
            // Unread counts are taken from the reply only when present. An empty field keeps the
            // existing app counter and badge.
            if (!string.IsNullOrEmpty(app.login.data.unread_0))
            {
                app.message_0 = app.login.data.unread_0;
                TitleControl.SetMessageNum(app.message_0);
            }
            if (!string.IsNullOrEmpty(app.login.data.unread_1))
            {
                app.message_1 = app.login.data.unread_1;
                TitleControl.SetRemindNum(app.message_1);
            }
            // Saved together with the restored credentials, so a later start can log in again
            // without asking the user.
            IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", app.login);
            if (app.isNeedLogin || fellowEventList == null || fellowEventList.data == null)
            {
                bar.Visibility = Visibility.Visible;
                fellowEventRequestId = app.netWork.GetEventList("", "follow", app.lon.ToString(), app.lat.ToString(), ConstData.FELLOWEVENTLISTNUM, 0, this);
            }
            // Cleared last, after the condition above has read it.
            app.isNeedLogin = false;
        }

        /// <summary>
        /// Back on the home page closes every popup. Then it either just restores the page body,
        /// when a popup had disabled it, or asks whether to quit. Confirming clears the history and
        /// calls app.Quit; cancelling keeps the page.
        /// </summary>
        private void Homepage_BackKeyPress(object sender, CancelEventArgs e)
        {
            ProgressPopupSelf.IsOpen = false;
            ProgressPopupOther.IsOpen = false;
            ppReplyComment.IsOpen = false;
            // True only while an earlier press is still waiting inside the confirmation box below.
            if (isDoubleClick)
            {
                e.Cancel = true;
                return;
            }
            isDoubleClick = true;
            // A body that is not hit-testable means a popup was open. The first back press only
            // undoes that and stays on the page.
            if (BodyPanel.IsHitTestVisible == false)
            {
                BodyPanel.IsHitTestVisible = true;
                e.Cancel = true;
            }
            else
            {
                // MessageBox.Show blocks until the user answers, which is why isDoubleClick stays
                // set across this call.
                MessageBoxResult result = MessageBox.Show(AppResource.CloseApplicationTips1, AppResource.CloseApplication,
                                                          MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    while (NavigationService.CanGoBack)
                    {
                        NavigationService.RemoveBackEntry();
                    }
                    app.Quit();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            isDoubleClick = false;
        }

        /// <summary>
        /// Handles a pivot tab change. Feed audio is stopped first, then each tab loads its data
        /// lazily. Tab 0 is the followed feed (it also restarts the square animations and fetches
        /// the feed if none is loaded). Tab 1 is the square (fetched if null, then animated after
        /// one second). Tab 2 is the profile (fetched if myDetailJosn or its data is null).
        /// </summary>
        private void Panorama_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = HomePanorama.SelectedIndex;
            if (app.imgMedia != null && !string.IsNullOrEmpty(PlayMedia.previousUri))
            {
                MediaPlayer.Stop();
            }
            switch (index)
            {
                case 0:
                    ShowAnimate();
                    if (fellowEventList == null)
                    {
                        fellowEventRequestId = app.netWork.GetEventList("", "follow", app.lon.ToString(), app.lat.ToString(), ConstData.FELLOWEVENTLISTNUM, 0, this);
                    }
                    break;
                case 1:
                    if (placeSquareJosn == null)
                    {
                        bar.Visibility = Visibility.Visible;
                        placeSquerRequestId = app.netWork.Place_CustomizedSquare(this);
                    }
                    // The square animations are scheduled for one second after switching to this
                    // tab, even while its data is still loading.
                    timer.Start();
                    break;
                case 2:
                    if (myDetailJosn == null || myDetailJosn.data == null)
                    {
                        bar.Visibility = Visibility.Visible;
                        calendarRequestId = app.netWork.GetPersonDetail(app.login.data.USER_ID, "calendar", app.lon.ToString(), app.lat.ToString(), this);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Single entry point for JSON replies. The id is compared with the request-id fields in a
        /// fixed order; the first match picks the type to deserialize and the follow-up, and an id
        /// matching none is ignored. Any exception while parsing or updating, for example from a
        /// malformed reply, shows a generic data-error message, plus the stack trace under a
        /// debugger. The bar is hidden both before and after the branch, so it ends collapsed even
        /// in branches that set it visible for a follow-up request.
        /// </summary>
        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                bar.Visibility = Visibility.Collapsed;
                // Full feed: rebuilt from scratch, cached to storage for the next start, and
                // followed by an unread-count check whose reply arrives under disTimerRequestId.
                if (fellowEventRequestId == id)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(EventListJosn));
                    fellowEventList = (EventListJosn)ser.ReadObject(stream);
                    InitializeFelloEventList(true);
                    IsolatedStorageHelper.SaveObject<EventListJosn>("FellowEventList", fellowEventList);
                    disTimerRequestId = app.netWork.GetHaveNewMessage(this);
                }
                else if (addFellowEventRequestId == id)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(EventListJosn));
                    EventListJosn moreEvents = (EventListJosn)ser.ReadObject(stream);
                    // Appending a page: the old length becomes fellowEventOffset, so only the new
                    // entries get rows. For example, 20 existing entries plus 20 received give a
                    // 40-slot array; slots 0 to 19 are copied and slots 20 to 39 take moreEvents
                    // entries 0 to 19.
                    fellowEventOffset = fellowEventList.data.data.Count();
                    // The has-more flag and the from_date cursor are taken from the newest page,
                    // so EventListAddMore continues from there.
                    fellowEventList.data.havenextpage = moreEvents.data.havenextpage;
                    fellowEventList.data.from_date = moreEvents.data.from_date;
                    int bufferCount = fellowEventList.data.data.Count() + moreEvents.data.data.Count();
                    EventsItemData[] appendArray = new EventsItemData[bufferCount];
                    fellowEventList.data.data.CopyTo(appendArray, 0);
                    for (int i = fellowEventList.data.data.Count(); i < appendArray.Count(); i++)
                    {
                        appendArray[i] = moreEvents.data.data[i - fellowEventList.data.data.Count()];
                    }
                    fellowEventList.data.data = appendArray;
                    // false keeps the existing rows and builds only the new ones, starting at
                    // fellowEventOffset.
                    InitializeFelloEventList(false);
                }
                else if (placeSquerRequestId == id)
                {
                    // InitializePlaceSuqare(false) requests every thumbnail and arms the animation
                    // timer.
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(PlaceSquareJosn));
                    placeSquareJosn = (PlaceSquareJosn)ser.ReadObject(stream);
                    InitializePlaceSuqare(false);
                }
                else if (calendarRequestId == id)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(MyDetailJosn));
                    myDetailJosn = (MyDetailJosn)ser.ReadObject(stream);
                    InitializeMyDetail();
                }
                else if (loginRequestId == id)
                {
                    ProcessLogin(stream);
                }
                else if (thirdloginRequestId == id)
                {
                    // Third-party login reply. It does the same preserve-and-restore as
                    // ProcessLogin and also carries ntype over, so the next automatic login in
                    // DoLogin takes the same route. The feed is always requested afterwards.
                    app.isNeedLogin = false;
                    string name = app.login.data.username;
                    string pass = app.login.data.userpassword2;
                    string ntype = app.login.data.ntype;
                    var isBigImage = app.login.data.isBigImage;
                    var isSaveImage = app.login.data.isSaveImage;
                    var isToastOpen = app.login.data.isToastOpen;
                    var isOpenLocation = app.login.data.isOpenLocation;
                    var nearAtfriend = app.login.data.nearAtfriend;
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(LoginJosn));
                    app.login = (LoginJosn)ser.ReadObject(stream);
                    app.login.data.username = name;
                    app.login.data.userpassword = "";
                    app.login.data.userpassword2 = pass;
                    app.login.data.isToastOpen = isToastOpen;
                    app.login.data.isBigImage = isBigImage;
                    app.login.data.isSaveImage = isSaveImage;
                    app.login.data.isOpenLocation = isOpenLocation;
                    app.login.data.nearAtfriend = nearAtfriend;
                    app.login.data.ntype = ntype;
                    app.login.vision = "2.2.3";
                    if (!string.IsNullOrEmpty(app.login.data.unread_0))
                    {
                        app.message_0 = app.login.data.unread_0;
                        TitleControl.SetMessageNum(app.message_0);
                    }
                    if (!string.IsNullOrEmpty(app.login.data.unread_1))
                    {
                        app.message_1 = app.login.data.unread_1;
                        TitleControl.SetRemindNum(app.message_1);
                    }
                    MainPage.ClearFTThirdSns();
                    IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", app.login);

                    // The bar shown for the feed request is hidden again at the end of this
                    // method. The feed reply arrives later under fellowEventRequestId.
                    bar.Visibility = Visibility.Visible;
                    fellowEventRequestId = app.netWork.GetEventList("", "follow", app.lon.ToString(), app.lat.ToString(), ConstData.FELLOWEVENTLISTNUM, 0, this);
                }
                else if (delPicRequestId == id)
                {
                    // Own picture deleted: the popup closes, the profile is marked stale so its
                    // counts reload when that tab is next selected, and the feed is fetched again.
                    MessageBox.Show(AppResource.DeletePicSuccess);
                    BodyPanel.IsHitTestVisible = true;
                    ProgressPopupSelf.IsOpen = false;
                    myDetailJosn = null;
                    fellowEventRequestId = app.netWork.GetEventList("", "follow", app.lon.ToString(), app.lat.ToString(), ConstData.FELLOWEVENTLISTNUM, 0, this);
                }
                else if (reportRequestId == id)
                {
                    // Report done: the popup closes and the feed reloads as after a delete, but
                    // the profile data is left as is.
                    MessageBox.Show(AppResource.ReportPicSuccess);
                    BodyPanel.IsHitTestVisible = true;
                    ProgressPopupOther.IsOpen = false;
                    fellowEventRequestId = app.netWork.GetEventList("", "follow", app.lon.ToString(), app.lat.ToString(), ConstData.FELLOWEVENTLISTNUM, 0, this);
                }
                else if (uploadImageRequestId == id)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(UploadHeadImageJosn));
                    UploadHeadImageJosn josn = (UploadHeadImageJosn)ser.ReadObject(stream);
                    // Only a reply that carries a thumbnail URL updates the stored login and the
                    // head image. The success message appears either way.
                    if (josn != null && josn.data != null && !string.IsNullOrEmpty(josn.data.thumbnail_url))
                    {
                        app.login.data.THUMBNAIL_URL = josn.data.thumbnail_url;
                        app.netImg.AddRequest(josn.data.thumbnail_url, pictureTitle.PersonHead);
                    }
                    MessageBox.Show(AppResource.UploadHeadImageSuccess1);
                }
                else if (disTimerRequestId == id)
                {
                    // Poll reply: the counts are stored on App, the action log is emptied, and
                    // both title badges are updated.
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(HaveNewMessageJson));
                    app.msgJson = (HaveNewMessageJson)ser.ReadObject(stream);
                    app.Action_Chain = string.Empty;
                    TitleControl.SetMessageNum(app.msgJson.data.unread_0);
                    TitleControl.SetRemindNum(app.msgJson.data.unread_1);
                }
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached)
                {
                    MessageBox.Show(e.StackTrace);
                }
                // Queued on the dispatcher, so the error box appears after this handler has
                // returned.
                Dispatcher.BeginInvoke(() => MessageBox.Show(AppResource.DataError));
            }
            bar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Failure path for any request. It hides the bar and clears the loading-more text on the
        /// last feed row when rows exist. A server message is shown when one came back and the
        /// failure is not the no-network code. If the failed request was one of the logins, the
        /// user is also signed out through GotoLoginPage. It returns true in every case.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            if (fellowEventListItems == null || fellowEventListItems.Count > 0)
            {
                // Clears the loading text that EventListAddMore put on the last row, whichever
                // request failed.
                fellowEventListItems[fellowEventListItems.Count - 1].LoadingMore = string.Empty;
            }
            if (id != ConstData.noNetError && data != null && data.msg != null)
            {
                // The != 0 checks keep an unused login id, still at its default of 0, from
                // matching.
                if (loginRequestId != 0 && loginRequestId == id)
                {
                    MessageBox.Show(data.msg);
                    GotoLoginPage();

                }
                else if (thirdloginRequestId == id && thirdloginRequestId != 0)
                {
                    MessageBox.Show(data.msg);
                    GotoLoginPage();
                }
                else
                {
                    MessageBox.Show(data.msg);
                }
            }
            return true;
        }

        /// <summary>
        /// Receives a downloaded bitmap, with the request id passed as a string. Square thumbnails
        /// are tried first; otherwise the feed is scanned for a row whose head-picture or
        /// main-picture id matches. A main picture is applied only if the row is within 2 of
        /// valueoffset. A download that finishes after the user scrolled away is therefore dropped,
        /// and the row keeps its placeholder until RefreshLoadMainImage requests it again.
        /// </summary>
        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            int requestId = int.Parse(id);

            if (PlaceSuqareImageCallback(bmp, requestId))
            {
                return;
            }

            // Rows are scanned in order and the first match ends the search, whether or not the
            // bitmap was applied.
            for (int i = 0; i < fellowEventListItems.Count; i++)
            {
                if (requestId == fellowEventListItems[i].HeadImageId)
                {
                    fellowEventListItems[i].HeadImage = bmp;
                    return;
                }
                else if (requestId == fellowEventListItems[i].MainPictureId)
                {
                    // For example, with valueoffset 3.4, rows 2 to 5 accept their main picture,
                    // while row 6 (2.6 away) does not.
                    if (Math.Abs(valueoffset - i) < 2)
                    {
                        fellowEventListItems[i].MainPicture = bmp;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Makes sure a UserLocationSetting exists for the current version string. A missing
        /// setting, or one saved under any other version, is reset: location is turned on and both
        /// share lists are taken from the login's connect_list. The setting is saved back on every
        /// call, whether or not it changed.
        /// </summary>
        public void InitializeLocationSetting()
        {
            // A null result is treated as no saved setting.
            UserLocationSetting setting = IsolatedStorageHelper.GetObject<UserLocationSetting>("UserLocationSetting");
            if (setting == null)
            {
                setting = new UserLocationSetting();
                setting.isGetLocation = true;
                setting.uploadPhotoShare = app.login.data.connect_list;
                setting.forwardPhotoShare = app.login.data.connect_list;
                setting.version = "2.2.3";
            }
            else
            {
                if (string.IsNullOrEmpty(setting.version) || setting.version != "2.2.3")
                {
                    setting.isGetLocation = true;
                    setting.uploadPhotoShare = app.login.data.connect_list;
                    setting.forwardPhotoShare = app.login.data.connect_list;
                    setting.version = "2.2.3";
                }
            }
            IsolatedStorageHelper.SaveObject<UserLocationSetting>("UserLocationSetting", setting);
        }

        /// <summary>
        /// Turns fellowEventList into bindable rows. With no data, the empty placeholder is shown
        /// and the existing rows are left untouched. With refresh true it clears everything and
        /// starts at entry 0; with false it keeps the existing rows and builds from
        /// fellowEventOffset. Each row gets text, badges, up to five inline comments and a
        /// placeholder picture whose download id is kept for ProgressImgCallback. Finally, pictures
        /// near valueoffset are loaded.
        /// </summary>
        private void InitializeFelloEventList(bool refresh)
        {
            // A data.data array with zero entries also counts as empty. Once data itself is
            // non-null, data.data is read without a null check.
            if (fellowEventList == null || fellowEventList.data == null || fellowEventList.data.data.Length < 1)
            {
                noEventLists.Visibility = Visibility.Visible;
                fellowEventstlist.Visibility = Visibility.Collapsed;
                return;
            }
            noEventLists.Visibility = Visibility.Collapsed;
            fellowEventstlist.Visibility = Visibility.Visible;

            if (refresh)
            {
                fellowEventListItems.Clear();
                fellowEventOffset = 0;
            }
            EventsItem josnData = fellowEventList.data;
            if (fellowEventListItems.Count > 0)
            {
                // The previous last row loses its load-more footer because the appended rows
                // follow it.
                fellowEventListItems[fellowEventListItems.Count - 1].IsHasNextPage = Visibility.Collapsed;
            }
            if (josnData != null)
            {
                // Starts at fellowEventOffset, so an appended page adds only its new rows and row
                // i keeps matching data[i].
                for (int i = fellowEventOffset; i < josnData.data.Count(); i++)
                {
                    EventsItemData item = josnData.data[i];
                    hello.Misc.EventListItem eventItem = new hello.Misc.EventListItem();
                    // Only the very last row shows the load-more footer, and only when
                    // havenextpage is the exact string true.
                    if (i == josnData.data.Count() - 1 && josnData.havenextpage == "true")
                    {
                        eventItem.IsHasNextPage = Visibility.Visible;
                    }
                    else
                    {
                        eventItem.IsHasNextPage = Visibility.Collapsed;
                    }
                    // Row picture height follows the user's big-image preference: 464 when it is
                    // on, 308 otherwise.
                    if (app.login.data.isBigImage)
                    {
                        eventItem.MainPictreHeight = 464;
                    }
                    else
                    {
                        eventItem.MainPictreHeight = 308;
                    }
                    // Rows with an audio length above zero show the play controls, the length
                    // followed by a double quote mark (12 becomes 12") and the play count with its
                    // localized suffix.
                    if (Convert.ToInt32(item.audio_length) > 0)
                    {
                        eventItem.Is_MediaImage = Visibility.Visible;
                        eventItem.Play_CountVis = Visibility.Visible;
                        eventItem.Audio = item.audio;
                        eventItem.Audio_Length = (item.audio_length) + "\"";
                        eventItem.Is_Play = item.is_play;
                        eventItem.Play_Count = item.play_count + AppResource.PlayTimes;
                    }
                    else
                    {
                        eventItem.Is_MediaImage = Visibility.Collapsed;
                        eventItem.Play_CountVis = Visibility.Collapsed;
                    }
                    int totalNum = Convert.ToInt32(item.target_place_comment_count);
                    // The view-all text is built for every row; only its visibility depends on the
                    // count, and it shows only for more than three comments.
                    eventItem.totalNum = AppResource.LookAll + totalNum.ToString() + " " + AppResource.TiaoComment;
                    if (totalNum > 3)
                    {
                        eventItem.totalNumVisibility = Visibility.Visible;
                    }
                    else
                    {
                        eventItem.totalNumVisibility = Visibility.Collapsed;
                    }
                    if (app.login.data.isBigImage)
                    {
                        eventItem.MainPictreHeight = 464;
                    }
                    else
                    {
                        eventItem.MainPictreHeight = 308;
                    }
                    // Counts appear in parentheses after the localized labels, so a comment count
                    // of 4 appends (4); the like count instead comes before its label.
                    eventItem.Comment = AppResource.Comment + "(" + item.target_place_comment_count + ")";
                    eventItem.Forward = AppResource.Forward + "(" + item.target_place_forward_count + ")";
                    eventItem.Praise = item.target_place_good_count + " " + AppResource.Praise;
                    eventItem.Tags = "";
                    // Each non-blank tag becomes # plus the tag plus a space, and the effect name
                    // is then appended the same way. For tags a, a blank entry and b with effect
                    // x, the result is #a #b #x followed by a space. Trimming only decides whether
                    // a tag counts; the untrimmed original is what gets appended.
                    for (int j = 0; j < item.target_tag_new.Count(); j++)
                    {
                        string tagNew = item.target_tag_new[j];
                        if (!string.IsNullOrEmpty(tagNew))
                        {
                            tagNew = tagNew.Trim();
                            if (!string.IsNullOrEmpty(tagNew))
                            {
                                eventItem.Tags = eventItem.Tags + "#" + item.target_tag_new[j] + " ";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(item.target_effect_type_name))
                    {
                        eventItem.Tags = eventItem.Tags + "#" + item.target_effect_type_name + " ";
                    }
                    // The tag line is hidden only when there are no tag entries at all and no
                    // effect name. An array that holds only blank entries still leaves it visible,
                    // with empty text.
                    if (item.target_tag_new.Count() <= 0 && string.IsNullOrEmpty(item.target_effect_type_name))
                    {
                        eventItem.TagVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        eventItem.TagVisibility = Visibility.Visible;
                    }
                    eventItem.PersonName = item.display_name;
                    eventItem.PictureTime = item.creation_datetime;
                    eventItem.PicturePlace = AppResource.PicturePlaceTips1 + item.target_display_name + AppResource.PicturePlaceTips2;
                    // The name is HTML-decoded, so entities sent in the reply display as their
                    // characters.
                    eventItem.PictureName = HttpUtility.HtmlDecode(item.target_name);
                    eventItem.FromPhone = item.target_platform_new;
                    eventItem.HeadImage = app.headPictrue;
                    eventItem.LoadingMore = string.Empty;
                    // Badge precedence: organization first, then super star, then the vip flag. At
                    // most one of the three colours is visible.
                    if (item.is_organization == "true")
                    {
                        eventItem.Star_blue = Visibility.Visible;
                        eventItem.Star_red = Visibility.Collapsed;
                        eventItem.Star_yellow = Visibility.Collapsed;
                    }
                    else if (item.is_super_star == "true")
                    {
                        eventItem.Star_blue = Visibility.Collapsed;
                        eventItem.Star_red = Visibility.Collapsed;
                        eventItem.Star_yellow = Visibility.Visible;
                    }
                    else if (item.is_tortabex_vip == "true")
                    {
                        eventItem.Star_blue = Visibility.Collapsed;
                        eventItem.Star_red = Visibility.Visible;
                        eventItem.Star_yellow = Visibility.Collapsed;
                    }
                    else
                    {
                        eventItem.Star_blue = Visibility.Collapsed;
                        eventItem.Star_red = Visibility.Collapsed;
                        eventItem.Star_yellow = Visibility.Collapsed;
                    }
                    // comment_good holds the text true or false. Convert.ToBoolean accepts it in
                    // any letter case and throws FormatException on any other non-null text.
                    if (Convert.ToBoolean(item.comment_good))
                    {
                        eventItem.Yizan = Visibility.Visible;
                        eventItem.Weizan = Visibility.Collapsed;
                    }
                    else
                    {
                        eventItem.Weizan = Visibility.Visible;
                        eventItem.Yizan = Visibility.Collapsed;
                    }
                    // Head downloads go through app.netImg. The returned id is what
                    // ProgressImgCallback matches against HeadImageId.
                    if (item.user_thumbnail_url.Length > 0)
                    {
                        eventItem.HeadImageId = app.netImg.AddRequest(item.user_thumbnail_url, this);
                    }

                    // Place-line rules when the creator thumbnail URL is non-empty: if both
                    // coordinates are at or below zero the line is hidden; otherwise the
                    // description is shown with the place icon, or nothing if there is no
                    // description. With an empty creator thumbnail URL, the text built above from
                    // target_display_name stays.
                    if (item.target_creator_thumbnail_url.Length > 0)
                    {
                        if (Double.Parse(item.target_lat) <= 0 && Double.Parse(item.target_lon) <= 0)
                        {
                            eventItem.PicturePlace = null;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(item.target_description))
                            {
                                eventItem.PicturePlaceImage = null;
                                eventItem.PicturePlace = null;
                            }
                            else
                            {
                                eventItem.PicturePlaceImage = app.picturePlaceImage;
                                eventItem.PicturePlace = item.target_description;
                            }
                        }
                    }
                    // Every row starts with the shared placeholder. The real picture arrives later
                    // through ProgressImgCallback or RefreshLoadMainImage.
                    eventItem.MainPicture = app.mainPicture;
                    // The presence check reads target_url, but the download is for
                    // target_thumbnail_url through the large-square loader.
                    if (item.target_url.Length > 0)
                    {
                        // ProgressImgCallback compares against MainPictureId. RefreshLoadMainImage
                        // may later overwrite it with the id of a newer request.
                        eventItem.MainPictureId = app.netImgSquareBig.AddRequest(item.target_thumbnail_url, this);
                    }
                    // Up to five comments fill fixed slots one to five; with none, every slot and
                    // its audio icon is hidden. Slot one hides slots two to five, and each later
                    // slot turns visible when its comment is reached. A row with two comments
                    // therefore shows exactly slots one and two. Comments after the fifth are not
                    // shown.
                    int commentCount = item.target_commentlist.Count();
                    if (commentCount == 0)
                    {
                        eventItem.oneVisibility = Visibility.Collapsed;
                        eventItem.twoVisibility = Visibility.Collapsed;
                        eventItem.threeVisibility = Visibility.Collapsed;
                        eventItem.fourVisibility = Visibility.Collapsed;
                        eventItem.fiveVisibility = Visibility.Collapsed;
                        eventItem.commentOneAudioVis = Visibility.Collapsed;
                        eventItem.commentTwoAudioVis = Visibility.Collapsed;
                        eventItem.commentThreeAudioVis = Visibility.Collapsed;
                        eventItem.commentFourAudioVis = Visibility.Collapsed;
                        eventItem.commentFiveAudioVis = Visibility.Collapsed;

                    }
                    for (int j = 0; j < commentCount; j++)
                    {
                        PlaceDetailJosnDataCommentsArray comment = item.target_commentlist[j];
                        if (j == 0)
                        {
                            // Display text is the name, a full-width colon, then the comment. Only
                            // comments that carry audio are shortened: beyond 30 units, as
                            // StringHelper measures them, the text is cut to 30 and ends with an
                            // ellipsis.
                            eventItem.commentOneName = comment.display_name + "：" + comment.comment;
                            if (string.IsNullOrEmpty(comment.audio))
                            {
                                eventItem.commentOneAudioVis = Visibility.Collapsed;
                            }
                            else
                            {
                                eventItem.commentOneAudioVis = Visibility.Visible;
                                if (StringHelper.GetStringLen(eventItem.commentOneName) > 30)
                                {
                                    eventItem.commentOneName = StringHelper.GetSubString(eventItem.commentOneName, 30) + "... ";
                                }
                                eventItem.commentOneAudio = comment.audio;
                                eventItem.commentOneAudio_Length = comment.audio_length + "\"";
                            }
                            eventItem.commentOne = comment.comment;
                            eventItem.oneVisibility = Visibility.Visible;
                            eventItem.twoVisibility = Visibility.Collapsed;
                            eventItem.threeVisibility = Visibility.Collapsed;
                            eventItem.fourVisibility = Visibility.Collapsed;
                            eventItem.fiveVisibility = Visibility.Collapsed;
                        }
                        if (j == 1)
                        {
                            eventItem.commentTwoName = comment.display_name + "：" + comment.comment;
                            eventItem.commentTwo = comment.comment;
                            if (string.IsNullOrEmpty(comment.audio))
                            {
                                eventItem.commentTwoAudioVis = Visibility.Collapsed;
                            }
                            else
                            {
                                eventItem.commentTwoAudioVis = Visibility.Visible;
                                if (StringHelper.GetStringLen(eventItem.commentTwoName) > 30)
                                {
                                    eventItem.commentTwoName = StringHelper.GetSubString(eventItem.commentTwoName, 30) + "... ";
                                }
                                eventItem.commentTwoAudio = comment.audio;
                                eventItem.commentTwoAudio_Length = comment.audio_length + "\"";
                            }
                            eventItem.twoVisibility = Visibility.Visible;
                        }
                        if (j == 2)
                        {
                            eventItem.commentThreeName = comment.display_name + "：" + comment.comment;
                            eventItem.commentThree = comment.comment;
                            if (string.IsNullOrEmpty(comment.audio))
                            {
                                eventItem.commentThreeAudioVis = Visibility.Collapsed;
                            }
                            else
                            {
                                eventItem.commentThreeAudioVis = Visibility.Visible;
                                if (StringHelper.GetStringLen(eventItem.commentThreeName) > 30)
                                {
                                    eventItem.commentThreeName = StringHelper.GetSubString(eventItem.commentThreeName, 30) + "... ";
                                }
                                eventItem.commentThreeAudio = comment.audio;
                                eventItem.commentThreeAudio_Length = comment.audio_length + "\"";
                            }
                            eventItem.threeVisibility = Visibility.Visible;
                        }
                        if (j == 3)
                        {
                            eventItem.commentFourName = comment.display_name + "：" + comment.comment;
                            eventItem.commentFour = comment.comment;
                            if (string.IsNullOrEmpty(comment.audio))
                            {
                                eventItem.commentFourAudioVis = Visibility.Collapsed;
                            }
                            else
                            {
                                eventItem.commentFourAudioVis = Visibility.Visible;
                                if (StringHelper.GetStringLen(eventItem.commentFourName) > 30)
                                {
                                    eventItem.commentFourName = StringHelper.GetSubString(eventItem.commentFourName, 30) + "... ";
                                }
                                eventItem.commentFourAudio = comment.audio;
                                eventItem.commentFourAudio_Length = comment.audio_length + "\"";
                            }
                            eventItem.fourVisibility = Visibility.Visible;
                        }
                        if (j == 4)
                        {
                            eventItem.commentFiveName = comment.display_name + "：" + comment.comment;
                            eventItem.commentFive = comment.comment;
                            if (string.IsNullOrEmpty(comment.audio))
                            {
                                eventItem.commentFiveAudioVis = Visibility.Collapsed;
                            }
                            else
                            {
                                eventItem.commentFiveAudioVis = Visibility.Visible;
                                if (StringHelper.GetStringLen(eventItem.commentFiveName) > 30)
                                {
                                    eventItem.commentFiveName = StringHelper.GetSubString(eventItem.commentFiveName, 30) + "... ";
                                }
                                eventItem.commentFiveAudio = comment.audio;
                                eventItem.commentFiveAudio_Length = comment.audio_length + "\"";
                            }
                            eventItem.fiveVisibility = Visibility.Visible;
                        }
                    }
                    fellowEventListItems.Add(eventItem);
                }
                fellowEventstlist.ItemsSource = fellowEventListItems;
                if (refresh)
                {
                    // Queued on the dispatcher, so selecting row 0 happens after this method and
                    // the binding update have finished.
                    Dispatcher.BeginInvoke(() =>
                                               {
                                                   // The checks are repeated inside the queued action
                                                   // because it runs later.
                                                   if (fellowEventstlist != null && fellowEventstlist.Items.Count() > 0)
                                                   {
                                                       fellowEventstlist.SelectedIndex = 0;
                                                       fellowEventstlist.UpdateLayout();
                                                   }
                                               }
                        );
                }
            }
            // Loads real pictures for the rows near the last known offset. With valueoffset 0,
            // that means rows 0 and 1.
            RefreshLoadMainImage(valueoffset);
        }

        /// <summary>
        /// Row index for the stored listScrollPosition.
        /// </summary>
        int GetScrollItemIndex()
        {
            return GetScrollItemIndex(listScrollPosition);
        }

        /// <summary>
        /// Divides by defaultScrollItemHigh, rounds to the nearest integer (Convert.ToInt32 rounds
        /// exact halves to even), then subtracts 1. For example, 1.9 / 0.95 = 2 gives index 1, and
        /// a position of 0 gives -1.
        /// </summary>
        private int GetScrollItemIndex(double positon)
        {
            int index = Convert.ToInt32(positon / defaultScrollItemHigh) - 1;
            return index;
        }

        /// <summary>
        /// True when itemIndex lies within distance rows on either side of the current row, bounds
        /// included. For example, current row 1 with distance 3 accepts -2 to 4.
        /// </summary>
        private bool IsShouldLoadMainImg(int itemIndex, int distance)
        {
            int firstIndex = GetScrollItemIndex();
            return itemIndex <= firstIndex + distance && !(itemIndex < firstIndex - distance);
        }

        /// <summary>
        /// The same test using the stopped-scroll window of 3 rows.
        /// </summary>
        private bool IsShouldLoadMainImg(int itemIndex)
        {
            return IsShouldLoadMainImg(itemIndex, scrollStopDistanceItem);
        }

        /// <summary>
        /// Matches a downloaded thumbnail id against the square's entries and puts the bitmap into
        /// the matching tile of the matching control. It returns true on a hit, so
        /// ProgressImgCallback stops there. Categories map to controls by fixed list index:
        /// tuijian, renqi, suibiankankan, xingkezhan, fashion, chongwu, remenpaike, meinv, jietou,
        /// feilin, fujindingyou and shenghuo for indexes 0 to 11. The list must therefore have at
        /// least twelve entries. A null entry, or one without a category, is skipped.
        /// </summary>
        private bool PlaceSuqareImageCallback(BitmapImage bmp, int imgid)
        {
            bool result = false;
            if (placeSquareJosn == null || placeSquareJosn.data == null)
            {
                return result;
            }
            if (placeSquareJosn.data.list[0] != null && placeSquareJosn.data.list[0].category != null)
            {
                // The arrival of the third tile is what calls ImageIsOk for the control.
                if (placeSquareJosn.data.list[0].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[0].placelist[0].imgid == imgid)
                    {
                        tuijian.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[0].placelist[1].imgid == imgid)
                    {
                        tuijian.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[0].placelist[2].imgid == imgid)
                    {
                        tuijian.SetImage3Src(bmp);
                        tuijian.ImageIsOk();
                        return true;
                    }
                }
                // Only category 0 also handles a two-picture list, where the second tile's arrival
                // calls ImageIsOk. Every other category needs at least three entries for its
                // images to be matched here.
                if (placeSquareJosn.data.list[0].placelist.Length == 2)
                {
                    if (placeSquareJosn.data.list[0].placelist[0].imgid == imgid)
                    {
                        tuijian.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[0].placelist[1].imgid == imgid)
                    {
                        tuijian.SetImage2Src(bmp);
                        tuijian.ImageIsOk();
                        return true;
                    }
                }
            }
            // Categories 1 to 11 repeat the three-tile pattern, each for its own control.
            if (placeSquareJosn.data.list[1] != null && placeSquareJosn.data.list[1].category != null)
            {
                if (placeSquareJosn.data.list[1].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[1].placelist[0].imgid == imgid)
                    {
                        renqi.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[1].placelist[1].imgid == imgid)
                    {
                        renqi.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[1].placelist[2].imgid == imgid)
                    {
                        renqi.SetImage3Src(bmp);
                        renqi.ImageIsOk();
                        return true;
                    }
                }
            }
            if (placeSquareJosn.data.list[2] != null && placeSquareJosn.data.list[2].category != null)
            {
                if (placeSquareJosn.data.list[2].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[2].placelist[0].imgid == imgid)
                    {
                        suibiankankan.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[2].placelist[1].imgid == imgid)
                    {
                        suibiankankan.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[2].placelist[2].imgid == imgid)
                    {
                        suibiankankan.SetImage3Src(bmp);
                        suibiankankan.ImageIsOk();
                        return true;
                    }
                }

            }
            if (placeSquareJosn.data.list[3] != null && placeSquareJosn.data.list[3].category != null)
            {
                if (placeSquareJosn.data.list[3].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[3].placelist[0].imgid == imgid)
                    {
                        xingkezhan.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[3].placelist[1].imgid == imgid)
                    {
                        xingkezhan.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[3].placelist[2].imgid == imgid)
                    {
                        xingkezhan.SetImage3Src(bmp);
                        xingkezhan.ImageIsOk();
                        return true;
                    }
                }
            }
            if (placeSquareJosn.data.list[4] != null && placeSquareJosn.data.list[4].category != null)
            {
                if (placeSquareJosn.data.list[4].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[4].placelist[0].imgid == imgid)
                    {
                        fashion.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[4].placelist[1].imgid == imgid)
                    {
                        fashion.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[4].placelist[2].imgid == imgid)
                    {
                        fashion.SetImage3Src(bmp);
                        fashion.ImageIsOk();
                        return true;
                    }
                }
            }
            if (placeSquareJosn.data.list[5] != null && placeSquareJosn.data.list[5].category != null)
            {
                if (placeSquareJosn.data.list[5].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[5].placelist[0].imgid == imgid)
                    {
                        chongwu.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[5].placelist[1].imgid == imgid)
                    {
                        chongwu.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[5].placelist[2].imgid == imgid)
                    {
                        chongwu.SetImage3Src(bmp);
                        chongwu.ImageIsOk();
                        return true;
                    }
                }
            }
            if (placeSquareJosn.data.list[6] != null && placeSquareJosn.data.list[6].category != null)
            {
                if (placeSquareJosn.data.list[6].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[6].placelist[0].imgid == imgid)
                    {
                        remenpaike.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[6].placelist[1].imgid == imgid)
                    {
                        remenpaike.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[6].placelist[2].imgid == imgid)
                    {
                        remenpaike.SetImage3Src(bmp);
                        remenpaike.ImageIsOk();
                        return true;
                    }
                }
            }
            if (placeSquareJosn.data.list[7] != null && placeSquareJosn.data.list[7].category != null)
            {
                if (placeSquareJosn.data.list[7].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[7].placelist[0].imgid == imgid)
                    {
                        meinv.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[7].placelist[1].imgid == imgid)
                    {
                        meinv.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[7].placelist[2].imgid == imgid)
                    {
                        meinv.SetImage3Src(bmp);
                        meinv.ImageIsOk();
                        return true;
                    }
                }
            }
            if (placeSquareJosn.data.list[8] != null && placeSquareJosn.data.list[8].category != null)
            {
                if (placeSquareJosn.data.list[8].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[8].placelist[0].imgid == imgid)
                    {
                        jietou.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[8].placelist[1].imgid == imgid)
                    {
                        jietou.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[8].placelist[2].imgid == imgid)
                    {
                        jietou.SetImage3Src(bmp);
                        jietou.ImageIsOk();
                        return true;
                    }
                }
            }
            if (placeSquareJosn.data.list[9] != null && placeSquareJosn.data.list[9].category != null)
            {
                if (placeSquareJosn.data.list[9].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[9].placelist[0].imgid == imgid)
                    {
                        feilin.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[9].placelist[1].imgid == imgid)
                    {
                        feilin.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[9].placelist[2].imgid == imgid)
                    {
                        feilin.SetImage3Src(bmp);
                        feilin.ImageIsOk();
                        return true;
                    }
                }
            }
            if (placeSquareJosn.data.list[10] != null && placeSquareJosn.data.list[10].category != null)
            {
                if (placeSquareJosn.data.list[10].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[10].placelist[0].imgid == imgid)
                    {
                        fujindingyou.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[10].placelist[1].imgid == imgid)
                    {
                        fujindingyou.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[10].placelist[2].imgid == imgid)
                    {
                        fujindingyou.SetImage3Src(bmp);
                        fujindingyou.ImageIsOk();
                        return true;
                    }
                }
            }
            if (placeSquareJosn.data.list[11] != null && placeSquareJosn.data.list[11].category != null)
            {
                if (placeSquareJosn.data.list[11].placelist.Length >= 3)
                {
                    if (placeSquareJosn.data.list[11].placelist[0].imgid == imgid)
                    {
                        shenghuo.SetImage1Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[11].placelist[1].imgid == imgid)
                    {
                        shenghuo.SetImage2Src(bmp);
                        return true;
                    }
                    if (placeSquareJosn.data.list[11].placelist[2].imgid == imgid)
                    {
                        shenghuo.SetImage3Src(bmp);
                        shenghuo.ImageIsOk();
                        return true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the square from placeSquareJosn. For each of the twelve fixed categories that is
        /// present, it sets the title, requests the thumbnails and stores each returned id in the
        /// entry's imgid, so PlaceSuqareImageCallback can match it later. With isLocationText true,
        /// only the first thumbnail per category is requested. Running animations are stopped
        /// first. An exception, such as a list shorter than twelve, stops the fill where it happens
        /// and is swallowed.
        /// </summary>
        private void InitializePlaceSuqare(bool isLocationText)
        {
            try
            {
                if (placeSquareJosn == null || placeSquareJosn.data == null)
                {
                    return;
                }
                scroll1.Visibility = Visibility.Visible;
                StopAnimate();
                int placeCount = 0;
                if (placeSquareJosn.data.list[0] != null && placeSquareJosn.data.list[0].category != null)
                {
                    tuijian.SetText(placeSquareJosn.data.list[0].title);
                    // Without isLocationText, every entry in the category gets a request, not only
                    // the three that are shown.
                    placeCount = placeSquareJosn.data.list[0].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        // The returned id is written into the entry itself, so the data object
                        // doubles as the lookup table for incoming images.
                        placeSquareJosn.data.list[0].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[0].placelist[i].thumbnail_url, this);
                    }
                    // Image URLs are handed to the control only when at least three thumbnails
                    // were requested; with isLocationText true, placeCount is 1, so none are.
                    if (placeCount >= 3)
                    {
                        tuijian.SetImage1Url(placeSquareJosn.data.list[0].placelist[0].thumbnail_url);
                        tuijian.SetImage2Url(placeSquareJosn.data.list[0].placelist[1].thumbnail_url);
                        tuijian.SetImage3Url(placeSquareJosn.data.list[0].placelist[2].thumbnail_url);
                    }
                }
                if (placeSquareJosn.data.list[1] != null && placeSquareJosn.data.list[1].category != null)
                {
                    renqi.SetText(placeSquareJosn.data.list[1].title);
                    placeCount = placeSquareJosn.data.list[1].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[1].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[1].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        renqi.SetImage1Url(placeSquareJosn.data.list[1].placelist[0].thumbnail_url);
                        renqi.SetImage2Url(placeSquareJosn.data.list[1].placelist[1].thumbnail_url);
                        renqi.SetImage3Url(placeSquareJosn.data.list[1].placelist[2].thumbnail_url);
                    }
                }
                if (placeSquareJosn.data.list[2] != null && placeSquareJosn.data.list[2].category != null)
                {
                    suibiankankan.SetText(placeSquareJosn.data.list[2].title);
                    placeCount = placeSquareJosn.data.list[2].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[2].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[2].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        suibiankankan.SetImage1Url(placeSquareJosn.data.list[2].placelist[0].thumbnail_url);
                        suibiankankan.SetImage2Url(placeSquareJosn.data.list[2].placelist[1].thumbnail_url);
                        suibiankankan.SetImage3Url(placeSquareJosn.data.list[2].placelist[2].thumbnail_url);
                    }
                    // For a nearbyplace category whose category_ext is 1, tile one is set straight
                    // away to an image packaged with the app.
                    if (placeSquareJosn.data.list[2].category_ext == "1" && placeSquareJosn.data.list[2].type == "nearbyplace")
                    {
                        suibiankankan.SetImage1Src(new BitmapImage(new Uri("/syvinor;component/Images/fujintupianwidth.png", UriKind.Relative)));
                    }
                }
                if (placeSquareJosn.data.list[3] != null && placeSquareJosn.data.list[3].category != null)
                {
                    xingkezhan.SetText(placeSquareJosn.data.list[3].title);
                    placeCount = placeSquareJosn.data.list[3].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[3].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[3].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        xingkezhan.SetImage1Url(placeSquareJosn.data.list[3].placelist[0].thumbnail_url);
                        xingkezhan.SetImage2Url(placeSquareJosn.data.list[3].placelist[1].thumbnail_url);
                        xingkezhan.SetImage3Url(placeSquareJosn.data.list[3].placelist[2].thumbnail_url);
                    }
                    if (placeSquareJosn.data.list[3].category_ext == "1" && placeSquareJosn.data.list[3].type == "nearbyplace")
                    {
                        xingkezhan.SetImage1Src(new BitmapImage(new Uri("/syvinor;component/Images/fujintupianfang.png", UriKind.Relative)));
                    }
                }
                if (placeSquareJosn.data.list[4] != null && placeSquareJosn.data.list[4].category != null)
                {
                    fashion.SetText(placeSquareJosn.data.list[4].title);
                    placeCount = placeSquareJosn.data.list[4].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[4].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[4].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        fashion.SetImage1Url(placeSquareJosn.data.list[4].placelist[0].thumbnail_url);
                        fashion.SetImage2Url(placeSquareJosn.data.list[4].placelist[1].thumbnail_url);
                        fashion.SetImage3Url(placeSquareJosn.data.list[4].placelist[2].thumbnail_url);
                    }
                    if (placeSquareJosn.data.list[4].category_ext == "1" && placeSquareJosn.data.list[4].type == "nearbyplace")
                    {
                        fashion.SetImage1Src(new BitmapImage(new Uri("/syvinor;component/Images/fujintupianfang.png", UriKind.Relative)));
                    }
                }
                if (placeSquareJosn.data.list[5] != null && placeSquareJosn.data.list[5].category != null)
                {
                    chongwu.SetText(placeSquareJosn.data.list[5].title);
                    placeCount = placeSquareJosn.data.list[5].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[5].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[5].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        chongwu.SetImage1Url(placeSquareJosn.data.list[5].placelist[0].thumbnail_url);
                        chongwu.SetImage2Url(placeSquareJosn.data.list[5].placelist[1].thumbnail_url);
                        chongwu.SetImage3Url(placeSquareJosn.data.list[5].placelist[2].thumbnail_url);
                    }
                    if (placeSquareJosn.data.list[5].category_ext == "1" && placeSquareJosn.data.list[5].type == "nearbyplace")
                    {
                        chongwu.SetImage1Src(new BitmapImage(new Uri("/syvinor;component/Images/fujintupianfang.png", UriKind.Relative)));
                    }
                }
                if (placeSquareJosn.data.list[6] != null && placeSquareJosn.data.list[6].category != null)
                {
                    remenpaike.SetText(placeSquareJosn.data.list[6].title);
                    placeCount = placeSquareJosn.data.list[6].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[6].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[6].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        remenpaike.SetImage1Url(placeSquareJosn.data.list[6].placelist[0].thumbnail_url);
                        remenpaike.SetImage2Url(placeSquareJosn.data.list[6].placelist[1].thumbnail_url);
                        remenpaike.SetImage3Url(placeSquareJosn.data.list[6].placelist[2].thumbnail_url);
                    }
                    if (placeSquareJosn.data.list[6].category_ext == "1" && placeSquareJosn.data.list[6].type == "nearbyplace")
                    {
                        remenpaike.SetImage1Src(new BitmapImage(new Uri("/syvinor;component/Images/fujintupianfang.png", UriKind.Relative)));
                    }
                }
                if (placeSquareJosn.data.list[7] != null && placeSquareJosn.data.list[7].category != null)
                {
                    meinv.SetText(placeSquareJosn.data.list[7].title);
                    placeCount = placeSquareJosn.data.list[7].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[7].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[7].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        meinv.SetImage1Url(placeSquareJosn.data.list[7].placelist[0].thumbnail_url);
                        meinv.SetImage2Url(placeSquareJosn.data.list[7].placelist[1].thumbnail_url);
                        meinv.SetImage3Url(placeSquareJosn.data.list[7].placelist[2].thumbnail_url);
                    }
                    if (placeSquareJosn.data.list[7].category_ext == "1" && placeSquareJosn.data.list[7].type == "nearbyplace")
                    {
                        meinv.SetImage1Src(new BitmapImage(new Uri("/syvinor;component/Images/fujintupianwidth.png", UriKind.Relative)));
                    }
                }
                if (placeSquareJosn.data.list[8] != null && placeSquareJosn.data.list[8].category != null)
                {
                    jietou.SetText(placeSquareJosn.data.list[8].title);
                    placeCount = placeSquareJosn.data.list[8].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[8].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[8].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        jietou.SetImage1Url(placeSquareJosn.data.list[8].placelist[0].thumbnail_url);
                        jietou.SetImage2Url(placeSquareJosn.data.list[8].placelist[1].thumbnail_url);
                        jietou.SetImage3Url(placeSquareJosn.data.list[8].placelist[2].thumbnail_url);
                    }
                    if (placeSquareJosn.data.list[8].category_ext == "1" && placeSquareJosn.data.list[8].type == "nearbyplace")
                    {
                        jietou.SetImage1Src(new BitmapImage(new Uri("/syvinor;component/Images/fujintupianfang.png", UriKind.Relative)));
                    }
                }
                if (placeSquareJosn.data.list[9] != null && placeSquareJosn.data.list[9].category != null)
                {
                    feilin.SetText(placeSquareJosn.data.list[9].title);
                    placeCount = placeSquareJosn.data.list[9].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[9].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[9].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        feilin.SetImage1Url(placeSquareJosn.data.list[9].placelist[0].thumbnail_url);
                        feilin.SetImage2Url(placeSquareJosn.data.list[9].placelist[1].thumbnail_url);
                        feilin.SetImage3Url(placeSquareJosn.data.list[9].placelist[2].thumbnail_url);
                    }
                    if (placeSquareJosn.data.list[9].category_ext == "1" && placeSquareJosn.data.list[9].type == "nearbyplace")
                    {
                        feilin.SetImage1Src(new BitmapImage(new Uri("/syvinor;component/Images/fujintupianfang.png", UriKind.Relative)));
                    }
                }
                if (placeSquareJosn.data.list[10] != null && placeSquareJosn.data.list[10].category != null)
                {
                    fujindingyou.SetText(placeSquareJosn.data.list[10].title);
                    placeCount = placeSquareJosn.data.list[10].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[10].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[10].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        fujindingyou.SetImage1Url(placeSquareJosn.data.list[10].placelist[0].thumbnail_url);
                        fujindingyou.SetImage2Url(placeSquareJosn.data.list[10].placelist[1].thumbnail_url);
                        fujindingyou.SetImage3Url(placeSquareJosn.data.list[10].placelist[2].thumbnail_url);
                    }
                    if (placeSquareJosn.data.list[10].category_ext == "1" && placeSquareJosn.data.list[10].type == "nearbyplace")
                    {
                        fujindingyou.SetImage1Src(new BitmapImage(new Uri("/syvinor;component/Images/fujintupianfang.png", UriKind.Relative)));
                    }
                }
                if (placeSquareJosn.data.list[11] != null && placeSquareJosn.data.list[11].category != null)
                {
                    shenghuo.SetText(placeSquareJosn.data.list[11].title);
                    placeCount = placeSquareJosn.data.list[11].placelist.Count();
                    if (isLocationText)
                    {
                        placeCount = 1;
                    }
                    for (int i = 0; i < placeCount; i++)
                    {
                        placeSquareJosn.data.list[11].placelist[i].imgid = app.netImg.AddRequest(placeSquareJosn.data.list[11].placelist[i].thumbnail_url, this);
                    }
                    if (placeCount >= 3)
                    {
                        shenghuo.SetImage1Url(placeSquareJosn.data.list[11].placelist[0].thumbnail_url);
                        shenghuo.SetImage2Url(placeSquareJosn.data.list[11].placelist[1].thumbnail_url);
                        shenghuo.SetImage3Url(placeSquareJosn.data.list[11].placelist[2].thumbnail_url);
                    }
                    if (placeSquareJosn.data.list[11].category_ext == "1" && placeSquareJosn.data.list[11].type == "nearbyplace")
                    {
                        shenghuo.SetImage1Src(new BitmapImage(new Uri("/syvinor;component/Images/fujintupianfang.png", UriKind.Relative)));
                    }
                }
                // The only call in this class passes false, so a freshly loaded square always
                // schedules its animations one second later.
                if (!isLocationText)
                {
                    timer.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Chains the square animations: when a control finishes, the next one in its ring starts.
        /// There are three rings: suibiankankan and fashion alternating; chongwu, tuijian, meinv
        /// and jietou; and shenghuo, feilin, fujindingyou, renqi, xingkezhan and remenpaike.
        /// ShowAnimate starts at most one member of each ring, so no more than three tiles animate
        /// at once. A name not listed here starts nothing.
        /// </summary>
        public void AnimateEnd(UserControl control)
        {
            string name = control.Name;
            switch (name)
            {
                case "suibiankankan":
                    fashion.ShowAnimate();
                    break;
                case "fashion":
                    suibiankankan.ShowAnimate();
                    break;
                case "chongwu":
                    tuijian.ShowAnimate();
                    break;
                case "tuijian":
                    meinv.ShowAnimate();
                    break;
                case "meinv":
                    jietou.ShowAnimate();
                    break;
                case "shenghuo":
                    feilin.ShowAnimate();
                    break;
                case "jietou":
                    chongwu.ShowAnimate();
                    break;
                case "feilin":
                    fujindingyou.ShowAnimate();
                    break;
                case "fujindingyou":
                    renqi.ShowAnimate();
                    break;
                case "renqi":
                    xingkezhan.ShowAnimate();
                    break;
                case "xingkezhan":
                    remenpaike.ShowAnimate();
                    break;
                case "remenpaike":
                    shenghuo.ShowAnimate();
                    break;
            }
        }

        /// <summary>
        /// 停止TudingSquare的动画
        /// </summary>
        public void StopAnimate()
        {
            // Returns at once unless ShowAnimate has run since the last stop, so repeated calls
            // leave the controls alone.
            if (isPlaceSquareAnimate == false)
            {
                return;
            }
            else
            {
                isPlaceSquareAnimate = false;
            }
            // Also cancels a pending one-second start.
            timer.Stop();
            renqi.StopAnimate();
            fashion.StopAnimate();
            chongwu.StopAnimate();
            tuijian.StopAnimate();
            meinv.StopAnimate();
            shenghuo.StopAnimate();
            jietou.StopAnimate();
            feilin.StopAnimate();
            xingkezhan.StopAnimate();
            fujindingyou.StopAnimate();
            remenpaike.StopAnimate();
            suibiankankan.StopAnimate();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stopped before ShowAnimate, so the timer acts as a one-shot delay.
            timer.Stop();
            ShowAnimate();
        }

        /// <summary>
        /// 开始TudingSquare的动画
        /// </summary>
        public void ShowAnimate()
        {
            // Halts any running chains first, so that each ring ends up with a single active
            // member.
            StopAnimate();
            isPlaceSquareAnimate = false;
            Random random = new Random();
            // Ring one: remainder 1 starts suibiankankan, while 0 or 2 start fashion, so fashion
            // leads about two times in three.
            int i = random.Next() % 3;
            switch (i)
            {
                case 1:
                    suibiankankan.ShowAnimate();
                    break;
                default:
                    fashion.ShowAnimate();
                    break;
            }
            // Ring two: each remainder from 0 to 3 picks one of its four members.
            i = random.Next() % 4;
            switch (i)
            {
                case 0:
                    chongwu.ShowAnimate();
                    break;
                case 1:
                    tuijian.ShowAnimate();
                    break;
                case 2:
                    meinv.ShowAnimate();
                    break;
                default:
                    jietou.ShowAnimate();
                    break;
            }
            // Ring three: remainder 2 starts nothing, so this ring stays still about a quarter of
            // the time; 0, 1 and 3 start shenghuo, feilin or renqi.
            i = random.Next() % 4;
            switch (i)
            {
                case 0:
                    shenghuo.ShowAnimate();
                    break;
                case 1:
                    feilin.ShowAnimate();
                    break;
                case 2:
                    break;
                default:
                    renqi.ShowAnimate();
                    break;
            }
            // Set last, so that the next StopAnimate actually stops the controls.
            isPlaceSquareAnimate = true;
        }

        /// <summary>
        /// Fills the profile tab from myDetailJosn: zombie marker, badge, follow and fan counts,
        /// name, gender and age, optional location, trimmed about text, head picture and the
        /// thumbnails of the user's places. These images are requested straight into their target
        /// Image controls, so they need no id matching.
        /// </summary>
        private void InitializeMyDetail()
        {
            if (myDetailJosn == null || myDetailJosn.data == null)
            {
                return;
            }
            if (myDetailJosn.data.is_zombie == "true")
            {
                jiangshiImage.Visibility = Visibility.Visible;
            }
            else
            {
                jiangshiImage.Visibility = Visibility.Collapsed;
            }
            // Same badge precedence as in feed rows. A user with none of the three flags leaves
            // the badges as they were.
            if (myDetailJosn.data.is_organization == "true")
            {
                pictureTitle.SetStarUser_blue(true);
            }
            else if (myDetailJosn.data.is_super_star == "true")
            {
                pictureTitle.SetStarUser(true);
            }
            else if (myDetailJosn.data.is_tortabex_vip == "true")
            {
                pictureTitle.SetStarUser_red(true);
            }
            FellowBtn.SetNumValue(myDetailJosn.data.followscount);
            FansBtn.SetNumValue(myDetailJosn.data.fanscount);
            pictureTitle.SetPersonBtnText(AppResource.ChangePhoto);
            pictureTitle.SetPersonName(myDetailJosn.data.name);
            // Gender and age are joined with a single space.
            pictureTitle.SetPersonSex(myDetailJosn.data.gender + " " +
                                      myDetailJosn.data.age);
            // The location shows only when haveloc is the string 1; anything else blanks it.
            if (myDetailJosn.data.haveloc == "1")
            {
                pictureTitle.SetPersonAdd(myDetailJosn.data.locdesc);
            }
            else
            {
                pictureTitle.SetPersonAdd(string.Empty);
            }
            string about_me = myDetailJosn.data.about_me;
            // A null about_me throws here. ProgressCallBack's catch then reports a data error, and
            // the fields after this point stay unset.
            about_me = about_me.Trim();
            pictureTitle.SetPersonTitle(about_me);

            if (myDetailJosn.data.thumbnail_url.Length > 0)
            {
                app.netImg.AddRequest(myDetailJosn.data.thumbnail_url, pictureTitle.PersonHead);
            }
            MyPlaceBtn.SetBtnNum(myDetailJosn.data.placecount);
            if (myDetailJosn.data.places.Count() > 0)
            {
                int count = myDetailJosn.data.places.Count();
                // Place j goes into button image slot j. Entries with an empty URL leave their
                // slot unchanged.
                for (int j = 0; j < count; j++)
                {
                    if (!string.IsNullOrEmpty(myDetailJosn.data.places[j].thumbnail_url))
                    {
                        app.netImg.AddRequest(myDetailJosn.data.places[j].thumbnail_url, MyPlaceBtn.GetBtnImg(j));
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes whichever tab is visible. On the feed tab it also closes any open action popup
        /// and re-enables the body before requesting the feed again.
        /// </summary>
        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            int index = HomePanorama.SelectedIndex;
            switch (index)
            {
                case 0:
                    ProgressPopupSelf.IsOpen = false;
                    ProgressPopupOther.IsOpen = false;
                    ppReplyComment.IsOpen = false;
                    BodyPanel.IsHitTestVisible = true;
                    RefreshEventList();
                    bar.Visibility = Visibility.Visible;
                    break;
                case 1:
                    bar.Visibility = Visibility.Visible;
                    placeSquerRequestId = app.netWork.Place_CustomizedSquare(this);
                    break;
                case 2:
                    bar.Visibility = Visibility.Visible;
                    calendarRequestId = app.netWork.GetPersonDetail(app.login.data.USER_ID, "calendar", app.lon.ToString(), app.lat.ToString(), this);
                    break;
                default:
                    (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
                    break;
            }
        }

        private void ApplicationBarIconMessage_Click(object sender, EventArgs e)
        {
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri("/Message/MessageDefault.xaml?type=", UriKind.Relative));
        }

        /// <summary>
        /// Opens the camera page with id 1 and is_album 0. The album button below opens the same
        /// page with id 2 and is_album 1, and the pinned tile uses id 0.
        /// </summary>
        private void ApplicationBarIconCamera_Click(object sender, EventArgs e)
        {
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            string url = "/Camera/CameraDefault.xaml?id=";
            url += "1";
            app.is_album = "0";
            rootFrame.Navigate(new Uri(url, UriKind.Relative));
        }

        /// <summary>
        /// Opening the album needs a one-time consent. Accepting it stores the flag under
        /// AllowUploadImg, so later taps go straight to the page; cancelling does nothing.
        /// </summary>
        private void ApplicationBarIconFolder_Click(object sender, EventArgs e)
        {
            if (isAllowUploadImg)
            {
                var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                string url = "/Camera/CameraDefault.xaml?id=";
                url += "2";
                app.is_album = "1";
                rootFrame.Navigate(new Uri(url, UriKind.Relative));
            }
            else
            {
                MessageBoxResult result = MessageBox.Show(AppResource.IsAllowImages, AppResource.TiShi,
                                                          MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    isAllowUploadImg = true;
                    IsolatedStorageHelper.SaveObject<bool>("AllowUploadImg", isAllowUploadImg);
                    var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                    string url = "/Camera/CameraDefault.xaml?id=";
                    url += "2";
                    app.is_album = "1";
                    rootFrame.Navigate(new Uri(url, UriKind.Relative));
                }
            }
        }

        private void ApplicationBarIconSearch_Click(object sender, EventArgs e)
        {
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            string url = "/HomePage/SearchPage.xaml";
            rootFrame.Navigate(new Uri(url, UriKind.Relative));
        }

        /// <summary>
        /// After a head photo is picked, the image is re-encoded as a 200 by 200 JPEG into
        /// tmpChooseImg.jpg in isolated storage, replacing any earlier file. The upload then starts
        /// on the dispatcher, and its id is kept in uploadImageRequestId. Cancelling the chooser
        /// does nothing. A decode or storage error shows the open-picture failure message.
        /// </summary>
        private void photoChooserTask_Completed(object sender, PhotoResult e)
        {
            try
            {
                if (e.TaskResult == TaskResult.OK)
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.SetSource(e.ChosenPhoto);
                    using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (storage.FileExists("tmpChooseImg.jpg"))
                        {
                            storage.DeleteFile("tmpChooseImg.jpg");
                        }
                        using (var stream = storage.CreateFile("tmpChooseImg.jpg"))
                        {
                            WriteableBitmap writeableBitmap = new WriteableBitmap(bitmap);
                            // SaveJpeg arguments: target width 200, target height 200, orientation
                            // 0, quality 100.
                            writeableBitmap.SaveJpeg(stream, 200, 200, 0, 100);
                            stream.Close();
                        }
                    }
                    // The upload is queued only after the using blocks have closed the file.
                    Dispatcher.BeginInvoke(() =>
                                               {

                                                   bar.Visibility = Visibility.Visible;
                                                   try
                                                   {
                                                       uploadImg = null;
                                                       uploadImg = new NetUploadImg(this, app);
                                                       // uploadImageRequestId lets ProgressCallBack
                                                       // recognise the upload reply and show the new head
                                                       // thumbnail.
                                                       uploadImageRequestId = uploadImg.UploadHeadImage();
                                                   }
                                                   catch (Exception)
                                                   {
                                                   }
                                               });
                }
            }
            catch (Exception)
            {
                MessageBox.Show(AppResource.OpenPictureFail);
            }
        }

        private void cameraCaptureTask_Completed(object sender, PhotoResult e)
        {
        }

        /// <summary>
        /// Opening messages resets both local unread counters to 0 before navigating to message
        /// type 1. The badges are not redrawn here, but OnNavigatedTo redraws them from the
        /// counters when the user comes back.
        /// </summary>
        private void TitleControl_MessageClick(object sender, RoutedEventArgs e)
        {
            app.UpdataTile();
            app.message_1 = "0";
            app.message_0 = "0";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            string gotoUri = "/Message/MessageDefault.xaml?type=1";
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        /// <summary>
        /// The same reset for the message type 0 view, with both badges redrawn immediately.
        /// </summary>
        private void TitleControl_RemindClick(object sender, RoutedEventArgs e)
        {
            app.UpdataTile();
            app.message_1 = "0";
            app.message_1 = "0";
            app.message_0 = "0";
            TitleControl.SetMessageNum(app.message_0);
            TitleControl.SetRemindNum(app.message_1);
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            string gotoUri = "/Message/MessageDefault.xaml?type=0";
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        /// <summary>
        /// Signs the user out. It unregisters the push token, stops and unhooks this page's timers
        /// and the network timer, and wipes the password, session id and user id. It resets the
        /// square and profile controls, deletes the pinned camera tile, and removes the stored
        /// settings and login. Finally it sets isNeedLogin, so the next Homepage load logs in
        /// again, and navigates to MainPage.
        /// </summary>
        private void GotoLoginPage()
        {
            // The token removal is sent before the session fields are wiped below.
            app.netWork.People_DeleteiPhoneToken(this);
            timer.Stop();
            timer.Tick -= timer_Tick;
            app.netWork.timer.Stop();
            // The network layer's own timer is stopped and unhooked too, not only this page's
            // timers.
            app.netWork.timer.Tick -= app.netWork.timer_Tick;
            app.login.data.userpassword = "";
            app.login.data.userpassword2 = string.Empty;
            // An empty sid is also what makes distimer_Tick stop if it still fires.
            app.login.data.sid = string.Empty;
            app.login.data.USER_ID = string.Empty;
            if (app.login.data.nearAtfriend != null)
            {
                app.login.data.nearAtfriend.Clear();
            }
            distimer.Stop();
            distimer.Tick -= distimer_Tick;
            renqi.ResetControl();
            fashion.ResetControl();
            chongwu.ResetControl();
            tuijian.ResetControl();
            meinv.ResetControl();
            shenghuo.ResetControl();
            jietou.ResetControl();
            feilin.ResetControl();
            suibiankankan.ResetControl();
            // The pinned camera tile, found by id=0 in its URI, is deleted as part of sign-out.
            var shortCut = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("id=0"));
            if (shortCut != null)
            {
                shortCut.Delete();
            }

            MyPlaceBtn.ResetControl();
            app.isVerify = false;
            app.isNeedLogin = true;
            IsolatedStorageHelper.DeleteObject("UserLocationSetting");
            IsolatedStorageHelper.DeleteObject("LoginInfo");
            string gotoUri = "/MainPage.xaml?index=";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        /// <summary>
        /// This menu handler and the ones that follow each navigate the root frame to a fixed page
        /// and keep no state.
        /// </summary>
        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            string gotoUri = "/Person/FindPeopleInnerPage.xaml?searchKey=";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        private void ApplicationBarMenuItemNewPlace_Click(object sender, EventArgs e)
        {
            string gotoUri = "/HomePage/NewPlaceList.xaml";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        private void ApplicationBarMenuItem_Click_1(object sender, EventArgs e)
        {
            string gotoUri = "/Settings/SharingSettingsDefaultPage.xaml";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        /// <summary>
        /// Creates the camera shortcut tile only if none exists. Its URI contains id=0, which
        /// BulidApplicationBar and GotoLoginPage use to find it.
        /// </summary>
        private void ApplicationBarPutToStar_Click(object sender, EventArgs e)
        {
            var shortCut = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("id=0"));
            if (shortCut == null)
            {
                StandardTileData tileData = new StandardTileData
                {
                    BackgroundImage = new Uri("shortcutIcon.png", UriKind.Relative),
                    Title = AppResource.SendPhotoToBelrenor,
                    Count = 0,
                };
                ShellTile.Create(new Uri("/Camera/CameraDefault.xaml?id=0", UriKind.Relative), tileData);
            }
        }

        private void ApplicationBarMenuItem_Click_2(object sender, EventArgs e)
        {
            string gotoUri = "/Settings/SettingPage.xaml?index=";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        private void ApplicationBarMenuItem_Click_star(object sender, EventArgs e)
        {
            string gotoUri = "/Settings/ApplyStar.xaml";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        private void ApplicationBarIconAboutBelrenor_Click(object sender, EventArgs e)
        {
            string gotoUri = "/Settings/AboutBelrenorPage.xaml";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        private void ApplicationBarIconFeedBack_Click(object sender, EventArgs e)
        {
            string gotoUri = "/Settings/FeedbackPage.xaml";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }
        private void ApplicationBarIconPrivacy_Statement_Click(object sender, EventArgs e)
        {
            string gotoUri = "/Settings/Privacy_Statement.xaml";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        private void ApplicationBarMenuItem_Click_3(object sender, EventArgs e)
        {
            // The sign-out menu entry uses the same teardown as a failed login.
            GotoLoginPage();
        }

        /// <summary>
        /// xingkezhan, remenpaike and fujindingyou have tap handlers that open fixed pages: the
        /// star station with Type star or hotuser, and the nearby-user page.
        /// </summary>
        private void xingkezhan_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Ground/StarStation.xaml?Type=star", UriKind.Relative));
        }

        private void remenpaike_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Ground/StarStation.xaml?Type=hotuser", UriKind.Relative));
        }

        private void fujindingyou_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Ground/NearByUser.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Opens the detail list for a square category. The tapped control's Tag holds its index
        /// into placeSquareJosn.data.list. A null or category-less entry still navigates, with
        /// empty parameters. The title is URL-encoded because it goes into the query string.
        /// </summary>
        private void PlaceSquarePhoto_Click(object sender, RoutedEventArgs e)
        {
            Control imageGroup = sender as Control;
            if (imageGroup == null)
            {
                return;
            }
            string type = string.Empty;
            string subType = string.Empty;
            string title = string.Empty;
            string category_ext = string.Empty;
            // Convert.ToInt32 of a null Tag gives 0, so an untagged control opens category 0.
            int categoryIndex = Convert.ToInt32(imageGroup.Tag);
            if (placeSquareJosn.data.list[categoryIndex] != null && placeSquareJosn.data.list[categoryIndex].category != null)
            {
                PlaceSquareJsonDataList item = placeSquareJosn.data.list[categoryIndex];
                type = item.type;
                subType = item.value;
                title = item.title;
                category_ext = item.category_ext;
            }
            NavigationService.Navigate(
                new Uri(string.Format("/Ground/SquareCategoryDetail.xaml?Type={0}&sub_type={1}&title={2}&category_ext={3}",
                                      type, subType, HttpUtility.UrlEncode(title), category_ext), UriKind.Relative));
        }

        private void FellowEventList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void ApplicationBarIconMore_Click(object sender, EventArgs e)
        {
            EventListAddMore();
        }

        /// <summary>
        /// Requests the next feed page unless there is no feed, fellowEventOffset has already
        /// reached the entry count, or havenextpage is false. The last row shows the reloading text
        /// until a reply or a failure clears it. The request passes the stored from_date cursor and
        /// the current entry count as the offset; for example, with 20 entries, it asks from offset
        /// 20.
        /// </summary>
        private void EventListAddMore()
        {
            if (fellowEventList == null)
            {
                return;
            }
            int total = fellowEventList.data.data.Count();
            if (fellowEventOffset >= total)
            {
                return;
            }
            // Only the exact text false stops paging; any other value, true included, lets the
            // request go out.
            if (fellowEventList.data.havenextpage.CompareTo("false") == 0)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            if (fellowEventListItems == null || fellowEventListItems.Count > 0)
            {
                fellowEventListItems[fellowEventListItems.Count - 1].LoadingMore = AppResource.Reloading;
            }
            addFellowEventRequestId = app.netWork.GetEventList(fellowEventList.data.from_date, "follow", app.lon.ToString(), app.lat.ToString(), ConstData.FELLOWEVENTLISTNUM, total, this);
        }

        /// <summary>
        /// Reloads the feed from the top. It stops audio, resets valueoffset so pictures near row 0
        /// are loaded, and requests the first page.
        /// </summary>
        private void RefreshEventList()
        {
            if (!string.IsNullOrEmpty(PlayMedia.previousUri))
            {
                MediaPlayer.Stop();
            }
            valueoffset = 0;
            bar.Visibility = Visibility.Visible;
            fellowEventRequestId = app.netWork.GetEventList("", "follow", app.lon.ToString(), app.lat.ToString(), ConstData.FELLOWEVENTLISTNUM, 0, this);
            // Scrolls the current rows back to the top at once, without waiting for the reply.
            if (fellowEventstlist != null && fellowEventstlist.Items.Count() > 0)
            {
                fellowEventstlist.ScrollIntoView(fellowEventstlist.Items[0]);
                fellowEventstlist.UpdateLayout();
            }

        }

        private void buttonPraiser_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Climbs seven parents from the tapped button to its ListBoxItem, so that count must match
        /// the nesting of the item template. IndexFromContainer then gives the row index, which
        /// also indexes fellowEventList.data.data. It opens the reply page for the picture itself,
        /// with reply_uid and old_comment set to 0.
        /// </summary>
        private void CommentBtn_Click(object sender, RoutedEventArgs e)
        {
            Button CommentBtn = sender as Button;
            var stackPanel = VisualTreeHelper.GetParent(CommentBtn);
            var grid = VisualTreeHelper.GetParent(stackPanel);
            var stackPanel2 = VisualTreeHelper.GetParent(grid);
            var stackPanel1 = VisualTreeHelper.GetParent(stackPanel2);
            var listBox = VisualTreeHelper.GetParent(stackPanel1);
            var contentPresenter = VisualTreeHelper.GetParent(listBox);
            var listBoxItem = VisualTreeHelper.GetParent(contentPresenter) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            string strGotoPage = "/Message/ReplyComment.xaml?id=";
            strGotoPage += item.target_id;
            strGotoPage += "&reply_uid=0";
            strGotoPage += "&old_comment=0";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        /// <summary>
        /// Uses the same seven-level climb as CommentBtn_Click and opens the forward page for the
        /// row's picture.
        /// </summary>
        private void ForwardBtn_Click(object sender, RoutedEventArgs e)
        {
            Button forwardBtn = sender as Button;
            var stackPanel = VisualTreeHelper.GetParent(forwardBtn);
            var grid = VisualTreeHelper.GetParent(stackPanel);
            var stackPanel2 = VisualTreeHelper.GetParent(grid);
            var stackPanel1 = VisualTreeHelper.GetParent(stackPanel2);
            var listBox = VisualTreeHelper.GetParent(stackPanel1);
            var contentPresenter = VisualTreeHelper.GetParent(listBox);
            var listBoxItem = VisualTreeHelper.GetParent(contentPresenter) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            string strGotoPage = "/Message/ForwardPage.xaml?id=";
            strGotoPage += item.target_id;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        /// <summary>
        /// Toggles the like on a row; the climb here is also seven levels. The same
        /// AddPraiseRequest goes out in both directions. Locally, the count moves by one and the
        /// like icons swap without waiting for the reply; for example, false with count 12 becomes
        /// true with 13, and a second tap returns to false and 12. int.Parse needs the count to be
        /// numeric text.
        /// </summary>
        private void PraiseBtn_Click(object sender, RoutedEventArgs e)
        {
            Button PraiseBtn = sender as Button;
            var stackPanel = VisualTreeHelper.GetParent(PraiseBtn);
            var grid1 = VisualTreeHelper.GetParent(stackPanel);
            var stackPanel2 = VisualTreeHelper.GetParent(grid1);
            var grid = VisualTreeHelper.GetParent(stackPanel2);
            var stackPanel1 = VisualTreeHelper.GetParent(grid);
            var grid0 = VisualTreeHelper.GetParent(stackPanel1);
            var listBoxItem = VisualTreeHelper.GetParent(grid0) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            if (item.comment_good == "false")
            {
                int goodCount;
                app.netWork.AddPraiseRequest(item.target_id, this);
                goodCount = int.Parse(item.target_place_good_count);
                goodCount = goodCount + 1;
                item.target_place_good_count = goodCount.ToString();
                item.comment_good = "true";
                fellowEventListItems[index].Praise = item.target_place_good_count + " " + AppResource.Praise;
                fellowEventListItems[index].Yizan = Visibility.Visible;
                fellowEventListItems[index].Weizan = Visibility.Collapsed;
            }
            else
            {
                int goodCount;
                app.netWork.AddPraiseRequest(item.target_id, this);
                goodCount = int.Parse(item.target_place_good_count);
                goodCount = goodCount - 1;
                item.target_place_good_count = goodCount.ToString();
                item.comment_good = "false";
                fellowEventListItems[index].Praise = item.target_place_good_count + " " + AppResource.Praise;
                fellowEventListItems[index].Yizan = Visibility.Collapsed;
                fellowEventListItems[index].Weizan = Visibility.Visible;
            }
        }

        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            EventListAddMore();
        }

        /// <summary>
        /// Opens the picture owner's page from the place line, but only for rows whose creator
        /// thumbnail URL is empty. For any other row the tap is ignored.
        /// </summary>
        private void PicturePlaceImageBtn_Click(object sender, RoutedEventArgs e)
        {
            Button PicturePlaceImageBtn = sender as Button;
            var stackPanel = VisualTreeHelper.GetParent(PicturePlaceImageBtn);
            var stackPanel4 = VisualTreeHelper.GetParent(stackPanel);
            var stackPanel2 = VisualTreeHelper.GetParent(stackPanel4);
            var stackPanel1 = VisualTreeHelper.GetParent(stackPanel2);
            var grid = VisualTreeHelper.GetParent(stackPanel1);
            var grid0 = VisualTreeHelper.GetParent(grid);
            var listBoxItem = VisualTreeHelper.GetParent(grid0) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            if (item == null)
            {
                return;
            }
            if (item.target_creator_thumbnail_url.Length > 0)
            {
                return;
            }
            string strGotoPage = "/Person/OtherPersonPage.xaml?id=";
            strGotoPage += item.target_user_id;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        /// <summary>
        /// Climbs six levels from the head button and opens the profile of the user who posted the
        /// event (user_id, not the picture's target_user_id).
        /// </summary>
        private void HeadImageBtn_Click(object sender, RoutedEventArgs e)
        {
            Button HeadImageBtn = sender as Button;
            var stackPanel4 = VisualTreeHelper.GetParent(HeadImageBtn);
            var stackPanel3 = VisualTreeHelper.GetParent(stackPanel4);
            var grid3 = VisualTreeHelper.GetParent(stackPanel3);
            var grid0 = VisualTreeHelper.GetParent(grid3);
            var grid5 = VisualTreeHelper.GetParent(grid0);
            var listBoxItem = VisualTreeHelper.GetParent(grid5) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }

            EventsItemData item = fellowEventList.data.data[index];
            if (item == null)
            {
                return;
            }
            string strGotoPage = "/Person/OtherPersonPage.xaml?id=";
            strGotoPage += item.user_id;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        /// <summary>
        /// Handles a tap on the first inline comment; the climb is eight levels. It builds the
        /// reply URI for that comment into replyComment.Tag, stores the commenter id in
        /// visitHome.Tag, then opens ppReplyComment and disables the body until a popup action or
        /// the back key re-enables it. The old comment is escaped with Uri.EscapeDataString, so hi
        /// there becomes hi%20there.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            var stackPanel4 = VisualTreeHelper.GetParent(button);
            var stackPanel3 = VisualTreeHelper.GetParent(stackPanel4);
            var grid3 = VisualTreeHelper.GetParent(stackPanel3);
            var stackPanel2 = VisualTreeHelper.GetParent(grid3);
            var stackPanel1 = VisualTreeHelper.GetParent(stackPanel2);
            var grid0 = VisualTreeHelper.GetParent(stackPanel1);
            var grid5 = VisualTreeHelper.GetParent(grid0);
            var listBoxItem = VisualTreeHelper.GetParent(grid5) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            if (item == null)
            {
                return;
            }
            string strGotoPage = "/Message/ReplyComment.xaml?id=";
            strGotoPage += item.target_id;
            strGotoPage = strGotoPage + "&reply_uid=" + item.target_commentlist[0].user_id;
            strGotoPage = strGotoPage + "&old_comment=" + Uri.EscapeDataString(item.target_commentlist[0].comment);
            replyComment.Tag = strGotoPage;
            visitHome.Tag = item.target_commentlist[0].user_id;
            ppReplyComment.IsOpen = true;
            BodyPanel.IsHitTestVisible = false;
        }

        /// <summary>
        /// Same as Button_Click, for the second comment. Rows with fewer than two comments are
        /// ignored.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            var stackPanel4 = VisualTreeHelper.GetParent(button);
            var stackPanel3 = VisualTreeHelper.GetParent(stackPanel4);
            var grid3 = VisualTreeHelper.GetParent(stackPanel3);
            var stackPanel2 = VisualTreeHelper.GetParent(grid3);
            var stackPanel1 = VisualTreeHelper.GetParent(stackPanel2);
            var grid0 = VisualTreeHelper.GetParent(stackPanel1);
            var grid5 = VisualTreeHelper.GetParent(grid0);
            var listBoxItem = VisualTreeHelper.GetParent(grid5) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            if (item == null)
            {
                return;
            }
            if (item.target_commentlist.Count() < 2)
            {
                return;
            }
            string strGotoPage = "/Message/ReplyComment.xaml?id=";
            strGotoPage += item.target_id;
            strGotoPage = strGotoPage + "&reply_uid=" + item.target_commentlist[1].user_id;
            strGotoPage = strGotoPage + "&old_comment=" + Uri.EscapeDataString(item.target_commentlist[1].comment);
            replyComment.Tag = strGotoPage;
            visitHome.Tag = item.target_commentlist[1].user_id;
            ppReplyComment.IsOpen = true;
            BodyPanel.IsHitTestVisible = false;
        }

        /// <summary>
        /// Same as Button_Click, for the third comment. Rows with fewer than three comments are
        /// ignored.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            var stackPanel4 = VisualTreeHelper.GetParent(button);
            var stackPanel3 = VisualTreeHelper.GetParent(stackPanel4);
            var grid3 = VisualTreeHelper.GetParent(stackPanel3);
            var stackPanel2 = VisualTreeHelper.GetParent(grid3);
            var stackPanel1 = VisualTreeHelper.GetParent(stackPanel2);
            var grid0 = VisualTreeHelper.GetParent(stackPanel1);
            var grid5 = VisualTreeHelper.GetParent(grid0);
            var listBoxItem = VisualTreeHelper.GetParent(grid5) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            if (item == null)
            {
                return;
            }
            if (item.target_commentlist.Count() < 3)
            {
                return;
            }
            string strGotoPage = "/Message/ReplyComment.xaml?id=";
            strGotoPage += item.target_id;
            strGotoPage = strGotoPage + "&reply_uid=" + item.target_commentlist[2].user_id;
            strGotoPage = strGotoPage + "&old_comment=" + Uri.EscapeDataString(item.target_commentlist[2].comment);
            replyComment.Tag = strGotoPage;
            visitHome.Tag = item.target_commentlist[2].user_id;
            ppReplyComment.IsOpen = true;
            BodyPanel.IsHitTestVisible = false;
        }

        /// <summary>
        /// Remembers the row's picture id, owner, thumbnail URL and name for the popup actions. It
        /// then opens the self popup when the owner is the signed-in user, or the other popup
        /// otherwise. The body stays disabled while either popup is open.
        /// </summary>
        private void MoreBtn_Click(object sender, RoutedEventArgs e)
        {
            Button MoreBtn = sender as Button;
            var stackPanel4 = VisualTreeHelper.GetParent(MoreBtn);
            var stackPanel3 = VisualTreeHelper.GetParent(stackPanel4);
            var grid3 = VisualTreeHelper.GetParent(stackPanel3);
            var stackPanel2 = VisualTreeHelper.GetParent(grid3);
            var stackPanel1 = VisualTreeHelper.GetParent(stackPanel2);
            var grid0 = VisualTreeHelper.GetParent(stackPanel1);
            var listBoxItem = VisualTreeHelper.GetParent(grid0) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            if (item == null)
            {
                return;
            }
            placeId = item.target_id;
            userId = item.user_id;
            placeUrl = item.target_thumbnail_url;
            displayName = item.display_name;
            if (item.user_id == app.login.data.USER_ID)
            {
                ProgressPopupSelf.IsOpen = true;
            }
            else
            {
                ProgressPopupOther.IsOpen = true;
            }
            BodyPanel.IsHitTestVisible = false;
        }

        /// <summary>
        /// Sends the report at once, without confirmation. ProgressCallBack closes the popup and
        /// reloads the feed when the report succeeds.
        /// </summary>
        private void report_MouseEnter(object sender, GestureEventArgs e)
        {
            reportRequestId = app.netWork.ReportPlace(placeId, this);
        }

        /// <summary>
        /// Deletion needs an OK. The reply branch in ProgressCallBack then closes the popup, marks
        /// the profile stale and reloads the feed.
        /// </summary>
        private void delete_MouseEnter(object sender, GestureEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(AppResource.IsDeletePic, AppResource.TiShi, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                delPicRequestId = app.netWork.DelPlace(placeId, this);
            }
        }

        /// <summary>
        /// Opens a private message to the remembered owner, then closes the popup and re-enables
        /// the body.
        /// </summary>
        private void sendmsg_MouseEnter(object sender, GestureEventArgs e)
        {
            string gotoUri = "/Message/ReplyMessage.xaml?id=";
            gotoUri += userId;
            NavigationService.Navigate(new Uri(gotoUri, UriKind.Relative));
            ProgressPopupOther.IsOpen = false;
            BodyPanel.IsHitTestVisible = true;
        }

        private void BtnMore_MouseEnter(object sender, GestureEventArgs e)
        {
            EventListAddMore();
        }

        /// <summary>
        /// Climbs seven levels and opens the place detail page for the row with index=1.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            var stackPanel = VisualTreeHelper.GetParent(button);
            var grid1 = VisualTreeHelper.GetParent(stackPanel);
            var grid0 = VisualTreeHelper.GetParent(grid1);
            var grid3 = VisualTreeHelper.GetParent(grid0);
            var grid2 = VisualTreeHelper.GetParent(grid3);
            var listBox = VisualTreeHelper.GetParent(grid2);
            var listBoxItem = VisualTreeHelper.GetParent(listBox) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            if (item == null)
            {
                return;
            }
            placeId = item.target_id;
            userId = item.user_id;
            string strGotoPage = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
            strGotoPage = strGotoPage + item.target_id + "&index=1";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        /// <summary>
        /// Reacts to the feed starting or stopping scrolling, and does nothing while a load is in
        /// progress (bar visible). Scrolling disables the refresh button. When scrolling stops, the
        /// button is re-enabled and each ScrollViewer inside the list is checked: a position within
        /// 1 of the extent triggers EventListAddMore, and pictures are loaded around the new
        /// offset. For example, extent 40 and offset 39.5 differ by 0.5, so the next page is
        /// requested.
        /// </summary>
        private void fellowEventstlist_ScrollingStateChanged(object sender, ScrollingStateChangedEventArgs e)
        {
            lock (lockObj)
            {
                if (bar.Visibility == Visibility.Visible)
                {
                    return;
                }
                LazyListBox.LazyListBox stateListBox = sender as LazyListBox.LazyListBox;
                if (stateListBox != null)
                {
                    if (stateListBox.IsScrolling)
                    {
                        (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;
                    }
                    else
                    {
                        // ConstData.GetVisualChildCollection collects the ScrollViewer elements
                        // inside the list, and the loop handles however many it returns.
                        List<ScrollViewer> viewerList = ConstData.GetVisualChildCollection<ScrollViewer>(fellowEventstlist);
                        (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
                        foreach (ScrollViewer viewer in viewerList)
                        {
                            double value = viewer.VerticalOffset;
                            double extent = viewer.ExtentHeight;
                            // A zero extent means the viewer has no content yet, so it is skipped.
                            if (value >= 0 && extent > 0)
                            {
                                if (extent - value < 1)
                                {
                                    EventListAddMore();
                                }
                                // The raw VerticalOffset is passed here, and RefreshLoadMainImage
                                // compares it with row indices, so the offset is treated as a
                                // count of rows.
                                RefreshLoadMainImage(value);
                            }
                        }
                    }
                }
            }
        }

        private void visualStateGroup_CurrentStateChanged(object sender, System.Windows.VisualStateChangedEventArgs e)
        {
        }

        /// <summary>
        /// 刷新滚动时图片不下载
        /// </summary>
        private void RefreshLoadMainImg()
        {
            // Convenience overload: old position 0 with the stopped window.
            RefreshLoadMainImg(0, scrollStopDistanceItem);
        }
        /// <summary>
        /// Gives real pictures only to rows near the scroll offset. Rows whose index is within 2 of
        /// value get their picture from the large-square cache, or a download request when it is
        /// not cached; every other row is reset to the shared placeholder. For example, value 3.4
        /// keeps rows 2 to 5 and resets rows 0, 1 and 6 onward. Data is read from
        /// fellowEventList.data.data[i], relying on row i matching entry i.
        /// </summary>
        private void RefreshLoadMainImage(double value)
        {
            valueoffset = value;
            for (int i = 0; i < fellowEventListItems.Count(); i++)
            {
                if (Math.Abs(value - i) < 2)
                {
                    var photoStream = app.netImgSquareBig.GetPhotoStreamByUrl(fellowEventList.data.data[i].target_thumbnail_url);
                    if (photoStream == null)
                    {
                        // The new request id replaces the row's MainPictureId, so
                        // ProgressImgCallback recognises the download.
                        fellowEventListItems[i].MainPictureId = app.netImgSquareBig.AddRequest(fellowEventList.data.data[i].target_thumbnail_url, 0, this);
                    }
                    else
                    {
                        BitmapImage bmp = new BitmapImage();
                        bmp.SetSource(photoStream);
                        fellowEventListItems[i].MainPicture = bmp;
                        photoStream.Close();
                        photoStream.Dispose();
                    }
                }
                else
                {
                    fellowEventListItems[i].MainPicture = app.mainPicture;
                }
            }
        }
        /// <summary>
        /// Windowed variant based on listScrollPosition. It loads pictures from errorDistanceItem
        /// rows behind the new index to distance rows ahead. Then it resets to the placeholder
        /// every row of the previous window (3 or 10 rows, plus 2, around the old index) that lies
        /// more than distance away from the new index. For example: new index 5, distance 3, moving
        /// forward loads rows 3 to 8; with old index 1 after a stop, rows 0 to 6 are examined and
        /// rows 0 and 1 are reset.
        /// </summary>
        private void RefreshLoadMainImg(double oldPositon, int distance)
        {
            int newIndex = GetScrollItemIndex();
            int oldIndex = GetScrollItemIndex(oldPositon);
            // An old position at or before listScrollPosition counts as moving towards higher
            // rows, so loading walks forward from behind the new index; otherwise it walks
            // backward from ahead of it.
            if (oldPositon <= listScrollPosition)
            {
                for (int i = newIndex - errorDistanceItem; i <= newIndex + distance; i++)
                {
                    // A row must exist in both the bound list and the data, and must have a
                    // target_url, before its picture is loaded.
                    if (i >= 0 && i < fellowEventListItems.Count && fellowEventListItems.Count > i
                        && fellowEventList.data.data.Count() > i && fellowEventList.data.data[i].target_url.Length > 0)
                    {
                        int index = i;
                        var photoStream = app.netImgSquareBig.GetPhotoStreamByUrl(fellowEventList.data.data[index].target_thumbnail_url);
                        if (photoStream == null)
                        {
                            fellowEventListItems[index].MainPictureId =
                                app.netImgSquareBig.AddRequest(fellowEventList.data.data[index].target_thumbnail_url, 0, this);
                        }
                        else
                        {
                            // Bitmap creation is queued on the dispatcher. index is a fresh copy
                            // on each iteration, so each queued action targets its own row.
                            Dispatcher.BeginInvoke(() =>
                            {
                                BitmapImage bmp = new BitmapImage();
                                bmp.SetSource(photoStream);
                                fellowEventListItems[index].MainPicture = bmp;
                                photoStream.Close();
                                photoStream.Dispose();
                            });
                        }
                    }
                }
            }
            else
            {
                for (int i = newIndex + errorDistanceItem; i >= newIndex - distance; i--)
                {
                    if (i >= 0 && i < fellowEventListItems.Count && fellowEventListItems.Count > i
                        && fellowEventList.data.data.Count() > i && fellowEventList.data.data[i].target_url.Length > 0)
                    {
                        int index = i;
                        var photoStream = app.netImgSquareBig.GetPhotoStreamByUrl(fellowEventList.data.data[index].target_thumbnail_url);
                        if (photoStream == null)
                        {
                            fellowEventListItems[index].MainPictureId =
                                app.netImgSquareBig.AddRequest(fellowEventList.data.data[index].target_thumbnail_url, 0, this);
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                BitmapImage bmp = new BitmapImage();
                                bmp.SetSource(photoStream);
                                fellowEventListItems[index].MainPicture = bmp;
                                photoStream.Close();
                                photoStream.Dispose();
                            });
                        }
                    }
                }
            }
            // The old window's width depends on how the previous call was made, as recorded in
            // lastTimeStatus.
            int count = lastTimeStatus == LastTimeStatus.roll ? scrollRollDistanceItem : scrollStopDistanceItem;
            for (int i = oldIndex - count - errorDistanceItem; i <= oldIndex + count + errorDistanceItem; i++)
            {
                if (i >= 0 && i < fellowEventListItems.Count)
                {
                    if ((i > (newIndex + distance) || i < (newIndex - distance)))
                    {
                        hello.Misc.EventListItem item = fellowEventListItems[i];
                        // Queued like the loads above; item is captured per row, so each action
                        // resets its own row.
                        Dispatcher.BeginInvoke(() =>
                        {
                            item.MainPicture = app.mainPicture;
                        }
                            );
                    }
                }
            }
            // Records this call's window for the next call: a distance equal to
            // scrollRollDistanceItem counts as rolling, and any other distance as stopped.
            lastTimeStatus = (distance == scrollRollDistanceItem ? LastTimeStatus.roll : LastTimeStatus.stop);
        }

        /// <summary>
        /// Closing either action popup re-enables the body that MoreBtn_Click disabled.
        /// </summary>
        private void cancelOther_MouseEnter(object sender, GestureEventArgs e)
        {
            ProgressPopupOther.IsOpen = false;
            BodyPanel.IsHitTestVisible = true;
        }

        private void cancelMe_MouseEnter(object sender, GestureEventArgs e)
        {
            ProgressPopupSelf.IsOpen = false;
            BodyPanel.IsHitTestVisible = true;
        }

        /// <summary>
        /// Saves the remembered picture under the remembered name and reports the outcome; every
        /// failure status gets the same message. It closes both action popups afterwards and
        /// re-enables the body.
        /// </summary>
        private void savephoto_MouseEnter(object sender, GestureEventArgs e)
        {
            SavePhotoEnum status = NetDownLoadImg.SavePhotoToPhone(placeUrl, displayName);
            switch (status)
            {
                case SavePhotoEnum.SaveSuccess:
                    MessageBox.Show(AppResource.SavePhotoSuccess);
                    break;
                case SavePhotoEnum.SaveFailNotExists:
                    MessageBox.Show(AppResource.SavePhotoFail);
                    break;
                case SavePhotoEnum.SaveFailCanntSave:
                    MessageBox.Show(AppResource.SavePhotoFail);
                    break;
                default:
                    MessageBox.Show(AppResource.SavePhotoFail);
                    break;
            }
            ProgressPopupOther.IsOpen = false;
            ProgressPopupSelf.IsOpen = false;
            BodyPanel.IsHitTestVisible = true;
        }

        private void ListBtnPictureMore_Click(object sender, RoutedEventArgs e)
        {
            EventListAddMore();
        }

        /// <summary>
        /// Handles a double-tap on a picture, and is ignored while a load is in progress. Otherwise
        /// it plays Animation1 and, if the row is not liked yet, likes it the same way
        /// PraiseBtn_Click does. Unlike the button, it never removes a like. The climb here is five
        /// levels. Animation1 starts before the row lookup, so it plays even when the lookup fails.
        /// </summary>
        private void MainPicture_DoubleTap(object sender, GestureEventArgs e)
        {
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            Image MainImage = sender as Image;
            var grid4 = VisualTreeHelper.GetParent(MainImage);
            var grid3 = VisualTreeHelper.GetParent(grid4);
            var grid2 = VisualTreeHelper.GetParent(grid3);
            var grid1 = VisualTreeHelper.GetParent(grid2);
            Animation1.Begin();
            var listBoxItem = VisualTreeHelper.GetParent(grid1) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            if (item.comment_good == "false")
            {
                int goodCount;
                app.netWork.AddPraiseRequest(item.target_id, this);
                goodCount = int.Parse(item.target_place_good_count);
                goodCount = goodCount + 1;
                item.target_place_good_count = goodCount.ToString();
                item.comment_good = "true";
                fellowEventListItems[index].Praise = item.target_place_good_count + " " + AppResource.Praise;
                fellowEventListItems[index].Yizan = Visibility.Visible;
                fellowEventListItems[index].Weizan = Visibility.Collapsed;
            }
        }

        private void MyPicture_Click(object sender, RoutedEventArgs e)
        {
            string strGotoPage = "/Person/PlaceListPage.xaml?id=";
            strGotoPage += app.login.data.USER_ID;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        private void MyFellow_Click(object sender, RoutedEventArgs e)
        {
            string strGotoPage = "/Person/FollowListPage.xaml?id=";
            strGotoPage += app.login.data.USER_ID;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        private void MyFans_Click(object sender, RoutedEventArgs e)
        {
            string strGotoPage = "/Person/FansPage.xaml?id=";
            strGotoPage += app.login.data.USER_ID;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        private void pictureTitle_PersonModifyClick(object sender, RoutedEventArgs e)
        {
            string gotoUri = "/Settings/SettingPage.xaml?index=1";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        /// <summary>
        /// Picture_Click, Fellow_Click, Fans_Click and VisitorBtn_Click open the same person page
        /// for the signed-in USER_ID, with index 1, 2, 3 and 4.
        /// </summary>
        private void Picture_Click(object sender, RoutedEventArgs e)
        {
            string gotoUri = "/Person/OtherPersonPage.xaml?id=";
            gotoUri += app.login.data.USER_ID;
            gotoUri += "&index=1";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(gotoUri, UriKind.Relative));
        }

        /// <summary>
        /// Opens the photo chooser with the camera option and a 200 by 200 target size. The result
        /// is handled in photoChooserTask_Completed.
        /// </summary>
        private void PersonBtn_Click(object sender, RoutedEventArgs e)
        {
            photoChooserTask.ShowCamera = true;
            photoChooserTask.PixelWidth = 200;
            photoChooserTask.PixelHeight = 200;
            photoChooserTask.Show();
        }

        private void Fans_Click(object sender, RoutedEventArgs e)
        {
            string strGotoPage = "/Person/OtherPersonPage.xaml?id=";
            strGotoPage += app.login.data.USER_ID;
            strGotoPage += "&index=3";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        private void Fellow_Click(object sender, RoutedEventArgs e)
        {
            string strGotoPage = "/Person/OtherPersonPage.xaml?id=";
            strGotoPage += app.login.data.USER_ID;
            strGotoPage += "&index=2";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        private void BageBtn_Click(object sender, RoutedEventArgs e)
        {
            string strGotoPage = ConstData.MyBadgesPage;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }

        private void VisitorBtn_Click(object sender, RoutedEventArgs e)
        {
            string strGotoPage = "/Person/OtherPersonPage.xaml?id=";
            strGotoPage += app.login.data.USER_ID;
            strGotoPage += "&index=4";
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
        }
        /// <summary>
        /// Runs on the UI thread through the deployment dispatcher. Nothing changes unless both
        /// counters are non-null, and each badge changes only when its own counter is non-empty.
        /// </summary>
        public void UpdateMessage()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
             {
                 if (app.message_0 != null && app.message_1 != null)
                 {
                     if (app.message_0.Length > 0)
                     {
                         TitleControl.SetMessageNum(app.message_0);
                     }
                     if (app.message_1.Length > 0)
                     {
                         TitleControl.SetRemindNum(app.message_1);
                     }

                 }
             });
        }

        private void PictureName_LinkClicked(object sender, RoutedEventArgs e)
        {
            bar.Visibility = Visibility.Visible;
            Hyperlink link = (Hyperlink)sender;
            Run run = (Run)link.Inlines[0];
            if (run.Text.IndexOf('@') == 0)
            {
                string username = run.Text.Substring(1, run.Text.Length - 1);
                string uri = "/Person/OtherPersonPage.xaml?username=" + username;
                NavigationService.Navigate(new Uri(uri, UriKind.Relative));
                bar.Visibility = Visibility.Collapsed;
            }
            else
            {
                WebBrowserTask task = new WebBrowserTask();
                try
                {
                    task.Uri = new Uri(run.Text);
                    task.Show();
                }
                catch (Exception)
                {
                    MessageBox.Show(AppResource.UnvalidLink);
                    bar.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void jiangshiImage_Tap(object sender, GestureEventArgs e)
        {
            MessageBox.Show(AppResource.ZombieSelfMsg);
        }

        /// <summary>
        /// Plays a row's main audio and counts the play; the climb here is five levels. The server
        /// is told through V2_Place_Play once: right away when PlayMedia.isPrevious is false, or,
        /// when it is true, only if this row has not been played yet. A first play also raises the
        /// local count by one and marks the row as played; for example, play_count 7 becomes 8.
        /// </summary>
        private void playbtn_Click(object sender, RoutedEventArgs e)
        {
            string uri = "image0";
            // Playback starts before the row lookup, so the audio plays even if the row cannot be
            // found; isPrevious is read after this call has run.
            PlayMedia.PlayMediaAudio(uri, sender);
            Button playerBtn = sender as Button;
            var grid3 = VisualTreeHelper.GetParent(playerBtn);
            var grid2 = VisualTreeHelper.GetParent(grid3);
            var grid1 = VisualTreeHelper.GetParent(grid2);
            var grid0 = VisualTreeHelper.GetParent(grid1);
            var listBoxItem = VisualTreeHelper.GetParent(grid0) as ListBoxItem;
            int index = fellowEventstlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (fellowEventstlist == null || index < 0 || index >= fellowEventList.data.data.Count())
            {
                return;
            }
            EventsItemData item = fellowEventList.data.data[index];
            if (!PlayMedia.isPrevious)
            {
                app.netWork.V2_Place_Play(app.login.data.USER_ID, item.target_id, this);
            }
            if (item.is_play == "false")
            {
                int playCount;
                playCount = int.Parse(item.play_count);
                playCount = playCount + 1;
                item.play_count = playCount.ToString();
                fellowEventListItems[index].Play_Count = item.play_count + AppResource.PlayTimes;
                item.is_play = "true";
                if (PlayMedia.isPrevious)
                {
                    app.netWork.V2_Place_Play(app.login.data.USER_ID, item.target_id, this);
                }
            }
        }
        /// <summary>
        /// The comment audio buttons differ only in the key string they pass to PlayMedia, and none
        /// of them counts a play.
        /// </summary>
        private void playbtn_Click1(object sender, RoutedEventArgs e)
        {
            string uri = "image1";
            PlayMedia.PlayMediaAudio(uri, sender);
        }

        private void playbtn_Click2(object sender, RoutedEventArgs e)
        {
            string uri = "image2";

            PlayMedia.PlayMediaAudio(uri, sender);
        }

        private void playbtn_Click3(object sender, RoutedEventArgs e)
        {
            string uri = "image3";

            PlayMedia.PlayMediaAudio(uri, sender);
        }

        private void playbtn_Click4(object sender, RoutedEventArgs e)
        {
            string uri = "image4";

            PlayMedia.PlayMediaAudio(uri, sender);
        }

        private void playbtn_Click5(object sender, RoutedEventArgs e)
        {
            string uri = "image5";

            PlayMedia.PlayMediaAudio(uri, sender);
        }

        /// <summary>
        /// Selects pivot index 1, the square tab.
        /// </summary>
        private void TextBlock_Tap_1(object sender, GestureEventArgs e)
        {
            HomePanorama.SelectedIndex = 1;
        }

        /// <summary>
        /// Navigates to the reply URI that Button_Click, Button_Click_1 or Button_Click_2 stored in
        /// Tag.
        /// </summary>
        private void replyComment_MouseEnter(object sender, GestureEventArgs e)
        {
            TextBlock text = sender as TextBlock;
            if (text != null)
            {
                string strGotoPage = text.Tag.ToString();
                var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
            }
        }

        /// <summary>
        /// Opens the profile of the commenter whose id a comment button stored in Tag, closing the
        /// popup and re-enabling the body first; any error is swallowed.
        /// </summary>
        private void visitHome_MouseEnter(object sender, GestureEventArgs e)
        {
            try
            {
                TextBlock text = (TextBlock)sender;
                if (text != null)
                {
                    ppReplyComment.IsOpen = false;
                    BodyPanel.IsHitTestVisible = true;
                    string strGotoPage = "/Person/OtherPersonPage.xaml?id=";
                    strGotoPage = strGotoPage + text.Tag;
                    var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                    rootFrame.Navigate(new Uri(strGotoPage, UriKind.Relative));
                }
            }
            catch { }
        }

        private void cancelReplyComment_MouseEnter(object sender, GestureEventArgs e)
        {
            ppReplyComment.IsOpen = false;
            BodyPanel.IsHitTestVisible = true;
        }

        /// <summary>
        /// Loads Homepage.xaml into this instance only once, guarded by _contentLoaded, and looks
        /// up each named element into its field. FindName returns null for a name missing from the
        /// XAML, and the cast passes that null through.
        /// </summary>
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/syvinor;component/HomePage/Homepage.xaml", UriKind.Relative));
            Animation1 = (Storyboard)FindName("Animation1");
            LayoutRoot = (Grid)FindName("LayoutRoot");
            TitleControl = (TitlePictureControl)FindName("TitleControl");
            BodyPanel = (StackPanel)FindName("BodyPanel");
            HomePanorama = (Pivot)FindName("HomePanorama");
            fellowEventstlist = (LazyListBox.LazyListBox)FindName("fellowEventstlist");
            noEventLists = (StackPanel)FindName("noEventLists");
            scroll1 = (ScrollViewer)FindName("scroll1");
            tudingsquare = (StackPanel)FindName("tudingsquare");
            suibiankankan = (ImageGroupControl298)FindName("suibiankankan");
            xingkezhan = (ImageGroupControl1)FindName("xingkezhan");
            fashion = (ImageGroupControl1)FindName("fashion");
            chongwu = (ImageGroupControl1)FindName("chongwu");
            tuijian = (ImageGroupControl2)FindName("tuijian");
            remenpaike = (ImageGroupControl1)FindName("remenpaike");
            meinv = (ImageGroupControl298)FindName("meinv");
            renqi = (ImageGroupControl2)FindName("renqi");
            jietou = (ImageGroupControl1)FindName("jietou");
            feilin = (ImageGroupControl1)FindName("feilin");
            shenghuo = (ImageGroupControl298)FindName("shenghuo");
            fujindingyou = (ImageGroupControl1)FindName("fujindingyou");
            MyDataScroll = (ScrollViewer)FindName("MyDataScroll");
            pictureTitle = (PersonTitleControl)FindName("pictureTitle");
            jiangshiImage = (Image)FindName("jiangshiImage");
            MyPlaceBtn = (BelrenorTextPicturesBtn)FindName("MyPlaceBtn");
            FellowBtn = (BelrenorSimpleBtn)FindName("FellowBtn");
            FansBtn = (BelrenorSimpleBtn)FindName("FansBtn");
            VisitorBtn = (BelrenorSimpleBtn)FindName("VisitorBtn");
            priseImage2 = (Image)FindName("priseImage2");
            ProgressPopupOther = (Popup)FindName("ProgressPopupOther");
            report = (TextBlock)FindName("report");
            sendmsg = (TextBlock)FindName("sendmsg");
            savePhoto = (TextBlock)FindName("savePhoto");
            cancelOther = (TextBlock)FindName("cancelOther");
            ProgressPopupSelf = (Popup)FindName("ProgressPopupSelf");
            delete = (TextBlock)FindName("delete");
            savePhoto1 = (TextBlock)FindName("savePhoto1");
            cancelMe = (TextBlock)FindName("cancelMe");
            ppReplyComment = (Popup)FindName("ppReplyComment");
            replyComment = (TextBlock)FindName("replyComment");
            visitHome = (TextBlock)FindName("visitHome");
            cancelReplyComment = (TextBlock)FindName("cancelReplyComment");
        }
    }

}
