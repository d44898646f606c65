using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Shapes;
using hello.Misc;
using ImageData.ImageFilter;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using syvinor.Controls;
using syvinor.HomePage;
using syvinor.Misc;
using syvinor.Network;
using syvinor.Person;
using System.Net;
using System.Windows.Media;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization.Json;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;
using syvinor.ImageFilter;

namespace syvinor.Camera
{
    public partial class CameraDefault : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        /// <summary>
        /// Radius passed to BlurFilter.filter in blurTimer_Tick; smallBlur holds the same value.
        /// </summary>
        public const int bigBlur = 5;
        public const int smallBlur = 5;
        /// <summary>
        /// Audio format figures for 16-bit mono PCM: BlockAlign 2 is one channel times two bytes
        /// per sample, and AverageBytesPerSecond 32000 is 16000 samples per second times that
        /// 2-byte block.
        /// </summary>
        private const int SampleRate = 16000;
        private const int NumChannels = 1;
        private const int SignificantBitsPerSample = 16;
        private const int BlockAlign = 2;
        private const int AverageBytesPerSecond = 32000;
        /// <summary>
        /// Recording cap in seconds: recordTimer ticks once per second, and recordTimer_Tick
        /// finishes the recording through TextBlock_Tap once audioLength has reached this value.
        /// </summary>
        private const int RadioLength = 60;

        /// <summary>
        /// Unfiltered copy of the current photo. ChangeFilter applies every filter to this source
        /// rather than to image1, so switching filters never stacks effects, and choosing index 0
        /// copies it back into image1.
        /// </summary>
        private Image originalImage = new Image();

        App app = Application.Current as App;
        /// <summary>
        /// Current step of the page, "0" through "4". It is read from the query string on first
        /// arrival and otherwise changed only through ChangeId; the back key, the confirm button
        /// and InitialBgAndBar all branch on it.
        /// </summary>
        public string id = "0";

        /// <summary>
        /// False only until the first OnNavigatedTo that has a query string. After that, later
        /// arrivals count as returns from pages opened here, such as the friend picker or a share
        /// login, and they keep the current step instead of reading id again.
        /// </summary>
        private bool isBack = true;
        /// <summary>
        /// Filter id sent with the upload. It starts at 100, and ChangeFilter sets it from the
        /// selected item's Id. ApplicationBarBlurOk_Click compares it with 100 to decide whether
        /// the blurred render replaces originalImage.
        /// </summary>
        int effect = 100;//选择的滤镜种类
        /// <summary>
        /// Whether closing the recording popup should discard the recording. It is set true when
        /// recording starts and false once TextBlock_Tap has finished the recording;
        /// TextBlock_Cancel_Tap reads it.
        /// </summary>
        private bool isCancel = true;

        public string tagsStr;
        /// <summary>
        /// Frame flag sent with the upload as "0" or "1"; ApplicationBarFrame_Click flips it
        /// together with isShowFrame.
        /// </summary>
        string is_frame = "0";

        private ObservableCollection<TagListItem> meListItems = new ObservableCollection<TagListItem>();
        private ObservableCollection<ImageListItem> ImageListItems = new ObservableCollection<ImageListItem>();

        /// <summary>
        /// Shared chooser task. Its Completed handler is attached once in the constructor, and each
        /// caller sets ShowCamera and a 616 by 616 pixel size before calling Show.
        /// </summary>
        PhotoChooserTask photoChooserTask = new PhotoChooserTask();

        bool isSlide = false;
        /// <summary>
        /// isClicked blocks a camera command while another one runs (focus, flash change, camera
        /// switch). isphotoChooserClicked stops a second Show of the chooser before the first one
        /// has completed.
        /// </summary>
        bool isClicked = false;
        bool isphotoChooserClicked = false;
        /// <summary>
        /// Ids returned by the network layer for each outstanding request. ProgressCallBack
        /// compares the reply id with these fields in an else-if chain, so when two fields hold the
        /// same value the earlier check in that chain wins.
        /// </summary>
        int locationRequestId = 0;
        int uploadImageRequestId = 0;
        int uploadMediaImageRequestId = 0;
        int addPicDetailRequestId = 0;
        /// <summary>
        /// Both are sent with the upload; isBlur becomes true once a blur has been confirmed.
        /// </summary>
        bool isBlur = false;
        bool isRotate = false;

        /// <summary>
        /// Frame toggle from the app bar. ChangeFilter and ApplicationBarFrame_Click combine it
        /// with the selected filter's frame fields to decide whether ImageFrame shows.
        /// </summary>
        private bool isShowFrame = false;

        /// <summary>
        /// Coordinates sent with location requests and uploads. They are copied from app at
        /// construction and refreshed from app in UploadPhoto and locationBtn_Click.
        /// </summary>
        public double lat = 0;
        public double lon = 0;
        /// <summary>
        /// Per-user sharing and location choices, saved under the key "UserLocationSetting" in the
        /// constructor and again in OnNavigatedFrom. uploadPhotoShare holds one entry per share
        /// service, with is_connected set to "0" or "1".
        /// </summary>
        syvinor.Misc.ClassDataModel.UserLocationSetting userLocationSetting;

        int tagsRequestId = 0;
        /// <summary>
        /// Last location reply. Null means no place description is known, and
        /// photoChooserTask_Completed uses that to decide whether to ask again.
        /// </summary>
        LocdescJosn locdescJosn;
        PeopleTagsJosn tagsJosn;

        NetUploadImg uploadImg;

        /// <summary>
        /// bar marks page-wide network or playback activity and also serves as the re-entry guard
        /// in UploadPhoto. filtersBar sits in the filter market panel and shows while a filter
        /// package downloads.
        /// </summary>
        System.Windows.Controls.ProgressBar bar;
        System.Windows.Controls.ProgressBar filtersBar;

        /// <summary>
        /// Ordered filter ids for the strip below the photo, index-aligned with ImageListItems.
        /// Position 0 is the unfiltered entry and the last position is the market tile, as
        /// ChangeFilter and VisDelFilter assume.
        /// </summary>
        List<string> filterArr = new List<string>();

        int filtersMarketRequestId;
        /// <summary>
        /// Current filter market data; filtersJsonOld keeps the previous copy while a newer version
        /// is requested.
        /// </summary>
        NewFiltersJson filtersJson;
        NewFiltersJson filtersJsonOld;

        /// <summary>
        /// Isolated storage folder that holds FilterListNew.txt (the saved id list),
        /// FilterMarket.txt (cached market JSON) and one subfolder per downloaded filter.
        /// </summary>
        string strFiltersPath = "FiltersList";
        string strList = string.Empty;

        int havenewmessageRequestId = 0;
        /// <summary>
        /// Reply to the new-message check. Its new_filter value is compared with the cached market
        /// version to decide whether market data must be downloaded again.
        /// </summary>
        HaveNewMessageJson MsgJson;
        /// <summary>
        /// Ids of filters shipped in the app package, loaded lazily by ArrangeFilters from
        /// FiltersListDefault.txt. ChangeFilter uses it to decide whether a filter's images come
        /// from package resources or from isolated storage.
        /// </summary>
        private string[] strDefaultFilters;

        /// <summary>
        /// Frame fields copied from the selected filter. hasphotoframe "1" allows the frame, and
        /// PhotoFrame_Model "2" forces it visible whatever the toggle says.
        /// </summary>
        string PhotoFrame_Model = "";
        string hasphotoframe = "";

        /// <summary>
        /// Upload fields captured in UploadPhoto. They are kept in fields because a voice upload
        /// sends them later, from ProgressCallBack, once the media file reply has arrived.
        /// </summary>
        string title = "";
        string connect_list = "";
        string loc_desc = null;
        bool setLocation = false;

        /// <summary>
        /// Scale of the active blur shape when a pinch starts; each pinch delta multiplies it by
        /// the gesture's distance ratio.
        /// </summary>
        double initialScale;
        /// <summary>
        /// Center of the round blur area in the 480-unit edit canvas. 240 puts it in the middle,
        /// and drag completion clamps it to 0..480.
        /// </summary>
        double EllipseGridx = 240;
        double EllipseGridy = 240;
        /// <summary>
        /// Gate for blur geometry work. BlurClick and the gesture-completion handlers return at
        /// once while it is false and clear it while they run. blurTimer_Tick sets it again after a
        /// blur finishes.
        /// </summary>
        bool isDrag = false;

        /// <summary>
        /// Centers of the horizontal band (only y changes) and the vertical band (only x changes),
        /// in the same 0..480 canvas units.
        /// </summary>
        double RectGrid1x = 240;
        double RectGrid1y = 240;

        double RectGrid2x = 240;
        double RectGrid2y = 240;

        /// <summary>
        /// Blur shapes in image space: c1 comes from the inner ellipse and c2 from the outer one.
        /// ClipImageToBlur clips image1 to rect1 in the horizontal band mode and to rect3 in the
        /// vertical band mode.
        /// </summary>
        ImageData.ImageFilter._Circle c1, c2;
        ImageData.ImageFilter._Rect rect1, rect2, rect3, rect4;

        /// <summary>
        /// imgBlur shows the original photo in the blur panel. tmpImg keeps image1's source from
        /// before blur mode so that cancel can restore it.
        /// </summary>
        System.Windows.Controls.Image imgBlur = new System.Windows.Controls.Image();
        System.Windows.Controls.Image tmpImg = new System.Windows.Controls.Image();

        /// <summary>
        /// One-shot timer: BlurClick(true) starts it and the first tick stops it. The blocking blur
        /// therefore runs on a later dispatcher pass, after BlurClick has opened ProgressPopup and
        /// disabled hit testing.
        /// </summary>
        DispatcherTimer blurTimer = new DispatcherTimer();

        #region 相机变量
        /// <summary>
        /// Live camera. It is created in OnNavigatedTo, UpdataCamera or focus_Clicked and released
        /// by CloseCamera, which also sets it back to null.
        /// </summary>
        private PhotoCamera cam;
        /// <summary>
        /// Set when a tap asks to focus at a point; cam_AutoFocusCompleted then captures the
        /// picture and clears it.
        /// </summary>
        private bool isShoot;
        Thread quitThread;
        #endregion
        #region 录音变量
        /// <summary>
        /// True means the record button starts a new recording. False means a recording exists or
        /// is running, and the button opens the voice options popup instead.
        /// </summary>
        bool isAudio = true;
        /// <summary>
        /// Recorded length in whole seconds, counted by recordTimer and sent with the voice upload.
        /// </summary>
        int audioLength = 0;

        /// <summary>
        /// Playback progress: shitingTimer ticks each second, and shitingLength counts up to
        /// audioLength, at which point the playback popup closes.
        /// </summary>
        DispatcherTimer shitingTimer = new DispatcherTimer();
        bool recordPlaying = false;
        SoundEffectInstance recordedSound;
        int shitingLength = 0;
        /// <summary>
        /// Ticks once per second while recording; SetupMicrophone attaches its handler once.
        /// </summary>
        DispatcherTimer recordTimer = new DispatcherTimer();
        #endregion

        #region 添加滤镜

        /// <summary>
        /// Parallel lists: marketIcons[k] is the market image whose icon request returned
        /// marketIconRequestIds[k]. ProgressImgCallback uses this match to set the downloaded icon.
        /// </summary>
        List<System.Windows.Controls.Image> marketIcons = new List<System.Windows.Controls.Image>();
        List<int> marketIconRequestIds = new List<int>();
        int actFilterCount = IsolatedStorageHelper.GetObject<int>("actFilterCount");
        /// <summary>
        /// Delete mode for the filter strip: list_Hold turns it on and shows delete icons, and
        /// list_Tap turns it off.
        /// </summary>
        bool isDelting;
        /// <summary>
        /// Market buttons whose downloads have been started. downloadTimer_Tick removes the
        /// finished one and starts the next in the queue.
        /// </summary>
        List<Button> downloadQueue = new List<Button>();
        /// <summary>
        /// Started by DownloadFilter; it polls every 300 ms until the downloaded filter's folder
        /// exists.
        /// </summary>
        DispatcherTimer downloadTimer = new DispatcherTimer();
        /// <summary>
        /// The button whose download downloadTimer_Tick is checking.
        /// </summary>
        Button btndown = new Button();

        #endregion

