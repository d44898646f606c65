namespace syvinor.Ground
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using Microsoft.Phone.Controls;
    using System.Windows.Controls.Primitives;
    using syvinor.Misc.ClassDataModel;
    using syvinor.HomePage;
    using Microsoft.Phone.Shell;
    using syvinor.Misc;
    using syvinor.Network;
    using System.Collections.ObjectModel;
    using Microsoft.Phone.Controls.Maps;
    using Microsoft.Phone.Tasks;
    using Microsoft.Xna.Framework.Media;
    using LazyListBox;
    using hello.Misc;
    using Microsoft.Xna.Framework;
    using syvinor.Controls;
    //拍拍广场列表
    public partial class SquareCategory : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        /// <summary>
        /// Shared application object; this page reads its network client, the three image clients,
        /// placeholder images, login data and audio state from it.
        /// </summary>
        private App app = App.Current as App;
        /// <summary>
        /// Indeterminate progress bar added over the layout; its Visibility doubles as a busy flag,
        /// because BtnPictureMore_Click and the scroll handler refuse to start another page request
        /// while it is visible, and ProgressCallBack or ProgressCallBackFail hides it again.
        /// </summary>
        private ProgressBar bar;     
        /// <summary>
        /// Remembered by ListBtnPictureMore_Click so that a later call with a null sender can still
        /// show the loading text on it; InitializeDetailList collapses it once the next page has
        /// been appended.
        /// </summary>
        private Button btnMore;//加载下一页按钮
        /// <summary>
        /// Last scrollbar value that RefreshLoadMainImg was run for; divided by
        /// defaultScrollItemHigh it gives the item index around which big pictures are kept.
        /// Setting isRefresh to true resets it to 0.
        /// </summary>
        private double listScrollPosition = 0;
        /// <summary>
        /// With the list stopped at item 10, items 7 to 13 are kept loaded.
        /// </summary>
        private int scrollStopDistanceItem = 3;//屏幕停止滚动时为了加载的即时性，刷新Item的数量
        /// <summary>
        /// Chosen in ProgressImgCallback while lazyDetailList.IsScrolling is true, and in
        /// RefreshLoadMainImg when the previous pass was a roll pass.
        /// </summary>
        private int scrollRollDistanceItem = 10;//屏幕在滚动时，当网速快的情况下，刷新Item的数量
        /// <summary>
        /// Kept in the same order as wrapPanel.Children: every add, insert, removal and clear
        /// touches both, so photoList[i] describes the Image at wrapPanel.Children[i].
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PhotoItem> photoList = new System.Collections.ObjectModel.ObservableCollection<PhotoItem>();
        /// <summary>
        /// Bound to lazyDetailList; the item handlers assume detailListItems[i] and
        /// detailList.data.data[i] describe the same post, which RefreshLoadMainImg checks by
        /// comparing the counts.
        /// </summary>
        private ObservableCollection<EventListItem> detailListItems = new ObservableCollection<EventListItem>();
        /// <summary>
        /// Written at the end of each RefreshLoadMainImg pass; the next pass reads it to decide how
        /// wide a band around the old index may still hold big pictures.
        /// </summary>
        private LastTimeStatus lastTimeStatus;//最后一次刷新图片的状态
        /// <summary>
        /// With current index 10 and distance 3, the downward pass covers items 8 to 13 and the
        /// upward pass 12 down to 7.
        /// </summary>
        private int errorDistanceItem = 2;//在计算前后几个Item时，多增加的误差范围距离
        /// <summary>
        /// Scroll units per list item, used to turn a scrollbar value into an item index. When the
        /// end of the list is reached it is recomputed as value divided by item count, kept only if
        /// that ratio is at least 0.9; for example 38 over 40 items gives 0.95.
        /// </summary>
        private double defaultScrollItemHigh = 0.95;//计算出来的列表的每页中的最高的高度
        /// <summary>
        /// RemovePageItem trims the wall only when photoList.Count / 20 exceeds this, i.e. once it
        /// holds 120 thumbnails or more.
        /// </summary>
        private int maxPageIndex = 5;//最大的缓存加载数，超过这个数就会删除上个缓存
        /// <summary>
        /// Set while the scroll handler searches the realized item containers for a visible
        /// load-more button, so a second scroll stop does not start the same search; each exit path
        /// of that search clears it.
        /// </summary>
        private bool isExecGetChildCalculate = false;//是否加载控件找到加载更多点击
        /// <summary>
        /// Guard set and cleared around the body of ApplicationBarIconChange_Click so a repeated
        /// tap arriving while it runs returns at once.
        /// </summary>
        private bool isDoubleClick = false;//双击 单击   列表小图切换
        /// <summary>
        /// OnNavigatedTo reads the query string only while this is true; the Loaded handler, which
        /// runs after it, clears it and triggers the first refresh, so coming back from a child
        /// page keeps the loaded data.
        /// </summary>
        private bool isFirstOpen = true;//第一次进入
        /// <summary>
        /// Built in OnNavigatedTo from type and sub_type; for example type "a" with no sub_type
        /// gives "PhotoWallAndList_a_".
        /// </summary>
        private string cacheKey = string.Empty;
        /// <summary>
        /// Read from the query string; the value "events" makes GetPageInfo use the event list
        /// request instead of the square detail request.
        /// </summary>
        private string type = string.Empty;
        private string sub_type = string.Empty;
        private bool _isRefresh = false;
        /// <summary>
        /// update_time from the last page response, sent back with the next square detail request.
        /// </summary>
        private string updateTime = string.Empty;
        /// <summary>
        /// Id returned by the network client for the current page request; ProgressCallBack treats
        /// a response as page data only when its id matches.
        /// </summary>
        private int detailsRequestId = 0;
        /// <summary>
        /// Offset of the next page; ProgressCallBack adds 20 after each page and every refresh path
        /// sets it back to 0.
        /// </summary>
        private int detailsOffset = 0;
        /// <summary>
        /// target_id of the first post of the latest page, sent with the next square detail
        /// request; the refresh button clears it.
        /// </summary>
        private string place_id = string.Empty;
        /// <summary>
        /// Starts as an empty response in OnNavigatedTo; after each page it is the latest response
        /// whose data.data has been replaced by the merged array of all posts loaded since the last
        /// refresh.
        /// </summary>
        private syvinor.HomePage.EventListJosn detailList = null;
        /// <summary>
        /// These four fields hold the post chosen through MoreBtn_Click; report, delete,
        /// send-message and save-photo in the popups act on them.
        /// </summary>
        private string placeId = string.Empty;
        private string userId = string.Empty;
        private string placeUrl = string.Empty;
        private string displayName = string.Empty;
        /// <summary>
        /// The only field used is isLoadBigImage: true means list mode, false means wall mode.
        /// </summary>
        private SquareLocationSetting locationSetting;//地理位置缓存对象
        /// <summary>
        /// Ids of the report and delete requests; ProgressCallBack matches them to show the right
        /// message and reload the first page.
        /// </summary>
        private int reportRequestId = 0;
        private int delPicRequestId = 0;
        /// <summary>
        /// True means the next page replaces what is shown: the Initialize methods clear their
        /// collections and ProgressCallBack drops the cached posts instead of merging. Setting it
        /// to true also resets the scroll position so the image window restarts at the top.
        /// </summary>
        private bool isRefresh
        {
            get { return _isRefresh; }
            set
            {
                _isRefresh = value;
                if (_isRefresh)
                {
                    listScrollPosition = 0;
                }
            }
        }
        /// <summary>
        /// 判断数据加载是否完成触发的事件
        /// </summary>
        private event Action<syvinor.HomePage.EventListJosn> CacheLoaded;

        /// <summary>
        /// Order matters here: the progress bar needs the PerformanceProgressBar style from the
        /// application resources and the constructor throws if it is missing; BulidApplicationBar
        /// and InitializeLocationSetting both index ApplicationBar.Buttons[0] and [1], so the
        /// page's application bar must define at least two icon buttons.
        /// </summary>
        public SquareCategory()
        {
            InitializeComponent();

            Style progressBarStyle = Application.Current.Resources["PerformanceProgressBar"] as Style;
            if (progressBarStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }

            bar = new ProgressBar() { IsIndeterminate = true, Style = progressBarStyle };
            // Back key handling only stops audio; the navigation is not cancelled.
            this.BackKeyPress += SquareCategory_BackKeyPress;
            LayoutRoot.Children.Add(bar);
            bar.Visibility = System.Windows.Visibility.Collapsed;

            // First data load is deferred to Loaded, after OnNavigatedTo has read type and
            // sub_type from the query string.
            this.Loaded += new RoutedEventHandler(PhotoWallAndList_Loaded);
            BulidApplicationBar();
            InitializeLocationSetting();

        }

        // 第一次进入时刷新数据
        protected void PhotoWallAndList_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the page is shown again; the flag limits the automatic
            // refresh to the first time.
            if (isFirstOpen)
            {
                this.isFirstOpen = false;
                // The refresh handler does not read its arguments, so nulls are passed.
                ApplicationBarIconRefresh_Click(null, null);
            }
        }

        #region 缓存加载
        // 缓存加载
        protected void PhotoWallAndList_CacheLoaded(syvinor.HomePage.EventListJosn data)
        {

        }
        #endregion

        /// <summary>
        /// 按back键触发此事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SquareCategory_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Playback is stopped only when the app holds a media object and PlayMedia has
            // recorded a previously played source.
            if (app.imgMedia != null && !string.IsNullOrEmpty(PlayMedia.previousUri))
            {
                MediaPlayer.Stop();
            }
        }
        // 准备退出该页面
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Leaving the page closes the reply popup and re-enables BodyPanel, so the page is
            // interactive again when the user returns.
            bar.Visibility = System.Windows.Visibility.Collapsed;
            ppReplyComment.IsOpen = false;
            BodyPanel.IsHitTestVisible = true;
            if (app.imgMedia != null && !string.IsNullOrEmpty(PlayMedia.previousUri))
            {
                MediaPlayer.Stop();
            }
            // Stops the indeterminate animation while the page is hidden; OnNavigatedTo turns it
            // back on.
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            // Persists the current list or wall mode so the next visit opens in it.
            SaveLocationSetting();//保存界面参数
            base.OnNavigatedFrom(e);
        }
        // 进入该页面
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            bar.IsIndeterminate = true;
            // Query values are read only on the first arrival; later arrivals keep type, sub_type
            // and the loaded pages.
            if (isFirstOpen)
            {
                // Without a Type parameter the page has nothing to load and goes straight back.
                if (NavigationContext.QueryString.Keys.Contains("Type"))
                {
                    this.type = NavigationContext.QueryString["Type"];
                    this.sub_type = (NavigationContext.QueryString.Keys.Contains("sub_type")) ? NavigationContext.QueryString["sub_type"] : "";
                    this.cacheKey = string.Format("PhotoWallAndList_{0}_{1}", this.type, this.sub_type);
                    PivotItem pi = this.pvMain.Items[0] as PivotItem;
                    // Pivot header comes from the title parameter, falling back to a fixed label.
                    pi.Header = (NavigationContext.QueryString.Keys.Contains("title")) ? NavigationContext.QueryString["title"] : "生活";
                    // Empty response whose data is null: BtnPictureMore_Click and
                    // BtnPictureUpMore_Click return until the first page arrives, and
                    // ProgressCallBack treats it as having no cached posts.
                    this.detailList = new EventListJosn();
                    if (CacheLoaded != null)
                    {
                        // 加载缓存
                        CacheLoaded(this.detailList);
                    }

                }
                else
                {
                    // A page opened without Type returns to the previous page.
                    this.NavigationService.GoBack();

                }
            }
            base.OnNavigatedTo(e);
        }

        #region 通知到Rest服务上获取数据

        /// <summary>
        /// 通知到Rest服务上获取数据
        /// </summary>
        private void GetPageInfo()
        {
            // The bar stays visible until ProgressCallBack or ProgressCallBackFail hides it, which
            // also blocks new load-more requests meanwhile.
            bar.Visibility = System.Windows.Visibility.Visible;
            // Both requests ask for 20 posts from detailsOffset, matching the step
            // ProgressCallBack adds after each page; only the square request also sends the last
            // update time and place id.
            if (this.type == "events")
            {
                this.detailsRequestId = app.netWork.GetEventList("", "follow", app.lon.ToString(), app.lat.ToString(), 20, this.detailsOffset, this);
            }
            else
            {
                this.detailsRequestId = app.netWork.GetSquareDetail(20, this.detailsOffset, this.type, this.sub_type, 1, this.updateTime, this.place_id, this);
            }
        }
        #endregion


        /// <summary>
        /// Appends at the end of the wall; the two-argument form can prepend instead.
        /// </summary>
        private void InitializePhotoList(EventsItem data)
        {
            //初始化图片墙
            InitializePhotoList(data, false);
        }
        private void InitializePhotoList(EventsItem data, bool isFromUp)
        {
            #region 图片墙
            // The wall is built only in wall mode; in list mode this returns without touching
            // photoList.
            if (this.lazyDetailList.Visibility == System.Windows.Visibility.Visible)
            {
                return;
            }
            if (data == null || data.data == null)
            {
                return;
            }
            // A refresh starts the wall over, clearing both parallel collections together.
            if (isRefresh)
            {
                photoList.Clear();
                this.wrapPanel.Children.Clear();
            }
            int index = 0;
            // By this point the list is known to be hidden, so this is true and a thumbnail is
            // requested for every post.
            bool isRecyle = this.lazyDetailList.Visibility == System.Windows.Visibility.Visible ? false : true;
            PhotoItem photoItem = null;
            foreach (var item in data.data)
            {
                // 创建Image
                photoItem = new PhotoItem();
                photoItem.id = item.id;
                // 添加network req
                if (isRecyle)
                {
                    // The request id is kept on the item so ProgressImgCallback can find this
                    // Image when the thumbnail arrives.
                    photoItem.thumbnailId = app.netImgSquareSmall.AddRequest(item.target_littleModle_thumbnail_url, this);
                }
                photoItem.thumbnailImg = new Image();
                photoItem.thumbnailImg.Margin = new Thickness(5, 5, 5, 5);
                photoItem.thumbnailImg.Width = 100;
                photoItem.thumbnailImg.Height = 100;
                // Placeholder shown until the thumbnail callback replaces it.
                photoItem.thumbnailImg.Source = app.placefilled100;
                // Post target id, read back by WrapPanelSample_Tap to open the detail page.
                photoItem.thumbnailImg.Tag = item.target_id;
                GestureListener myGestureListener = GestureService.GetGestureListener(photoItem.thumbnailImg);
                myGestureListener.Tap += new EventHandler<Microsoft.Phone.Controls.GestureEventArgs>(WrapPanelSample_Tap);
                // Prepending inserts at 0, 1, 2 and so on, so a block of 20 lands ahead of the
                // existing thumbnails in its original order rather than reversed.
                if (isFromUp)
                {
                    this.wrapPanel.Children.Insert(index, photoItem.thumbnailImg);
                    this.photoList.Insert(index, photoItem);
                }
                else
                {
                    this.wrapPanel.Children.Add(photoItem.thumbnailImg);
                    this.photoList.Add(photoItem);
                }
                index++;
            }
            if (isFromUp)
            {
                // Restores the button text that BtnPictureUpMore_Click changed to the reloading
                // text.
                BtnPictureUpMore.Content = AppResource.LoadMore;
            }
            #endregion

        }


        /// <summary>
        /// 显示列表详细信息
        /// </summary>
        private void InitializeDetailList(EventsItem data)
        {
            #region 列表显示
            // The list is built only in list mode; each post becomes an EventListItem that is
            // appended to detailListItems.
            if (this.lazyDetailList.Visibility != System.Windows.Visibility.Visible)
            {
                return;
            }


            if (data == null || data.data == null)
            {
                return;
            }
            // A refresh empties the bound collection before the new page is appended.
            if (isRefresh)
            {
                this.detailListItems.Clear();
            }

            try
            {

                if (data != null)
                {
                    // Only the very last item shows the next-page arrow, so the previous last item
                    // loses it before a new page is appended after it.
                    if (this.detailListItems.Count > 0)
                    {
                        this.detailListItems[this.detailListItems.Count - 1].IsHasNextPage = System.Windows.Visibility.Collapsed;
                    }
                    // Always true past the early return above, so each post with a target_url gets
                    // its big picture requested.
                    bool isRecyle = this.lazyDetailList.Visibility == System.Windows.Visibility.Visible ? true : false;
                    for (int i = 0; i < data.data.Count(); i++)
                    {
                        EventsItemData itemData = data.data[i];
                        EventListItem item = new EventListItem();
                        // The arrow is shown on the last post of this page only when the response
                        // says another page exists.
                        if (i == (data.data.Count() - 1) && data.havenextpage == "true")
                        {
                            item.IsHasNextPage = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            item.IsHasNextPage = System.Windows.Visibility.Collapsed;
                        }


                        item.id = itemData.id;//编号id

                        item.userId = itemData.user_id;



                        if (app.login != null && app.login.data.isBigImage)
                        {
                            item.MainPictreHeight = 464;//图片的正常显示
                        }
                        else
                        {
                             
                            item.MainPictreHeight = 464;//图片的正常显示
                        }
                        // Posts with a positive audio length show the play button and play count;
                        // others hide both.
                        if (Convert.ToInt32(itemData.audio_length) > 0)
                        {
                            item.Is_MediaImage = System.Windows.Visibility.Visible;
                            item.Play_CountVis = System.Windows.Visibility.Visible;
                            item.Audio = itemData.audio;//音频
                            // A straight double-quote character is appended as the seconds mark,
                            // e.g. 12 becomes 12".
                            item.Audio_Length = itemData.audio_length + "\"";//音频长度
                            item.Is_Play = itemData.is_play;//是否播放过
                            item.Play_Count = itemData.play_count + AppResource.PlayTimes;//次数
                        }
                        else
                        {
                            item.Is_MediaImage = System.Windows.Visibility.Collapsed;
                            item.Play_CountVis = System.Windows.Visibility.Collapsed;
                        }
                        int commentCount = 0;
                        // TryParse leaves 0 on a non-numeric count; the "view all" line shows only
                        // above three comments, so "5" shows it while "3" or "abc" hides it.
                        int.TryParse(itemData.target_place_comment_count, out commentCount);
                        item.totalNum = AppResource.LookAll + commentCount.ToString() + " " + AppResource.TiaoComment;
                        if (commentCount > 3)
                        {
                            item.totalNumVisibility = System.Windows.Visibility.Visible;//共多少条评论有显示
                        }
                        else
                        {
                            item.totalNumVisibility = System.Windows.Visibility.Collapsed;//否则隐藏共多少条评论
                        }
                        item.Comment = AppResource.Comment + "(" + itemData.target_place_comment_count + ")";
                        item.Forward = AppResource.Forward + "(" + itemData.target_place_forward_count + ")";
                        item.Praise = itemData.target_place_good_count + " " + AppResource.Praise;
                        //tags_new
                        item.Tags = "";

                        // Blank or whitespace tags are skipped; kept tags are appended untrimmed,
                        // each as "#" plus tag plus a space, e.g. "a" and "b" give "#a #b ".
                        for (int j = 0; j < itemData.target_tag_new.Count(); j++)
                        {
                            string tag = itemData.target_tag_new[j];
                            if (!string.IsNullOrEmpty(tag))
                            {
                                tag = tag.Trim();
                                if (!string.IsNullOrEmpty(tag))
                                {
                                    item.Tags += "#" + itemData.target_tag_new[j] + " ";
                                }
                            }
                        }
                        // The effect type name is added last, in the same "#name " form.
                        if (!string.IsNullOrEmpty(itemData.target_effect_type_name))
                        {
                            item.Tags += "#" + itemData.target_effect_type_name + " ";//效果标签
                        }
                        // The tag row is hidden only when the post has neither tags nor an effect
                        // name.
                        if (itemData.target_tag_new.Count() <= 0 && string.IsNullOrEmpty(itemData.target_effect_type_name))
                        {
                            item.TagVisibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            item.TagVisibility = System.Windows.Visibility.Visible;
                        }


                        item.PersonName = itemData.display_name;
                        item.PictureTime = itemData.creation_datetime;

                        // Default place text; the block below may replace it with the description
                        // or clear it.
                        item.PicturePlace = AppResource.PicturePlaceTips1 + itemData.target_display_name + AppResource.PicturePlaceTips2;//图片拍摄地点
                        item.PictureName = itemData.target_name;
                        item.FromPhone = itemData.target_platform_new;
                        // Placeholder avatar; a non-empty user thumbnail URL queues a request and
                        // ProgressImgCallback swaps the image in by HeadImageId.
                        item.HeadImage = app.headPictrue;
                        if (itemData.user_thumbnail_url.Length > 0)
                        {
                            item.HeadImageId = app.netImg.AddRequest(itemData.user_thumbnail_url, this);
                        }

                        // comment_good is a string; Convert.ToBoolean reads "true" or "false" and
                        // the result picks which of the two like icons is shown.
                        if (Convert.ToBoolean(itemData.comment_good))//
                        {
                            item.Yizan = System.Windows.Visibility.Visible;
                            item.Weizan = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            item.Weizan = System.Windows.Visibility.Visible;
                            item.Yizan = System.Windows.Visibility.Collapsed;
                        }

                        // Only one badge is shown, checked in order organization, super star, then
                        // vip; a post flagged for several gets the first match.
                        if (itemData.is_organization == "true")
                        {
                            item.Star_blue = System.Windows.Visibility.Visible;
                            item.Star_red = System.Windows.Visibility.Collapsed;
                            item.Star_yellow = System.Windows.Visibility.Collapsed;
                        }
                        else if (itemData.is_super_star == "true")
                        {
                            item.Star_blue = System.Windows.Visibility.Collapsed;
                            item.Star_red = System.Windows.Visibility.Collapsed;
                            item.Star_yellow = System.Windows.Visibility.Visible;
                        }
                        else if (itemData.is_tortabex_vip == "true")
                        {
                            item.Star_blue = System.Windows.Visibility.Collapsed;
                            item.Star_red = System.Windows.Visibility.Visible;
                            item.Star_yellow = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            item.Star_blue = System.Windows.Visibility.Collapsed;
                            item.Star_red = System.Windows.Visibility.Collapsed;
                            item.Star_yellow = System.Windows.Visibility.Collapsed;
                        }





                        // This block runs only for posts with a creator thumbnail URL: unparsable
                        // coordinates clear the place text, a missing description clears text and
                        // icon, otherwise the description and place icon are shown.
                        if (itemData.target_creator_thumbnail_url.Length > 0)
                        {
                            double latitude, longitude;
                            if (!double.TryParse(itemData.target_lat, out latitude) || !double.TryParse(itemData.target_lon, out longitude))
                            {
                                item.PicturePlace = null;
                            }
                            else if (string.IsNullOrEmpty(itemData.target_description))
                            {
                                item.PicturePlaceImage = null;
                                item.PicturePlace = null;
                            }
                            else
                            {
                                item.PicturePlaceImage = app.picturePlaceImage;
                                item.PicturePlace = itemData.target_description;
                            }

                        }

                        // Placeholder big picture; the real one is queued only when target_url is
                        // non-empty, and the requested address is target_thumbnail_url.
                        item.MainPicture = app.mainPicture;
                        if (itemData.target_url.Length > 0)//
                        {
                            if (isRecyle)
                            {
                                item.MainPictureId = app.netImgSquareBig.AddRequest(itemData.target_thumbnail_url, this);
                            }
                        }

                        // Up to five comments fill the five fixed slots; further comments are not
                        // shown. With none, every slot and its audio icon is hidden.
                        int comments = itemData.target_commentlist.Count();
                        if (comments == 0)
                        {
                            item.oneVisibility = System.Windows.Visibility.Collapsed;
                            item.twoVisibility = System.Windows.Visibility.Collapsed;
                            item.threeVisibility = System.Windows.Visibility.Collapsed;
                            item.fourVisibility = System.Windows.Visibility.Collapsed;
                            item.fiveVisibility = System.Windows.Visibility.Collapsed;
                            item.commentOneAudioVis = System.Windows.Visibility.Collapsed;
                            item.commentTwoAudioVis = System.Windows.Visibility.Collapsed;
                            item.commentThreeAudioVis = System.Windows.Visibility.Collapsed;
                            item.commentFourAudioVis = System.Windows.Visibility.Collapsed;
                            item.commentFiveAudioVis = System.Windows.Visibility.Collapsed;
                        }
                        for (int j = 0; j < comments; j++)
                        {

                            PlaceDetailJosnDataCommentsArray commentData = itemData.target_commentlist[j];
                            // The first slot also hides slots two to five, so each later slot
                            // becomes visible only when its comment exists.
                            if (j == 0)
                            {
                                // Name line is the commenter and text joined by a full-width
                                // colon; when the comment has audio the line is cut to 30 by
                                // StringHelper and ends in "... ".
                                item.commentOneName = commentData.display_name + "：" + commentData.comment;
                                if (string.IsNullOrEmpty(commentData.audio))
                                {
                                    item.commentOneAudioVis = System.Windows.Visibility.Collapsed;

                                }
                                else
                                {
                                    item.commentOneAudioVis = System.Windows.Visibility.Visible;
                                    if (StringHelper.GetStringLen(item.commentOneName) > 30)
                                    {
                                        item.commentOneName = StringHelper.GetSubString(item.commentOneName, 30) + "... ";
                                    }

                                    item.commentOneAudio = commentData.audio;
                                    item.commentOneAudio_Length = commentData.audio_length + "\"";

                                }
                                item.commentOne = commentData.comment;
                                item.oneVisibility = System.Windows.Visibility.Visible;
                                item.twoVisibility = System.Windows.Visibility.Collapsed;
                                item.threeVisibility = System.Windows.Visibility.Collapsed;
                                item.fourVisibility = System.Windows.Visibility.Collapsed;
                                item.fiveVisibility = System.Windows.Visibility.Collapsed;
                            }
                            if (j == 1)
                            {
                                item.commentTwoName = commentData.display_name + "：" + commentData.comment;
                                if (string.IsNullOrEmpty(commentData.audio))
                                {
                                    item.commentTwoAudioVis = System.Windows.Visibility.Collapsed;

                                }
                                else
                                {
                                    item.commentTwoAudioVis = System.Windows.Visibility.Visible;
                                    if (StringHelper.GetStringLen(item.commentTwoName) > 30)
                                    {
                                        item.commentTwoName = StringHelper.GetSubString(item.commentTwoName, 30) + "... ";
                                    }

                                    item.commentTwoAudio = commentData.audio;
                                    item.commentTwoAudio_Length = commentData.audio_length + "\"";

                                }
                                item.commentTwo = commentData.comment;
                                item.twoVisibility = System.Windows.Visibility.Visible;
                            }
                            if (j == 2)
                            {
                                item.commentThreeName = commentData.display_name + "：" + commentData.comment;
                                if (string.IsNullOrEmpty(commentData.audio))
                                {
                                    item.commentThreeAudioVis = System.Windows.Visibility.Collapsed;

                                }
                                else
                                {
                                    item.commentThreeAudioVis = System.Windows.Visibility.Visible;
                                    if (StringHelper.GetStringLen(item.commentThreeName) > 30)
                                    {
                                        item.commentThreeName = StringHelper.GetSubString(item.commentThreeName, 30) + "... ";
                                    }

                                    item.commentThreeAudio = commentData.audio;
                                    item.commentThreeAudio_Length = commentData.audio_length + "\"";

                                }
                                item.commentThree = commentData.comment;
                                item.threeVisibility = System.Windows.Visibility.Visible;
                            }
                            if (j == 3)
                            {
                                item.commentFourName = commentData.display_name + "：" + commentData.comment;
                                if (string.IsNullOrEmpty(commentData.audio))
                                {
                                    item.commentFourAudioVis = System.Windows.Visibility.Collapsed;

                                }
                                else
                                {
                                    item.commentFourAudioVis = System.Windows.Visibility.Visible;
                                    if (StringHelper.GetStringLen(item.commentFourName) > 30)
                                    {
                                        item.commentFourName = StringHelper.GetSubString(item.commentFourName, 30) + "... ";
                                    }

                                    item.commentFourAudio = commentData.audio;
                                    item.commentFourAudio_Length = commentData.audio_length + "\"";

                                }
                                item.commentFour = commentData.comment;

                                item.fourVisibility = System.Windows.Visibility.Visible;
                            }
                            if (j == 4)
                            {
                                item.commentFiveName = commentData.display_name + "：" + commentData.comment;
                                if (string.IsNullOrEmpty(commentData.audio))
                                {
                                    item.commentFiveAudioVis = System.Windows.Visibility.Collapsed;

                                }
                                else
                                {
                                    item.commentFiveAudioVis = System.Windows.Visibility.Visible;
                                    if (StringHelper.GetStringLen(item.commentFiveName) > 30)
                                    {
                                        item.commentFiveName = StringHelper.GetSubString(item.commentFiveName, 30) + "... ";
                                    }

                                    item.commentFiveAudio = commentData.audio;
                                    item.commentFiveAudio_Length = commentData.audio_length + "\"";

                                }
                                item.commentFive = commentData.comment;
                                item.fiveVisibility = System.Windows.Visibility.Visible;

                            }

                        }

                        // The new item is appended; items from earlier pages stay.
                        detailListItems.Add(item);
                    }
                    // With nothing to show, the empty-state element replaces both views;
                    // ApplicationBarIconChange_Click refuses to switch modes while it is visible.
                    if (detailListItems.Count == 0)
                    {
                        this.nowarn.Visibility = System.Windows.Visibility.Visible;
                        this.lazyDetailList.Visibility = System.Windows.Visibility.Collapsed;
                        this.svPhotoWall.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    // The load-more button that triggered this page is hidden now that the page
                    // has arrived.
                    if (btnMore != null)
                    {
                        btnMore.Visibility = System.Windows.Visibility.Collapsed;//点击加载更多
                    }
                    // The same collection is reassigned on every call, so the binding always
                    // points at detailListItems.
                    this.lazyDetailList.ItemsSource = detailListItems;
                    // After a refresh the list scrolls back to its first item with no selection.
                    if (isRefresh)//刷新
                    {
                        if (this.lazyDetailList != null && this.lazyDetailList.Items.Count() > 0)//索引值存在
                        {
                            this.lazyDetailList.SelectedIndex = -1;
                            this.lazyDetailList.ScrollIntoView(this.lazyDetailList.Items[0]);
                            this.lazyDetailList.UpdateLayout();
                        }
                    }

                }

            }
            catch (Exception)
            {
                // Any exception while building items shows the data-error message; items appended
                // before the failure stay in the list.
                Dispatcher.BeginInvoke(delegate()
                {
                    MessageBox.Show(AppResource.DataError);
                });

            }
            #endregion
        }




        /// <summary>
        /// Converts a scrollbar position to an item index by dividing by the per-item height and
        /// subtracting one; Convert.ToInt32 rounds to the nearest integer, ties to even. Example:
        /// 9.5 / 0.95 = 10, giving index 9; position 0 gives -1.
        /// </summary>
        private int GetScrollItemIndex()
        {
            return GetScrollItemIndex(listScrollPosition);
        }
        private int GetScrollItemIndex(double position)
        {
            return Convert.ToInt32(position / defaultScrollItemHigh) - 1;
        }

        /// <summary>
        /// True when itemIndex lies within distance of the current index; with current index 9 and
        /// distance 3 that is items 6 to 12.
        /// </summary>
        private bool IsShouldLoadMainImg(int itemIndex, int distance)
        {
            int currentIndex = GetScrollItemIndex();
            if (itemIndex <= currentIndex + distance && itemIndex >= currentIndex - distance)//给加载的范围做了误差范围
            {
                return true;
            }
            return false;
        }
        private bool IsShouldLoadMainImg(int itemIndex)
        {
            return IsShouldLoadMainImg(itemIndex, scrollStopDistanceItem);
        }

        /// <summary>
        /// Uses old position 0, so the pass runs in the downward direction with the stop-time
        /// distance.
        /// </summary>
        private void RefreshLoadMainImg()
        {
            RefreshLoadMainImg(0, scrollStopDistanceItem);
        }
        /// <summary>
        /// Loads big pictures around the current index and puts the placeholder back on items
        /// around the old index that are now out of range, so only a band of full bitmaps is held.
        /// Requires detailListItems and detailList.data.data to have the same length, since one is
        /// indexed by the other.
        /// </summary>
        private void RefreshLoadMainImg(double oldPosition, int distance)
        {
            if (detailListItems == null || detailList == null || detailList.data == null || detailList.data.data == null)
            {
                return;
            }

            if (detailListItems.Count != detailList.data.data.Count())
            {
                return;
            }
            int currentIndex = GetScrollItemIndex();
            int oldIndex = GetScrollItemIndex(oldPosition);

            // Scrolling down walks upward from two items above the current index to distance below
            // it; scrolling up walks the other way, so requests are queued nearest the direction
            // of travel first.
            if (oldPosition <= listScrollPosition)
            {

                for (int c = currentIndex - errorDistanceItem; c <= currentIndex + distance; c++)//加一个误差范围
                {
                    if (c >= 0
                        && c < detailListItems.Count
                        && detailListItems.Count > c
                        && detailList.data.data.Count() > c
                        && detailList.data.data[c].target_url.Length > 0)
                    {
                        // A copy of c is taken because the queued lambda would otherwise read the
                        // loop variable after it has moved on.
                        int index = c;
                        // A cached stream means the picture is already on the device and is
                        // decoded at once; otherwise a download is queued and its id stored for
                        // ProgressImgCallback.
                        var fs = app.netImgSquareBig.GetPhotoStreamByUrl(detailList.data.data[index].target_thumbnail_url);
                        if (fs == null)
                        {
                            detailListItems[index].MainPictureId = app.netImgSquareBig.AddRequest(detailList.data.data[index].target_thumbnail_url, 0, this);
                        }
                        else
                        {
                            // BitmapImage must be created and set on the UI thread, so decoding is
                            // dispatched; the stream is closed after SetSource has read it.
                            this.Dispatcher.BeginInvoke(
                                () =>
                                {
                                    BitmapImage bmp = new BitmapImage();
                                    bmp.SetSource(fs);
                                    detailListItems[index].MainPicture = bmp;
                                    fs.Close();
                                    fs.Dispose();
                                });
                        }
                    }

                }

            }
            else
            {
                for (int c = currentIndex + errorDistanceItem; c >= currentIndex - distance; c--)//加一个误差范围
                {
                    if (c >= 0
                       && c < detailListItems.Count
                       && detailListItems.Count > c
                       && detailList.data.data.Count() > c
                       && detailList.data.data[c].target_url.Length > 0)
                    {
                        int index = c;
                        var fs = app.netImgSquareBig.GetPhotoStreamByUrl(detailList.data.data[index].target_thumbnail_url);
                        if (fs == null)
                        {

                            detailListItems[index].MainPictureId = app.netImgSquareBig.AddRequest(detailList.data.data[index].target_thumbnail_url, 0, this);
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(
                                () =>
                                {
                                    BitmapImage bmp = new BitmapImage();
                                    bmp.SetSource(fs);
                                    detailListItems[index].MainPicture = bmp;
                                    fs.Close();
                                    fs.Dispose();
                                });
                        }
                    }
                }
            }
            // Clearing band around the old index: 10 items if the last pass was a roll pass, else
            // 3, plus the error margin. Example: old index 20 after a stop gives 15 to 25; any of
            // those outside the current window get the placeholder.
            int rangeDistance = (lastTimeStatus == LastTimeStatus.roll) ? scrollRollDistanceItem : scrollStopDistanceItem;
            for (int c = oldIndex - rangeDistance - errorDistanceItem; c <= oldIndex + rangeDistance + errorDistanceItem; c++)
            {
                if (c >= 0 && c < detailListItems.Count)
                {
                    if (c > currentIndex + distance || c < currentIndex - distance)
                    {
                        EventListItem item = detailListItems[c];
                        // item is captured per iteration so each dispatched reset targets its own
                        // list item.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            item.MainPicture = app.mainPicture;
                        }));
                    }
                }
            }
            // Recorded so the next call knows how wide the previous loaded band was.
            lastTimeStatus = distance == scrollRollDistanceItem ? LastTimeStatus.roll : LastTimeStatus.stop;

        }

        #region 加载图缓存池管理
        private void RefreshLoadSmallImg()
        {
        }
        /// <summary>
        /// Keeps the wall bounded: once it holds more than maxPageIndex pages, one block of 20 is
        /// removed from both photoList and wrapPanel, from the top or the bottom. Example: 120
        /// thumbnails give pageCount 6, so 20 are removed, leaving 100.
        /// </summary>
        private void RemovePageItem(bool fromTop)
        {
            int pageCount = this.photoList.Count / 20;
            if (pageCount > maxPageIndex && photoList.Count >= 20)
            {
                if (fromTop)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        photoList.RemoveAt(0);
                        this.wrapPanel.Children.RemoveAt(0);
                    }
                    // Removing from the top shows the up button so the removed block can be
                    // rebuilt from detailList by BtnPictureUpMore_Click.
                    this.BtnPictureUpMore.Visibility = System.Windows.Visibility.Visible;//加载更多
                }
                else
                {
                    for (int i = 0; i < 20; i++)
                    {
                        photoList.RemoveAt(photoList.Count - 1);
                        this.wrapPanel.Children.RemoveAt(this.wrapPanel.Children.Count - 1);
                    }
                }
            }
        }
        #endregion



        /// <summary>
        /// 初始化状态栏
        /// </summary>
        public void InitializeLocationSetting()
        {
            // Missing settings default to list mode. The icon shows the mode the button switches
            // to: the big-picture icon in wall mode and the small-picture icon in list mode. The
            // setting is saved straight away so the key exists from then on.
            locationSetting = IsolatedStorageHelper.GetObject<SquareLocationSetting>("SquareLocationSetting");
            if (locationSetting == null)
            {
                locationSetting = new SquareLocationSetting();
                locationSetting.isLoadBigImage = true;
            }
            if (!locationSetting.isLoadBigImage)
            {
                (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new System.Uri("/Images/appbar_bigpic.png", UriKind.Relative);
            }
            else
            {
                (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new System.Uri("/Images/appbar_smallpic.png", UriKind.Relative);

            }
            IsolatedStorageHelper.SaveObject("SquareLocationSetting", locationSetting);//保存状态值
        }
        public void SaveLocationSetting()
        {
            // Recreates the default list-mode setting if none is loaded before saving.
            if (locationSetting == null)
            {
                locationSetting = new SquareLocationSetting();
                locationSetting.isLoadBigImage = true;
            }

            IsolatedStorageHelper.SaveObject("SquareLocationSetting", locationSetting);

        }

        /// <summary>
        /// 链接点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PictureName_LinkClicked(object sender, RoutedEventArgs e)
        {

            // Link text starting with '@' opens the person page with the rest of the text as the
            // user name; any other text is opened in the browser, and text that is not a valid URI
            // shows an invalid-link message and hides the bar.
            bar.Visibility = System.Windows.Visibility.Visible;

            Hyperlink hyper = (Hyperlink)sender;
            //sender对应于正文超链接
            Run run = (Run)hyper.Inlines[0];
            //run正是用于确定对象名称。如果和@符号行同，进入通过id查看人员，否则查看网址
            if (run.Text.IndexOf('@') == 0)
            {
                //此对象为人员
                string name = run.Text.Substring(1, run.Text.Length - 1);
                string openPage = "/Person/OtherPersonPage.xaml?username=" + name;
                this.NavigationService.Navigate(new Uri(openPage, UriKind.Relative));
                bar.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                //浏览器打开网址
                WebBrowserTask webtask = new WebBrowserTask();
                try
                {
                    webtask.Uri = new Uri(run.Text);
                    webtask.Show();
                }
                catch (System.Exception)
                {
                    MessageBox.Show(AppResource.UnvalidLink);
                    bar.Visibility = System.Windows.Visibility.Collapsed;
                }

            }
        }


        #region 回掉

        // 请求成功
        public void ProgressCallBack(System.IO.Stream stream, int id)
        {
            // Responses are told apart by request id: a page response is merged and shown, delete
            // and report responses show their message and reload from the first page, and any
            // other id only hides the bar.
            if (this.detailsRequestId == id)
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(syvinor.HomePage.EventListJosn));
                // The stream is deserialized as the same response type used for detailList.
                syvinor.HomePage.EventListJosn newDetailList = (syvinor.HomePage.EventListJosn)serializer.ReadObject(stream);
                // 保存最后的更新时间
                this.updateTime = newDetailList.data.update_time;

                // 创建新的数据集合，将缓存的数据和新数据全部合并
                int count = (this.isRefresh || this.detailList.data == null || this.detailList.data.data == null) ? 0 : this.detailList.data.data.Count();
                EventsItemData[] mergedData = new EventsItemData[count + newDetailList.data.data.Count()];
                int index = 0;
                // 如果缓存数据不为空，并且不刷新，则加载缓存数据
                if (!this.isRefresh && this.detailList.data != null && this.detailList.data.data != null)
                {
                    foreach (EventsItemData cachedItem in this.detailList.data.data)
                    {
                        mergedData[index++] = cachedItem;
                    }
                }
                // 加载新数据
                foreach (EventsItemData newItem in newDetailList.data.data)
                {
                    mergedData[index++] = newItem;
                }
                // 保存缓存数据
                this.detailList = newDetailList;
                // Visibility is set before building, because each Initialize method returns early
                // unless its own view is the visible one.
                if (locationSetting.isLoadBigImage)
                {
                    this.lazyDetailList.Visibility = Visibility.Visible;
                    this.svPhotoWall.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.lazyDetailList.Visibility = Visibility.Collapsed;
                    this.svPhotoWall.Visibility = Visibility.Visible;
                }
                // 数据初始化
                InitializeDetailList(newDetailList.data);
                // Trims a top block of the wall, if it is over its limit, before the new
                // thumbnails are appended at the bottom.
                RemovePageItem(true);
                InitializePhotoList(newDetailList.data);
                // From here on list and wall handlers index into every post loaded since the last
                // refresh.
                this.detailList.data.data = mergedData;
                if (newDetailList.data.data.Count() > 0)
                {
                    // The first new post's target id is sent with the next square request.
                    this.place_id = newDetailList.data.data[0].target_id;
                }
                this.detailsOffset += 20;
                this.BtnPictureMore.Content = AppResource.LoadMore;
                // 按钮状态变更
                if (newDetailList.data.havenextpage == "false")
                {
                    this.BtnPictureMore.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.BtnPictureMore.Visibility = Visibility.Visible;
                }


            }
            else if (this.delPicRequestId == id)
            {
                MessageBox.Show(AppResource.DeletePicSuccess);
                this.BodyPanel.IsHitTestVisible = true;
                this.ProgressPopupSelf.IsOpen = false;
                this.isRefresh = true;
                this.detailsOffset = 0;
                GetPageInfo();
            }
            else if (this.reportRequestId == id)
            {
                MessageBox.Show(AppResource.ReportPicSuccess);
                this.BodyPanel.IsHitTestVisible = true;
                this.ProgressPopupOther.IsOpen = false;
                this.isRefresh = true;
                this.detailsOffset = 0;
                GetPageInfo();
            }
            // Hidden for every response id, including like and play requests whose responses are
            // otherwise ignored here.
            bar.Visibility = System.Windows.Visibility.Collapsed;
        }


        /// <summary>
        /// 数据有问题，或者其他问题
        /// </summary>
        /// <param name="data"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            // A failed request hides the bar and restores the load-more text so the user can try
            // again.
            bar.Visibility = System.Windows.Visibility.Collapsed;
            this.BtnPictureMore.Content = AppResource.LoadMore;
            return false;
        }

        /// <summary>
        /// The id string is parsed and checked against thumbnails first, then big pictures, then
        /// avatars; the method returns after the first category that has a match.
        /// </summary>
        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            int imageId = Convert.ToInt32(id);
            var thumbnailItems = photoList.Where(p => { return p.thumbnailId == imageId; });
            if (thumbnailItems.Count() > 0)
            {
                foreach (var v in thumbnailItems)
                {
                    v.thumbnailImg.Source = bmp;
                }

                return;
            }

            var mainPictureItems = detailListItems.Where(p => { return p.MainPictureId == imageId; });//如果说数组中拥有它则返回true
            if (mainPictureItems.Count() > 0)
            {
                foreach (var v in mainPictureItems)
                {
                    int index = detailListItems.IndexOf(v);//取得索引值
                    // Wider window while the list is scrolling; a big picture that arrives for an
                    // item outside the window is dropped and will be requested again by
                    // RefreshLoadMainImg when the item comes near.
                    int rangeDistance = (lazyDetailList.IsScrolling) ? scrollRollDistanceItem : scrollStopDistanceItem;//判断在高速或者低速的条件下取值
                    {
                        if (IsShouldLoadMainImg(index, rangeDistance))//
                        {
                            v.MainPicture = bmp;
                        }
                    }
                }

                return;
            }

            var headImageItems = detailListItems.Where(p => { return p.HeadImageId == imageId; });
            if (headImageItems.Count() > 0)
            {

                foreach (var v in headImageItems)
                {
                    v.HeadImage = bmp;
                }
            }

        }
        #endregion

        #region Application BarButton Click

        /// <summary>
        /// controls application panel display text
        /// </summary>
        public void BulidApplicationBar()
        {
            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;
            (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.ChangeListType;
        }

        //刷新按钮
        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            // Starts over from the first page and closes any open popup, re-enabling BodyPanel.
            this.isRefresh = true;
            this.place_id = string.Empty;
            this.detailsOffset = 0;
            ProgressPopupOther.IsOpen = false;
            ProgressPopupSelf.IsOpen = false;

            ppReplyComment.IsOpen = false;
            this.BodyPanel.IsHitTestVisible = true;
            GetPageInfo();
        }

        /// <summary>
        /// 切换图片墙和列表的显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationBarIconChange_Click(object sender, EventArgs e)
        {
            // No switching while the empty-state element is shown.
            if (this.nowarn.Visibility == Visibility.Visible) return;//如果是空的话就无法切换
            if (isDoubleClick)
            {
                return;
            }
            isDoubleClick = true;
            ApplicationBarIconButton btn = sender as ApplicationBarIconButton;
            //清除缓存
            app.netImgSquareBig.ResetAllImageRequest();
            app.netImgSquareSmall.ResetAllImageRequest();
            // Flips the mode and rebuilds the newly visible view from all loaded posts, or
            // refreshes if no page has arrived yet; the hidden view's collection is then emptied.
            if (locationSetting.isLoadBigImage)
            {
                locationSetting.isLoadBigImage = false;
                this.lazyDetailList.Visibility = System.Windows.Visibility.Collapsed;
                this.svPhotoWall.Visibility = System.Windows.Visibility.Visible;
                btn.IconUri = new System.Uri("/Images/appbar_bigpic.png", UriKind.Relative);
                //图片墙是否初始化
                if (detailList.data == null)
                {
                    // No page has been loaded yet, so a full refresh is requested instead.
                    ApplicationBarIconRefresh_Click(null, null);
                }
                else
                {
                    InitializePhotoList(detailList.data);
                }
                //移除缓存列表
                this.detailListItems.Clear();
            }
            else
            {

                locationSetting.isLoadBigImage = true;
                this.lazyDetailList.Visibility = System.Windows.Visibility.Visible;
                this.svPhotoWall.Visibility = System.Windows.Visibility.Collapsed;
                btn.IconUri = new System.Uri("/Images/appbar_smallpic.png", UriKind.Relative);
                if (detailList.data == null)
                {
                    ApplicationBarIconRefresh_Click(null, null);
                }
                else
                {
                    InitializeDetailList(detailList.data);
                }
                this.photoList.Clear();
                this.wrapPanel.Children.Clear();
            }
            ProgressPopupOther.IsOpen = false;
            ProgressPopupSelf.IsOpen = false;//隐藏我的和他的弹出框
            ppReplyComment.IsOpen = false;
            this.BodyPanel.IsHitTestVisible = true;
            isDoubleClick = false;
        }


        /// <summary>
        /// 小图双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainPicture_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Double-tapping a big picture only adds a like, never removes one. The item container
            // is found five parents above the image, and its index selects both the post and its
            // list item.
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Image image = sender as Image;
            DependencyObject parent = VisualTreeHelper.GetParent(image);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//ContentControl
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//得到整个item

            // The animation starts before the index is checked, so it plays even when the tap is
            // ignored.
            Animation1.Begin();
            ListBoxItem item = VisualTreeHelper.GetParent(parent3) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];
            // The like count is raised locally and the icon switched right after the request is
            // sent, without waiting for a reply.
            if (itemData.comment_good == "false")
            {
                app.netWork.AddPraiseRequest(itemData.target_id, this);
                int count = int.Parse(itemData.target_place_good_count);
                count++;
                itemData.target_place_good_count = count.ToString();
                itemData.comment_good = "true";
                this.detailListItems[itemIndex].Praise = itemData.target_place_good_count + " " + AppResource.Praise;
                this.detailListItems[itemIndex].Yizan = System.Windows.Visibility.Visible;
                this.detailListItems[itemIndex].Weizan = System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// 图片墙跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WrapPanelSample_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Opens the place detail page using the target id stored in the thumbnail's Tag.
            if (!app.JudgeIsLogined())
            {
                return;
            }

            Image img = (Image)sender;
            if (img == null) return;
            string openPage = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
            openPage += img.Tag;

            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(openPage, UriKind.Relative));

        }

        /// <summary>
        /// 列表下的箭头按钮的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBtnPictureMore_Click(object sender, RoutedEventArgs e)
        {
            // A null sender, as from the scroll handler, reuses the button remembered from an
            // earlier call.
            if (sender != null)
            {
                btnMore = sender as Button;
            }
            BtnPictureMore_Click(btnMore, e);

        }
        /// <summary>
        /// 图片墙下的箭头按钮的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPictureMore_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while a request is running or before the first page; isRefresh false makes
            // the next response append rather than replace.
            if (bar.Visibility == System.Windows.Visibility.Visible) return;
            if (this.detailList == null || this.detailList.data == null || this.detailList.data.data == null) return;
            Button btn = sender as Button;
            if (btn != null)
            {
                btn.Content = AppResource.Reloading;
            }
            this.isRefresh = false;

            GetPageInfo();

        }

        /// <summary>
        /// Finds where the wall's first thumbnail sits in the merged posts and, when at least 20
        /// posts come before it, prepends the 20 just before it and trims a bottom block. Example:
        /// first thumbnail at 40 loads posts 20 to 39 and keeps the button; at 20 it loads 0 to 19
        /// and hides it.
        /// </summary>
        private void BtnPictureUpMore_Click(object sender, RoutedEventArgs e)
        {
            if (this.detailList == null || this.detailList.data == null || this.detailList.data.data == null) return;
            BtnPictureUpMore.Content = AppResource.Reloading;
            BtnPictureUpMore.IsEnabled = false;
            PhotoItem item = this.photoList[0];
            for (int i = 0; i < this.detailList.data.data.Count(); i++)
            {
                if (item.id == this.detailList.data.data[i].id)
                {
                    if (i >= 20)
                    {
                        EventsItem data = new EventsItem();
                        this.BtnPictureUpMore.Visibility = i > 20 ? System.Windows.Visibility.Visible : Visibility.Collapsed;
                        data.data = this.detailList.data.data.Skip(i - 20).Take(20).ToArray();
                        InitializePhotoList(data, true);
                        RemovePageItem(false);
                    }
                    BtnPictureUpMore.IsEnabled = true;
                    break;
                }
            }
        }
        /// <summary>
        /// Static, so one lock is shared by every instance of this page.
        /// </summary>
        static object lockObj = new object();
        //事件将检测绑定列表的按钮是否存在，然后创建箭头按钮的事件和属性，加载向右的按钮
        //将事件唯一地绑定到某个控件上
        private void lazyDetailList_ScrollingStateChanged(object sender, ScrollingStateChangedEventArgs e)
        {
            lock (lockObj)
            {
                var listBox = sender as global::LazyListBox.LazyListBox;
                // Work is done only when scrolling stops.
                if (listBox == null || listBox.IsScrolling) return;

                var scrollBars = ConstData.GetVisualChildCollection<ScrollBar>(listBox);
                foreach (var scrollBar in scrollBars)
                {
                    var valueObj = scrollBar.GetValue(RangeBase.ValueProperty);
                    var maximumObj = scrollBar.GetValue(RangeBase.MaximumProperty);
                    if (valueObj == null || maximumObj == null) continue;
                    double value = (double)valueObj;
                    double maximum = (double)maximumObj;

                    // A value of 0 means the list is at its top, and that scrollbar is skipped.
                    if (value == 0) continue;
                    double remain = maximum - value;

                    // && binds tighter than ||: refresh when not at the end and moved up by more
                    // than one item, or when moved down by more than one item.
                    if (remain > 1 && listScrollPosition - value > defaultScrollItemHigh || listScrollPosition - value < -defaultScrollItemHigh)
                    {
                        var oldPosition = listScrollPosition;
                        listScrollPosition = value;
                        RefreshLoadMainImg(oldPosition, scrollStopDistanceItem);
                    }
                    // At the end of the list, unless a request is running, a search is in progress
                    // or the server reported no next page, the item height is recalibrated and the
                    // next page is requested.
                    if (remain <= 1)//计算高度
                    {
                        if (this.bar.Visibility == System.Windows.Visibility.Visible
                            || this.isExecGetChildCalculate
                            || this.detailList.data.havenextpage == "false") return;
                        // Example: value 38 over 40 items gives 0.95, which is kept; 30 over 40
                        // gives 0.75, below 0.9, so the old height stays.
                        this.defaultScrollItemHigh = (value / this.detailListItems.Count) < 0.9 ? this.defaultScrollItemHigh : value / this.detailListItems.Count;
                        isExecGetChildCalculate = true;
                        for (int i = 0; i < this.detailList.data.data.Count(); i++)
                        {
                            try
                            {
                                //就开始循环判断按钮是否存在
                                DependencyObject child = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(listBox, 0), 0), 0), 0), 0), 0), i);
                                if (child == null)
                                {
                                    //child等于空就直接创建
                                    this.ListBtnPictureMore_Click(null, null);
                                    this.isExecGetChildCalculate = false;
                                    break;
                                }
                                // Child 7 of the item template's inner panel is the per-item
                                // load-more button; only a visible one, on the last post of a
                                // page, is used.
                                Button moreButton = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(child, 0), 0), 0), 0), 7) as Button;
                                if (moreButton != null && moreButton.Visibility == System.Windows.Visibility.Visible)
                                {
                                    //按钮都存在时，就可以创建请求访问下一页
                                    this.ListBtnPictureMore_Click(moreButton, null);
                                    this.isExecGetChildCalculate = false;
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                this.ListBtnPictureMore_Click(null, null);
                                this.isExecGetChildCalculate = false;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 绑定头像事件，响应头像事件，人员详情下，创建事件绑定唯一的名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeadImageBtn_Click(object sender, RoutedEventArgs e)
        {
            // The avatar button's list item is found five parents up; its post's user id opens
            // that person's page.
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//ContentControl
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//得到整个item

            ListBoxItem item = VisualTreeHelper.GetParent(parent4) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];
            if (itemData == null) return;
            string openPage = "/Person/OtherPersonPage.xaml?id=" + itemData.user_id;

            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(openPage, UriKind.Relative));
        }

        //更改地点图标按钮点击后执行此事件
        private void PicturePlaceImageBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the place owner's page only for posts without a creator thumbnail; posts with
            // one return without navigating.
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//ContentControl
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);
            ListBoxItem item = VisualTreeHelper.GetParent(parent5) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];
            if (itemData == null) return;
            if (itemData.target_creator_thumbnail_url.Length > 0) return;
            string openPage = "/Person/OtherPersonPage.xaml?id=";
            openPage += itemData.target_user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(openPage, UriKind.Relative));
        }


        /// <summary>
        /// Reply flow for the first comment: the reply page address, with the old comment escaped
        /// for the query string, goes into replyComment.Tag and the commenter's id into
        /// visitHome.Tag; the popup opens and BodyPanel is disabled until a popup action or cancel
        /// re-enables it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//StackPanel
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);//StackPanel
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);//StackPanel
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//StackPanel
            DependencyObject parent6 = VisualTreeHelper.GetParent(parent5);//StackPanel
            ListBoxItem item = VisualTreeHelper.GetParent(parent6) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];
            if (itemData == null) return;

            string openPage = "/Message/ReplyComment.xaml?id=";//发表回复页面
            openPage += itemData.target_id;//编号
            openPage += "&reply_uid=" + itemData.target_commentlist[0].user_id;
            openPage += "&old_comment=" + Uri.EscapeDataString(itemData.target_commentlist[0].comment);

            replyComment.Tag = openPage;//发表回复
            visitHome.Tag = itemData.target_commentlist[0].user_id;//用户编号

            ppReplyComment.IsOpen = true;
            this.BodyPanel.IsHitTestVisible = false;
        }

        /// <summary>
        /// Same reply flow for the second comment, returning when the post has fewer than two
        /// comments.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//StackPanel
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);//StackPanel
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);//StackPanel
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//StackPanel
            DependencyObject parent6 = VisualTreeHelper.GetParent(parent5);//StackPanel
            ListBoxItem item = VisualTreeHelper.GetParent(parent6) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];
            if (itemData == null) return;
            if (itemData.target_commentlist.Count() < 2) return;
            string openPage = "/Message/ReplyComment.xaml?id=";//发表回复页面
            openPage += itemData.target_id;//编号
            openPage += "&reply_uid=" + itemData.target_commentlist[1].user_id;
            openPage += "&old_comment=" + Uri.EscapeDataString(itemData.target_commentlist[1].comment);

            replyComment.Tag = openPage;//发表回复
            visitHome.Tag = itemData.target_commentlist[1].user_id;//用户编号

            ppReplyComment.IsOpen = true;
            this.BodyPanel.IsHitTestVisible = false;
        }

        /// <summary>
        /// Same reply flow for the third comment, returning when the post has fewer than three
        /// comments.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//StackPanel
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);//StackPanel
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);//StackPanel
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//StackPanel
            DependencyObject parent6 = VisualTreeHelper.GetParent(parent5);//StackPanel
            ListBoxItem item = VisualTreeHelper.GetParent(parent6) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];
            if (itemData == null) return;
            if (itemData.target_commentlist.Count() < 3) return;
            string openPage = "/Message/ReplyComment.xaml?id=";//发表回复页面
            openPage += itemData.target_id;//编号
            openPage += "&reply_uid=" + itemData.target_commentlist[2].user_id;
            openPage += "&old_comment=" + Uri.EscapeDataString(itemData.target_commentlist[2].comment);

            replyComment.Tag = openPage;//发表回复
            visitHome.Tag = itemData.target_commentlist[2].user_id;//用户编号

            ppReplyComment.IsOpen = true;
            this.BodyPanel.IsHitTestVisible = false;
        }


        /// <summary>
        /// Opens the post's detail page with index=1 added to the query.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//StackPanel
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);//StackPanel
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);//StackPanel
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//StackPanel
            ListBoxItem item = VisualTreeHelper.GetParent(parent5) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];
            if (itemData == null) return;
            string openPage = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
            openPage += itemData.target_id + "&index=1";
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(openPage, UriKind.Relative));
        }

        /// <summary>
        /// Stores the chosen post's id, owner, image address and owner name for the popup actions,
        /// then opens the own-post popup when the owner is the logged-in user, else the other-user
        /// popup.
        /// </summary>
        private void MoreBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//StackPanel
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);//StackPanel
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);//StackPanel
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//StackPanel
            ListBoxItem item = VisualTreeHelper.GetParent(parent5) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }

            EventsItemData itemData = detailList.data.data[itemIndex];

            if (itemData == null) return;

            this.placeId = itemData.target_id;
            this.userId = itemData.user_id;
            this.placeUrl = itemData.target_thumbnail_url;
            this.displayName = itemData.display_name;
            if (itemData.user_id == app.login.data.USER_ID)
            {
                ProgressPopupSelf.IsOpen = true;
            }
            else
            {
                ProgressPopupOther.IsOpen = true;
            }
            this.BodyPanel.IsHitTestVisible = false;
        }

        /// <summary>
        /// Opens the reply page for the post with reply_uid and old_comment both set to 0.
        /// </summary>
        private void CommentBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//StackPanel
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);//StackPanel
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);//StackPanel
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//StackPanel
            ListBoxItem item = VisualTreeHelper.GetParent(parent5) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];


            string openPage = "/Message/ReplyComment.xaml?id=";//发表回复
            openPage += itemData.target_id;
            openPage += "&reply_uid=0";
            openPage += "&old_comment=0";


            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(openPage, UriKind.Relative));
        }

        /// <summary>
        /// 单击每一图片下的转发按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ForwardBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//StackPanel
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);//StackPanel
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);//StackPanel
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//StackPanel
            ListBoxItem item = VisualTreeHelper.GetParent(parent5) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];

            string openPage = "/Message/ForwardPage.xaml?id=";
            openPage += itemData.target_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(openPage, UriKind.Relative));
        }

        /// <summary>
        ///赞一下的按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PraiseBtn_Click(object sender, RoutedEventArgs e)
        {
            //判断账户是否进行了登陆
            if (!app.JudgeIsLogined())
            {
                return;
            }
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//StackPanel
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);//StackPanel
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);//StackPanel
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//StackPanel
            DependencyObject parent6 = VisualTreeHelper.GetParent(parent5);//StackPanel
            DependencyObject parent7 = VisualTreeHelper.GetParent(parent6);

            ListBoxItem item = VisualTreeHelper.GetParent(parent5) as ListBoxItem;
            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];

            if (itemData.comment_good == "false")
            {

                app.netWork.AddPraiseRequest(itemData.target_id, this);
                int count = int.Parse(itemData.target_place_good_count);
                count++;
                //此时就是显示已经已赞了，UI数据的变化
                itemData.target_place_good_count = count.ToString();
                itemData.comment_good = "true";
                this.detailListItems[itemIndex].Praise = itemData.target_place_good_count + " " + AppResource.Praise;
                this.detailListItems[itemIndex].Yizan = System.Windows.Visibility.Visible;
                this.detailListItems[itemIndex].Weizan = System.Windows.Visibility.Collapsed;
            }
            else
            {
                app.netWork.AddPraiseRequest(itemData.target_id, this);
                int count = int.Parse(itemData.target_place_good_count);
                count--;
                itemData.target_place_good_count = count.ToString();
                itemData.comment_good = "false";
                this.detailListItems[itemIndex].Praise = itemData.target_place_good_count + " " + AppResource.Praise;
                this.detailListItems[itemIndex].Yizan = System.Windows.Visibility.Collapsed;
                this.detailListItems[itemIndex].Weizan = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 将图片保存到本地
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainPicture_ImageOpened(object sender, RoutedEventArgs e)
        {
            // Saves a decoded picture into isolated storage under the local name from
            // NetDownLoadImg.UriToLocalname, skipping pictures already saved; a failed write
            // deletes the partly written file, and any other exception is swallowed so display is
            // not affected.
            Image img = sender as Image;
            if (img == null) return;
            try
            {
                string uri = (img.Source as BitmapImage).UriSource.ToString();
                uri = NetDownLoadImg.UriToLocalname(uri);
                using (var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                {
                    //判断文件是否在独立存储中存在
                    if (store.FileExists(uri))
                    {
                        return;
                    }
                    //如果文件不在独立存储中则创建文件
                    System.IO.IsolatedStorage.IsolatedStorageFileStream fileStream = store.CreateFile(uri);
                    try
                    {
                        //实例化WriteableBitmap对象，第一个参数Image对象，第二个参数转换格式
                        WriteableBitmap wb = new WriteableBitmap(img, null);
                        //将图片元素保存格式使用jpeg格式保存
                        wb.SaveJpeg(fileStream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                        fileStream.Close();
                    }
                    catch (System.Exception)
                    {
                        //不留下写了一半的文件
                        fileStream.Close();
                        store.DeleteFile(uri);
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }
        private void report_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Sends a report for the post chosen in MoreBtn_Click; ProgressCallBack shows the
            // result and reloads.
            this.reportRequestId = app.netWork.ReportPlace(this.placeId, this);
        }

        private void delete_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Deletion is requested only after the user confirms.
            MessageBoxResult result = MessageBox.Show(AppResource.IsDeletePic, AppResource.TiShi, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                this.delPicRequestId = app.netWork.DelPlace(this.placeId, this);
            }
        }

        private void sendmsg_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!app.JudgeIsLogined()) { return; }
            // Opens the message page for the chosen post's owner and closes the popup.
            string openPage = "/Message/ReplyMessage.xaml?id=";//发表回复页面
            openPage += this.userId;//编号

            base.NavigationService.Navigate(new Uri(openPage, UriKind.Relative));
            ProgressPopupOther.IsOpen = false;
            BodyPanel.IsHitTestVisible = true;
        }

        private void cancelOther_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ProgressPopupOther.IsOpen = false;
            BodyPanel.IsHitTestVisible = true;
        }

        private void cancelMe_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ProgressPopupSelf.IsOpen = false;
            BodyPanel.IsHitTestVisible = true;
        }

        private void savephoto_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            // Every outcome other than success shows the same failure message, and both popups
            // close afterwards.
            SavePhotoEnum result = NetDownLoadImg.SavePhotoToPhone(this.placeUrl, this.displayName);
            switch (result)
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

        private void replyComment_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {

                TextBlock text = sender as TextBlock;
                if (text != null)
                {
                    // The Tag holds the reply page address built by one of the comment buttons.
                    string openPage = text.Tag.ToString();//发表回复页面
                    PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    frame.Navigate(new Uri(openPage, UriKind.Relative));
                }

            }
            catch
            {

            }
        }

        private void visitHome_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {

                TextBlock text = sender as TextBlock;
                if (text != null)
                {

                    string openPage = "/Person/OtherPersonPage.xaml?id=";
                    // The Tag holds the commenter's user id set by one of the comment buttons.
                    openPage += text.Tag;
                    PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    frame.Navigate(new Uri(openPage, UriKind.Relative));
                }

            }
            catch
            {

            }
        }

        private void cancelReplyComment_MouseEnter(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ppReplyComment.IsOpen = false;
            this.BodyPanel.IsHitTestVisible = true;
        }

        private void playbtn_Click(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            // Playback starts first; the play is then reported and counted only when the player is
            // stopped or PlayMedia reports nothing playing. The local count rises when the post
            // was not played before or PlayMedia.isPrevious is false.
            PlayMedia.PlayMediaAudio("image0", sender);
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);//StackPanel 5
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);//StackPanel 4


            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);//得到列表

            // The list item is the fourth parent of the play button.
            ListBoxItem item = VisualTreeHelper.GetParent(parent3) as ListBoxItem;

            int itemIndex = lazyDetailList.ItemContainerGenerator.IndexFromContainer(item);
            if (lazyDetailList == null
              || itemIndex < 0
              || itemIndex >= detailList.data.data.Count())
            {
                return;
            }
            EventsItemData itemData = detailList.data.data[itemIndex];//此对象存储很多数据行
            if (MediaPlayer.State == MediaState.Stopped || PlayMedia.notIsPlaying)
            {
                app.netWork.V2_Place_Play(app.login.data.USER_ID, itemData.target_id, this);
                if (itemData.is_play == "false" || !PlayMedia.isPrevious)
                {
                    int count = int.Parse(itemData.play_count);
                    count++;
                    itemData.play_count = count.ToString();
                    this.detailListItems[itemIndex].Play_Count = itemData.play_count + AppResource.PlayTimes;
                    itemData.is_play = "true";
                }
            }

        }

        private void playbtn_Click1(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            // Comment audio buttons pass keys image1 to image5 and, unlike the main audio button,
            // neither report nor count plays.
            PlayMedia.PlayMediaAudio("image1", sender);
        }

        private void playbtn_Click2(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            PlayMedia.PlayMediaAudio("image2", sender);
        }

        private void playbtn_Click3(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            PlayMedia.PlayMediaAudio("image3", sender);
        }

        private void playbtn_Click4(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            PlayMedia.PlayMediaAudio("image4", sender);
        }

        private void playbtn_Click5(object sender, RoutedEventArgs e)
        {
            if (!app.JudgeIsLogined())
            {
                return;
            }
            PlayMedia.PlayMediaAudio("image5", sender);
        }

        #endregion
    }
}
