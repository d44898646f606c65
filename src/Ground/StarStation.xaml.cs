/*
 * Code-behind for a Windows Phone page that lists either star accounts or hot users, chosen by the
 * "Type" query parameter, in pages of ten. A list request goes out through app.netWork, and
 * ProgressCallBack routes each reply by comparing its id with the stored request ids. A list reply
 * advances starStationOffset and rebuilds starItemList via InitializeList. Avatar and place
 * thumbnails are fetched through app.netImg, and ProgressImgCallback matches them back to items by
 * image id. Scrolling to the bottom, or tapping the more button, loads the next page. Follow taps
 * send a request and keep the button in dictFollowInfo until its reply arrives.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Windows.Markup;
using Microsoft.Phone.Shell;

using syvinor.Misc;
using ClassDataModel = syvinor.Misc.ClassDataModel;
using syvinor.Network;
using syvinor.Controls;

namespace syvinor.Ground
{
    public partial class StarStation : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        /// <summary>
        /// Shared application object that provides login state, network clients and placeholder
        /// images.
        /// </summary>
        private App app = App.Current as App;
        /// <summary>
        /// Indeterminate progress bar; while it is visible, a list request is treated as in flight
        /// and further load-more attempts are ignored.
        /// </summary>
        private ProgressBar bar;

        /// <summary>
        /// 数据列表
        /// </summary>
        ObservableCollection<StarItem> starItemList = new ObservableCollection<StarItem>();

        /// <summary>
        /// 返回结果
        /// </summary>
        ResJsonInfo<ResStarDataInfo> resList = new ResJsonInfo<ResStarDataInfo>();

        /// <summary>
        /// 请求ID
        /// </summary>
        int starStationId;

        /// <summary>
        /// 请求偏移
        /// </summary>
        int starStationOffset;

       /// <summary>
        /// 存储关注按钮
        /// </summary>
        Dictionary<int, Button> dictFollowInfo = new Dictionary<int, Button>();

        /// <summary>
        /// 取消关注ID
        /// </summary>
        int delFollowId;

        /// <summary>
        /// 关注ID
        /// </summary>
        int addFollowId;

        /// <summary>
        /// 数据缓存key
        /// </summary>
        private string cacheKey = string.Empty;

        /// <summary>
        /// 明星站/热门用户
        /// </summary>
        private string type = string.Empty;

        /// <summary>
        /// Set while the scroll handler walks the visual tree for the more button, so a second
        /// scroll stop does not start another walk.
        /// </summary>
        private bool isExecGetChildCalculate;

        /// <summary>
        /// True after the first Loaded event, so returning to the page does not reload the list.
        /// </summary>
        private bool isBack;
        
        public StarStation()
        {
            InitializeComponent();

            //设置进度条
            Style style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            // The page cannot build its progress bar without the PerformanceProgressBar style from
            // application resources, so a missing style fails construction.
            if (style == null)
            {
                 throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar() { IsIndeterminate = true, Style = style };
            // The bar is added to LayoutRoot in code rather than in XAML and starts collapsed
            // until a request begins.
            LayoutRoot.Children.Add(bar);
            bar.Visibility = Visibility.Collapsed;
            this.Loaded += new RoutedEventHandler(StarStation_Loaded);
            BulidApplicationBar();
            isBack = false;

        }

        /// <summary>
        /// Turns off the indeterminate animation while the page is not shown; OnNavigatedTo turns
        /// it back on.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            bar.IsIndeterminate = true;
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Only the first application bar button gets localized text here; its click handler is
        /// ApplicationBarIconRefresh_Click.
        /// </summary>
        public void BulidApplicationBar()
        {
            ((ApplicationBarIconButton)base.ApplicationBar.Buttons[0]).Text = AppResource.Refresh;
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void StarStation_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again whenever the page is shown, so only the first call reads the
            // query string and fetches data.
            if (isBack)
                return;
            isBack = true;
            if (NavigationContext.QueryString.Keys.Contains("Type"))
            {
                type = NavigationContext.QueryString["Type"];
                // Builds a cache key from the type, for example "List_star" for Type=star.
                cacheKey = String.Format("List_{0}", type);

                PivotItem pivot = pvMain.Items[0] as PivotItem;
                // Any type other than "star" or "hotuser" keeps the XAML header, and GetPageInfo
                // then sends no request.
                switch (type)
                {
                    case "star":
                        pivot.Header = AppResource.SquareStars;
                        break;
                    case "hotuser":
                        pivot.Header = AppResource.SquareHotPeople;
                        break;
                }
            }
            // Clears any earlier reply so that GetPageInfo(true) starts without a stale has_next
            // flag.
            resList = new ResJsonInfo<ResStarDataInfo>();
            GetPageInfo(true);
        }

        /// <summary>
        /// 关注
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnAddAttention_Click(object sender, RoutedEventArgs e)
        {
            // Following requires a logged-in user; JudgeIsLogined decides that and handles the
            // case where nobody is logged in.
            if (!app.JudgeIsLogined())
                return;

            // The button's Tag carries the user id, and that id is the only link back to its
            // StarItem.
            if (((Button)sender).Tag == null)
                return;

            Button btn = sender as Button;

            StarItem item = starItemList.SingleOrDefault(p => p.UserId == btn.Tag.ToString());
            if (item == null)
                return;

            // The button stays disabled until the follow reply or failure callback re-enables it
            // through dictFollowInfo.
            if (btn != null)
                btn.IsEnabled = false;

            //自己
            if (item.UserId == app.login.data.USER_ID)
            {
                // Tapping the follow button on your own entry opens the settings page instead, and
                // the button is re-enabled first.
                string uri = "/Settings/SettingPage.xaml";
                PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                if (btn != null)
                    btn.IsEnabled = true;
                frame.Navigate(new Uri(uri, UriKind.Relative));
                return;
            }

            if (item.IsFollowed)
                return;

            //关注
            addFollowId = app.netWork.AddFellow(item.UserId, this);
            // The request id returned by AddFellow is the key that ProgressCallBack later uses to
            // find this button; Dictionary.Add throws if that key is already present.
            dictFollowInfo.Add(addFollowId, btn);
        }

        /// <summary>
        /// 滑动监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lazyStarStation_ScrollingStateChanged(object sender, LazyListBox.ScrollingStateChangedEventArgs e)
        {
            LazyListBox.LazyListBox list = sender as LazyListBox.LazyListBox;
            // Acts only when scrolling has stopped.
            if (list == null || list.IsScrolling)
                return;

            List<ScrollBar> scrollBars = Misc.ConstData.GetVisualChildCollection<ScrollBar>(list);

            foreach (ScrollBar scrollBar in scrollBars)
            {
                object valueObj = scrollBar.GetValue(ScrollBar.ValueProperty);
                object maximumObj = scrollBar.GetValue(ScrollBar.MaximumProperty);

                if (valueObj != null && maximumObj != null)
                {
                    double value = (double)valueObj;
                    double maximum = (double)maximumObj;
                    // A scroll value of 0 means the list is at its top, or has not scrolled yet,
                    // so it never triggers a load.
                    if (value == 0)
                        continue;

                    // A value within 1 of Maximum counts as the bottom; for example, value 799.5
                    // with maximum 800 gives −0.5 and passes, while 790 gives −10 and is skipped.
                    double offsetFromEnd = value - maximum;

                    if (offsetFromEnd < -1 || this.bar.Visibility == Visibility.Visible)
                        continue;

                    // The next page is loaded only when the last reply said has_next was "true".
                    if (resList.data == null || resList.data.has_next == null || resList.data.has_next != "true" || isExecGetChildCalculate)
                        continue;

                    isExecGetChildCalculate = true;

                    // Walks up to starStationOffset rows, the number of items requested so far,
                    // looking for the visible more button inside a row.
                    for (int i = 0; i < starStationOffset; i++)
                    {
                        try
                        {
                            // This fixed chain of first children reaches the panel that holds the
                            // list rows; it depends on the exact control template of the
                            // LazyListBox.
                            object child = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(list, 0), 0), 0), 0), 0), 0), i);
                            if (child == null)
                            {
                                ListBtnPictureMore_Click(null, null);
                                isExecGetChildCalculate = false;
                                break;
                            }

                            // Inside a row's template, the third child at the fifth level is
                            // expected to be the more button; only the last row of a page with a
                            // next page makes it visible.
                            Button btn = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild((DependencyObject)child, 0), 0), 0), 0), 2) as Button;

                            if (btn != null && btn.Visibility == Visibility.Visible)
                            {
                                // Passing the button lets ListBtnPictureMore_Click change its text
                                // to the reloading message.
                                ListBtnPictureMore_Click(btn, null);
                                isExecGetChildCalculate = false;
                                break;
                            }


                        }
                        catch (Exception)
                        {
                            // If the template walk fails, for example an index outside the visual
                            // children, the next page is still requested, just without updating
                            // any button text.
                            ListBtnPictureMore_Click(null, null);
                            isExecGetChildCalculate = false;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 加载更多
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBtnPictureMore_Click(object sender, RoutedEventArgs e)
        {
            // A visible bar means a request is already in progress, so duplicate page requests are
            // dropped.
            if (bar.Visibility == Visibility.Visible)
                return;

            // No page is fetched until a first list reply has arrived.
            if (resList == null || resList.data == null || resList.data.list == null)
                return;
            Button btn = sender as Button;
            if (btn != null)
            {
                btn.Content = AppResource.Reloading;
            }

            GetPageInfo(false);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            // Refresh resets the offset to 0 in GetPageInfo, and InitializeList clears the old
            // items when that first page comes back.
            GetPageInfo(true);
        }

        /// <summary>
        /// 点击头像
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HeadImage_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!app.JudgeIsLogined())
                return;

            Image img = sender as Image;

            // Opens the other person's page with index 0; the photos tap uses 1 and the fans tap
            // uses 3, so each tap selects a different section of that page.
            string uri = "/Person/OtherPersonPage.xaml?id=" + img.Tag + "&index=0";
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }

        /// <summary>
        /// 点击照片栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void txtPhotos_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!app.JudgeIsLogined())
                return;

            Grid grid = sender as Grid;

            string uri = "/Person/OtherPersonPage.xaml?id=" + grid.Tag + "&index=1";
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }

        private void txtFans_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!app.JudgeIsLogined())
                return;

            TextBlock txt = sender as TextBlock;

            string uri = "/Person/OtherPersonPage.xaml?id=" + txt.Tag + "&index=3";
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }

        /// <summary>
        /// 点击热门图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HotPlace1_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!app.JudgeIsLogined())
                return;

            // Uses OriginalSource, so the tapped image inside the handler's element supplies the
            // place id from its Tag.
            Image img = e.OriginalSource as Image;
            if (img != null && img.Tag != null)
            {
                string uri = "/PlaceDetail/PlaceDetailDefault.xaml?id=" + img.Tag.ToString();
                NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            }
        }

        #region 数据请求
        /// <summary>
        /// 请求数据
        /// </summary>
        private void GetPageInfo(bool isRefresh)
        {
            // A has_next of "false" stops paging; refresh ignores it.
            if (!isRefresh && resList.data != null && resList.data.has_next != null && resList.data.has_next == "false")
                return;

            bar.Visibility = Visibility.Visible;

            // Refresh restarts from offset 0; otherwise the offset already points past the items
            // loaded so far.
            if (isRefresh)
                starStationOffset = 0;

            switch (type)
            {
                case "star":
                    // Page size is fixed at 10, matching the +10 step in ProgressCallBack; the
                    // returned id is kept so the reply can be recognized.
                    starStationId = app.netWork.GetStarStation(10, starStationOffset, this);
                    break;
                case "hotuser":
                    starStationId = app.netWork.GetHotUser(10, starStationOffset, 1, this);
                    break;
            }
        }

        /// <summary>
        /// 初始化列表
        /// </summary>
        private void InitializeList()
        {
            // Offset is incremented before this runs, so 10 means the first page was just loaded:
            // a refresh sets it to 0, and the reply raises it to 10, so the old items are cleared.
            if (starStationOffset == 10)
                starItemList.Clear();

            ResStarDataInfo res = resList.data;

            int i = 0;
            // Hides the more button on the previous last item, because the new page's last item
            // takes over that role.
            if (starItemList.Count > 0)
                starItemList[starItemList.Count - 1].IsHasNextPage = Visibility.Collapsed;

            foreach (var star in res.list)
            {
                StarItem item = new StarItem();

                // Only the final item of a page with has_next "true" shows the more button; with
                // 10 items, the one at i = 9.
                if (i == res.list.Count() - 1 && res.has_next == "true")
                    item.IsHasNextPage = Visibility.Visible;
                else
                    item.IsHasNextPage = Visibility.Collapsed;

                i++;

                item.UserId = star.user_id;
                item.FansNum = star.fan_count;
                // Shows the placeholder avatar until ProgressImgCallback delivers the image
                // matched by HeadImageId.
                item.HeadImage = app.headPictrue;
                item.HeadImageId = app.netImg.AddRequest(star.thumbnail_url, this);
                item.Nickname = star.display_name;
                item.PhotosNum = star.place_count;

                // Badge order is organization (blue), then super star (yellow), then VIP (red);
                // only the first matching flag shows, and an account with none shows no badge.
                if (star.is_organization == "true")
                {
                    item.Star_blue = Visibility.Visible;
                    item.Star_red = Visibility.Collapsed;
                    item.Star_yellow = Visibility.Collapsed;
                }
                else if (star.is_super_star == "true")
                {
                    item.Star_yellow = Visibility.Visible;
                    item.Star_red = Visibility.Collapsed;
                    item.Star_blue = Visibility.Collapsed;
                }
                else if (star.is_vip == "true")
                {
                    item.Star_red = Visibility.Visible;
                    item.Star_blue = Visibility.Collapsed;
                    item.Star_yellow = Visibility.Collapsed;
                }
                else
                {
                    item.Star_red = Visibility.Collapsed;
                    item.Star_blue = Visibility.Collapsed;
                    item.Star_yellow = Visibility.Collapsed;
                }

                // Gender "m" in any case gets the male icon; every other value, including an empty
                // one, gets the female icon.
                if (star.gender.ToLower() == "m")
                    item.SexImage = app.people_malePicture;
                else
                    item.SexImage = app.people_femalePicture;

                // Only the exact string "false" counts as not followed; any other value counts as
                // followed.
                item.IsFollowed = star.is_follow == "false" ? false : true;

                if (star.user_id == app.login.data.USER_ID)
                {
                    item.FollowVisibility = Visibility.Collapsed;
                    item.UnFollowVisibility = Visibility.Collapsed;
                }
                else
                {
                    item.FollowVisibility = star.is_follow == "false" ? Visibility.Visible : Visibility.Collapsed;
                    item.UnFollowVisibility = star.is_follow != "false" ? Visibility.Visible : Visibility.Collapsed;
                }

                // InitFollowBtn then sets the follow text and both visibilities from IsFollowed
                // alone.
                InitFollowBtn(item.IsFollowed, item);

                item.HotPlaceImg4 = Visibility.Collapsed;
                item.HotPlaceImg5 = Visibility.Collapsed;

                // The number of hot places sets the layout: 0 hides all three slots and shows
                // HotPlaceImg5; 1 uses one 442-wide slot; 2 use 214 and 100; 3 or more use three
                // slots of 100, each with a placeholder of matching size.
                switch (star.hot_place.Length)
                {
                    case 0:
                        item.hotPlace1Width = 0;
                        item.hotPlace2Width = 0;
                        item.hotPlace3Width = 0;
                        item.HotPlaceImg5 = Visibility.Visible;
                        break;
                    case 1:
                        item.hotPlace1Width = 442;
                        item.HotPlaceImg1 = app.placefilled442;
                        item.hotPlace2Width = 0;
                        item.hotPlace3Width = 0;
                        break;
                    case 2:
                        item.hotPlace1Width = 214;
                        item.hotPlace2Width = 100;
                        item.hotPlace3Width = 0;

                        item.HotPlaceImg1 = app.placefilled214;
                        item.HotPlaceImg2 = app.placefilled100;
                        break;
                    default:
                        item.HotPlaceImg1 = app.placefilled100;
                        item.HotPlaceImg2 = app.placefilled100;
                        item.HotPlaceImg3 = app.placefilled100;
                        item.hotPlace1Width = 100;
                        item.hotPlace2Width = 100;
                        item.hotPlace3Width = 100;
                        break;
                }

                // For example, with 2 places this requests two thumbnails and stores HotPlaceId1/2
                // and PlaceId1/2; with 3 or more, HotPlaceImg4 also becomes visible.
                for (int j = 0; j < star.hot_place.Length; j++)
                {
                    if (j == 2)
                        item.HotPlaceImg4 = Visibility.Visible;

                    item["HotPlaceId" + (j + 1)] = app.netImg.AddRequest(star.hot_place[j].thumbnail_url, this);
                    item["PlaceId" + (j + 1)] = star.hot_place[j].id;
                }

                starItemList.Add(item);
            }

            // The same collection object is reassigned each time, so the list shows items appended
            // across pages.
            lazyStarStation.ItemsSource = starItemList;

        }

        /// <summary>
        /// Sets the follow caption and toggles between the follow and unfollow visuals; it is used
        /// both when building items and after a follow reply.
        /// </summary>
        private void InitFollowBtn(bool isFollowed, StarItem item)
        {

            if (isFollowed)
            {
                item.FollowedStr = AppResource.HasFellowed;
                item.FollowVisibility = Visibility.Collapsed;
                item.UnFollowVisibility = Visibility.Visible;
            }
            else
            {
                item.FollowedStr = AppResource.AddFellow;
                item.FollowVisibility = Visibility.Visible;
                item.UnFollowVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 回调
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="id"></param>
        public void ProgressCallBack(Stream stream, int id)
        {
            // Reply ids are compared with the most recent list, follow and unfollow request ids,
            // in that order.
            if (starStationId == id)
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ResJsonInfo<ResStarDataInfo>));
                resList = serializer.ReadObject(stream) as ResJsonInfo<ResStarDataInfo>;
                // Raises the offset by a full page even if fewer than 10 items came back; has_next
                // decides whether more pages are requested.
                starStationOffset += 10;
                InitializeList();
            }
            else if (addFollowId == id)
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                ClassDataModel.PeopleFollowJosn res = serializer.ReadObject(stream) as ClassDataModel.PeopleFollowJosn;
                // Only a "SUCCESS" reply whose button is still waiting in dictFollowInfo updates
                // the item; other replies leave the button disabled.
                if (res.data.follow == "SUCCESS" && dictFollowInfo.ContainsKey(addFollowId))
                {
                    dictFollowInfo[addFollowId].IsEnabled = true;
                    StarItem item = starItemList.SingleOrDefault(p => p.UserId == dictFollowInfo[addFollowId].Tag.ToString());
                    if (item == null)
                        return;

                    item.IsFollowed = true;

                    InitFollowBtn(true, item);
                    // Removing the entry frees the request id; without this, a later Add with a
                    // reused id would throw.
                    dictFollowInfo.Remove(addFollowId);
                }
            }
            else if (delFollowId == id)
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                ClassDataModel.PeopleFollowJosn res = serializer.ReadObject(stream) as ClassDataModel.PeopleFollowJosn;
                if (res.data.follow == "SUCCESS" && dictFollowInfo.ContainsKey(delFollowId))
                {
                    dictFollowInfo[delFollowId].IsEnabled = true;
                    StarItem item = starItemList.SingleOrDefault(p => p.UserId == dictFollowInfo[delFollowId].Tag.ToString());
                    if (item == null)
                        return;

                    item.IsFollowed = false;
                    InitFollowBtn(false, item);
                    dictFollowInfo.Remove(delFollowId);

                    MessageBox.Show(AppResource.DelFellowSuccess);
                }
            }
            // The bar is hidden after any reply that reaches this point, which allows the next
            // page request.
            bar.Visibility = Visibility.Collapsed;
        }

        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            // A failed follow request re-enables its button and drops it from dictFollowInfo so
            // the user can retry.
            if (addFollowId == id && dictFollowInfo.ContainsKey(id))
            {
                dictFollowInfo[id].IsEnabled = true;
                dictFollowInfo.Remove(id);
            }

            bar.Visibility = Visibility.Collapsed;
            return false;
        }

        #endregion

        /// <summary>
        /// 图片下载
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="id"></param>
        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            // The image id arrives as a string, while AddRequest returned an int, so it is
            // converted before matching.
            int imageId = Convert.ToInt32(id);
            // Checks the avatar id first, then hot place slots 1 to 3; the first item whose id
            // matches gets the bitmap, and an unmatched id is ignored.
            StarItem item = starItemList.SingleOrDefault(p => p.HeadImageId == imageId);
            if (item != null)
            {
                item.HeadImage = bmp;
            }
            else
            {
                StarItem item1 = starItemList.SingleOrDefault(p => p.HotPlaceId1 == imageId);
                if (item1 != null)
                    item1.HotPlaceImg1 = bmp;
                else
                {
                    StarItem item2 = starItemList.SingleOrDefault(p => p.HotPlaceId2 == imageId);
                    if (item2 != null)
                        item2.HotPlaceImg2 = bmp;
                    else
                    {
                        StarItem item3 = starItemList.SingleOrDefault(p => p.HotPlaceId3 == imageId);
                        if (item3 != null)
                            item3.HotPlaceImg3 = bmp;
                    }
                }
            }
        }
    }
}