        /// <summary>
        /// Builds shared UI pieces and loads or creates the sharing settings. id is still "0" here,
        /// so the app bar starts hidden, and the first OnNavigatedTo picks the real step.
        /// </summary>
        public CameraDefault()
        {
            InitializeComponent();

            app.Action_Chain += "CameraDefault;";
            SetupMicrophone();

            // ApplicationBar must be set before InitialBgAndBar below, which sets its IsVisible
            // for step "0".
            ApplicationBar = (ApplicationBar)Resources["AppBar1"];

            // Makes the first OnNavigatedTo read the step from the query string instead of
            // treating the arrival as a return.
            isBack = false;

            uploadImg = new NetUploadImg(this, app);

            // Find the resource, casting to Style
            Style styleBar = Application.Current.Resources["PerformanceProgressBar"] as Style;
            // Both progress bars use this app-level style, so the page cannot be built without it.
            if (styleBar == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            // Apply the style
            bar = new ProgressBar() { IsIndeterminate = true, Style = styleBar };
            filtersBar = new ProgressBar() { IsIndeterminate = true, Style = styleBar };
            bar = new ProgressBar() { IsIndeterminate = true, Style = styleBar };

            // Position the ProgressBar
            filtersBar.Margin = bar.Margin = new Thickness(0, 20, 0, -20);
            // One bar goes on the root for page-wide work and one on the Filters panel for
            // downloads; both start collapsed.
            LayoutRoot.Children.Add(bar);
            Filters.Children.Add(filtersBar);
            bar.Visibility = Visibility.Collapsed;
            filtersBar.Visibility = Visibility.Collapsed;

            lat = app.lat;
            lon = app.lon;

            // Builds the effect lookup tables before any filter or blur is applied.
            ImageData.ImageFilter.EffectFactory.initEffectTables();

            photoChooserTask.Completed += new EventHandler<PhotoResult>(photoChooserTask_Completed);

            // With id still "0", this only hides the app bar.
            InitialBgAndBar();

            this.BackKeyPress += new EventHandler<System.ComponentModel.CancelEventArgs>(CameraDefault_BackKeyPress);

            // The 0.1 s delay before the blur runs; see blurTimer.
            blurTimer.Interval = TimeSpan.FromSeconds(0.1);
            blurTimer.Tick += new EventHandler(blurTimer_Tick);
            userLocationSetting = IsolatedStorageHelper.GetObject<syvinor.Misc.ClassDataModel.UserLocationSetting>("UserLocationSetting");
            // First use: location lookup is on, and both share lists are built as fresh copies of
            // the login's connect_list, so later edits do not change the login data.
            if (userLocationSetting == null)
            {
                userLocationSetting = new syvinor.Misc.ClassDataModel.UserLocationSetting();
                userLocationSetting.isGetLocation = true;
                userLocationSetting.uploadPhotoShare = app.login.data.connect_list.Select(c => new Login1JosnConnestList { en = c.en, is_connected = c.is_connected }).ToArray();
                userLocationSetting.forwardPhotoShare = app.login.data.connect_list.Select(c => new Login1JosnConnestList { en = c.en, is_connected = c.is_connected }).ToArray();
            }

            isDelting = false;

            // Saved right away so the setting exists in storage even when nothing else changes it.
            IsolatedStorageHelper.SaveObject<syvinor.Misc.ClassDataModel.UserLocationSetting>("UserLocationSetting", userLocationSetting);

            // false means a first setup, in which every switch whose service is connected is
            // turned on.
            InitializeToggleSwitch(false);
        }

        /// <summary>
        /// Unwinds one layer of UI per back press. The checks are independent, so one press can
        /// close several layers. Navigation is cancelled only when a popup closes, when the tag
        /// step returns to step "3", or while the camera is still opening. In every case playback
        /// is stopped and an open recording popup is cancelled.
        /// </summary>
        void CameraDefault_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ppDownloadFilters.IsOpen)
            {
                // Closes the filter market and its intro popup, selects the unfiltered entry
                // again, and stops polling downloads.
                ppDownloadFilters.IsOpen = false;
                ApplicationBar.IsVisible = true;
                ppFilterIntro.IsOpen = false;
                list.SelectedIndex = 0;
                downloadTimer.Stop();
                downloadTimer.Tick -= new EventHandler(downloadTimer_Tick);
                e.Cancel = true;
            }
            // The tag step returns to the upload form instead of leaving the page.
            if (id == "4")
            {
                ChangeId("3");
                e.Cancel = true;
            }
            if (ProgressPopup.IsOpen)
            {
                ProgressPopup.IsOpen = false;
                e.Cancel = true;
            }
            // In the camera step, the back key waits while the camera popup is open. Otherwise the
            // camera is released and navigation goes ahead.
            if (ChooseImage.Visibility == Visibility.Visible)
            {
                if (ProgressPopupCamera.IsOpen)
                {
                    e.Cancel = true;
                }
                else
                {
                    CloseCamera();
                }
            }
            shitingStop();
            TextBlock_Cancel_Tap(null, null);
        }

        /// <summary>
        /// Runs once, because it removes itself first. Whenever the query string carries an id
        /// other than "1", the page is switched to the camera step. Id "1" keeps the state that
        /// OnNavigatedTo already set up.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= PhoneApplicationPage_Loaded;
            if (NavigationContext.QueryString.Count > 0)
            {
                id = NavigationContext.QueryString["id"].ToString();
                if (id == "1")
                    return;
                ChangeId("1");
            }
        }

        /// <summary>
        /// Leaving the page saves the sharing choices, releases the camera so it is not held while
        /// away, and resets the shared tag counter.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            if (userLocationSetting != null)
            {
                IsolatedStorageHelper.SaveObject<syvinor.Misc.ClassDataModel.UserLocationSetting>("UserLocationSetting", userLocationSetting);
            }
            CloseCamera();
            app.TagsChoosedNum = 0;
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Disposes the camera and detaches every handler attached in OnNavigatedTo or
        /// UpdataCamera. Errors are swallowed, and once cam is null a second call does nothing.
        /// </summary>
        public void CloseCamera()
        {
            try
            {
                if (cam != null)
                {
                    cam.Dispose();
                    cam.Initialized -= new EventHandler<CameraOperationCompletedEventArgs>(cam_Initialized);
                    cam.CaptureCompleted -= new EventHandler<CameraOperationCompletedEventArgs>(cam_CaptureCompleted);
                    cam.CaptureImageAvailable -= new EventHandler<ContentReadyEventArgs>(cam_CaptureImageAvailable);
                    cam.AutoFocusCompleted -= new EventHandler<CameraOperationCompletedEventArgs>(cam_AutoFocusCompleted);
                    cam = null;
                }
            }
            catch (Exception err)
            {

            }
        }

        /// <summary>
        /// Runs on every arrival. A return (isBack true) keeps the current step, refreshes the
        /// share switches while keeping the user's choices, and inserts a friend picked on the
        /// friend page. A first arrival reads id, may ask for the place description, and for id 2
        /// jumps straight to the chooser. In either case, if the camera grid is visible, a primary
        /// camera is opened, or the chooser is shown on a device without one.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            try
            {
                bar.IsIndeterminate = true;
                if (NavigationContext.QueryString.Count > 0)
                {
                    if (isBack)
                    {// 返回此页面;

                        InitializeToggleSwitch(isBack);
                        if (!String.IsNullOrEmpty(app.atFriend) && UploadImageGrid.Visibility == Visibility.Visible)
                        {
                            // Inserts "@name " at the caret and moves the caret past it. Example:
                            // text "hi" with the caret at 2 and friend "bob" becomes "hi@bob "
                            // with the caret at 2 + 5 = 7.
                            string s = "@" + app.atFriend + " ";
                            int i = TitleBoxText.SelectionStart;
                            TitleBoxText.Text = TitleBoxText.Text.Insert(i, s);
                            if (i >= TitleBoxText.Text.Length)
                            {
                                TitleBoxText.SelectionStart = TitleBoxText.Text.Length;
                            }
                            else
                            {
                                TitleBoxText.SelectionStart = i + s.Length;
                            }                            
                            // Cleared so the same friend is not inserted again on the next return.
                            app.atFriend = null;
                        }
                    }
                    else
                    {
                        id = NavigationContext.QueryString["id"].ToString();
                        try
                        {
                            // Location is requested only when the login enables it, the saved
                            // setting wants it, and a network connection exists.
                            if (app.login.data.isOpenLocation && userLocationSetting.isGetLocation && Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType != Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.None)
                            {
                                locationRequestId = app.netWork.GetLocationDesc(this, lat, lon);
                            }

                            app.atFriend = null;
                            // From here on, later arrivals count as returns.
                            isBack = true;

                            if (!string.IsNullOrEmpty(id))
                            {
                                int idS = int.Parse(id);
                                // Id 0 reloads the saved login from storage into app.login.
                                if (idS == 0)
                                {
                                    bool isLogin = false;
                                    app.login = IsolatedStorageHelper.GetObject<LoginJosn>("LoginInfo");


                                    if (app.login != null)
                                    {
                                        if (app.login.id != null && app.login.rsp == "1")
                                        {
                                            isLogin = true;
                                            if (string.IsNullOrEmpty(app.login.data.sid))
                                            {
                                                isLogin = false;
                                            }
                                        }
                                    }
                                }
                                else if (2 == idS)
                                {
                                    //打开相机
                                    ChangeId("0");
                                    // Id 2 goes straight to the chooser, with its camera option,
                                    // at 616 by 616 pixels and returns before the live camera code
                                    // below.
                                    photoChooserTask.ShowCamera = true;
                                    photoChooserTask.PixelWidth = 616;
                                    photoChooserTask.PixelHeight = 616;
                                    photoChooserTask.Show();
                                    return;
                                }
                            }
                        }
                        catch (Exception err)
                        {

                        }

                    }

                    // Camera grid visible: open the primary camera, or fall back to the chooser on
                    // devices without one.
                    if (ChooseImage.Visibility == Visibility.Visible)
                    {
                        if (Microsoft.Devices.Camera.IsCameraTypeSupported(Microsoft.Devices.CameraType.Primary))
                        {
                            ProgressPopupCamera.IsOpen = true;

                            // Devices without a front camera get a different image on the
                            // switch-camera button.
                            if (!Microsoft.Devices.Camera.IsCameraTypeSupported(CameraType.FrontFacing))
                            {
                                afBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/notChangeCamare.png", UriKind.Relative));
                            }

                            cam = new PhotoCamera();
                            // Rotates the preview brush by 90 degrees about its middle; 0.5, 0.5
                            // are relative coordinates within the brush area.
                            RotateTransform rotate = new RotateTransform() { CenterX = 0.5, CenterY = 0.5, Angle = 90 };
                            viewfinderBrush.RelativeTransform = rotate;
                            // Handlers are attached before SetSource binds the camera to the
                            // preview; cam_Initialized finishes the setup.
                            cam.Initialized += new EventHandler<CameraOperationCompletedEventArgs>(cam_Initialized);
                            cam.CaptureCompleted += new EventHandler<CameraOperationCompletedEventArgs>(cam_CaptureCompleted);
                            cam.CaptureImageAvailable += new EventHandler<ContentReadyEventArgs>(cam_CaptureImageAvailable);
                            cam.AutoFocusCompleted += new EventHandler<CameraOperationCompletedEventArgs>(cam_AutoFocusCompleted);
                            viewfinderCanvas.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(focus_Tapped);

                            viewfinderBrush.SetSource(cam);
                        }
                        else
                        {
                            //选择图片
                            ChangeId("0");
                            photoChooserTask.ShowCamera = true;
                            photoChooserTask.PixelWidth = 616;
                            photoChooserTask.PixelHeight = 616;
                            photoChooserTask.Show();
                        }
                    }
                }
            }
            catch (Exception err)
            {

            }
        }

        /// <summary>
        /// Receives every successful network reply and runs on the UI thread through BeginInvoke.
        /// The reply is routed by comparing id with the stored request ids, and replies that carry
        /// JSON are read from stream with DataContractJsonSerializer. An exception in any branch,
        /// such as a field absent from the reply, ends in a data-error message.
        /// </summary>
        public void ProgressCallBack(Stream stream, int id)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    bar.Visibility = Visibility.Collapsed;
                    // Plain upload done: confirm, then go to the home page, or quit the app when
                    // there is no page to return to.
                    if (uploadImageRequestId == id)
                    {
                        IsHitTestVisible = true;

                        MessageBox.Show(AppResource.UploadImageSuccess);
                        if (NavigationService.CanGoBack)
                        {
                            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                            string uri = "/HomePage/HomePage.xaml";
                            frame.Navigate(new Uri(uri, UriKind.Relative));
                        }
                        else
                        {
                            this.CloseApp();
                        }
                    }
                    else if (uploadMediaImageRequestId == id)
                    {
                        bar.Visibility = Visibility.Collapsed;

                        // First half of a voice upload: the reply names the stored picture and
                        // audio files. The details call sends them with the caption, tags, sharing
                        // and location saved by UploadPhoto, and its reply lands in the
                        // addPicDetailRequestId branch.
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(MediaImageJson));
                        MediaImageJson mediaImage = (MediaImageJson)serializer.ReadObject(stream);

                        addPicDetailRequestId = app.netWork.v2_place_addpicdetail(mediaImage.data.file, mediaImage.data.audio, audioLength, ConstData.GetEncodeString(title), tagsStr, connect_list, setLocation, loc_desc, isBlur, isRotate, effect, lat, lon, app.is_album, is_frame, this);

                    }
                    else if (addPicDetailRequestId == id)
                    {
                        // Second half of a voice upload finished; it exits the same way as a plain
                        // upload.
                        IsHitTestVisible = true;

                        MessageBox.Show(AppResource.UploadImageSuccess);
                        if (NavigationService.CanGoBack)
                        {
                            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                            string uri = "/HomePage/HomePage.xaml";
                            frame.Navigate(new Uri(uri, UriKind.Relative));
                        }
                        else
                        {
                            this.CloseApp();
                        }
                    }
                    else if (locationRequestId == id)
                    {
                        bar.Visibility = Visibility.Collapsed;

                        // Place reply: the label and location icons show only when location is
                        // enabled in the login and the user has not removed it from this post.
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(LocdescJosn));
                        locdescJosn = (LocdescJosn)serializer.ReadObject(stream);
                        if (app.login.data.isOpenLocation && app.isShowLocation)
                        {
                            haslocationBtnImage.Visibility = System.Windows.Visibility.Collapsed;
                            locationBtnImage.Visibility = System.Windows.Visibility.Visible;
                            locationDesc.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            haslocationBtnImage.Visibility = System.Windows.Visibility.Visible;
                            locationBtnImage.Visibility = System.Windows.Visibility.Collapsed;
                            locationDesc.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        // The text is set in both cases, and UploadPhoto decides setLocation from
                        // this text alone.
                        locationDesc.Text = AppResource.CruuentLocation + locdescJosn.data.locdesc;
                    }
                    else if (tagsRequestId == id)
                    {
                        bar.Visibility = Visibility.Collapsed;
                        // Tag reply: build the tag buttons and show the tag step.
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(PeopleTagsJosn));
                        tagsJosn = (PeopleTagsJosn)serializer.ReadObject(stream);
                        InitializeTags();
                        ChangeId("4");
                    }
                    else if (filtersMarketRequestId == id)
                    {
                        bar.Visibility = Visibility.Collapsed;
                        // Market reply: keep it, rebuild the filter strip, then cache the data in
                        // FilterMarket.txt.
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(NewFiltersJson));
                        filtersJson = (NewFiltersJson)serializer.ReadObject(stream);
                        LoadFilterList();
                        IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication();
                        string strR = string.Empty;
                        // The cache file is deleted and recreated empty, so the write below starts
                        // from an empty file.
                        if (iss.FileExists(strFiltersPath + "/FilterMarket.txt"))
                        {
                            iss.DeleteFile(strFiltersPath + "/FilterMarket.txt");
                        }
                        if (!iss.FileExists(strFiltersPath + "/FilterMarket.txt"))
                        {
                            using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(strFiltersPath + "/FilterMarket.txt", FileMode.OpenOrCreate, iss))
                            {
                                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(isfs))
                                {
                                    sw.Write(string.Empty);
                                    sw.Flush();
                                    sw.Close();
                                }
                            }
                        }
                        // The line read here is replaced right after by the newly serialized JSON.
                        using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(strFiltersPath + "/FilterMarket.txt", FileMode.Open, iss))
                        {
                            using (StreamReader sr = new StreamReader(isfs))
                            {
                                strR = sr.ReadLine();
                            }
                        }
                        // Serializes the market data back to text. GetMarketLoca reads it with a
                        // single ReadLine, which works because DataContractJsonSerializer writes
                        // JSON without line breaks.
                        using (MemoryStream ms = new MemoryStream())
                        {
                            serializer.WriteObject(ms, filtersJson);
                            strR = Encoding.UTF8.GetString(ms.ToArray(), 0, ms.ToArray().Length);
                        }
                        using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(strFiltersPath + "/FilterMarket.txt", FileMode.Open, iss))
                        {
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(isfs))
                            {
                                sw.Write(strR);
                                sw.Flush();
                                sw.Close();
                            }
                        }
                    }
                    else if (havenewmessageRequestId == id)
                    {
                        // New-message reply: load the cached market data first, then request fresh
                        // data only when there is no cache or its version differs from new_filter;
                        // otherwise rebuild the strip from the cache.
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(HaveNewMessageJson));
                        MsgJson = (HaveNewMessageJson)serializer.ReadObject(stream);
                        GetMarketLoca();
                        if (filtersJson == null || MsgJson.data.new_filter != filtersJson.data.version)
                        {
                            // The previous data is kept for GetOldFilterJsonById.
                            filtersJsonOld = filtersJson;
                            filtersMarketRequestId = app.netWork.V2_Place_GetNewFilter(this);
                        }
                        else
                        {
                            LoadFilterList();
                        }

                    }
                }
                catch (Exception err)
                {
                    // Posted separately, so the message box shows after the current callback
                    // returns.
                    Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show(AppResource.DataError);
                    });
                }
            });
        }

        /// <summary>
        /// Failure path for network requests. It hides the bar, re-enables the page that
        /// UploadPhoto disabled, and shows the server message or a generic network error. No
        /// message is shown when id equals ConstData.noNetError. It returns true in every case.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            IsHitTestVisible = true;

            if (id != ConstData.noNetError)// 2不弹提示
            {
                if (data != null && data.msg != null)
                {
                    MessageBox.Show(data.msg);
                }
                else
                {
                    MessageBox.Show(AppResource.NetworkError);
                }
            }
            return true;
        }

        /// <summary>
        /// Comparison for sorting FilterDataLog items by valuer, highest first, by negating
        /// CompareTo. Example for numeric values: 5 against 3 gives -(1) = -1, so 5 sorts before 3.
        /// </summary>
        public static int Compare(FilterDataLog v1, FilterDataLog v2)
        {
            return -v1.valuer.CompareTo(v2.valuer);
        }

        /// <summary>
        /// Fills the filter strip for step "2". The cached market data and the saved id list come
        /// first, so the strip appears without waiting. Then, when a network exists, it asks
        /// whether new market data exists, and ProgressCallBack refreshes the strip from the reply.
        /// </summary>
        public void InitialImageList()
        {
            GetMarketLoca();
            LoadFilterList();
            if (Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType != Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.None)
            {
                havenewmessageRequestId = app.netWork.GetHaveNewMessage(this);
            }
        }
        #region 滤镜列表变量

        /// <summary>
        /// Maps a built-in filter number 0..20 to its preview icon and localized label; any other
        /// key returns an item with neither set.
        /// </summary>
        public ImageListItem GetImageListItem(int key)
        {
            ImageListItem imgI = new ImageListItem();

            switch (key)
            {
                case 0:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/yuantu.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageNormal;
                    break;
                case 1:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/rise.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageRise;
                    break;
                case 2:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/amaro.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageAmaro;
                    break;
                case 3:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/meibai.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageMeibai;
                    break;
                case 4:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/abao.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageAibao;
                    break;
                case 5:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/hudson.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageHudson;
                    break;
                case 6:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/valencia.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageValencia;
                    break;
                case 7:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/earlybird.png", UriKind.Relative));
                    imgI.SourceText = AppResource.Imageearlybird;
                    break;
                case 8:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/x-proll.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageXproII;
                    break;
                case 9:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/sutro.png", UriKind.Relative));
                    imgI.SourceText = AppResource.Imagesutro;
                    break;
                case 10:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/lomo.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageLomo;
                    break;
                case 11:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/nashville.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageNashville;
                    break;
                case 12:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/baolilai.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImagePolar;
                    break;
                case 13:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/lomo-fi.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImagelomoFI;
                    break;
                case 14:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/laika.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageLaika;
                    break;
                case 15:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/brannan.png", UriKind.Relative));
                    imgI.SourceText = AppResource.Imagebrannan;
                    break;
                case 16:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/inkwell.png", UriKind.Relative));
                    imgI.SourceText = AppResource.Imageinkwell;
                    break;
                case 17:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/gete.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageGothic;
                    break;
                case 18:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/toaster.png", UriKind.Relative));
                    imgI.SourceText = AppResource.Imagetoaster;
                    break;
                case 19:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/1977.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageGolden;
                    break;
                case 20:
                    imgI.SourceImage = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/jingdian.png", UriKind.Relative));
                    imgI.SourceText = AppResource.ImageClassic;
                    break;
            }
            return imgI;
        }
        #endregion

        /// <summary>
        /// Sets the app bar and background for the current id. Button positions in each app bar
        /// resource are fixed by this code: in AppBar2, button 0 is record, 1 the frame toggle, 2
        /// blur and 3 confirm, so reordering the resource would mislabel them. Unknown ids change
        /// nothing.
        /// </summary>
        public void InitialBgAndBar()
        {
            ImageBrush imgB = new ImageBrush();
            imgB.ImageSource = new BitmapImage(new System.Uri("/syvinor;component/Images/Preview/Camerabg.png", UriKind.Relative));
            switch (id)
            {
                case "0":
                    // Step 0 only uses the chooser, so it has no bar.
                    ApplicationBar.IsVisible = false;
                    break;
                case "1":
                    ApplicationBar = (ApplicationBar)Resources["AppBar1"];
                    // The camera step keeps its bar hidden and uses the camera background.
                    ApplicationBar.IsVisible = false;
                    (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Sure;

                    LayoutRoot.Background = null;
                    LayoutRoot.Background = imgB;

                    break;
                case "2":
                    ApplicationBar = (ApplicationBar)Resources["AppBar2"];
                    ApplicationBar.IsVisible = true;

                    // The frame button's label and icon follow isShowFrame, which persists across
                    // bar swaps.
                    if (isShowFrame)
                    {
                        (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.HaveFrame;
                        (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri("/Images/Preview/haveFrame.png", UriKind.Relative);
                    }
                    else
                    {
                        (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.NoFrame;
                        (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri("/Images/Preview/noFrame.png", UriKind.Relative);
                    }
                    (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IconUri = new Uri("/Images/audio.png", UriKind.Relative);
                    (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Record;
                    (ApplicationBar.Buttons[2] as ApplicationBarIconButton).Text = AppResource.Blur;
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.Sure;

                    LayoutRoot.Background = null;
                    LayoutRoot.Background = imgB;
                    break;
                case "3":
                    ApplicationBar = (ApplicationBar)Resources["AppBar3"];
                    ApplicationBar.IsVisible = true;
                    (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Sure;

                    LayoutRoot.Background = null;
                    // Steps 3 and 4 share the app's page background brush.
                    LayoutRoot.Background = Application.Current.Resources["PageBgImageBrush"] as ImageBrush;

                    break;
                case "4":
                    ApplicationBar = (ApplicationBar)Resources["AppBar1"];
                    ApplicationBar.IsVisible = true;
                    (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Sure;

                    LayoutRoot.Background = null;
                    LayoutRoot.Background = Application.Current.Resources["PageBgImageBrush"] as ImageBrush;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the tag buttons from tagsJosn, and returns without touching the panel when
        /// there is no tag data. With no app.msgJson, activity tags come first and then system
        /// tags. Otherwise the groups follow the order of app.msgJson.data.tags by tag_type, so an
        /// unknown type adds nothing and a repeated type adds its group again. Errors are
        /// swallowed.
        /// </summary>
        public void InitializeTags()
        {
            try
            {
                if (tagsJosn == null || tagsJosn.data == null || tagsJosn.data.tag_list == null)
                {
                    return;
                }
                wrapPanel.Children.Clear();
                // Restores the text box with the tags chosen earlier.
                if (!string.IsNullOrEmpty(tagsStr))
                {
                    txtTags.Text = tagsStr;
                }

                if (app.msgJson == null)
                {
                    for (int i = 0; i < tagsJosn.data.activity_tag_list.Count(); i++)
                    {
                        TagsButton tagButton = new TagsButton();
                        tagButton.Tag = tagsJosn.data.activity_tag_list[i];
                        tagButton.Click += new EventHandler<RoutedEventArgs>(btn_Click);
                        tagButton.SetText(tagsJosn.data.activity_tag_list[i]);
                        // A button starts selected when its text occurs anywhere in the shown tag
                        // label. This is a substring test, so tag "ab" in the label also selects a
                        // button for "a".
                        if (tagsText.Text.Contains(tagsJosn.data.activity_tag_list[i]))
                        {
                            tagButton.SetFocus(true);
                        }
                        wrapPanel.Children.Add(tagButton);
                    }

                    for (int i = 0; i < tagsJosn.data.tag_list.Count(); i++)
                    {
                        TagsButton tagButton = new TagsButton();
                        tagButton.Tag = tagsJosn.data.tag_list[i];
                        tagButton.Click += new EventHandler<RoutedEventArgs>(btn_Click);

                        tagButton.SetText(tagsJosn.data.tag_list[i]);
                        if (tagsText.Text.Contains(tagsJosn.data.tag_list[i]))
                        {
                            tagButton.SetFocus(true);
                        }
                        wrapPanel.Children.Add(tagButton);
                    }
                }
                else
                {
                    for (int i = 0; i < app.msgJson.data.tags.Length; i++)
                    {
                        if (app.msgJson.data.tags[i].tag_type == "activity_tag_list")
                        {
                            for (int j = 0; j < tagsJosn.data.activity_tag_list.Count(); j++)
                            {
                                TagsButton tagButton = new TagsButton();
                                tagButton.Tag = tagsJosn.data.activity_tag_list[j];
                                tagButton.Click += new EventHandler<RoutedEventArgs>(btn_Click);
                                tagButton.SetText(tagsJosn.data.activity_tag_list[j]);
                                if (tagsText.Text.Contains(tagsJosn.data.activity_tag_list[j]))
                                {
                                    tagButton.SetFocus(true);
                                }
                                wrapPanel.Children.Add(tagButton);
                            }
                        }
                        if (app.msgJson.data.tags[i].tag_type == "system_tag_list")
                        {
                            for (int j = 0; j < tagsJosn.data.tag_list.Count(); j++)
                            {
                                TagsButton tagButton = new TagsButton();
                                tagButton.Tag = tagsJosn.data.tag_list[j];
                                tagButton.Click += new EventHandler<RoutedEventArgs>(btn_Click);

                                tagButton.SetText(tagsJosn.data.tag_list[j]);
                                if (tagsText.Text.Contains(tagsJosn.data.tag_list[j]))
                                {
                                    tagButton.SetFocus(true);
                                }
                                wrapPanel.Children.Add(tagButton);
                            }
                        }

                    }
                }




            }
            catch
            {

            }
        }

        /// <summary>
        /// Syncs the share switches with the login's connection list. It walks connect_list by
        /// index and reads uploadPhotoShare at the same index, so uploadPhotoShare must be at least
        /// as long; an error ends the loop silently through the catch. Services whose login entry
        /// is not connected are switched off and stored as "0". Connected ones are switched on at
        /// first setup and keep their current state on a return.
        /// </summary>
        private void InitializeToggleSwitch(bool isBack)
        {
            try
            {
                for (int i = app.login.data.connect_list.Count(), j = 0; j < i; j++)
                {
                    Login1JosnConnestList forward_conn = userLocationSetting.uploadPhotoShare[j];
                    Login1JosnConnestList info_conn = app.login.data.connect_list[j];

                    // When the two lists disagree at this index, the login entry is looked up by
                    // service key; if none matches, info_conn stays the entry at j.
                    if (info_conn.en != forward_conn.en)
                    {
                        int k = 0;
                        for (k = 0; k < i; k++)
                        {
                            if (forward_conn.en == app.login.data.connect_list[k].en)
                            {
                                info_conn = app.login.data.connect_list[k];
                                break;
                            }
                        }
                    }
                    // is_connected must parse as an integer; a non-number throws and ends the
                    // loop.
                    int isCF = int.Parse(forward_conn.is_connected);
                    int isCI = int.Parse(info_conn.is_connected);
                    if (isCI != 1)
                    {
                        userLocationSetting.uploadPhotoShare[j].is_connected = "0";
                    }
                    switch (forward_conn.en)
                    {
                        case "163":
                        case "sina2":
                        case "qq2":
                        case "kaixin2":
                        case "renren2":
                        case "sohu":
                        case "qqzone":
                        case "facebook":
                        case "twitter":
                        case "douban":
                            // The control name comes from the service key, except that "163"
                            // becomes "l163" because a XAML name cannot start with a digit.
                            // IsTheSNSConnect, Sina_Checked, Sina_Unchecked and
                            // GetConnectSNSString all use the same mapping.
                            string switchName = forward_conn.en;
                            if (switchName == "163")
                            {
                                switchName = "l163";
                            }
                            if (isCI == 1)
                            {
                                (FindName(switchName) as ToggleSwitch).Content =
                                    AppResource.OpenShare;
                                // On a return the switch keeps the state the user left; only its
                                // label is brought in line when it is off.
                                if (isBack)
                                {
                                    if ((FindName(switchName) as ToggleSwitch).IsChecked == true)
                                    {
                                        (FindName(switchName) as ToggleSwitch).IsChecked = true;
                                    }
                                    else
                                    {
                                        (FindName(switchName) as ToggleSwitch).IsChecked = false;
                                        (FindName(switchName) as ToggleSwitch).Content =
                                        AppResource.CloseShare;
                                    }
                                }
                                else
                                {
                                    (FindName(switchName) as ToggleSwitch).IsChecked = true;
                                }
                            }
                            else
                            {
                                (FindName(switchName) as ToggleSwitch).IsChecked = false;
                                (FindName(switchName) as ToggleSwitch).Content =
                                    AppResource.CloseShare;
                            }
                            break;
                        // Keys without a switch on the page are ignored.
                        default:
                            break;
                    }

                }

            }
            catch (Exception err)
            {

            }


        }

        /// <summary>
        /// Handles the chooser result. On OK the picture becomes both image1 and originalImage, is
        /// saved as tmpChooseImg.jpg, and the page moves to step "2". On cancel, a page outside the
        /// camera step navigates back; in the camera step it stays and may request the place
        /// description.
        /// </summary>
        private void photoChooserTask_Completed(object sender, PhotoResult e)
        {
            // Allows the chooser to be opened again.
            isphotoChooserClicked = false;
            if (e.TaskResult == TaskResult.OK)
            {
                if (locdescJosn == null && userLocationSetting.isGetLocation)
                {
                    locationRequestId = app.netWork.GetLocationDesc(this, lat, lon);
                }
                ChooseImage.Visibility = System.Windows.Visibility.Collapsed;
                var image = new BitmapImage();
                image.SetSource(e.ChosenPhoto);
                image1.Source = image;
                originalImage.Source = image;
                // Re-encodes the picture into tmpChooseImg.jpg at its own pixel size, orientation
                // 0 and quality 100, replacing any earlier file.
                using (IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (iss.FileExists("tmpChooseImg.jpg"))
                    {
                        iss.DeleteFile("tmpChooseImg.jpg");
                    }
                    System.IO.IsolatedStorage.IsolatedStorageFileStream isf = iss.CreateFile("tmpChooseImg.jpg");
                    WriteableBitmap wb = new WriteableBitmap((image as BitmapSource));
                    wb.SaveJpeg(isf, wb.PixelWidth, wb.PixelHeight, 0, 100);
                    isf.Close();
                }
                // Posted to the dispatcher, so the step change runs after this handler returns.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ChangeId("2");
                }));
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (id != "1")
                    {
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    }
                    else if (locdescJosn == null && userLocationSetting.isGetLocation)
                    {
                        locationRequestId = app.netWork.GetLocationDesc(this, lat, lon);
                    }
                }));
            }
        }

        #region 滤镜列表
        /// <summary>
        /// Every selection change, including those made from code such as LoadFilterList's reset to
        /// 0, applies a filter through ChangeFilter.
        /// </summary>
        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeFilter();
        }

        /// <summary>
        /// Rebuilds the strip. It reloads the saved ids, merges pushed filters, rebuilds the items
        /// and selects the unfiltered entry, which shows the original photo through
        /// SelectionChanged. It also sends a new place request each time it runs.
        /// </summary>
        public void LoadFilterList()
        {
            locationRequestId = app.netWork.GetLocationDesc(this, app.lat, app.lon);
            filterArr = GetFilterList();
            AutoDownLoadPushFilter();

            ArrangeFilters(false, 0);
            list.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the saved filter ids from FilterListNew.txt. On first use it creates the folder
        /// and an empty file, and when the file is empty it seeds it from the bundled
        /// FiltersListDefault.txt. Only the first line is read, cut just after the word "Market",
        /// so text after that id is ignored. Example: "100,7,Market,xx" gives 100, 7 and Market.
        /// The line is also kept in strList.
        /// </summary>
        public List<string> GetFilterList()
        {
            List<string> filterList = new List<string>();

            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            if (!isf.DirectoryExists(strFiltersPath) && !isf.FileExists(strFiltersPath + "/FilterListNew.txt"))
            {
                isf.CreateDirectory(strFiltersPath);
                using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(strFiltersPath + "/FilterListNew.txt"
                                                                                    , FileMode.OpenOrCreate, isf))
                {
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(isfs))
                    {
                        sw.Write(string.Empty);
                        sw.Flush();
                        sw.Close();
                    }
                }

            }
            using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(strFiltersPath + "/FilterListNew.txt", FileMode.Open, isf))
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(isfs))
                {
                    strList = sr.ReadLine();
                    if (!string.IsNullOrEmpty(strList))
                    {
                        // 6 is the length of "Market", so ind points just past it.
                        int ind = strList.IndexOf("Market") + 6;
                        strList = strList.Substring(0, ind);
                    }
                }
            }
            if (string.IsNullOrEmpty(strList))
            {
                // Empty list: copy the whole default list into the saved file and use it.
                StreamResourceInfo so = Application.GetResourceStream(new Uri(@"/syvinor;component/Images/Filters/FiltersListDefault.txt", UriKind.Relative));
                if (so != null)
                {
                    System.IO.StreamReader sr = new System.IO.StreamReader(so.Stream);
                    strList = sr.ReadToEnd();
                    using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(strFiltersPath + "/FilterListNew.txt", FileMode.Open, isf))
                    {
                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(isfs))
                        {
                            sw.Write(strList);
                            sw.Flush();
                            sw.Close();
                        }
                    }
                }
            }

            // Each comma-separated entry becomes one id, in file order.
            string[] strNewFiltersArr = strList.Split(',');
            filterList.Clear();

            for (int i = 0; i < strNewFiltersArr.Length; ++i)
            {
                filterList.Add(strNewFiltersArr[i]);
            }
            return filterList;
        }

        /// <summary>
        /// Adds pushed filters from market group 0 to the in-memory filterArr without saving them.
        /// A pushed filter in its date range that is not yet listed is downloaded when its folder
        /// is absent. When the folder exists, it goes right after the unfiltered entry
        /// (activity_pos "0") or just before the market tile. Example: [100, a, Market] with b at
        /// position "0" and c elsewhere becomes [100, b, a, c, Market].
        /// </summary>
        public void AutoDownLoadPushFilter()
        {
            if (filtersJson != null)
            {
                NewFiltersJsonDataFilterDataGroupFilter[] groupFilterArr = filtersJson.data.filterdata[0].groupfilter;
                List<string> arrBrand = new List<string>();
                for (int i = 0; i < groupFilterArr.Length; ++i)
                {
                    if (groupFilterArr[i].is_push == "1" && IsInValidDate(groupFilterArr[i].startdate, groupFilterArr[i].enddate))
                    {
                        IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication();
                        if (!filterArr.Contains(groupFilterArr[i].id))
                        {
                            if (!iss.DirectoryExists(strFiltersPath + "/" + groupFilterArr[i].id))
                            {
                                DownloadFilter(groupFilterArr[i].id, groupFilterArr[i].filters_url, null);
                            }
                            else
                            {
                                if (groupFilterArr[i].activity_pos == "0")
                                {
                                    arrBrand.Add(groupFilterArr[i].id);
                                }
                                else
                                {
                                    filterArr.Insert(filterArr.Count - 1, groupFilterArr[i].id);
                                }
                            }
                        }
                    }
                }
                // Inserted after the loop, so several position-"0" filters land together at index
                // 1 in market order.
                filterArr.InsertRange(1, arrBrand);
            }
        }

        /// <summary>
        /// Applies the selected strip entry. Index 0 restores the original photo, and the last
        /// index opens the filter market instead of filtering. Any other index renders the filter's
        /// render.png over originalImage and shows its photoframe.png; bundled filters load these
        /// from the app package, downloaded ones from their storage folder. effect takes the item's
        /// numeric Id except when the market tile is chosen.
        /// </summary>
        private void ChangeFilter()
        {
            int index = list.SelectedIndex;
            // Ignores a cleared selection (-1) and indexes past the end of the items.
            if (index < 0 || index >= ImageListItems.Count())
            {
                return;
            }

            if (isShowFrame)
            {
                ImageFrame.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ImageFrame.Visibility = System.Windows.Visibility.Collapsed;
            }
            ImageLOMOFrame.Visibility = System.Windows.Visibility.Collapsed;

            // Moves the focus marker so that only the selected item shows it.
            for (int i = 0; i < ImageListItems.Count(); i++)
            {
                ImageListItems[i].IsFouseVisibility = System.Windows.Visibility.Collapsed;
                if (i == index)
                {
                    ImageListItems[i].IsFouseVisibility = System.Windows.Visibility.Visible;
                    list.SelectedIndex = i;
                }
            }
            if (index == 0)
            {
                ImageFrame.Source = null;
                image1.Source = originalImage.Source;
            }
            else
            {
                // Market tile: open the market popup, fetching market data first when none is
                // loaded. ProgressCallBack fills the popup, and the early return leaves effect
                // unchanged.
                if (index == ImageListItems.Count - 1)
                {
                    ppDownloadFilters.IsOpen = true;
                    ApplicationBar.IsVisible = false;
                    if (filtersJson == null)
                    {
                        filtersMarketRequestId = app.netWork.V2_Place_GetNewFilter(this);
                    }
                    else
                    {
                        InitialFiltersMarket();
                    }
                    return;
                }
                PhotoFrame_Model = "";
                hasphotoframe = "";

                // A filter without a frame hides it even when the toggle is on; model "2" shows it
                // even when the toggle is off.
                if (ImageListItems[index].HasPhotoFrame == "1")
                {
                    hasphotoframe = "1";
                }
                else
                {
                    hasphotoframe = "0";
                    ImageFrame.Visibility = Visibility.Collapsed;
                }
                if (ImageListItems[index].PhotoFrame_Model == "2")
                {
                    PhotoFrame_Model = "2";
                    ImageFrame.Visibility = Visibility.Visible;
                }

                if (strDefaultFilters.Contains(ImageListItems[index].Id))
                {
                    ImageFrame.Source = new BitmapImage(new System.Uri("/syvinor;component/Images/Filters/" + ImageListItems[index].Id + "/photoframe.png", UriKind.Relative));
                    image1.Source = syvinor.ImageFilter.FilterNew.SetFilter(new BitmapImage(new System.Uri("/syvinor;component/Images/Filters/" + ImageListItems[index].Id + "/render.png", UriKind.RelativeOrAbsolute)), originalImage.Source, ImageListItems[index].Id);
                }
                else
                {
                    ImageFrame.Source = GetBitMapImg(strFiltersPath + "/" + ImageListItems[index].Id + "/photoframe.png");
                    image1.Source = syvinor.ImageFilter.FilterNew.SetFilter(GetBitMapImg(strFiltersPath + "/" + ImageListItems[index].Id + "/render.png"), originalImage.Source, ImageListItems[index].Id);
                }
            }
            list.SelectedIndex = index;
            effect = Convert.ToInt32(ImageListItems[index].Id);
        }

        /// <summary>
        /// Converts a strip index to a built-in effect number by subtracting the unfiltered entry
        /// at index 0; for example, index 3 gives 2.
        /// </summary>
        private int GetEffectByIndex(int index)
        {
            return index - 1;
        }

        #endregion

        /// <summary>
        /// Confirm button for each step. In step "2" it stops playback, cancels an open recording
        /// popup and saves the edited photo, which moves to step "3". In "3" it uploads, and in "4"
        /// it accepts the tags. Step "1" and other ids do nothing, and errors are swallowed.
        /// </summary>
        private void ApplicationBarSendImg_Click(object sender, EventArgs e)
        {
            try
            {
                switch (id)
                {
                    case "1":
                        break;
                    case "2":
                        shitingStop();
                        TextBlock_Cancel_Tap(null, null);
                        SavePhoto();
                        break;
                    case "3":
                        UploadPhoto();

                        break;
                    case "4":
                        ReturnUploadPhoto();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception err)
            {

            }
        }

        /// <summary>
        /// Flips the frame toggle and its icon, then applies the selected filter's rule last. The
        /// frame therefore shows exactly when the toggle is on and hasphotoframe is "1", or when
        /// PhotoFrame_Model is "2". is_frame follows the toggle alone.
        /// </summary>
        private void ApplicationBarFrame_Click(object sender, EventArgs e)
        {
            isShowFrame = !isShowFrame;
            if (isShowFrame)
            {
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.HaveFrame;
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri("/Images/Preview/haveFrame.png", UriKind.Relative);
                is_frame = "1";
                ImageFrame.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.NoFrame;
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri("/Images/Preview/noFrame.png", UriKind.Relative);
                is_frame = "0";
                ImageFrame.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (hasphotoframe != "1")
            {
                ImageFrame.Visibility = Visibility.Collapsed;
            }
            if (PhotoFrame_Model == "2")
            {
                ImageFrame.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Enters blur mode. It stops playback, cancels recording, and shows the blur panel with
        /// its own two-button bar (0 cancel, 1 confirm). The current filtered image is kept in
        /// tmpImg for cancel, and isDrag is set so that BlurClick(true) can start the blur.
        /// </summary>
        private void ApplicationBarBlurImg_Click(object sender, EventArgs e)
        {
            shitingStop();
            TextBlock_Cancel_Tap(null, null);

            BlurPanel.Visibility = Visibility.Visible;
            ApplicationBar = (ApplicationBar)Resources["AppBarBlur"];
            (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.Sure;
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Cancel;

            tmpImg.Source = image1.Source;
            imgBlur.Source = originalImage.Source;
            isDrag = true;
            BlurClick(true);
        }

        /// <summary>
        /// Leaves blur mode and keeps the blur. It restores AppBar2 with the current labels,
        /// renders the blur canvas into a 616 by 616 bitmap and shows that bitmap as the new photo.
        /// </summary>
        private void ApplicationBarBlurOk_Click(object sender, EventArgs e)
        {
            BlurPanel.Visibility = Visibility.Collapsed;
            list.Visibility = Visibility.Visible;
            ApplicationBar = (ApplicationBar)Resources["AppBar2"];
            if (isShowFrame)
            {
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.HaveFrame;
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri("/Images/Preview/haveFrame.png", UriKind.Relative);
            }
            else
            {
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.NoFrame;
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri("/Images/Preview/noFrame.png", UriKind.Relative);
            }
            // The record button shows the recorded length when a voice clip exists.
            if (app.isMediaImage)
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IconUri = new Uri("/Images/audioed.png", UriKind.Relative);
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Recorded + " " + audioLength.ToString() + "\"";
            }
            else
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IconUri = new Uri("/Images/audio.png", UriKind.Relative);
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Record;
            }
            (ApplicationBar.Buttons[2] as ApplicationBarIconButton).Text = AppResource.Blur;
            (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.Sure;
            CompositeTransform ctf = new CompositeTransform();
            // 616 / 480 = 1.28333, so the 480-unit canvas fills the 616-pixel bitmap.
            ctf.ScaleY = ctf.ScaleX = 1.28333333333333333333333333333333;
            WriteableBitmap wbep = new WriteableBitmap(616, 616);
            wbep.Render(ImageBlurCanvas, ctf);
            wbep.Invalidate();
            // With no filter chosen (effect 100), the blurred picture also becomes the original,
            // so later filter choices start from it. With a filter chosen, only image1 changes and
            // originalImage stays unblurred.
            if (100 == effect)
            {
                originalImage.Source = wbep;
            }
            image1.Source = wbep;
            // Removes the shape clip used during editing so the full rendered picture shows.
            image1.Clip = null;
            isBlur = true;
        }

        /// <summary>
        /// Leaves blur mode and discards the blur. The bar is rebuilt as in the confirm path, and
        /// image1 gets back the picture saved in tmpImg with its clip removed.
        /// </summary>
        private void ApplicationBarBlurCancle_Click(object sender, EventArgs e)
        {
            BlurPanel.Visibility = Visibility.Collapsed;
            list.Visibility = Visibility.Visible;
            ApplicationBar = (ApplicationBar)Resources["AppBar2"];
            if (isShowFrame)
            {
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.HaveFrame;
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri("/Images/Preview/haveFrame.png", UriKind.Relative);
            }
            else
            {
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.NoFrame;
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri("/Images/Preview/noFrame.png", UriKind.Relative);
            }
            if (app.isMediaImage)
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IconUri = new Uri("/Images/audioed.png", UriKind.Relative);
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Recorded + " " + audioLength.ToString() + "\"";
            }
            else
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IconUri = new Uri("/Images/audio.png", UriKind.Relative);
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Record;
            }
            (ApplicationBar.Buttons[2] as ApplicationBarIconButton).Text = AppResource.Blur;
            (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.Sure;
            image1.Source = tmpImg.Source;  //恢复上一次的滤镜
            image1.Clip = null;
        }

        /// <summary>
        /// Renders the edit area ImageTool, scaled by 616/480, into tmpChooseImg.jpg at 616 by 616
        /// pixels and quality 90, replacing the chooser copy. When the login asks for it, the file
        /// is also copied to the phone's picture library under a name built from the current date
        /// and time. Errors are swallowed, and the page moves to step "3" in every case.
        /// </summary>
        private void SavePhoto()
        {

            try
            {
                using (IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (iss.FileExists("tmpChooseImg.jpg"))
                    {
                        iss.DeleteFile("tmpChooseImg.jpg");
                    }
                    System.IO.IsolatedStorage.IsolatedStorageFileStream isf = iss.CreateFile("tmpChooseImg.jpg");

                    System.Windows.Media.CompositeTransform aTransform = new System.Windows.Media.CompositeTransform();
                    aTransform.ScaleY = aTransform.ScaleX = 1.28333333333333333333333333333333;
                    var wb = new WriteableBitmap(ImageTool, aTransform);
                    DateTime dt = DateTime.Now;
                    wb.SaveJpeg(isf, 616, 616, 0, 90);
                    isf.Close();

                    if (app.login.data.isSaveImage)
                    {
                        string fileName = string.Format("belrenor_{0}_{1}_{2}_{3}_{4}_{5}.jpg",
                            dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                        isf = iss.OpenFile("tmpChooseImg.jpg", FileMode.Open, FileAccess.Read);
                        MediaLibrary ml = new MediaLibrary();
                        ml.SavePicture(fileName, isf);
                        isf.Close();
                    }
                }
            }
            catch (Exception err)
            {

            }
            ChangeId("3");
        }

        /// <summary>
        /// Starts the upload, using the visible bar as a busy flag so a second tap during an upload
        /// does nothing. The caption is cut to 140 characters, the checked share services become a
        /// JSON array, and location is sent only when the place label has text. With a voice clip
        /// the media upload goes first and ProgressCallBack sends the details; otherwise one call
        /// sends everything. The page stays disabled until a success or failure callback enables
        /// it.
        /// </summary>
        private void UploadPhoto()   //数据上传
        {
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;

            // Takes focus away from the caption box before its text is read.
            this.Focus();

            title = TitleBoxText.Text;
            if (!string.IsNullOrEmpty(title) && title.Length > 140)
            {
                // Remove(140) keeps characters 0..139.
                title = title.Remove(140);
            }

            connect_list = GetConnectSNSString();
            loc_desc = null;
            setLocation = false;
            if (string.IsNullOrEmpty(locationDesc.Text))
            {
                setLocation = false;
            }
            else
            {
                setLocation = true;
                // The place text is sent only when a reply is known and the user has not removed
                // the place.
                if (locdescJosn != null && locdescJosn.data != null && app.isShowLocation)
                {
                    loc_desc = locdescJosn.data.locdesc;
                }
                // Newer coordinates from app replace the stored ones unless either of them is
                // zero.
                if (app.lat != 0 && app.lon != 0)
                {
                    lat = app.lat;
                    lon = app.lon;
                }                
            }            
            try
            {
                if (app.isMediaImage)
                {
                    uploadMediaImageRequestId = uploadImg.UploadImageMedia();
                }
                else
                {
                    uploadImageRequestId = uploadImg.GetAddPlace(ConstData.GetEncodeString(title), tagsStr, connect_list,
                        setLocation, loc_desc, isBlur, isRotate, effect, lat, lon, app.is_album, is_frame);
                }
            }
            catch (Exception err)
            {

            }

            IsHitTestVisible = false;
        }

        /// <summary>
        /// Accepts the tag step. The text box Tag holds its placeholder, so text equal to it means
        /// no tags. Otherwise the text is taken and the box is reset to the placeholder. The
        /// trimmed tags are then shown on the upload form, which becomes the current step.
        /// </summary>
        private void ReturnUploadPhoto()
        {
            if (txtTags.Text == txtTags.Tag.ToString())
            {
                tagsStr = "";
            }
            else
            {
                tagsStr = txtTags.Text;
                txtTags.Text = txtTags.Tag.ToString();
            }

            tagsStr = tagsStr.Trim();
            if (!string.IsNullOrEmpty(tagsStr))
            {
                tagsText.Text = AppResource.Tags + tagsStr;
            }
            else
            {
                tagsText.Text = "";
            }
            ChangeId("3");
        }

        /// <summary>
        /// Returns to the live camera step, hides the preview of the last capture, and binds the
        /// camera again.
        /// </summary>
        void GotoCarm()
        {
            ChangeId("1");
            imagetmp.Visibility = Visibility.Collapsed;
            UpdataCamera();
        }

        /// <summary>
        /// Switches the page to step aId: it records the step in id, shows that step's grid and
        /// hides the other four, then rebuilds the app bar. Every call clears isClicked. Step "2"
        /// also loads the filter strip, and step "3" asks for a fresh place description, updates
        /// the tag icon and stops voice playback. An unknown aId leaves id and the grids as they
        /// were but still refreshes the bar.
        /// </summary>
        private void ChangeId(string aId)
        {
            isClicked = false;
            switch (aId)
            {
                case "0":
                    id = aId;
                    ChooseImage.Visibility = Visibility.Collapsed;
                    ContentPanel.Visibility = Visibility.Collapsed;
                    UploadImageGrid.Visibility = Visibility.Collapsed;
                    TagsGrid.Visibility = Visibility.Collapsed;
                    ChoosePhotoOrCamera.Visibility = Visibility.Visible;
                    break;
                case "1":
                    id = aId;
                    ChooseImage.Visibility = Visibility.Visible;
                    ContentPanel.Visibility = Visibility.Collapsed;
                    UploadImageGrid.Visibility = Visibility.Collapsed;
                    TagsGrid.Visibility = Visibility.Collapsed;
                    ChoosePhotoOrCamera.Visibility = Visibility.Collapsed;
                    break;
                case "2":
                    id = aId;
                    // The capture is done, so the camera popup closes here.
                    ProgressPopupCamera.IsOpen = false;
                    ChooseImage.Visibility = Visibility.Collapsed;
                    ContentPanel.Visibility = Visibility.Visible;
                    UploadImageGrid.Visibility = Visibility.Collapsed;
                    TagsGrid.Visibility = Visibility.Collapsed;
                    ChoosePhotoOrCamera.Visibility = Visibility.Collapsed;
                    InitialImageList();
                    break;
                case "3":
                    id = aId;
                    locationRequestId = app.netWork.GetLocationDesc(this, app.lat, app.lon);
                    if (string.IsNullOrEmpty(tagsStr))
                    {
                        hastagImage.Visibility = Visibility.Visible;
                        tagImage.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        hastagImage.Visibility = Visibility.Collapsed;
                        tagImage.Visibility = Visibility.Visible;
                    }

                    ppAudio.IsOpen = false;
                    if (recordedSound != null)
                    {
                        recordedSound.Stop();
                    }
                    ChooseImage.Visibility = Visibility.Collapsed;
                    ContentPanel.Visibility = Visibility.Collapsed;
                    UploadImageGrid.Visibility = Visibility.Visible;
                    TagsGrid.Visibility = Visibility.Collapsed;
                    ChoosePhotoOrCamera.Visibility = Visibility.Collapsed;
                    break;
                case "4":
                    id = aId;
                    ChooseImage.Visibility = Visibility.Collapsed;
                    ContentPanel.Visibility = Visibility.Collapsed;
                    UploadImageGrid.Visibility = Visibility.Collapsed;
                    TagsGrid.Visibility = Visibility.Visible;
                    ChoosePhotoOrCamera.Visibility = Visibility.Collapsed;
                    break;
            }
            InitialBgAndBar();
        }

        /// <summary>
        /// Switch turned off: label it and mark that service "0" in the stored share list, mapping
        /// the control name "l163" back to key "163". The change reaches storage when the settings
        /// are saved in OnNavigatedFrom.
        /// </summary>
        private void Sina_Unchecked(object sender, RoutedEventArgs e)
        {

            ToggleSwitch ts = sender as ToggleSwitch;
            if (ts == null)
            {
                return;
            }
            ts.Content = AppResource.CloseShare;
            int j = userLocationSetting.uploadPhotoShare.Count();
            for (int i = 0; i < j; i++)
            {
                string key = ts.Name;
                if (key == "l163") key = "163";
                if (key == userLocationSetting.uploadPhotoShare[i].en)
                {
                    userLocationSetting.uploadPhotoShare[i].is_connected = "0";
                }
            }
        }

        /// <summary>
        /// Switch turned on. When the login says the service is connected, it is marked "1" in the
        /// share list. Otherwise the page that links that service opens, with a per-service index,
        /// or the share settings page opens with en set to the control name. On return,
        /// OnNavigatedTo runs InitializeToggleSwitch, which switches it off again if the login
        /// still lists it as not connected.
        /// </summary>
        private void Sina_Checked(object sender, RoutedEventArgs e)
        {
            (sender as ToggleSwitch).Content = AppResource.OpenShare;
            string key = (sender as ToggleSwitch).Name;
            string uri;
            PhoneApplicationFrame frame;
            if (IsTheSNSConnect(key))
            {
                for (int i = userLocationSetting.uploadPhotoShare.Count(), j = 0; j < i; j++)
                {
                    string en = key;
                    if (key == "l163") en = "163";
                    if (en == userLocationSetting.uploadPhotoShare[j].en)
                    {
                        userLocationSetting.uploadPhotoShare[j].is_connected = "1";
                    }
                }

            }
            else
            {
                if (key == "qq2")
                {
                    uri = "/Unlogin/TengxunLoginPage.xaml?index=1";
                    frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
                }
                else if (key == "qqzone")
                {
                    uri = "/Unlogin/TengxunLoginPage.xaml?index=3";
                    frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
                }
                else if (key == "facebook")
                {
                    uri = "/Unlogin/TengxunLoginPage.xaml?index=6";
                    frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
                }
                else if (key == "twitter")
                {
                    uri = "/Unlogin/TengxunLoginPage.xaml?index=7";
                    frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
                }
                else if (key == "sina2")
                {
                    uri = "/Unlogin/TengxunLoginPage.xaml?index=sinaGuanLian";
                    frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
                }
                else if (key == "douban")
                {
                    uri = "/Unlogin/TengxunLoginPage.xaml?index=doubanGuanLian";
                    frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
                }
                else if (key == "kaixin2")
                {
                    uri = "/Unlogin/TengxunLoginPage.xaml?index=kaixinGuanLian";
                    frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
                }
                else if (key == "renren2")
                {
                    uri = "/Unlogin/TengxunLoginPage.xaml?index=renrenGuanLian";
                    frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
                }
                else
                {
                    uri = "/Settings/SetSharePage.xaml?en=";
                    uri += key;
                    frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
                }
            }
        }

        /// <summary>
        /// Looks up a switch name, with "163" renamed to "l163", in the login's connect_list. The
        /// first matching entry decides: true only when its is_connected parses to 1. It returns
        /// false when no entry matches.
        /// </summary>
        private bool IsTheSNSConnect(string en)
        {
            bool result = false;

            int len = app.login.data.connect_list.Count();
            int isC = 0;
            for (int i = 0; i < len; ++i)
            {
                Login1JosnConnestList conn = app.login.data.connect_list[i];
                isC = int.Parse(conn.is_connected);
                string key = conn.en;
                if (key == "163") key = "l163";
                if (key == en)
                {
                    if (isC == 1)
                    {
                        result = true;
                        break;
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a JSON array of the service keys whose switch is checked, in connect_list order.
        /// Example: checked switches for keys "163" and "x" give ["163","x"], and no checked switch
        /// gives []. Every entry in connect_list needs a ToggleSwitch named after its key, because
        /// FindName's result is used without a null check.
        /// </summary>
        private string GetConnectSNSString()
        {
            string result = "[";
            int len = app.login.data.connect_list.Count();
            int isC = 0;
            bool isFirst = true;
            for (int i = 0; i < len; ++i)
            {
                Login1JosnConnestList conn = app.login.data.connect_list[i];
                isC = int.Parse(conn.is_connected);
                string key = conn.en;
                if (key == "163") key = "l163";
                if ((FindName(key) as ToggleSwitch).IsChecked == true)
                {
                    if (key == "l163") key = "163";
                    if (isFirst)
                    {
                        isFirst = false;
                        result += "\"" + key +
                        "\"";
                    }
                    else
                    {
                        result += ",\"" + key +
                        "\"";
                    }
                }
            }

            result += "]";
            return result;
        }

        /// <summary>
        /// Caps the caption at 280 units as counted by StringHelper.GetStringLen, trimming with
        /// GetSubString and moving the caret to the end. It then shows the remaining count, in red
        /// when below zero. Setting Text here raises this handler again.
        /// </summary>
        private void TitleBoxText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (StringHelper.GetStringLen(TitleBoxText.Text) > 280)
            {
                TitleBoxText.Text = StringHelper.GetSubString(TitleBoxText.Text, 280);
                TitleBoxText.SelectionStart = TitleBoxText.Text.Length;
            }
            int len = StringHelper.GetStringLen(TitleBoxText.Text);
            len = 280 - len;
            titleBoxNum.Text = len.ToString();
            if (len < 0)
            {
                titleBoxNum.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                titleBoxNum.Foreground = new SolidColorBrush(Colors.Black);
            }
        }

        /// <summary>
        /// Toggles the place on the post. When a place is shown, the user can confirm removing it,
        /// which hides the label and forgets the reply. When location is off in the login, only a
        /// tip shows. Otherwise the bar shows and a new place request goes out, and
        /// ProgressCallBack shows the label.
        /// </summary>
        private void locationBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (locdescJosn != null && locdescJosn.data != null && locdescJosn.data.locdesc != null && app.isShowLocation && app.login.data.isOpenLocation)
                {
                    MessageBoxResult result =
                        MessageBox.Show(AppResource.IsDeleteLocation, "", MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        locationDesc.Visibility = System.Windows.Visibility.Collapsed;
                        haslocationBtnImage.Visibility = System.Windows.Visibility.Visible;
                        locationBtnImage.Visibility = System.Windows.Visibility.Collapsed;
                        app.isShowLocation = false;
                        locdescJosn = null;
                    }
                    return;
                }
                if (!app.login.data.isOpenLocation)
                {
                    MessageBox.Show(AppResource.IsOpenLocationTips);
                    return;
                }

                bar.Visibility = Visibility.Visible;
                lat = app.lat;
                lon = app.lon;
                app.isShowLocation = true;
                locationRequestId = app.netWork.GetLocationDesc(this, lat, lon);
            }
            catch (Exception err)
            {

            }
        }

        /// <summary>
        /// Opens the tag step. Without tag data or app.msgJson, the tags are fetched and the reply
        /// opens the step; with both, the buttons are rebuilt at once.
        /// </summary>
        private void tagBtn_Click(object sender, RoutedEventArgs e)
        {
            if (tagsJosn == null || tagsJosn.data == null || tagsJosn.data.tag_list == null || app.msgJson == null)
            {
                bar.Visibility = Visibility.Visible;
                tagsRequestId = app.netWork.GetHotTags(this);
            }
            else
            {
                InitializeTags();
                ChangeId("4");
            }
        }

        /// <summary>
        /// Opens the chooser with its camera option, asking for a 616 by 616 pixel picture like the
        /// other callers.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            photoChooserTask.ShowCamera = true;
            photoChooserTask.PixelWidth = 616;
            photoChooserTask.PixelHeight = 616;
            photoChooserTask.Show();
        }

        /// <summary>
        /// Opens the friend picker; on return, OnNavigatedTo inserts app.atFriend into the caption.
        /// </summary>
        private void ApplicationBarIconAtFriend_Click(object sender, EventArgs e)
        {
            string uri = "/Message/AtFriendPage.xaml";
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
        }

        /// <summary>
        /// Each tap adds a quarter turn. The angle keeps growing past 360, which draws the same as
        /// the angle modulo 360; for example, 450 draws as 90.
        /// </summary>
        private void RotationImageBtn_Click(object sender, RoutedEventArgs e)
        {
            rotateTransform.Angle += 90;
        }

        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            isSlide = true;
        }

        private void slider1_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            isSlide = false;
        }

        /// <summary>
        /// Switches blur mode to the round area. It is ignored when that mode is already active or
        /// while a blur or geometry update runs (isDrag false). Each mode button shows its own
        /// focused icon and grid and resets the other two, then BlurClick(false) recomputes the
        /// shape and clip without blurring again.
        /// </summary>
        private void EllicpeBlurBtn_Click(object sender, RoutedEventArgs e)
        {
            if (EllicpeBlurFocuse.Visibility == Visibility.Visible || !isDrag)
                return;
            EllicpeBlurFocuse.Visibility = Visibility.Visible;
            EllicpeBlur.Visibility = Visibility.Collapsed;

            Rect1BlurFocuse.Visibility = Visibility.Collapsed;
            Rect1Blur.Visibility = Visibility.Visible;

            Rect2BlurFocuse.Visibility = Visibility.Collapsed;
            Rect2Blur.Visibility = Visibility.Visible;

            EllipseGrid.Visibility = Visibility.Visible;
            RectGrid1.Visibility = Visibility.Collapsed;
            RectGrid2.Visibility = Visibility.Collapsed;
            BlurClick(false);
        }

        /// <summary>
        /// Same switch for the horizontal band, which spans the full width and moves up and down.
        /// </summary>
        private void Rect1BlurBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Rect1BlurFocuse.Visibility == Visibility.Visible || !isDrag)
                return;
            EllicpeBlurFocuse.Visibility = Visibility.Collapsed;
            EllicpeBlur.Visibility = Visibility.Visible;

            Rect1BlurFocuse.Visibility = Visibility.Visible;
            Rect1Blur.Visibility = Visibility.Collapsed;

            Rect2BlurFocuse.Visibility = Visibility.Collapsed;
            Rect2Blur.Visibility = Visibility.Visible;

            EllipseGrid.Visibility = Visibility.Collapsed;
            RectGrid1.Visibility = Visibility.Visible;
            RectGrid2.Visibility = Visibility.Collapsed;
            BlurClick(false);
        }

        /// <summary>
        /// Same switch for the vertical band, which spans the full height and moves left and right.
        /// </summary>
        private void Rect2BlurBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Rect2BlurFocuse.Visibility == Visibility.Visible || !isDrag)
                return;
            EllicpeBlurFocuse.Visibility = Visibility.Collapsed;
            EllicpeBlur.Visibility = Visibility.Visible;

            Rect1BlurFocuse.Visibility = Visibility.Collapsed;
            Rect1Blur.Visibility = Visibility.Visible;

            Rect2BlurFocuse.Visibility = Visibility.Visible;
            Rect2Blur.Visibility = Visibility.Collapsed;

            EllipseGrid.Visibility = Visibility.Collapsed;
            RectGrid1.Visibility = Visibility.Collapsed;
            RectGrid2.Visibility = Visibility.Visible;
            BlurClick(false);
        }

        /// <summary>
        /// Opens the same friend picker as the app bar button.
        /// </summary>
        private void atBtn_Click(object sender, RoutedEventArgs e)
        {
            string uri = "/Message/AtFriendPage.xaml";
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            if (frame != null) frame.Navigate(new Uri(uri, UriKind.Relative));
        }

        /// <summary>
        /// Placeholder handling for text boxes whose Tag holds the hint: focus clears the hint, and
        /// leaving an empty box puts it back.
        /// </summary>
        private void txtName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (((TextBox)sender).Text == ((TextBox)sender).Tag.ToString())
            {
                ((TextBox)sender).Text = string.Empty;
            }
        }

        private void txtName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(((TextBox)sender).Text))
            {
                ((TextBox)sender).Text = ((TextBox)sender).Tag.ToString();
            }
        }

        /// <summary>
        /// Toggles a tag in the tag box, where each tag is stored as "name; ". Tapping a tag
        /// already in the text removes it and lowers app.TagsChoosedNum; otherwise the tag is added
        /// unless three are already chosen. Example: an empty box and a tap on "x" give "x; " with
        /// count 1, and a second tap on "x" gives "" with count 0.
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            TagsButton tb = sender as TagsButton;
            if (tb == null || tb.Tag == null)
            {
                return;
            }

            // The placeholder is cleared before a tag is added to the box.
            if (txtTags.Text == txtTags.Tag.ToString())
            {
                txtTags.Text = "";
            }
            if (txtTags.Text.Contains(tb.Tag.ToString()))
            {
                txtTags.Text = txtTags.Text.Replace(tb.Tag.ToString() + "; ", "");
                app.TagsChoosedNum--;
                return;
            }
            if (app.TagsChoosedNum == 3)
            {
                return;
            }
            txtTags.Text += tb.Tag.ToString();
            app.TagsChoosedNum++;
            txtTags.Text += "; ";
        }
        /// <summary>
        /// Runs the blur once. Filter holds a single working bitmap, so setBitmap,
        /// BlurFilter.filter and getBitmap_Clone must run in that order. image2 gets the blurred
        /// copy of image1's picture, image1 is clipped to the chosen shape, and the page is enabled
        /// again.
        /// </summary>
        private void blurTimer_Tick(object sender, EventArgs e)
        {
            blurTimer.Stop();

            ImageData.ImageFilter.Filter.setBitmap(image1.Source);
            ImageData.ImageFilter.BlurFilter.filter(bigBlur);
            image2.Source = ImageData.ImageFilter.Filter.getBitmap_Clone();
            ClipImageToBlur();

            //假设重画了，能移动了              
            isDrag = true;
            ProgressPopup.IsOpen = false;
            IsHitTestVisible = true;
        }

        /// <summary>
        /// Clips image1 to the active shape. The circle is centered at the stored center with a
        /// radius of half the inner ellipse's height times its scale; the bands use rect1
        /// (horizontal) or rect3 (vertical). Example: an inner ellipse of height 200 at scale 1.5
        /// gives radius 150. With no shape grid visible, the clip is left as it is.
        /// </summary>
        public void ClipImageToBlur()
        {
            if (EllipseGrid.Visibility == Visibility.Visible)
            {
                System.Windows.Media.EllipseGeometry c = new System.Windows.Media.EllipseGeometry();
                c.Center = new System.Windows.Point(EllipseGridx, EllipseGridy);
                c.RadiusX = ellipse2.Height * EllipseTransform1.ScaleY / 2;
                c.RadiusY = ellipse2.Height * EllipseTransform1.ScaleY / 2;
                image1.Clip = c;
            }
            else if (RectGrid1.Visibility == Visibility.Visible)
            {
                System.Windows.Media.RectangleGeometry c = new System.Windows.Media.RectangleGeometry();
                c.Rect = new System.Windows.Rect(new System.Windows.Point((float)rect1.left, (float)rect1.top), new System.Windows.Point((float)rect1.right, (float)rect1.bottom));
                image1.Clip = c;
            }
            else if (RectGrid2.Visibility == Visibility.Visible)
            {
                System.Windows.Media.RectangleGeometry c = new System.Windows.Media.RectangleGeometry();
                c.Rect = new System.Windows.Rect(new System.Windows.Point((float)rect3.left, (float)rect3.top), new System.Windows.Point((float)rect3.right, (float)rect3.bottom));

                image1.Clip = c;
            }
        }

        /// <summary>
        /// Converts canvas units to image pixels by multiplying by 616/480 and truncating; for
        /// example, 240 becomes 308.
        /// </summary>
        public int TransToImage(double a)
        {
            return (int)(1.28333333333333333333333333333333 * a);
        }

        void OnTap1(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
        }

        void OnDoubleTap1(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
        }

        void OnHold1(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
        }

        void OnDragStarted1(object sender, Microsoft.Phone.Controls.DragStartedGestureEventArgs e)
        {
        }

        /// <summary>
        /// Moves the active shape with the finger while the page is enabled. The inner and outer
        /// transforms always move together, and translation is kept within ±240, half the 480-unit
        /// canvas, so with centers starting at 240 the shape stays between 0 and 480. The
        /// horizontal band moves only vertically and the vertical band only horizontally.
        /// </summary>
        void OnDragDelta1(object sender, Microsoft.Phone.Controls.DragDeltaGestureEventArgs e)
        {
            if (!IsHitTestVisible)
                return;
            isDrag = true;
            if (EllipseGrid.Visibility == Visibility.Visible)
            {
                EllipseTransform.TranslateX += e.HorizontalChange;
                EllipseTransform.TranslateY += e.VerticalChange;

                EllipseTransform1.TranslateX += e.HorizontalChange;
                EllipseTransform1.TranslateY += e.VerticalChange;

                double maxOffset = 240;
                double minOffset = -240;
                if (EllipseTransform.TranslateX > maxOffset)
                {
                    EllipseTransform.TranslateX = maxOffset;
                    EllipseTransform1.TranslateX = maxOffset;
                }
                if (EllipseTransform.TranslateX < minOffset)
                {
                    EllipseTransform.TranslateX = minOffset;
                    EllipseTransform1.TranslateX = minOffset;
                }
                if (EllipseTransform.TranslateY > maxOffset)
                {
                    EllipseTransform.TranslateY = maxOffset;
                    EllipseTransform1.TranslateY = maxOffset;
                }
                if (EllipseTransform.TranslateY < minOffset)
                {
                    EllipseTransform.TranslateY = minOffset;
                    EllipseTransform1.TranslateY = minOffset;
                }
            }
            else if (RectGrid1.Visibility == Visibility.Visible)
            {
                rectTransform1.TranslateY += e.VerticalChange;
                rectTransform2.TranslateY += e.VerticalChange;
                double maxOffset = 240;
                if (rectTransform1.TranslateY > maxOffset)
                {
                    rectTransform1.TranslateY = maxOffset;
                    rectTransform2.TranslateY = maxOffset;
                }
                if (rectTransform1.TranslateY < -maxOffset)
                {
                    rectTransform1.TranslateY = -maxOffset;
                    rectTransform2.TranslateY = -maxOffset;
                }
            }
            else if (RectGrid2.Visibility == Visibility.Visible)
            {
                rectTransform3.TranslateX += e.HorizontalChange;
                rectTransform4.TranslateX += e.HorizontalChange;
                double maxOffset = 240;
                if (rectTransform3.TranslateX > maxOffset)
                {
                    rectTransform3.TranslateX = maxOffset;
                    rectTransform4.TranslateX = maxOffset;
                }
                if (rectTransform3.TranslateX < -maxOffset)
                {
                    rectTransform3.TranslateX = -maxOffset;
                    rectTransform4.TranslateX = -maxOffset;
                }

            }
        }

        /// <summary>
        /// Recomputes the blur shapes in image units. isDrag works as a lock: the method returns
        /// when it is false and clears it otherwise. With applyBlur true the lock stays cleared
        /// until blurTimer_Tick finishes the blur; with false the clip is updated and the lock
        /// released at once. Example for the horizontal band: center 240 and inner height 100 at
        /// scale 1 give rect1 from y 190 to 290 across x 0..616.
        /// </summary>
        void BlurClick(bool applyBlur)
        {
            if (!isDrag)
            {
                return;
            }
            isDrag = false;
            if (applyBlur)
            {
                // The blur itself waits for the timer, and the popup and disabled page cover the
                // delay.
                blurTimer.Start();
                ProgressPopup.IsOpen = true;
                IsHitTestVisible = false;
            }
            if (EllipseGrid.Visibility == Visibility.Visible)
            {
                int x = TransToImage(EllipseGridx);
                int y = TransToImage(EllipseGridy);

                int radius1 = TransToImage(ellipse2.Height * EllipseTransform1.ScaleY) / 2;
                int radius2 = TransToImage(ellipse1.Height * EllipseTransform.ScaleY) / 2;
                c1 = new _Circle(x, y, radius1);
                c2 = new _Circle(x, y, radius2);
            }
            else if (RectGrid1.Visibility == Visibility.Visible)
            {
                int centerY = (int)RectGrid1y;

                int height1 = (int)(smallRect.Height * rectTransform1.ScaleY / 2);
                int height2 = (int)(bigRect.Height * rectTransform2.ScaleY / 2);
                rect1 = new _Rect(0, centerY - height1, 616, centerY + height1);
                rect2 = new _Rect(0, centerY - height2, 616, centerY + height2);
            }
            else if (RectGrid2.Visibility == Visibility.Visible)
            {
                int centerX = (int)RectGrid2x;

                int width1 = (int)(smallRect1.Width * rectTransform3.ScaleX) / 2;
                int width2 = (int)(bigRect1.Width * rectTransform4.ScaleX) / 2;
                rect3 = new _Rect(centerX - width1, 0, centerX + width1, 616);
                rect4 = new _Rect(centerX - width1, 0, centerX + width1, 616);
            }

            if (!applyBlur)
            {
                ClipImageToBlur();
                isDrag = true;
            }
        }

        /// <summary>
        /// Commits a drag: it adds the total movement to the stored center, clamps it to 0..480,
        /// recomputes the shapes and clips image1. Example: center 240 dragged by +300 gives 540,
        /// clamped to 480, which TransToImage turns into 616 for the circle.
        /// </summary>
        void OnDragCompleted1(object sender, Microsoft.Phone.Controls.DragCompletedGestureEventArgs e)
        {
            if (!isDrag)
            {
                return;
            }
            isDrag = false;
            if (EllipseGrid.Visibility == Visibility.Visible)
            {
                EllipseGridx += e.HorizontalChange;
                EllipseGridy += e.VerticalChange;
                if (EllipseGridx > 480)
                {
                    EllipseGridx = 480;
                }
                if (EllipseGridx < 0)
                {
                    EllipseGridx = 0;
                }
                if (EllipseGridy > 480)
                {
                    EllipseGridy = 480;
                }
                if (EllipseGridy < 0)
                {
                    EllipseGridy = 0;
                }
                int x = TransToImage(EllipseGridx);
                int y = TransToImage(EllipseGridy);

                int radius1 = TransToImage(ellipse2.Height * EllipseTransform1.ScaleY) / 2;
                int radius2 = TransToImage(ellipse1.Height * EllipseTransform.ScaleY) / 2;
                c1 = new _Circle(x, y, radius1);
                c2 = new _Circle(x, y, radius2);
            }
            else if (RectGrid1.Visibility == Visibility.Visible)
            {
                RectGrid1y += e.VerticalChange;
                if (RectGrid1y > 480)
                {
                    RectGrid1y = 480;
                }
                else if (RectGrid1y < 0)
                {
                    RectGrid1y = 0;
                }
                int centerY = (int)RectGrid1y;

                int height1 = (int)(smallRect.Height * rectTransform1.ScaleY / 2);
                int height2 = (int)(bigRect.Height * rectTransform2.ScaleY / 2);
                rect1 = new _Rect(0, centerY - height1, 616, centerY + height1);
                rect2 = new _Rect(0, centerY - height2, 616, centerY + height2);
            }
            else if (RectGrid2.Visibility == Visibility.Visible)
            {
                RectGrid2x += e.HorizontalChange;

                if (RectGrid2x > 480)
                {
                    RectGrid2x = 480;
                }
                else if (RectGrid2x < 0)
                {
                    RectGrid2x = 0;
                }
                int centerX = (int)RectGrid2x;

                int width1 = (int)(smallRect1.Width * rectTransform3.ScaleX) / 2;
                int width2 = (int)(bigRect1.Width * rectTransform4.ScaleX) / 2;
                rect3 = new _Rect(centerX - width1, 0, centerX + width1, 616);
                rect4 = new _Rect(centerX - width1, 0, centerX + width1, 616);
            }

            ClipImageToBlur();
            isDrag = true;

        }

        /// <summary>
        /// Records the outer shape's current scale, which the pinch deltas then multiply.
        /// </summary>
        void OnPinchStarted1(object sender, Microsoft.Phone.Controls.PinchStartedGestureEventArgs e)
        {
            if (EllipseGrid.Visibility == Visibility.Visible)
            {
                initialScale = EllipseTransform.ScaleX;
            }
            else if (RectGrid1.Visibility == Visibility.Visible)
            {
                initialScale = rectTransform2.ScaleY;
            }
            else if (RectGrid2.Visibility == Visibility.Visible)
            {
                initialScale = rectTransform4.ScaleX;
            }
        }

        /// <summary>
        /// Scales the active shape about its own middle to initialScale times the pinch distance
        /// ratio, capped at 4.8 with no lower cap. Example: start scale 1.2 and ratio 1.5 give 1.8.
        /// The circle scales in both directions, the horizontal band only in height and the
        /// vertical band only in width, with inner and outer shapes scaled together.
        /// </summary>
        void OnPinchDelta1(object sender, Microsoft.Phone.Controls.PinchGestureEventArgs e)
        {
            if (!IsHitTestVisible)
                return;
            double maxScale = 4.8;
            isDrag = true;
            if (EllipseGrid.Visibility == Visibility.Visible)
            {
                EllipseTransform.CenterY = ellipse1.ActualHeight / 2;
                EllipseTransform.CenterX = ellipse1.ActualWidth / 2;

                EllipseTransform1.CenterY = ellipse2.ActualHeight / 2;
                EllipseTransform1.CenterX = ellipse2.ActualWidth / 2;
                EllipseTransform.ScaleY = EllipseTransform.ScaleX = this.initialScale * e.DistanceRatio;

                EllipseTransform1.ScaleY = EllipseTransform1.ScaleX = this.initialScale * e.DistanceRatio;
                if (EllipseTransform.ScaleX > maxScale)
                {
                    EllipseTransform.ScaleY = EllipseTransform.ScaleX = maxScale;

                    EllipseTransform1.ScaleY = EllipseTransform1.ScaleX = maxScale;
                }
            }
            else if (RectGrid1.Visibility == Visibility.Visible)
            {
                rectTransform2.CenterY = bigRect.ActualHeight / 2;
                rectTransform2.CenterX = bigRect.ActualWidth / 2;

                rectTransform1.CenterY = smallRect.ActualHeight / 2;
                rectTransform1.CenterX = smallRect.ActualWidth / 2;

                rectTransform1.ScaleY = this.initialScale * e.DistanceRatio;
                rectTransform2.ScaleY = this.initialScale * e.DistanceRatio;
                if (rectTransform1.ScaleY > maxScale)
                {
                    rectTransform1.ScaleY = maxScale;
                    rectTransform2.ScaleY = maxScale;
                }
            }
            else if (RectGrid2.Visibility == Visibility.Visible)
            {
                rectTransform4.CenterY = bigRect1.ActualHeight / 2;
                rectTransform4.CenterX = bigRect1.ActualWidth / 2;
                rectTransform3.CenterY = smallRect1.ActualHeight / 2;
                rectTransform3.CenterX = smallRect1.ActualWidth / 2;
                rectTransform3.ScaleX = this.initialScale * e.DistanceRatio;
                rectTransform4.ScaleX = this.initialScale * e.DistanceRatio;
                if (rectTransform3.ScaleX > maxScale)
                {
                    rectTransform3.ScaleX = maxScale;
                    rectTransform4.ScaleX = maxScale;
                }
            }

        }

        /// <summary>
        /// Commits a pinch: it recomputes the shapes for the new scale and clips image1, using the
        /// same lock as the drag handler.
        /// </summary>
        void OnPinchCompleted1(object sender, Microsoft.Phone.Controls.PinchGestureEventArgs e)
        {
            if (!isDrag)
            {
                return;
            }
            isDrag = false;
            if (EllipseGrid.Visibility == Visibility.Visible)
            {
                int x = TransToImage(EllipseGridx);
                int y = TransToImage(EllipseGridy);

                int radius1 = TransToImage(ellipse2.Height * EllipseTransform1.ScaleY) / 2;
                int radius2 = TransToImage(ellipse1.Height * EllipseTransform.ScaleY) / 2;
                c1 = new _Circle(x, y, radius1);
                c2 = new _Circle(x, y, radius2);
            }
            else if (RectGrid1.Visibility == Visibility.Visible)
            {
                int centerY = (int)RectGrid1y;

                int height1 = (int)(smallRect.Height * rectTransform1.ScaleY) / 2;
                int height2 = (int)(bigRect.Height * rectTransform2.ScaleY) / 2;
                rect1 = new _Rect(0, centerY - height1, 616, centerY + height1);
                rect2 = new _Rect(0, centerY - height2, 616, centerY + height2);
            }
            else if (RectGrid2.Visibility == Visibility.Visible)
            {
                int centerX = (int)RectGrid2x;

                int width1 = (int)(smallRect1.Width * rectTransform3.ScaleX) / 2;
                int width2 = (int)(bigRect1.Width * rectTransform4.ScaleX) / 2;
                rect3 = new _Rect(centerX - width1, 0, centerX + width1, 616);
                rect4 = new _Rect(centerX - width2, 0, centerX + width2, 616);
            }

            ClipImageToBlur();

            isDrag = true;


        }

        void OnFlick1(object sender, Microsoft.Phone.Controls.FlickGestureEventArgs e)
        {
        }

        /// <summary>
        /// Finishes camera setup on the UI thread once initialization succeeds; a failed start
        /// leaves the popup open. For the primary camera, the loop keeps the last resolution in
        /// AvailableResolutions order whose height is over 616, so heights 480, 720, 960 in that
        /// order end at 960. Flash starts off when supported, the flash icon follows the mode, the
        /// popup closes, and a focus pass holds isClicked until cam_AutoFocusCompleted clears it.
        /// </summary>
        private void cam_Initialized(object sender, CameraOperationCompletedEventArgs e)
        {
            if (e.Succeeded)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        if (cam.CameraType == CameraType.Primary)
                        {
                            var resolutions = from size in cam.AvailableResolutions
                                              select size;
                            var resCount = resolutions.Count();
                            for (int i = 0; i < resCount; ++i)
                            {
                                Size sz = resolutions.ElementAt(i);
                                if (sz.Height > 616)
                                {
                                    cam.Resolution = sz;
                                }
                            }
                        }

                        if (cam.IsFlashModeSupported(FlashMode.Off))
                        {
                            cam.FlashMode = FlashMode.Off;
                        }
                        if (cam.IsFocusSupported)
                        {
                            cam.Focus();

                        }
                        switch (cam.FlashMode)
                        {
                            case FlashMode.Off:
                                flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_closeFlash.png", UriKind.Relative));
                                break;
                            case FlashMode.On:
                                flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_openFlash.png", UriKind.Relative));
                                break;
                            case FlashMode.Auto:
                                flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_autoFlash.png", UriKind.Relative));
                                break;
                            default:
                                flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_closeFlash.png", UriKind.Relative));
                                break;
                        }
                        isClicked = false;
                        CloseProgressPopupCamera();
                        if (cam.IsFocusSupported)
                        {
                            isClicked = true;
                            cam.Focus();
                        }

                    }
                    catch (Exception err)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Attaches the capture handlers and binds the preview to cam. It creates a default camera
        /// with a 90 degree preview only when none exists; focus_Clicked creates its own camera
        /// before calling, so there the existing instance is used.
        /// </summary>
        private void UpdataCamera()
        {
            try
            {
                if (cam == null)
                {
                    if (!Microsoft.Devices.Camera.IsCameraTypeSupported(CameraType.FrontFacing))
                    {
                        afBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/paizhao-huanxiangji.png", UriKind.Relative));
                    }

                    cam = new PhotoCamera();
                    RotateTransform rotate = new RotateTransform() { CenterX = 0.5, CenterY = 0.5, Angle = 90 };
                    viewfinderBrush.RelativeTransform = rotate;

                }
                cam.Initialized += new EventHandler<CameraOperationCompletedEventArgs>(cam_Initialized);
                cam.CaptureCompleted += new EventHandler<CameraOperationCompletedEventArgs>(cam_CaptureCompleted);
                cam.CaptureImageAvailable += new EventHandler<ContentReadyEventArgs>(cam_CaptureImageAvailable);
                cam.AutoFocusCompleted += new EventHandler<CameraOperationCompletedEventArgs>(cam_AutoFocusCompleted);
                viewfinderBrush.SetSource(cam);
            }
            catch (Exception err)
            {

            }

        }

        /// <summary>
        /// Posted to the dispatcher, so the popup changes on the UI thread even when this is called
        /// from camera events.
        /// </summary>
        private void CloseProgressPopupCamera()
        {
            Dispatcher.BeginInvoke(() =>
            {
                ProgressPopupCamera.IsOpen = false;
            });
        }

        /// <summary>
        /// Opens the camera popup with the picture and text for the camera being opened: front,
        /// opening, or default.
        /// </summary>
        private void ShowProgressPopupCamera(CamareTipsStation station)
        {
            switch (station)
            {
                case CamareTipsStation.CamareModeFace:
                    ProgressPopupCameraImage.Source = new BitmapImage(new Uri("../Images/Preview/CamareFace.png", UriKind.Relative));
                    cameraTips.Text = AppResource.OpenFaceCamare;
                    ProgressPopupCamera.IsOpen = true;
                    break;
                case CamareTipsStation.CamareModeOpening:
                    ProgressPopupCameraImage.Source = new BitmapImage(new Uri("../Images/Preview/CamarePrimary.png", UriKind.Relative));
                    cameraTips.Text = AppResource.OpeningCamare;
                    ProgressPopupCamera.IsOpen = true;
                    break;
                case CamareTipsStation.CamareModePrimary:
                    ProgressPopupCameraImage.Source = new BitmapImage(new Uri("../Images/Preview/CamarePrimary.png", UriKind.Relative));
                    cameraTips.Text = AppResource.OpenDefaultCamare;
                    ProgressPopupCamera.IsOpen = true;
                    break;
            }
        }

        /// <summary>
        /// Opens the chooser from the camera step, unless the camera popup is open or a chooser is
        /// already pending.
        /// </summary>
        private void TitlePanel3_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!ProgressPopupCamera.IsOpen)
            {
                try
                {
                    if (isphotoChooserClicked)
                    {
                        return;
                    }
                    isphotoChooserClicked = true;
                    photoChooserTask.ShowCamera = true;
                    photoChooserTask.PixelWidth = 616;
                    photoChooserTask.PixelHeight = 616;
                    photoChooserTask.Show();
                }
                catch (Exception err)
                {

                }
            }

        }

        /// <summary>
        /// Cycles the flash Off → On → Auto → Off and keeps the icon in step. From On without Auto
        /// support it goes to Off, and from Off without On support it stays Off. Any other mode
        /// picks the first supported of Auto, Off and On. The tap is ignored while another camera
        /// command holds isClicked.
        /// </summary>
        private void changeFlash_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isClicked)
                {
                    return;
                }
                isClicked = true;
                switch (cam.FlashMode)
                {
                    case FlashMode.Off://关->开
                        if (cam.IsFlashModeSupported(FlashMode.On))
                        {
                            cam.FlashMode = FlashMode.On;
                            flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_openFlash.png", UriKind.Relative));
                        }
                        break;
                    case FlashMode.On://开->自动
                        if (cam.IsFlashModeSupported(FlashMode.Auto))
                        {
                            cam.FlashMode = FlashMode.Auto;
                            flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_autoFlash.png", UriKind.Relative));
                        }
                        else
                        {
                            //自动->关
                            cam.FlashMode = FlashMode.Off;
                            flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_closeFlash.png", UriKind.Relative));
                        }
                        break;
                    case FlashMode.Auto://自动->关
                        if (cam.IsFlashModeSupported(FlashMode.Off))
                        {
                            cam.FlashMode = FlashMode.Off;
                            flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_closeFlash.png", UriKind.Relative));
                        }
                        break;
                    default:
                        if (cam.IsFlashModeSupported(FlashMode.Auto))
                        {
                            cam.FlashMode = FlashMode.Auto;
                            flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_autoFlash.png", UriKind.Relative));
                        }
                        else if (cam.IsFlashModeSupported(FlashMode.Off))
                        {
                            cam.FlashMode = FlashMode.Off;
                            flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_closeFlash.png", UriKind.Relative));
                        }
                        else
                        {
                            cam.FlashMode = FlashMode.On;
                            flashBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/cr_openFlash.png", UriKind.Relative));
                        }
                        break;

                }
                isClicked = false;
            }
            catch (Exception err)
            {

            }
        }

        private void changeRes_Clicked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Switches between the front and rear cameras on devices that have a front camera. The old
        /// camera is released first. The new one gets the matching preview rotation (90 for rear,
        /// 270 for front) and the same capture rotation through imageAATransform. UpdataCamera then
        /// attaches the handlers, and cam_Initialized closes the popup and releases the isClicked
        /// lock.
        /// </summary>
        private void focus_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isClicked)
                {
                    return;
                }
                if (!Microsoft.Devices.Camera.IsCameraTypeSupported(CameraType.FrontFacing))
                {
                    return;
                }
                isClicked = true;
                if (cam.CameraType == CameraType.FrontFacing)
                {
                    ShowProgressPopupCamera(CamareTipsStation.CamareModePrimary);
                    CloseCamera();
                    cam = new PhotoCamera(CameraType.Primary);
                    RotateTransform rotate = new RotateTransform() { CenterX = 0.5, CenterY = 0.5, Angle = 90 };
                    viewfinderBrush.RelativeTransform = rotate;
                    imageAATransform.Rotation = 90;
                    afBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/paizhao-huanxiangji1.png", UriKind.Relative));
                }
                else
                {
                    ShowProgressPopupCamera(CamareTipsStation.CamareModeFace);
                    CloseCamera();
                    cam = new PhotoCamera(CameraType.FrontFacing);
                    RotateTransform rotate = new RotateTransform() { CenterX = 0.5, CenterY = 0.5, Angle = 270 };
                    viewfinderBrush.RelativeTransform = rotate;
                    imageAATransform.Rotation = 270;
                    afBtnImage.Source = new BitmapImage(new Uri("../Images/Preview/paizhao-huanxiangji.png", UriKind.Relative));

                }
                UpdataCamera();
            }
            catch (Exception err)
            {
            }
        }

        /// <summary>
        /// The camera step's close button goes back when there is a page to go back to.
        /// </summary>
        private void CloseCr_Clicked(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Runs after any focus pass: it closes the popup, captures when the pass was started by a
        /// tap on the preview, and releases the command lock.
        /// </summary>
        private void cam_AutoFocusCompleted(object sender, CameraOperationCompletedEventArgs e)
        {

            CloseProgressPopupCamera();
            if (isShoot)
            {
                cam.CaptureImage();
            }
            isShoot = false;
            isClicked = false;
        }

        /// <summary>
        /// A tap on the preview starts a focus pass. Where focus at a point is supported, it
        /// focuses at the tap and leaves the capture to cam_AutoFocusCompleted; otherwise it
        /// captures right away. isClicked stays set until the focus completes.
        /// </summary>
        private void focus_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (isClicked)
            {
                return;
            }
            isClicked = true;
            if (cam != null)
            {
                cam.Focus();

                try
                {
                    if (cam.IsFocusAtPointSupported)
                    {
                        var pos = e.GetPosition(viewfinderCanvas);
                        // FocusAtPoint takes fractions of the preview: a tap at (240, 320) on a
                        // 480 by 640 canvas gives (0.5, 0.5). The canvas needs an explicit Width
                        // and Height, because unset sizes are NaN.
                        var x = pos.X / viewfinderCanvas.Width;
                        var y = pos.Y / viewfinderCanvas.Height;
                        cam.FocusAtPoint(x, y);
                        isShoot = true;
                    }
                    else
                    {
                        cam.CaptureImage();
                    }
                }
                catch (Exception err)
                {

                }
            }
        }

        /// <summary>
        /// Re-rotates the preview for the new orientation. LandscapeRight uses 270 degrees for the
        /// rear camera or -180 for the front one; every other orientation uses 0.
        /// </summary>
        protected override void OnOrientationChanged(Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
            try
            {
                if (cam != null)
                {
                    int angle = 270;
                    if (cam.CameraType == CameraType.FrontFacing)
                    {
                        angle = -180;
                    }
                    if (e.Orientation == PageOrientation.LandscapeRight)
                    {
                        RotateTransform rotate = new RotateTransform() { CenterX = 0.5, CenterY = 0.5, Angle = angle };
                        viewfinderBrush.RelativeTransform = rotate;
                    }
                    else
                    {
                        RotateTransform rotate = new RotateTransform() { CenterX = 0.5, CenterY = 0.5, Angle = 0 };
                        viewfinderBrush.RelativeTransform = rotate;
                    }
                }
            }
            catch (Exception err)
            {

            }
            base.OnOrientationChanged(e);
        }

        /// <summary>
        /// Captures a picture now; any error from CaptureImage is swallowed.
        /// </summary>
        private void ShutterButton_Click(object sender, RoutedEventArgs e)
        {
            if (cam != null)
            {
                try
                {
                    cam.CaptureImage();
                }
                catch (Exception error)
                {

                }
            }

        }

        /// <summary>
        /// Capture finished: move to the edit step on the UI thread.
        /// </summary>
        private void cam_CaptureCompleted(object sender, CameraOperationCompletedEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                ChangeId("2");
            });
        }

        /// <summary>
        /// Turns the captured JPEG into the working photo on the UI thread. The stream is shown in
        /// imageAA inside imagePanel, then the panel is snapshotted into a WriteableBitmap, so the
        /// panel's rotation and size are baked into the picture used by image1, originalImage and
        /// imagetmp. The stream is closed and the camera released whether or not this succeeds.
        /// </summary>
        private void cam_CaptureImageAvailable(object sender, ContentReadyEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    var image = new BitmapImage();
                    image.SetSource(e.ImageStream);
                    imageAA.Source = image;

                    WriteableBitmap bmp;
                    bmp = new WriteableBitmap(imagePanel, null);
                    image1.Source = bmp;
                    originalImage.Source = bmp;
                    imagetmp.Source = bmp;
                    imageAA.Source = null;
                }
                finally
                {
                    e.ImageStream.Close();
                    CloseCamera();
                }
            });
        }

        public void cam_CaptureThumbnailAvailable(object sender, ContentReadyEventArgs e)
        {

        }

        /// <summary>
        /// Pins a Start tile that opens this page with id=0, unless a tile whose address contains
        /// "id=0" already exists; that id makes the page reload the saved login on arrival.
        /// </summary>
        private void buttonSetTitle_Click(object sender, RoutedEventArgs e)
        {
            ShellTile TileToFind = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("id=0"));
            if (TileToFind == null)
            {
                StandardTileData NewTileData = new StandardTileData
                {
                    BackgroundImage = new Uri("shortcutIcon.png", UriKind.Relative),
                    Title = AppResource.SendPhotoToBelrenor,
                    Count = 0,
                };

                // Create the new tile and pin it to Start 
                ShellTile.Create(new Uri("/Camera/CameraDefault.xaml?id=0", UriKind.Relative), NewTileData);
            }
        }

        static ManualResetEvent pauseFramesEvent = new ManualResetEvent(true);

        private void QuitApp()
        {
            app.Quit2();
        }

        /// <summary>
        /// Maps each color channel of a packed ARGB value through a lookup table: row 0 for red,
        /// row 1 for green and row 2 for blue, each indexed 0..255, so bytes needs at least 3 by
        /// 256 entries. Alpha is kept. Example: 0xFF102030 becomes alpha 0xFF with red bytes[0,16],
        /// green bytes[1,32] and blue bytes[2,48].
        /// </summary>
        internal int ColorToClassLomo(byte[,] bytes, int color)
        {
            int answer = 0;
            // The shift is arithmetic, so a high alpha gives a negative a; the & 0xff below brings
            // it back to 0..255.
            int a = color >> 24;
            int r = (color & 0x00ff0000) >> 16;
            int g = (color & 0x0000ff00) >> 8;
            int b = color & 0x000000ff;
            r = bytes[0, r];
            g = bytes[1, g];
            b = bytes[2, b];
            answer = ((a & 0xff) << 24) |
                     ((r & 0xff) << 16) |
                     ((g & 0xff) << 8) |
                     (b & 0xff);
            return answer;
        }

        /// <summary>
        /// Turns a packed ARGB color gray while keeping alpha, and returns colors that are already
        /// gray unchanged. The weights 7, 38 and 19 add up to 64, the shift by 6 divides by 64, and
        /// the +32 rounds. Example: pure red 255 gives (1785 + 32) &gt;&gt; 6 = 28.
        /// </summary>
        internal int ColorToGray(int color)
        {
            int answer = 0;
            int a = color >> 24;
            int r = (color & 0x00ff0000) >> 16;
            int g = (color & 0x0000ff00) >> 8;
            int b = color & 0x000000ff;
            if (r == g && g == b)
            {
                answer = color;
            }
            else
            {
                int gray = (r * 7 + g * 38 + b * 19 + 32) >> 6;
                answer = ((a & 0xff) << 24) |
                     ((gray & 0xff) << 16) |
                     ((gray & 0xff) << 8) |
                     (gray & 0xff);
            }
            return answer;
        }

        private void OpenOrCloseFilter_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs app.Quit2 on a new thread.
        /// </summary>
        private void CloseApp()
        {
            quitThread = new Thread(new ThreadStart(QuitApp));
            quitThread.Start();
        }

        /// <summary>
        /// Closes the voice options popup and enables the edit area again.
        /// </summary>
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            ppAudio.IsOpen = false;
            ContentPanel.IsHitTestVisible = true;
        }

        /// <summary>
        /// Deletes the voice clip after confirmation. It stops playback, removes tmpAudio.wav and
        /// resets the record button. isAudio is set so the next press records again, and
        /// app.isMediaImage is cleared so the upload takes the plain path.
        /// </summary>
        private void shanchuAudioBtn_Click(object sender, RoutedEventArgs e)
        {
            shitingStop();
            if (MessageBox.Show(AppResource.RecordConfirmdelete, "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                if (recordedSound != null)
                {
                    recordedSound.Stop();
                }
                IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication();
                if (iss.FileExists("tmpAudio.wav"))
                {
                    iss.DeleteFile("tmpAudio.wav");
                }
                ppAudio.IsOpen = false;
                ContentPanel.IsHitTestVisible = true;
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IconUri = new Uri("/Images/audio.png", UriKind.Relative);
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Record;
                isAudio = true;
                app.isMediaImage = false;
                audioLength = 0;
            }
        }

        /// <summary>
        /// Plays the recorded clip from the options popup: a playing clip is stopped, a paused one
        /// resumes, and otherwise tmpAudio.wav is loaded and played once. The tick handler is
        /// removed before it is added, so repeated presses never attach it twice.
        /// </summary>
        private void shitingAudioBtn_Click(object sender, RoutedEventArgs e)
        {
            shitingTimer.Interval = TimeSpan.FromSeconds(1);
            shitingTimer.Tick -= new EventHandler(shitingTimer_Tick);
            shitingTimer.Tick += new EventHandler(shitingTimer_Tick);
            if (recordPlaying && recordedSound.State == SoundState.Playing)
            {
                Image_Tap_1(null, null);
            }
            else if (recordedSound != null && recordedSound.State == SoundState.Paused)
            {
                recordedSound.Resume();
                recordPlaying = true;
                shitingLength = 0;
                shitingTimer.Start();
                shitingPause.IsOpen = true;
                bar.Visibility = Visibility.Visible;
            }
            else
            {
                using (IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream("tmpAudio.wav", FileMode.Open, iss))
                    {

                        SoundEffect sound = SoundEffect.FromStream(isfs);
                        recordedSound = sound.CreateInstance();
                        recordedSound.IsLooped = false;
                        recordedSound.Play();
                        shitingLength = 0;
                        shitingTimer.Start();
                        recordPlaying = true;
                        shitingPause.IsOpen = true;
                        bar.Visibility = Visibility.Visible;
                    }
                }
            }
            ppAudio.IsOpen = false;
            ContentPanel.IsHitTestVisible = true;
        }

        /// <summary>
        /// Counts playback seconds. When the count reaches audioLength, the playback popup and bar
        /// close and the timer stops; for example, a 5-second clip ends on the fifth tick.
        /// </summary>
        private void shitingTimer_Tick(object sender, EventArgs e)
        {
            shitingLength = shitingLength + 1;
            if (shitingLength == audioLength)
            {
                shitingPause.IsOpen = false;
                shitingTimer.Tick -= new EventHandler(shitingTimer_Tick);
                bar.Visibility = Visibility.Collapsed;
                shitingTimer.Stop();
            }
        }

        /// <summary>
        /// Stops playback only while the playback popup is open. That popup opens only after
        /// recordedSound is set, so recordedSound is not null here.
        /// </summary>
        private void shitingStop()
        {
            if (shitingPause.IsOpen)
            {
                shitingPause.IsOpen = false;
                bar.Visibility = Visibility.Collapsed;
                shitingLength = 0;
                shitingTimer.Stop();
                recordedSound.Stop();
                shitingTimer.Tick -= new EventHandler(shitingTimer_Tick);
            }
        }

        /// <summary>
        /// A tap on the playback popup stops a playing clip and resets the counter.
        /// </summary>
        private void Image_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            shitingPause.IsOpen = false;
            if (recordPlaying && recordedSound.State == SoundState.Playing)
            {
                shitingLength = 0;
                recordedSound.Stop();
                recordPlaying = false;
                shitingTimer.Stop();
                shitingTimer.Tick -= new EventHandler(shitingTimer_Tick);
            }
            bar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Record again: the same reset as deleting, without asking.
        /// </summary>
        private void chongxinAudioBtn_Click(object sender, RoutedEventArgs e)
        {
            shitingStop();
            if (recordedSound != null)
            {
                recordedSound.Stop();
            }
            IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication();
            if (iss.FileExists("tmpAudio.wav"))
            {
                iss.DeleteFile("tmpAudio.wav");
            }
            app.isMediaImage = false;
            ppAudio.IsOpen = false;
            ContentPanel.IsHitTestVisible = true;
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IconUri = new Uri("/Images/audio.png", UriKind.Relative);
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Record;
            isAudio = true;
            audioLength = 0;
        }

        /// <summary>
        /// Runs on a BackgroundWorker and writes a WAV file from the recorded 16-bit samples.
        /// NormalizeWaveData keeps one 8-bit sample out of every two, so the header's rate is half
        /// the microphone rate; for example, 16000 becomes 8000. The header is updated after the
        /// data is written, and the result replaces tmpAudio.wav.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var stream = new MemoryStream();
            int sampleRate = app._microphone.SampleRate / 2;
            WavHeader.WriteWavHeader(stream, sampleRate);
            var sourceData = NormalizeWaveData(app._stream.ToArray());
            stream.Write(sourceData, 0, sourceData.Length);
            stream.Flush();
            WavHeader.UpdateWavHeader(stream);
            using (IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (iss.FileExists("tmpAudio.wav"))
                {
                    iss.DeleteFile("tmpAudio.wav");
                }
                using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream("tmpAudio.wav", FileMode.Create, iss))
                {
                    byte[] bytes = stream.ToArray();
                    isfs.Write(bytes, 0, bytes.Length);
                    isfs.Flush();
                }
            }
        }

        /// <summary>
        /// Resets the recording state. It runs once, from the constructor, which is the only place
        /// where recordTimer's handler is attached.
        /// </summary>
        public void SetupMicrophone()
        {
            app.isMediaImage = false;
            isAudio = true;
            isCancel = true;
            recordTimer.Interval = TimeSpan.FromSeconds(1);
            recordTimer.Tick += new EventHandler(recordTimer_Tick);
        }
        /// <summary>
        /// Converts 16-bit little-endian PCM to unsigned 8-bit at half the rate. For every 4 bytes
        /// (two samples) it keeps the high byte of the first sample and adds 128. Example: 8 input
        /// bytes give 2 output bytes; a high byte of 0x80 (-128) becomes 0 and 0x7F (127) becomes
        /// 255. Trailing bytes short of 4 are dropped.
        /// </summary>
        private byte[] NormalizeWaveData(byte[] sourceData)
        {
            int halfLength = sourceData.Length / 2 / 2;
            using (MemoryStream resultStream = new MemoryStream(halfLength))
            {
                for (int index = 0; index < halfLength; index++)
                {
                    sbyte v8 = (sbyte)sourceData[index * 4 + 1];
                    resultStream.WriteByte((byte)(v8 + 128));
                    resultStream.Flush();
                }

                return resultStream.ToArray();
            }
        }

        /// <summary>
        /// Record button in the edit step. With no clip, it stops other media, opens the recording
        /// popup, starts a fresh app._stream, and starts the microphone and the second counter if
        /// the microphone is not already running. With a clip, it toggles the voice options popup,
        /// but does nothing while the microphone is still running. The edit area is disabled while
        /// either popup is open.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            //stop music
            Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
            if (isAudio)
            {
                ppAudioDisplay.IsOpen = true;
                ContentPanel.IsHitTestVisible = false;
                isAudio = false;
                isCancel = true;

                if (app._stream != null)
                {
                    app._stream.Close();
                }
                app._stream = new System.IO.MemoryStream();
                if (app._microphone.State != Microsoft.Xna.Framework.Audio.MicrophoneState.Started)
                {
                    app._microphone.Start();
                    recordTimer.Start();
                }
            }
            else
            {
                if (app._microphone.State == Microsoft.Xna.Framework.Audio.MicrophoneState.Started)
                {
                    return;
                }
                if (ppAudio.IsOpen)
                {
                    ppAudio.IsOpen = false;
                }
                else
                {
                    ppAudio.IsOpen = true;
                }
                ContentPanel.IsHitTestVisible = false;
            }
        }

        /// <summary>
        /// Counts recording seconds and updates the label: elapsed time up to 50 seconds, then the
        /// seconds left. The limit is checked before counting, so the tick after audioLength
        /// reaches 60 finishes the recording. Example: at 55 the label shows 5 seconds left.
        /// </summary>
        void recordTimer_Tick(object sender, EventArgs e)
        {
            if (audioLength == RadioLength)
            {
                TextBlock_Tap(sender, e);
                return;
            }
            audioLength = audioLength + 1;
            if (audioLength < 51)
            {
                tbAudioLen.Text = AppResource.Recording1 + " " + audioLength.ToString() + "\"";
            }
            else
            {
                if (app.isEnglish)
                {
                    tbAudioLen.Text = (RadioLength - audioLength) + "\" " + AppResource.Remaining;
                }
                else
                {
                    tbAudioLen.Text = AppResource.Remaining + (RadioLength - audioLength) + "\"";
                }
            }
        }

        /// <summary>
        /// Finishes recording. A recording under one second is dropped with a message, and the
        /// button records again next time. Otherwise the microphone stops, the clip is marked for a
        /// voice upload, the samples are written to tmpAudio.wav on a background worker, and the
        /// button shows the length. isCancel is cleared so that a later cancel keeps the clip.
        /// </summary>
        private void TextBlock_Tap(object sender, EventArgs e)
        {
            isAudio = false;
            ppAudioDisplay.IsOpen = false;
            ContentPanel.IsHitTestVisible = true;
            tbAudioLen.Text = AppResource.Recording0;
            if (audioLength < 1)
            {
                MessageBox.Show(AppResource.Recordingtooshort);
                audioLength = 0;
                app._stream = new MemoryStream();
                isAudio = true;
                app._microphone.Stop();
                recordTimer.Stop();
            }
            else
            {
                app.isMediaImage = true;
                if (app._microphone.State != Microsoft.Xna.Framework.Audio.MicrophoneState.Stopped)
                {
                    app._microphone.Stop();
                    recordTimer.Stop();
                }
                if (app._stream == null || app._stream.Length == 0)
                {
                    return;
                }
                app._stream.Position = 0;
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += worker_DoWork;
                worker.RunWorkerAsync();
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IconUri = new Uri("/Images/audioed.png", UriKind.Relative);
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Recorded + " " + audioLength.ToString() + "\"";
            }
            isCancel = false;
        }

        /// <summary>
        /// Closes the recording popup if it is open and stops the microphone. While a recording has
        /// not been finished (isCancel true), the clip is dropped.
        /// </summary>
        private void TextBlock_Cancel_Tap(object sender, EventArgs e)
        {
            ContentPanel.IsHitTestVisible = true;
            if (ppAudioDisplay.IsOpen)
            {
                isAudio = true;
                ppAudioDisplay.IsOpen = false;
                if (isCancel)
                {
                    app.isMediaImage = false;
                    audioLength = 0;
                    isCancel = false;
                }
                tbAudioLen.Text = AppResource.Recording0;
                app._microphone.Stop();
                recordTimer.Stop();
            }
        }

        /// <summary>
        /// Caps the tag box at 70 characters and sets app.TagsChoosedNum to the number of ';'
        /// separators. The count is written only when at least one ';' is found, so text without
        /// any leaves the previous count. Example: "a; b; " gives 2. Cutting the text raises this
        /// handler again, and that second call does the counting.
        /// </summary>
        private void txtTags_TextChanged(object sender, TextChangedEventArgs e)
        {
            string s = txtTags.Text.ToString();
            if (s.Length > 70)
            {
                txtTags.Text = s.Substring(0, 70);
                return;
            }
            char[] ch = s.ToCharArray();
            int count = 0;
            foreach (char c in ch)
            {
                if (c.ToString().Equals(";"))
                {
                    count++;
                    app.TagsChoosedNum = count;
                }
            }
        }

        /// <summary>
        /// A hold on the strip enters delete mode and shows the delete icons, keeping the focus
        /// marker on the selected item, or on item 0 when nothing is selected.
        /// </summary>
        private void list_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!isDelting)
            {
                isDelting = !isDelting;
                if (list.SelectedIndex >= 0)
                {
                    VisDelFilter(true, list.SelectedIndex);
                }
                else
                {
                    VisDelFilter(true, 0);
                }
            }

        }

        /// <summary>
        /// Shows or hides the delete icons on the strip. The first and last entries never get one;
        /// the others get one unless the market marks them is_delete "1". Index i of ImageListItems
        /// and of filterArr must refer to the same filter.
        /// </summary>
        private void VisDelFilter(bool delFilter, int defaultSelected)
        {
            for (int i = 0; i < ImageListItems.Count(); ++i)
            {
                if (delFilter)
                {
                    if (i == 0 || i == filterArr.Count - 1)
                    {
                        ImageListItems[i].DelVis = System.Windows.Visibility.Collapsed;
                        continue;
                    }

                    if ((GetFilterJsonById(filterArr[i])).is_delete == "1")
                    {
                        ImageListItems[i].DelVis = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        ImageListItems[i].DelVis = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    ImageListItems[i].DelVis = System.Windows.Visibility.Collapsed;
                }
            }
            ImageListItems[defaultSelected].IsFouseVisibility = System.Windows.Visibility.Visible;
        }

        private void pivfiltersMarket_SelectionChanged(object sender, SelectionChangedEventArgs e){}

        /// <summary>
        /// A market icon download finished. id is the request id as text, and the first matching
        /// request gets the image.
        /// </summary>
        public void ProgressImgCallback(System.Windows.Media.Imaging.BitmapImage bmp, string id)
        {
            int iid = int.Parse(id);
            for (int k = 0; k < marketIconRequestIds.Count(); ++k)
            {
                if (iid == marketIconRequestIds[k])
                {
                    marketIcons[k].Source = bmp;
                    return;
                }
            }
        }


        /// <summary>
        /// Builds ImageListItems from filterArr in order. A listed filter whose market dates have
        /// ended, or a listed downloaded filter whose folder is gone, is removed from the saved
        /// list; the whole strip is then rebuilt through LoadFilterList, which calls back here, and
        /// the current pass stops. Bundled filters read filter.txt and icons from the package,
        /// downloaded ones from their folder. At the end the default item gets the focus marker and
        /// the list shows the new items.
        /// </summary>
        public void ArrangeFilters(bool delFilter, int defaultSelected)
        {
            ImageListItems.Clear();
            IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication();
            for (int i = 0; i < filterArr.Count; i++)
            {
                if (strDefaultFilters == null || strDefaultFilters.Length <= 0)
                {
                    strDefaultFilters = GetFiltersDefault();
                }

                if (GetFilterList().Contains(filterArr[i]) && !IsInValidDate(GetFilterJsonById(filterArr[i]).startdate, GetFilterJsonById(filterArr[i]).enddate))
                {
                    List<string> tmpFilterList = GetFilterList();
                    tmpFilterList.Remove(filterArr[i]);
                    SaveFilterNormal(tmpFilterList);
                    LoadFilterList();
                    return;
                }

                if (!strDefaultFilters.Contains(filterArr[i]))//是否是默认的过滤器
                {
                    if (iss.DirectoryExists(strFiltersPath + "/" + filterArr[i]))//是否存在这个过滤器的文件
                    {
                        using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(strFiltersPath + "/" + filterArr[i] + "/filter.txt", FileMode.Open, iss))
                        {
                            using (StreamReader sr = new StreamReader(isfs))
                            {
                                byte[] buffer = Encoding.UTF8.GetBytes(sr.ReadToEnd());
                                MemoryStream ms = new MemoryStream(buffer);
                                ImageListItem imgItem = new ImageListItem();
                                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FilterInfo));
                                FilterInfo filter = (FilterInfo)serializer.ReadObject(ms);
                                // Prefers icon_filter.png and falls back to icon.png.
                                imgItem.SourceImage = GetBitMapImg(strFiltersPath + "/" + filterArr[i] + "/icon_filter.png") != null ? GetBitMapImg(strFiltersPath + "/" + filterArr[i] + "/icon_filter.png") : GetBitMapImg(strFiltersPath + "/" + filterArr[i] + "/icon.png");
                                imgItem.SourceText = app.isEnglish ? filter.name_en : filter.name_zh;
                                imgItem.HasPhotoFrame = filter.hasphotoframe;
                                imgItem.PhotoFrame_Model = filter.photoframe_model;
                                imgItem.Colormatrix = filter.colormatrix;
                                imgItem.Version = filter.version;
                                imgItem.Showdesc = filter.showdesc;
                                imgItem.Id = filter.id;
                                ImageListItems.Add(imgItem);
                                // Indexing by i relies on one item having been added for each
                                // earlier id.
                                ImageListItems[i].IsFouseVisibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                    }
                    else
                    {
                        if (GetFilterList().Contains(filterArr[i]))
                        {
                            List<string> tmpFilterList = GetFilterList();
                            tmpFilterList.Remove(filterArr[i]);
                            SaveFilterNormal(tmpFilterList);
                            LoadFilterList();
                            return;
                        }
                    }
                }
                else
                {
                    StreamResourceInfo so = Application.GetResourceStream(new Uri(@"/syvinor;component/Images/Filters/" + filterArr[i] + "/filter.txt", UriKind.Relative));
                    if (so != null)
                    {
                        ImageListItem imgItem = new ImageListItem();
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FilterInfo));
                        FilterInfo filter = (FilterInfo)serializer.ReadObject(so.Stream);
                        imgItem.SourceImage = new BitmapImage(new Uri(@"/syvinor;component/Images/Filters/" + filterArr[i] + "/icon_filter.png", UriKind.Relative));
                        imgItem.SourceText = app.isEnglish ? filter.name_en : filter.name_zh;
                        imgItem.HasPhotoFrame = filter.hasphotoframe;
                        imgItem.PhotoFrame_Model = filter.photoframe_model;
                        imgItem.Colormatrix = filter.colormatrix;
                        imgItem.Version = filter.version;
                        imgItem.Showdesc = filter.showdesc;
                        imgItem.Id = filter.id;
                        imgItem.DelVis = System.Windows.Visibility.Collapsed;
                        ImageListItems.Add(imgItem);
                        ImageListItems[i].IsFouseVisibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            ImageListItems[defaultSelected].IsFouseVisibility = System.Windows.Visibility.Visible;
            list.ItemsSource = ImageListItems;
        }

        /// <summary>
        /// Reads the bundled id list and keeps it up to and including "Market". Returns null when
        /// the resource is absent or empty.
        /// </summary>
        public string[] GetFiltersDefault()
        {
            string[] strDefaultFilters = null;
            StreamResourceInfo so = Application.GetResourceStream(new Uri(@"/syvinor;component/Images/Filters/FiltersListDefault.txt", UriKind.Relative));
            if (so != null)
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(so.Stream);
                string strR = sr.ReadToEnd();
                if (!string.IsNullOrEmpty(strR))
                {
                    int ind = strR.IndexOf("Market") + 6;
                    strDefaultFilters = strR.Substring(0, ind).Split(',');
                }
            }
            return strDefaultFilters;
        }

        /// <summary>
        /// Loads an image from isolated storage and returns null when the file does not exist or
        /// loading fails; callers use the null to fall back.
        /// </summary>
        public BitmapImage GetBitMapImg(string uri)
        {
            try
            {
                using (IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    BitmapImage bmp = new BitmapImage();
                    if (iss.FileExists(uri))
                    {
                        using (IsolatedStorageFileStream isfs = iss.OpenFile(uri, FileMode.Open, FileAccess.Read))
                        {
                            bmp.SetSource(isfs);
                            return bmp;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }

            }
            catch (Exception err)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes a downloaded filter from the strip; the icon's Tag holds the filter id. The id
        /// is removed from the saved list and its item from ImageListItems, a neighbour is
        /// selected, and the list is written back. filterArr is refreshed later by list_Tap.
        /// </summary>
        private void delIcon_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            string key = ((Image)sender).Tag.ToString();
            List<string> tmpFilterList = GetFilterList();
            tmpFilterList.Remove(key);
            int sel = 0;
            for (int i = 0; i < ImageListItems.Count; i++)
            {
                if (ImageListItems[i].Id == key)
                {
                    ImageListItems.RemoveAt(i);
                    sel = i;
                    break;
                }
            }
            // Never selects the market tile: when the removed item's index now points at the last
            // entry, the one before it is chosen. Example: [100, a, b, Market] minus b at index 2
            // leaves three items, and 2 is the last index, so 1 is selected.
            if (ImageListItems.Count > 2)
            {
                if (sel == ImageListItems.Count - 1)
                {
                    list.SelectedIndex = sel - 1;
                }
                else
                {
                    list.SelectedIndex = sel;
                }
            }
            else
            {
                list.SelectedIndex = 0;
            }

            // Same format as SaveFilterNormal: "100" starts the string and other ids follow with
            // commas, for example "100,a,Market".
            string strFilters = string.Empty;
            foreach (string filterId in tmpFilterList)
            {
                if (filterId == "100")
                {
                    strFilters = filterId;
                }
                else
                {
                    strFilters += "," + filterId;
                }
            }
            using (IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // OpenOrCreate keeps the old file length, so a shorter list leaves old bytes after
                // the new line. GetFilterList reads only the first line and cuts it after
                // "Market", which drops those bytes.
                using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(strFiltersPath + "/FilterListNew.txt"
                                                                                    , FileMode.OpenOrCreate, iss))
                {
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(isfs))
                    {
                        sw.WriteLine(strFilters);
                        sw.Flush();
                        sw.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Loads cached market JSON from FilterMarket.txt into filtersJson. When the file or its
        /// first line does not exist, filtersJson keeps its current value.
        /// </summary>
        public void GetMarketLoca()
        {
            IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication();
            if (iss.FileExists(strFiltersPath + "/FilterMarket.txt"))
            {
                string strR = string.Empty;
                using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(strFiltersPath + "/FilterMarket.txt", FileMode.Open, iss))
                {
                    using (StreamReader sr = new StreamReader(isfs))
                    {
                        strR = sr.ReadLine();
                    }
                }
                if (!string.IsNullOrEmpty(strR))
                {
                    byte[] buffer = Encoding.UTF8.GetBytes(strR);
                    MemoryStream ms = new MemoryStream(buffer);
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(NewFiltersJson));
                    filtersJson = (NewFiltersJson)serializer.ReadObject(ms);
                }
            }
        }

        /// <summary>
        /// Builds the market popup: one pivot page per group and one tile per filter. Each tile has
        /// the filter's name, an icon that starts as a placeholder until ProgressImgCallback fills
        /// it, and a download button; filters already in filterArr get a disabled Downloaded
        /// button. Tiles outside their dates are added collapsed, so a group page is skipped only
        /// when the group has no filters at all.
        /// </summary>
        public void InitialFiltersMarket()
        {
            BodyPanel.Children.Clear();
            isDelting = false;
            // Refreshes filterArr so the Downloaded state below is current.
            LoadFilterList();
            Pivot pivfilters = new Pivot();
            pivfilters.Foreground = new SolidColorBrush(Color.FromArgb(Convert.ToByte("FF", 16)
                                                                      , Convert.ToByte("1B", 16)
                                                                      , Convert.ToByte("A1", 16)
                                                                      , Convert.ToByte("E2", 16)));
            pivfilters.Height = 730;
            pivfilters.SelectionChanged += new SelectionChangedEventHandler(pivfiltersMarket_SelectionChanged);
            for (int i = 0; i < filtersJson.data.filterdata.Length; ++i)
            {
                NewFiltersJsonDataFilterDataGroupFilter[] groupFilterArr = filtersJson.data.filterdata[i].groupfilter;
                WrapPanel wrapPanel = new WrapPanel();
                wrapPanel.Width = 460;
                ScrollViewer sv = new ScrollViewer();
                sv.Height = 600;
                PivotItem pivit = new PivotItem();
                pivit.Header = app.isEnglish ? filtersJson.data.filterdata[i].groupname_en : filtersJson.data.filterdata[i].groupname_zh;
                for (int k = 0; k < groupFilterArr.Length; ++k)
                {
                    StackPanel stapn = new StackPanel();
                    stapn.Width = 120;
                    stapn.Height = 200;
                    stapn.Margin = new Thickness(15, 10, 15, 10);
                    stapn.Background = new SolidColorBrush(Color.FromArgb((255), 239, 250, 255));
                    TextBlock fltit = new TextBlock();
                    fltit.Margin = new Thickness(10, 5, 0, 0);
                    fltit.Text = app.isEnglish ? groupFilterArr[k].name_en : groupFilterArr[k].name_zh;
                    fltit.Foreground = new SolidColorBrush(Color.FromArgb(Convert.ToByte("FF", 16), Convert.ToByte("1B", 16), Convert.ToByte("A1", 16), Convert.ToByte("E2", 16)));
                    fltit.Style = (Style)Application.Current.Resources["TextBoxNomalStyle1"];
                    stapn.Children.Add(fltit);
                    System.Windows.Controls.Image fltimg = new System.Windows.Controls.Image();
                    fltimg.Width = 100;
                    fltimg.Height = 100;
                    fltimg.Margin = new Thickness(0, 5, 0, 20);
                    // The tag "i,k" locates the filter in filtersJson when the image is tapped.
                    fltimg.Tag = i.ToString() + "," + k.ToString();
                    fltimg.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(img_Tap);
                    fltimg.HorizontalAlignment = HorizontalAlignment.Center;

                    //将Image 保留起来
                    fltimg.Source = app.placefilled100;
                    int iconRequestId = app.netImg1.AddRequest(groupFilterArr[k].icon_url, this);
                    marketIcons.Add(fltimg);
                    marketIconRequestIds.Add(iconRequestId);
                    stapn.Children.Add(fltimg);
                    System.Windows.Controls.Button checkAppBtn = new Button();
                    // Named so the intro popup can find this button with FindName, using the same
                    // "btnn" + i + k text.
                    checkAppBtn.Name = "btnn" + i.ToString() + k.ToString();
                    checkAppBtn.BorderThickness = new Thickness(3);
                    checkAppBtn.Width = 122;
                    checkAppBtn.Height = 60;
                    checkAppBtn.FontSize = 15;
                    checkAppBtn.Padding = new Thickness(-10);

                    if (filterArr.Contains(groupFilterArr[k].id))
                    {
                        checkAppBtn.BorderBrush = new SolidColorBrush(Colors.Black);
                        checkAppBtn.Foreground = new SolidColorBrush(Colors.Black);
                        checkAppBtn.Content = AppResource.Downloaded;
                        checkAppBtn.IsEnabled = false;
                    }
                    else
                    {
                        checkAppBtn.BorderBrush = new SolidColorBrush(Color.FromArgb(Convert.ToByte("FF", 16)
                                                                                    , Convert.ToByte("1B", 16)
                                                                                    , Convert.ToByte("A1", 16)
                                                                                    , Convert.ToByte("E2", 16)));
                        checkAppBtn.Foreground = new SolidColorBrush(Color.FromArgb(Convert.ToByte("FF", 16)
                                                                                   , Convert.ToByte("1B", 16)
                                                                                   , Convert.ToByte("A1", 16)
                                                                                   , Convert.ToByte("E2", 16)));
                        checkAppBtn.Content = AppResource.Download;
                    }
                    checkAppBtn.Margin = new Thickness(-20, -20, -20, -20);
                    checkAppBtn.Tag = i.ToString() + "," + k.ToString();
                    checkAppBtn.Click += new RoutedEventHandler(btnDownload_Click);
                    if (IsInValidDate(groupFilterArr[k].startdate, groupFilterArr[k].enddate))
                    {
                        stapn.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        stapn.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    stapn.Children.Add(checkAppBtn);
                    wrapPanel.Children.Add(stapn);

                }
                if (wrapPanel.Children.Count > 0)
                {

                    sv.Content = wrapPanel;
                    pivit.Content = sv;
                    pivfilters.Items.Add(pivit);
                }
            }
            BodyPanel.Children.Add(pivfilters);
        }

        /// <summary>
        /// Starts a download for a market button. Only sender is used, so downloadTimer_Tick and
        /// filIntroBtn_Click call it with null event args. The button is queued once, its "i,k" Tag
        /// finds the filter, DownloadFilter fetches it, and the intro popup closes. Without a
        /// network, a message shows and the bar hides.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                filtersBar.Visibility = Visibility.Visible;
                if (Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType != Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.None)
                {
                    Button btnSelected = (Button)sender;
                    string str = btnSelected.Tag.ToString();
                    string[] arrStr = str.Split(',');
                    if (!downloadQueue.Contains(btnSelected))
                    {
                        downloadQueue.Add(btnSelected);
                    }

                    NewFiltersJsonDataFilterDataGroupFilter filter = filtersJson.data.filterdata[Convert.ToInt32(arrStr[0])].groupfilter[Convert.ToInt32(arrStr[1])];
                    DownloadFilter(filter.id, filter.filters_url, btnSelected);
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        if (ppFilterIntro.IsOpen)
                        {
                            ppFilterIntro.IsOpen = false;
                        }
                    });
                }
                else
                {
                    MessageBox.Show(AppResource.NoNetworkTips);
                    filtersBar.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// Opens the intro popup for a market filter with its example image, name and description.
        /// The download button is hidden when the filter is already listed, and it is tagged with
        /// the matching tile button's name.
        /// </summary>
        private void img_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            string str = ((Image)sender).Tag.ToString();
            string[] arrStr = str.Split(',');
            NewFiltersJsonDataFilterDataGroupFilter filter = filtersJson.data.filterdata[Convert.ToInt32(arrStr[0])].groupfilter[Convert.ToInt32(arrStr[1])];
            if (filterArr.Contains(filter.id))
            {
                filIntroBtn.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                filIntroBtn.Visibility = System.Windows.Visibility.Visible;
            }
            filIntroBtn.IsEnabled = true;
            filIntroBtn.Foreground = new SolidColorBrush(Colors.White);
            filIntroBtn.Background = new SolidColorBrush(Color.FromArgb(Convert.ToByte("FF", 16)
                                                                       , Convert.ToByte("1B", 16)
                                                                       , Convert.ToByte("A1", 16)
                                                                       , Convert.ToByte("E2", 16)));
            filIntroBtn.BorderBrush = new SolidColorBrush(Color.FromArgb(Convert.ToByte("FF", 16)
                                                                       , Convert.ToByte("1B", 16)
                                                                       , Convert.ToByte("A1", 16)
                                                                       , Convert.ToByte("E2", 16)));
            filIntroImg.Source = new BitmapImage(new Uri(filter.filtercase, UriKind.RelativeOrAbsolute));
            filIntroBtn.Tag = "btnn" + arrStr[0] + arrStr[1];
            filIntroTxt.Text = app.isEnglish ? filter.name_en : filter.name_zh;
            filIntroTxtDetail.Text = app.isEnglish ? filter.desc_en : filter.desc_zh;
            ppFilterIntro.IsOpen = true;
        }

        /// <summary>
        /// Forwards the intro popup's download to the tile button that has the stored name.
        /// </summary>
        private void filIntroBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btnDl = (Button)BodyPanel.FindName(((Button)sender).Tag.ToString());
            btnDownload_Click(btnDl, null);
        }

        private void delIcon_Tap_2(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ppFilterIntro.IsOpen = false;
        }

        /// <summary>
        /// Downloads a filter zip and unpacks its .png and .txt entries flat into
        /// FiltersList/&lt;filterId&gt;, keeping only the part of each name after the last '/'. A
        /// filter not yet listed is then saved into the list, after the unfiltered entry when
        /// activity_pos is "0" and otherwise before the market tile. Pushed filters of market group
        /// 0 are not saved, because AutoDownLoadPushFilter adds them. The strip is rebuilt
        /// afterwards.
        /// </summary>
        private void DownloadFilter(string filterId, string uri, Button btn)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {

                    WebClient wcD = new WebClient();
                    wcD.OpenReadAsync(new Uri(uri, UriKind.Absolute));
                    wcD.OpenReadCompleted += new OpenReadCompletedEventHandler((object o, OpenReadCompletedEventArgs e) =>
                    {
                        if (e.Error == null && !e.Cancelled)
                        {
                            using (ZipInputStream zis = new ZipInputStream(e.Result))
                            {
                                ZipEntry entry;
                                // Each entry is copied in 2048-byte chunks until Read returns 0 at
                                // the end of that entry.
                                byte[] dataBuff = new byte[2048];
                                int len = 2048;
                                while ((entry = zis.GetNextEntry()) != null)
                                {
                                    if (entry != null)
                                    {
                                        string fileName = entry.Name;
                                        if (fileName != string.Empty)
                                        {
                                            if (fileName.Contains(".png") || fileName.Contains(".txt"))
                                            {
                                                IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication();
                                                string path = strFiltersPath + "/" + filterId;
                                                if (!System.IO.Directory.Exists(path))
                                                {
                                                    iss.CreateDirectory(path);
                                                }
                                                path = System.IO.Path.Combine(path, fileName.Substring(fileName.LastIndexOf("/") + 1, fileName.Length - fileName.LastIndexOf("/") - 1));
                                                using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(path, FileMode.Create, iss))
                                                {
                                                    while ((len = zis.Read(dataBuff, 0, dataBuff.Length)) > 0)
                                                    {
                                                        isfs.Write(dataBuff, 0, len);
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                            if (!filterArr.Contains(filterId))
                            {
                                if (!isPinpaiFilter(filterId) || GetFilterJsonById(filterId).is_push == "0")
                                {
                                    List<string> tmpFilterList = GetFilterList();
                                    if (GetFilterJsonById(filterId).activity_pos == "0")
                                    {
                                        tmpFilterList.Insert(1, filterId);
                                    }
                                    else
                                    {
                                        tmpFilterList.Insert(GetFilterList().Count - 1, filterId);
                                    }
                                    SaveFilterNormal(tmpFilterList);
                                }
                                LoadFilterList();

                            }

                        }
                    });//下载文件

                }
                else
                {
                    MessageBox.Show(AppResource.DataError);
                }

                // With a market button, polling starts, so the button changes once the filter's
                // folder exists.
                if (btn != null)
                {
                    btndown = btn;
                    downloadTimer.Interval = TimeSpan.FromMilliseconds(300);
                    downloadTimer.Tick += new EventHandler(downloadTimer_Tick);
                    downloadTimer.Start();
                }
            });
        }
        /// <summary>
        /// Every 300 ms, checks whether the polled filter's folder exists. Once it does, the button
        /// shows Downloaded and is disabled, it leaves the queue, the next queued button starts,
        /// the timer stops and the bar hides. Errors are swallowed.
        /// </summary>
        private void downloadTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (btndown != null)
                {
                    Button btn = btndown;
                    string str = btn.Tag.ToString();
                    string[] arrStr = str.Split(',');
                    IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication();
                    if (iss.DirectoryExists(strFiltersPath + "/" + filtersJson.data.filterdata[Convert.ToInt32(arrStr[0])].groupfilter[Convert.ToInt32(arrStr[1])].id))
                    {
                        btn.BorderBrush = new SolidColorBrush(Colors.Black);
                        btn.Foreground = new SolidColorBrush(Colors.Black);
                        btn.Content = AppResource.Downloaded;
                        btn.IsEnabled = false;
                        if (downloadQueue.Contains(btn))
                        {
                            downloadQueue.Remove(btn);
                        }
                        if (downloadQueue.Count > 0)
                        {
                            btnDownload_Click(downloadQueue[0], null);
                        }
                        downloadTimer.Stop();
                        downloadTimer.Tick -= new EventHandler(downloadTimer_Tick);

                        filtersBar.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes the id list as one comma-separated line. "100" restarts the string, so ids before
        /// it are dropped, and the list is expected to start with it. Example: [100, a, Market]
        /// becomes "100,a,Market"; a list without "100" starts with a comma.
        /// </summary>
        public void SaveFilterNormal(List<string> filterList)
        {
            string strFilters = string.Empty;
            foreach (string filterId in filterList)
            {
                if (filterId == "100")
                {
                    strFilters = "100";
                }
                else
                {
                    strFilters += "," + filterId;
                }
            }
            using (IsolatedStorageFile iss = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(strFiltersPath + "/FilterListNew.txt", FileMode.OpenOrCreate, iss))
                {
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(isfs))
                    {
                        sw.WriteLine(strFilters);
                        sw.Flush();
                        sw.Close();
                    }
                }
            }
        }

        /// <summary>
        /// A tap in delete mode with more than two items leaves the mode, reloads filterArr with
        /// the pushed filters, and hides the delete icons.
        /// </summary>
        private void list_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (ImageListItems.Count > 2 && isDelting)
            {
                isDelting = false;
                filterArr = GetFilterList();
                AutoDownLoadPushFilter();
                if (list.SelectedIndex >= 0)
                {
                    VisDelFilter(false, list.SelectedIndex);
                }
                else
                {
                    VisDelFilter(false, 0);
                }
            }
        }

        /// <summary>
        /// Finds a filter in the market data by id; the last match over all groups wins. With no
        /// match or no data, it returns a new blank entry instead of null.
        /// </summary>
        public NewFiltersJsonDataFilterDataGroupFilter GetFilterJsonById(string filterId)
        {
            NewFiltersJsonDataFilterDataGroupFilter filter = new NewFiltersJsonDataFilterDataGroupFilter();
            if (filtersJson != null)
            {
                for (int i = 0; i < filtersJson.data.filterdata.Length; i++)
                {
                    for (int k = 0; k < filtersJson.data.filterdata[i].groupfilter.Length; k++)
                    {
                        if (filtersJson.data.filterdata[i].groupfilter[k].id == filterId)
                        {
                            filter = filtersJson.data.filterdata[i].groupfilter[k];
                        }
                    }
                }
            }
            return filter;
        }

        /// <summary>
        /// Same search over the previous market data kept in filtersJsonOld.
        /// </summary>
        public NewFiltersJsonDataFilterDataGroupFilter GetOldFilterJsonById(string filterId)
        {
            NewFiltersJsonDataFilterDataGroupFilter filter = new NewFiltersJsonDataFilterDataGroupFilter();
            if (filtersJsonOld != null)
            {
                for (int i = 0; i < filtersJsonOld.data.filterdata.Length; i++)
                {
                    for (int k = 0; k < filtersJsonOld.data.filterdata[i].groupfilter.Length; k++)
                    {
                        if (filtersJsonOld.data.filterdata[i].groupfilter[k].id == filterId)
                        {
                            filter = filtersJsonOld.data.filterdata[i].groupfilter[k];
                        }
                    }
                }
            }
            return filter;
        }

        /// <summary>
        /// True when id is in market group 0, the group AutoDownLoadPushFilter reads pushed filters
        /// from; filtersJson must already be loaded.
        /// </summary>
        public bool isPinpaiFilter(string id)
        {
            bool got = false;
            for (int i = 0; i < filtersJson.data.filterdata[0].groupfilter.Length; i++)
            {
                if (id == filtersJson.data.filterdata[0].groupfilter[i].id)
                {
                    got = true;
                }
            }
            return got;
        }

        //判断滤镜是否在有效期内
        public bool IsInValidDate(string startdate, string enddate)
        {
            // Dates are Unix times in seconds. An empty bound is open, and both comparisons are
            // strict. Example: with start "100" and end "200", now 150 is valid and now 200 is
            // not. With both bounds empty, the answer is always true.
            long currenttime;
            DateTime currentdatetime = DateTime.Now;
            // Subtracting the tick count at the Unix epoch and dividing by 10,000,000 ticks per
            // second gives Unix seconds.
            currenttime = (currentdatetime.ToUniversalTime().Ticks - 621355968000000000) / 10000000;
            if (string.IsNullOrEmpty(startdate) && string.IsNullOrEmpty(enddate))
            {
                return true;
            }
            else if (string.IsNullOrEmpty(startdate) && !string.IsNullOrEmpty(enddate))
            {
                int end = Convert.ToInt32(enddate);
                if (currenttime < end)
                {
                    return true;
                }
                return false;
            }
            else if (!string.IsNullOrEmpty(startdate) && string.IsNullOrEmpty(enddate))
            {
                int start = Convert.ToInt32(startdate);
                if (currenttime > start)
                {
                    return true;
                }
                return false;
            }
            else
            {
                int start = Convert.ToInt32(startdate);
                int end = Convert.ToInt32(enddate);
                if (currenttime > start && currenttime < end)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
