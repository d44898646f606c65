/*
 * Shows one place entry (picture, author, tags, location, audio and praise state) with a pageable
 * comment list, and acts on it. Loaded reads the "id" query value and asks app.netWork for the
 * detail, passing this page as the callback. ProgressCallBack works out which request a response
 * answers by comparing its id with the request ids stored in fields. A detail response is
 * deserialized into placeDetail, which drives BulidApplicationBar and InitializePlaceDetail.
 * Comment pages are merged into placeDetail and appended from commentOffset by
 * AddCommentDataToList, and avatar bitmaps arrive later through ProgressImgCallback. The progress
 * bar's visibility also serves as a busy flag that blocks overlapping comment requests.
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
using System.IO;
using System.IO.IsolatedStorage;

using syvinor.Network;
using System.Runtime.Serialization.Json;

using Coding4Fun.Phone.Controls;
using syvinor.Misc;
using syvinor.Misc.ClassDataModel;

using hello.Misc;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;

namespace syvinor.PlaceDetail
{
    public partial class PlaceDetailDefault : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        /// <summary>
        /// Shared application object; the page uses its netWork, netImg, login, media state and
        /// cached placeholder images.
        /// </summary>
        private App app = App.Current as App;

        /// <summary>
        /// Set from the "id" query value in Loaded and sent with every detail, comment, praise,
        /// delete, report and play request.
        /// </summary>
        private string pictureId;//图片ID
        /// <summary>
        /// First index in placeDetail.data.comments.commentarray that AddCommentDataToList still
        /// has to turn into list items. InitializePlaceDetail resets it to 0, and a merged comment
        /// page sets it to the old comment count.
        /// </summary>
        private int commentOffset;
        /// <summary>
        /// Request ids returned by app.netWork. ProgressCallBack tests them in the order detail,
        /// comment page, delete, report, and the first match wins.
        /// </summary>
        private int getPictrueDetailId;//获取图片详细ID
        private int getPlaceCommentId;//图片评论ID
        private int delPicRequestId;//删除图片ID
        private int reportRequestId;//举报图片ID

        /// <summary>
        /// Bound to commentList as ItemsSource. ProgressImgCallback swaps avatar images into these
        /// items in place, matching on HeadImageId.
        /// </summary>
        private ObservableCollection<PlaceDetailCommentItem> commentItems = new ObservableCollection<PlaceDetailCommentItem>();//评论数据列表

        /// <summary>
        /// Stays null until the first detail response is deserialized. Most handlers return early
        /// while it is null, so the page ignores taps until data arrives.
        /// </summary>
        private PlaceDetailJosn placeDetail = null;

        /// <summary>
        /// Besides showing progress, a visible bar tells BtnMore_Click and GetMoreComment that a
        /// request is running, so neither starts a second one.
        /// </summary>
        private ProgressBar bar;

        public PlaceDetailDefault()
        {
            // Must run before LayoutRoot is used below, because the XAML creates that element.
            InitializeComponent();
            this.BackKeyPress += new EventHandler<System.ComponentModel.CancelEventArgs>(PlaceDetailDefault_BackKeyPress);
            //bar
            Style barStyle = (Style)Application.Current.Resources["PerformanceProgressBar"];
            // The bar cannot be built without its style, so construction fails with
            // InvalidOperationException when the resource lookup gives null.
            if (barStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            // Indeterminate bar added as a child of LayoutRoot. ProgressCallBack and
            // ProgressCallBackFail hide it, and the request handlers show it again.
            bar = new ProgressBar()
            {
                IsIndeterminate = true,
                Style = barStyle
            };
            this.LayoutRoot.Children.Add(bar);

            // Loading logic runs on every Loaded event, including a return from a child page. The
            // placeDetail null check in the handler stops it refetching.
            this.Loaded += new RoutedEventHandler(PhoneApplicationPage_Loaded);
        }

        void PlaceDetailDefault_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Audio is stopped only when app.imgMedia exists and PlayMedia has a previous URI,
            // that is, after something has been played. Back navigation itself is never cancelled.
            if (app.imgMedia != null)
            {
                if (!string.IsNullOrEmpty(PlayMedia.previousUri))
                {
                    MediaPlayer.Stop();
                }
            }
        }

        /// <summary>
        /// 离开事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Hides the bar and stops any playing audio whenever the page is left, whether going
            // forward or back.
            bar.Visibility = Visibility.Collapsed;
            if (app.imgMedia != null)
            {
                if (!string.IsNullOrEmpty(PlayMedia.previousUri))
                {
                    MediaPlayer.Stop();
                }
            }
            
            // Loaded sets IsIndeterminate back to true, so the animation only runs while the page
            // is showing.
            bar.IsIndeterminate = false;//恢复保留默认设置
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// 页面加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {

            // Any exception from reading the query string or starting the request is caught and
            // ignored, and the page then shows no data.
            try
            {
                bar.IsIndeterminate = true;
                if (this.NavigationContext.QueryString.Count > 0)
                {
                    // The "id" value is read whenever there is at least one query value. That
                    // value becomes the key for every later request.
                    pictureId = this.NavigationContext.QueryString["id"].ToString();
                    if (pictureId.Length > 0)
                    {
                        // Only the first load fetches. Returning from a reply or profile page
                        // keeps the loaded data and the current comment list.
                        if (placeDetail == null)
                        {
                            // Asks for the detail together with the first
                            // ConstData.PLACEDETAIL_COMMENT_LIST_NUM comments at offset 0. The
                            // response arrives in ProgressCallBack under getPictrueDetailId.
                            getPictrueDetailId = app.netWork.GetPlaceDetail(pictureId, ConstData.PLACEDETAIL_COMMENT_LIST_NUM, 0, this);
                        }
                    }
                    // An optional "index" value picks the pivot page to open. For example, index=1
                    // opens the second pivot item, which the comment handlers treat as the comment
                    // list. Values that do not parse or are not below Items.Count are ignored.
                    if (this.NavigationContext.QueryString.Keys.Contains("index"))
                    {
                        int indexValue = 0;
                        if (int.TryParse(this.NavigationContext.QueryString["index"], out indexValue))
                        {
                            if (PlaceDetailPrivot.Items.Count > indexValue)
                            {
                                PlaceDetailPrivot.SelectedIndex = indexValue;
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// 建立shell
        /// </summary>
        public void BulidApplicationBar()
        {
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;

            // The page owner (placedata.user_id equal to the logged-in USER_ID) gets Delete and
            // Cancel in the two menu slots. Anyone else gets Report and Send private letter. Each
            // handler is removed before it is added, so calling this again after a refresh does
            // not attach the same handler twice.
            if (placeDetail.data.placedata.user_id == app.login.data.USER_ID)
            {
                (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = AppResource.Delete;
                (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Click -= new EventHandler(ApplicationbarMenuItemsDelete_Click);
                (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Click += new EventHandler(ApplicationbarMenuItemsDelete_Click);

                (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Text = AppResource.Cancel;
                (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Click -= new EventHandler(ApplicationbarMenuItemsCancel_Click);
                (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Click += new EventHandler(ApplicationbarMenuItemsCancel_Click);

            }
            else
            {
                (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = AppResource.Report;
                (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Click -= new EventHandler(ApplicationbarMenuItemsReport_Click);
                (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Click += new EventHandler(ApplicationbarMenuItemsReport_Click);

                (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Text = AppResource.SendPrivateLetter;
                (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Click -= new EventHandler(ApplicationbarMenuItemsSender_Click);
                (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Click += new EventHandler(ApplicationbarMenuItemsSender_Click);
            }



        }

        /// <summary>
        /// 获取更多按钮设置
        /// </summary>
        private void SetAddMoreVisible(bool isVisible)
        {
            // notesPanel is the "loading more" indicator. GetMoreComment shows it, and both
            // callback methods hide it.
            if (isVisible)
            {
                notesPanel.Visibility = Visibility.Visible;
            }
            else
            {
                notesPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ApplicationbarMenuItemsDelete_Click(object sender, EventArgs e)
        {
            // Deletion needs OK in a confirm box. The server's answer comes back in
            // ProgressCallBack under delPicRequestId.
            MessageBoxResult result = MessageBox.Show(AppResource.IsDeletePic, AppResource.TiShi, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                delPicRequestId = app.netWork.DelPlace(pictureId, this);
            }
        }

        /// <summary>
        /// 举报
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ApplicationbarMenuItemsReport_Click(object sender, EventArgs e)
        {
            // Sent without confirmation. The success message is shown when ProgressCallBack
            // matches reportRequestId.
            reportRequestId = app.netWork.ReportPlace(pictureId, this);
        }

        /// <summary>
        /// 发私信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ApplicationbarMenuItemsSender_Click(object sender, EventArgs e)
        {
            // Opens the private message page addressed to the entry's author.
            string input = "/Message/ReplyMessage.xaml?id=";
            input += placeDetail.data.placedata.user_id;
            NavigationService.Navigate(new Uri(input, UriKind.Relative));
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ApplicationbarMenuItemsCancel_Click(object sender, EventArgs e)
        {
            // Moving focus to the page is the whole of the Cancel action.
            this.Focus();
        }

        /// <summary>
        /// 网络数据处理
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="id"></param>
        public void ProgressCallBack(Stream stream, int id)
        {
            // Any failure while deserializing or updating the UI ends in a generic data error
            // message, posted through the Dispatcher.
            try
            {
                // Runs for every response, including praise and play requests that match none of
                // the branches below, so any reply ends the busy state.
                bar.Visibility = Visibility.Collapsed;
                SetAddMoreVisible(false);
                if (getPictrueDetailId == id)
                {

                    // Replaces placeDetail with the fresh detail. Building the app bar needs its
                    // user_id, and InitializePlaceDetail then rebuilds the whole view from it.
                    DataContractJsonSerializer serial = new DataContractJsonSerializer(typeof(PlaceDetailJosn));
                    placeDetail = (PlaceDetailJosn)serial.ReadObject(stream);

                    BulidApplicationBar();


                    InitializePlaceDetail();
                }
                else if (getPlaceCommentId == id)
                {

                    // A further page of comments. It is merged into placeDetail so that list
                    // indexes keep mapping onto commentarray.
                    DataContractJsonSerializer serial = new DataContractJsonSerializer(typeof(PlaceCommentJosn));
                    PlaceCommentJosn commentPage = (PlaceCommentJosn)serial.ReadObject(stream);

                    // Copied so that GetMoreComment knows when the server has no more pages.
                    placeDetail.data.comments.havenextpage = commentPage.data.havenextpage;
                    // Worked example: 10 loaded plus 10 received gives total 20. Old entries are
                    // copied to slots 0 to 9, commentOffset becomes 10, and the new page fills
                    // slots 10 to 19.
                    int total = commentPage.data.commentarray.Count() + placeDetail.data.comments.commentarray.Count();
                    PlaceDetailJosnDataCommentsArray[] array = new PlaceDetailJosnDataCommentsArray[total];
                    placeDetail.data.comments.commentarray.CopyTo(array, 0);
                    commentOffset = placeDetail.data.comments.commentarray.Count();
                    for (int i = commentOffset; i < array.Count(); i++)
                    {
                        array[i] = commentPage.data.commentarray[i - commentOffset];
                    }
                    placeDetail.data.comments.commentarray = array;

                    // Builds list items only for slots from commentOffset onward, so existing
                    // items stay in place.
                    AddCommentDataToList();
                }
                else if (delPicRequestId == id)
                {
                    // Sets the app-wide otherPersonisneedrefresh flag after a delete, then returns
                    // to the previous page when there is one.
                    app.otherPersonisneedrefresh = true;
                    MessageBox.Show(AppResource.DeletePicSuccess);
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }
                else if (reportRequestId == id)
                {
                    MessageBox.Show(AppResource.ReportPicSuccess);
                }
            }
            catch (Exception)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }
        }

        /// <summary>
        /// Always returns true. When the server sent error data, its message is shown and the page
        /// navigates back. With null data, only the loading indicators are hidden.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bool handled = true;
            bar.Visibility = Visibility.Collapsed;
            SetAddMoreVisible(false);
            if (data != null)
            {
                handled = true;
                MessageBox.Show(data.msg);
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            return handled;
        }


        /// <summary>
        /// 初始化图片详细
        /// </summary>
        public void InitializePlaceDetail()
        {
            // Without the detail or its data object there is nothing to show, so the view keeps
            // its current state.
            if (placeDetail == null)
            {
                return;
            }
            if (placeDetail.data == null)
            {
                return;
            }

            #region 主介绍
            // Only one author badge is shown, in the priority order organization, super star, then
            // VIP. Each flag must be exactly the string "true".
            if (placeDetail.data.placedata.is_organization == "true")
            {
                starImage_blue.Visibility = Visibility.Visible;
            }
            else if (placeDetail.data.placedata.is_super_star == "true")
            {
                starImage_yellow.Visibility = Visibility.Visible;
            }
            else if (placeDetail.data.placedata.is_tortabex_vip == "true")
            {
                starImage_red.Visibility = Visibility.Visible;
            }


            // A refresh starts over, so the list is cleared and the paging offset returns to 0
            // before comments are rebuilt.
            commentOffset = 0;
            commentItems.Clear();

            PlaceDetailJosnDataPlaceData placedata = placeDetail.data.placedata;

            // Shows the cached placeholder head image first. netImg then loads the author
            // thumbnail into HeadImg directly.
            HeadImg.Source = app.headPictrue;
            app.netImg.AddRequest(placedata.creator_thumbnail_url, HeadImg);
            PersonName.Text = placedata.display_name;

            PictureTime.Text = placedata.creation_datetime;

            #region 标签
            // Blank and whitespace-only tags are skipped, and kept tags are written as "#tag "
            // without trimming. For example, ["a", " ", "b"] gives "#a #b ". The effect type name,
            // when set, is added last in the same form.
            pictureTags.Text = string.Empty;
            for (int i = 0; i < placedata.target_tag_new.Count(); i++)
            {
                string tag = placedata.target_tag_new[i];
                if (!string.IsNullOrEmpty(tag))
                {
                    tag = tag.Trim();
                    if (!string.IsNullOrEmpty(tag))
                    {
                        pictureTags.Text += "#" + placedata.target_tag_new[i] + " ";
                    }
                }
            }
            if (!string.IsNullOrEmpty(placedata.target_effect_type_name))
            {
                pictureTags.Text += "#" + placedata.target_effect_type_name + " ";
            }

            // The tag row is hidden only when the tag array is empty and there is no effect type
            // name.
            if (placedata.target_tag_new.Count() <= 0 && string.IsNullOrEmpty(placedata.target_effect_type_name))
            {
                tagVisi.Visibility = Visibility.Collapsed;
            }
            else
            {
                tagVisi.Visibility = Visibility.Visible;
            }
            #endregion

            // The location text and its icon are set only for a non-empty locdesc. That same text
            // is what PicturePlace_MouseLeftButtonDown opens on the map.
            if (placedata.locdesc.Length > 0)
            {
                PicturePlace.Text = placedata.locdesc;
                PicturePlaceImage.Visibility = Visibility.Visible;
            }
            PictureName.Text = placedata.name;
            // Shows the cached main picture first, then loads the first picarray thumbnail into it
            // further down when there is one.
            MainPicture.Source = app.mainPicture;
            // An audio length of 0 or less hides the play button and play count. Otherwise the
            // button's Tag holds the audio reference that PlayMedia reads from the sender, and a
            // length of "5" shows as 5".
            if (Convert.ToInt32(placedata.audio_length) <= 0)
            {
                btnPlay.Visibility = Visibility.Collapsed;
                playCountPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnPlay.Visibility = Visibility.Visible;
                playCountPanel.Visibility = Visibility.Visible;
                btnPlay.Tag = placedata.audio;
                tbaudiolength.Text = placedata.audio_length + "\"";

                playCount.Text = placedata.play_count + AppResource.PlayTimes;
            }

            if (placedata.picarray.Count() > 0)
            {
                app.netImg.AddRequest(placedata.picarray[0].thumbnail_url, MainPicture);


            }

            FromPhone.Text = placedata.target_platform_new;

            ZanImage.Visibility = Visibility.Visible;
            playImage.Visibility = Visibility.Visible;
            Praise.Text = placedata.good_count + " " + AppResource.Praise;
            Praise.Visibility = Visibility.Visible;

            // Convert.ToBoolean parses "true" or "false" regardless of case. When true, the user
            // has already praised, so the praised icon (Yizan) is shown instead of Weizan.
            if (Convert.ToBoolean(placedata.comment_good))
            {
                Yizan.Visibility = Visibility.Visible;
                Weizan.Visibility = Visibility.Collapsed;
            }
            else
            {
                Weizan.Visibility = Visibility.Visible;
                Yizan.Visibility = Visibility.Collapsed;
            }

            BtnPanelGroup.Visibility = Visibility.Visible;
            #endregion
            #region 评论

            // The comment list shows when the first comment page has entries. Otherwise the "no
            // comment" placeholder shows.
            PlaceDetailJosnDataCommentsArray[] commentArray = placeDetail.data.comments.commentarray;
            if (commentArray.Count() > 0)
            {
                commentList.Visibility = Visibility.Visible;
                nocomment.Visibility = Visibility.Collapsed;
            }
            else
            {
                commentList.Visibility = Visibility.Collapsed;
                nocomment.Visibility = Visibility.Visible;
            }

            for (int i = 0; i < commentArray.Count(); i++)
            {
                var item = new PlaceDetailCommentItem();

                // All three badge flags are set on each item, using the same priority as the
                // author badge.
                if (commentArray[i].is_organization == "true")
                {
                    item.Star_blue = System.Windows.Visibility.Visible;
                    item.Star_yellow = System.Windows.Visibility.Collapsed;
                    item.Star_red = System.Windows.Visibility.Collapsed;
                }
                else if (commentArray[i].is_super_star == "true")
                {
                    item.Star_blue = System.Windows.Visibility.Collapsed;
                    item.Star_yellow = System.Windows.Visibility.Visible;
                    item.Star_red = System.Windows.Visibility.Collapsed;
                }
                else if (commentArray[i].is_tortabex_vip == "true")
                {
                    item.Star_blue = System.Windows.Visibility.Collapsed;
                    item.Star_yellow = System.Windows.Visibility.Collapsed;
                    item.Star_red = System.Windows.Visibility.Visible;
                }
                else
                {
                    item.Star_blue = System.Windows.Visibility.Collapsed;
                    item.Star_yellow = System.Windows.Visibility.Collapsed;
                    item.Star_red = System.Windows.Visibility.Collapsed;
                }
                item.CommentUserName = commentArray[i].display_name;
                item.CommentTimes = commentArray[i].creation_datetime;
                item.Comment_Displayname = commentArray[i].comment;

                item.HeadImage = app.headPictrue;
                // Each avatar request gets this page as its callback. The returned id is kept on
                // the item so that ProgressImgCallback can find it.
                item.HeadImageId = app.netImg.AddRequest(commentArray[i].thumbnail_url, this);
                if (string.IsNullOrEmpty(commentArray[i].audio))
                {
                    item.commentAudioVis = Visibility.Collapsed;
                }
                else
                {
                    // Only comments with audio are cut to 20 units, as counted by
                    // StringHelper.GetStringLen, with "... " added. Comments added later through
                    // AddCommentDataToList keep their full text.
                    if (StringHelper.GetStringLen(item.Comment_Displayname) > 20)
                    {
                        item.Comment_Displayname = StringHelper.GetSubString(item.Comment_Displayname, 20) + "... ";
                    }
                    item.commentAudioVis = Visibility.Visible;
                    item.commentAudio = commentArray[i].audio;
                    item.commentAudio_Length = commentArray[i].audio_length + "\"";

                }


                commentItems.Add(item);
            }

            // Assigned again on each rebuild. The list is the same collection, so it also picks up
            // the later appends.
            commentList.ItemsSource = commentItems;



            #endregion


        }

        /// <summary>
        /// 添加评论到列表
        /// </summary>
        public void AddCommentDataToList()
        {
            // Called only after a comment page has been merged into commentarray with
            // commentOffset set to the old count.
            if (placeDetail == null)
            {
                return;
            }
            PlaceDetailJosnDataCommentsArray[] commentArray = placeDetail.data.comments.commentarray;
            int total = commentArray.Count();
            // Only entries from commentOffset up to the end of the merged array become new items.
            // For example, with offset 10 and total 20, slots 10 to 19 are added.
            for (int i = commentOffset; i < total; i++)
            {
                var item = new PlaceDetailCommentItem();
                if (commentArray[i].is_organization == "true")
                {
                    item.Star_blue = System.Windows.Visibility.Visible;
                    item.Star_yellow = System.Windows.Visibility.Collapsed;
                    item.Star_red = System.Windows.Visibility.Collapsed;
                }
                else if (commentArray[i].is_super_star == "true")
                {
                    item.Star_blue = System.Windows.Visibility.Collapsed;
                    item.Star_yellow = System.Windows.Visibility.Visible;
                    item.Star_red = System.Windows.Visibility.Collapsed;
                }
                else if (commentArray[i].is_tortabex_vip == "true")
                {
                    item.Star_blue = System.Windows.Visibility.Collapsed;
                    item.Star_yellow = System.Windows.Visibility.Collapsed;
                    item.Star_red = System.Windows.Visibility.Visible;
                }
                else
                {
                    item.Star_blue = System.Windows.Visibility.Collapsed;
                    item.Star_yellow = System.Windows.Visibility.Collapsed;
                    item.Star_red = System.Windows.Visibility.Collapsed;
                }
                item.CommentUserName = commentArray[i].display_name;
                item.CommentTimes = commentArray[i].creation_datetime;
                item.Comment_Displayname = commentArray[i].comment;


                // Paged items take their placeholder avatar from a relative image path rather than
                // the cached app.headPictrue.
                item.HeadImage = new BitmapImage(new Uri("../Images/headPicture75.png", UriKind.Relative));
                item.HeadImageId = app.netImg.AddRequest(commentArray[i].thumbnail_url, this);
                if (string.IsNullOrEmpty(commentArray[i].audio))
                {
                    item.commentAudioVis = Visibility.Collapsed;
                }
                else
                {
                    item.commentAudioVis = Visibility.Visible;
                    item.commentAudio = commentArray[i].audio;
                    item.commentAudio_Length = commentArray[i].audio_length + "\"";

                }

                commentItems.Add(item);
            }

            commentList.ItemsSource = commentItems;
        }

        /// <summary>
        /// The image id comes back as a string and is parsed to match HeadImageId. The first
        /// matching comment item gets the bitmap. Ids with no match, such as a request whose target
        /// is a control, change nothing here.
        /// </summary>
        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            int imgId = int.Parse(id);
            for (int i = 0; i < commentItems.Count; i++)
            {
                if (imgId == commentItems[i].HeadImageId)
                {
                    commentItems[i].HeadImage = bmp;
                    break;
                }
            }
        }

        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Neither pivot page runs any code when it is selected.
            int index = PlaceDetailPrivot.SelectedIndex;
            switch (index)
            {
                case 0:
                    break;
                case 1:
                    break;
                    
            }
        }
        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = 0;
            index = commentList.SelectedIndex;
            // After a comment is tapped, the selection is cleared at once so that the same comment
            // can raise the event again.
            if (placeDetail == null || index < 0)
            {
                return;
            }
            commentList.SelectedIndex = -1;
        }

        /// <summary>
        /// 查看评论人
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationBarIconPersonPage_Click(object sender, EventArgs e)
        {
            // Acts only on pivot page 1 with a comment selected. The selected index maps straight
            // onto commentarray because items are built in array order.
            if (placeDetail == null)
            {
                return;
            }
            if (true)
            {
                int selIndex = PlaceDetailPrivot.SelectedIndex;
                string input = "/Person/OtherPersonPage.xaml?id=";
                int listIndex = 0;
                switch (selIndex)
                {
                    case 1:
                        listIndex = commentList.SelectedIndex;
                        if (listIndex < 0)
                        {
                            return;
                        }
                        input += placeDetail.data.comments.commentarray[listIndex].user_id;
                        break;
                    default:
                        return;
                }
                var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                // Navigation goes through the root frame and passes the comment author's user_id
                // as the profile id.
                rootFrame.Navigate(new Uri(input, UriKind.Relative));
            }
        }

        /// <summary>
        /// 回复评论
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationBarIconReply_Click(object sender, EventArgs e)
        {
            // Replying to a selected comment passes the place id, the comment author's id as
            // reply_uid, and the URI-escaped original text as old_comment.
            if (placeDetail == null)
            {
                return;
            }
            if (true)
            {
                int selIndex = PlaceDetailPrivot.SelectedIndex;
                string input = "/Message/ReplyComment.xaml?id=";
                int listIndex = 0;
                switch (selIndex)
                {
                    case 1:
                        listIndex = commentList.SelectedIndex;
                        if (listIndex < 0)
                        {
                            return;
                        }
                        var commentData = placeDetail.data.comments.commentarray[listIndex];
                        input += placeDetail.data.placedata.id;
                        input += "&reply_uid=" + commentData.user_id;
                        input += "&old_comment=" + Uri.EscapeDataString(commentData.comment);
                        break;
                    default:
                        return;
                }
                var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                rootFrame.Navigate(new Uri(input, UriKind.Relative));
            }
        }
        /// <summary>
        /// Starts a new top-level comment. reply_uid and old_comment are both sent as 0, and the
        /// switch has only a default case, so the pivot page does not matter.
        /// </summary>
        private void ApplicationBarIconComment_Click(object sender, EventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            if (true)
            {
                int selIndex = PlaceDetailPrivot.SelectedIndex;
                string input = "/Message/ReplyComment.xaml?id=";
                switch (selIndex)
                {
                    default:
                        input += pictureId;
                        input += "&reply_uid=" + 0;
                        input += "&old_comment=" + 0;
                        break;
                }
                var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                rootFrame.Navigate(new Uri(input, UriKind.Relative));
            }

        }
        /// <summary>
        /// Opens the forward page for this entry. As in the other toolbar handlers, only the
        /// default case exists.
        /// </summary>
        private void ApplicationBarIconForward_Click(object sender, EventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            if (true)
            {
                int selIndex = PlaceDetailPrivot.SelectedIndex;
                string input = "/Message/ForwardPage.xaml?id=";
                switch (selIndex)
                {
                    default:
                        input += pictureId;
                        break;
                }
                var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                rootFrame.Navigate(new Uri(input, UriKind.Relative));
            }

        }

        /// <summary>
        /// Praising from the toolbar only works once. The count is raised locally as soon as the
        /// request is sent, without waiting for the server, so "12" becomes "13". int.Parse throws
        /// on a count that is not numeric.
        /// </summary>
        private void ApplicationBarIconPraise_Click(object sender, EventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            if (placeDetail.data.placedata.comment_good == "false")
            {
                app.netWork.AddPraiseRequest(pictureId, this);
                int goodCount = int.Parse(placeDetail.data.placedata.good_count);
                ++goodCount;
                placeDetail.data.placedata.good_count = goodCount.ToString();
                placeDetail.data.placedata.comment_good = "true";
                Praise.Text = placeDetail.data.placedata.good_count + " " + AppResource.Praise;
                Yizan.Visibility = Visibility.Visible;
                Weizan.Visibility = Visibility.Collapsed;
            }
            else
            {
                MessageBox.Show(AppResource.YouhavePraisedthepicture);
            }
        }

        /// <summary>
        /// Same behaviour as ApplicationBarIconComment_Click, used by the in-page button.
        /// </summary>
        private void CommentBtn_Click(object sender, RoutedEventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            if (true)
            {
                int selIndex = PlaceDetailPrivot.SelectedIndex;
                string input = "/Message/ReplyComment.xaml?id=";
                switch (selIndex)
                {
                    default:
                        input += pictureId;
                        input += "&reply_uid=" + 0;
                        input += "&old_comment=" + 0;
                        break;
                }
                var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                rootFrame.Navigate(new Uri(input, UriKind.Relative));
            }

        }
        /// <summary>
        /// Same behaviour as ApplicationBarIconForward_Click, used by the in-page button.
        /// </summary>
        private void ForwardBtn_Click(object sender, RoutedEventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            if (true)
            {
                int selIndex = PlaceDetailPrivot.SelectedIndex;
                string input = "/Message/ForwardPage.xaml?id=";
                switch (selIndex)
                {
                    default:
                        input += pictureId;
                        break;
                }
                var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                rootFrame.Navigate(new Uri(input, UriKind.Relative));
            }

        }

        /// <summary>
        /// Unlike the toolbar and double-tap paths, this button toggles. The same AddPraiseRequest
        /// is sent both ways, and the local count goes up or down by one, for example "13" back to
        /// "12".
        /// </summary>
        private void PraiseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            int goodCount;
            if (placeDetail.data.placedata.comment_good == "false")
            {
                app.netWork.AddPraiseRequest(pictureId, this);
                goodCount = int.Parse(placeDetail.data.placedata.good_count);
                ++goodCount;
                placeDetail.data.placedata.good_count = goodCount.ToString();
                placeDetail.data.placedata.comment_good = "true";
                Praise.Text = placeDetail.data.placedata.good_count + " " + AppResource.Praise;
                Yizan.Visibility = Visibility.Visible;
                Weizan.Visibility = Visibility.Collapsed;
            }
            else
            {
                //取消赞
                app.netWork.AddPraiseRequest(pictureId, this);
                goodCount = int.Parse(placeDetail.data.placedata.good_count);
                --goodCount;
                placeDetail.data.placedata.good_count = goodCount.ToString();
                placeDetail.data.placedata.comment_good = "false";
                Praise.Text = placeDetail.data.placedata.good_count + " " + AppResource.Praise;
                Weizan.Visibility = Visibility.Visible;
                Yizan.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Saves the first picture's thumbnail under the author's display name. With no pictures
        /// the result is SaveFailNotExists, and every failure shows the same message.
        /// </summary>
        private void SavePhotoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            SavePhotoEnum result = placeDetail.data.placedata.picarray.Count() > 0 ? NetDownLoadImg.SavePhotoToPhone(placeDetail.data.placedata.picarray[0].thumbnail_url, placeDetail.data.placedata.display_name) : SavePhotoEnum.SaveFailNotExists;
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
        }
        /// <summary>
        /// Touching the author's head image opens the author's profile page.
        /// </summary>
        private void HeadImg_MouseEnter(object sender, MouseEventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            string input = "/Person/OtherPersonPage.xaml?id=";
            input += placeDetail.data.placedata.user_id;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(input, UriKind.Relative));

        }

        /// <summary>
        /// Opens the map page with the entry's latitude and longitude as query values.
        /// </summary>
        private void PicturePlace_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            string input = "/Map/BingMap.xaml?lat=";
            input += placeDetail.data.placedata.latitude;
            input += "&lon=" + placeDetail.data.placedata.longitude;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(input, UriKind.Relative));

        }

        /// <summary>
        /// Finds the comment row by walking up the visual tree from the tapped button. Here the row
        /// is the fifth ancestor (the parent of p4), so this depth must match the item template.
        /// IndexFromContainer then gives the row's position in commentarray.
        /// </summary>
        private void HeadImageBtn_Click(object sender, RoutedEventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            Button button = sender as Button;
            var p1 = VisualTreeHelper.GetParent(button);
            var p2 = VisualTreeHelper.GetParent(p1);
            var p3 = VisualTreeHelper.GetParent(p2);
            var p4 = VisualTreeHelper.GetParent(p3);
            var p5 = VisualTreeHelper.GetParent(p4);
            var p6 = VisualTreeHelper.GetParent(p5);


            var listItem = VisualTreeHelper.GetParent(p4) as ListBoxItem;


            int index = commentList.ItemContainerGenerator.IndexFromContainer(listItem);

            string input = "/Person/OtherPersonPage.xaml?id=";
            input += placeDetail.data.comments.commentarray[index].user_id;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(input, UriKind.Relative));
        }

        /// <summary>
        /// The reply button sits deeper in the item template, so its ListBoxItem is the seventh
        /// ancestor (the parent of p6). An index outside commentarray, including -1 when no
        /// container matches, stops the handler.
        /// </summary>
        private void btnReplyContacts_Click(object sender, RoutedEventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            Button button = sender as Button;
            var p1 = VisualTreeHelper.GetParent(button);
            var p2 = VisualTreeHelper.GetParent(p1);
            var p3 = VisualTreeHelper.GetParent(p2);
            var p4 = VisualTreeHelper.GetParent(p3);
            var p5 = VisualTreeHelper.GetParent(p4);
            var p6 = VisualTreeHelper.GetParent(p5);

            var listItem = VisualTreeHelper.GetParent(p6) as ListBoxItem;


            int index = commentList.ItemContainerGenerator.IndexFromContainer(listItem);
            if ((index < 0) || (index >= placeDetail.data.comments.commentarray.Count()))
            {
                return;
            }
            string input = "/Message/ReplyComment.xaml?id=";
            var commentData = placeDetail.data.comments.commentarray[index];
            input += placeDetail.data.placedata.id;
            input += "&reply_uid=" + commentData.user_id;
            input += "&old_comment=" + Uri.EscapeDataString(commentData.comment);
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(input, UriKind.Relative));
        }

        /// <summary>
        /// Loads the next comment page starting after the comments already held. With 20 loaded,
        /// for example, the request asks from offset 20. The busy check stops a second request, but
        /// havenextpage is not checked here.
        /// </summary>
        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            if (placeDetail == null)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            int offset = placeDetail.data.comments.commentarray.Count();
            getPlaceCommentId = app.netWork.GetPlaceComment(ConstData.PLACEDETAIL_COMMENT_LIST_NUM, offset, pictureId, this);
        }

        /// <summary>
        /// Refresh stops audio and asks for the full detail again at comment offset 0. The response
        /// then rebuilds the view and clears the list through InitializePlaceDetail.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            bar.Visibility = Visibility.Visible;
            if (app.imgMedia != null)
            {
                if (!string.IsNullOrEmpty(PlayMedia.previousUri))
                {
                    MediaPlayer.Stop();
                }
            }

            getPictrueDetailId = app.netWork.GetPlaceDetail(pictureId, ConstData.PLACEDETAIL_COMMENT_LIST_NUM, 0, this);
        }


        /// <summary>
        /// Checks only once scrolling has stopped. A bar is at the end when value minus maximum is
        /// at least -1. For example, maximum 800 and value 799.5 gives -0.5, so more comments are
        /// fetched. A value of 0 is ignored, so a list that has not scrolled does not trigger a
        /// load.
        /// </summary>
        private void commentList_ScrollingStateChanged(object sender, LazyListBox.ScrollingStateChangedEventArgs e)
        {
            LazyListBox.LazyListBox list = sender as LazyListBox.LazyListBox;
            if (list != null && list.IsScrolling == false)
            {
                List<ScrollBar> scrollbars = ConstData.GetVisualChildCollection<ScrollBar>(list);
                foreach (ScrollBar scrollBar in scrollbars)
                {
                    object val = scrollBar.GetValue(RangeBase.ValueProperty);
                    object max = scrollBar.GetValue(RangeBase.MaximumProperty);
                    if (val != null && max != null)
                    {
                        double currentValue = (double)val;
                        double maxValue = (double)max;
                        if (currentValue != 0)
                        {
                            double offsetFromEnd = currentValue - maxValue;
                            if (offsetFromEnd >= -1)
                            {
                                GetMoreComment();
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Paging stops while a request runs, before data exists, and when the server reported
        /// havenextpage as "false".
        /// </summary>
        public void GetMoreComment()
        {
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            if (placeDetail == null)
            {
                return;
            }
            int commentCount = placeDetail.data.comments.commentarray.Count();
            // After the first load the offset is 0, below any non-zero count, so paging can go on.
            // A merged page with no entries leaves offset equal to count and stops further
            // requests.
            if (commentOffset < commentCount)
            {
                if (placeDetail.data.comments.havenextpage == "false")
                {
                    return;
                }
                bar.Visibility = Visibility.Visible;
                SetAddMoreVisible(true);
                getPlaceCommentId = app.netWork.GetPlaceComment(ConstData.PLACEDETAIL_COMMENT_LIST_NUM, commentCount, pictureId, this);
            }
        }

        /// <summary>
        /// 双击赞
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainPicture_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (placeDetail == null)
            {
                return;
            }
            // The animation plays on every double tap, but the praise is sent and counted only
            // when the entry is not yet praised.
            Animation1.Begin();
            if (placeDetail.data.placedata.comment_good == "false")
            {
                app.netWork.AddPraiseRequest(pictureId, this);
                int goodCount = int.Parse(placeDetail.data.placedata.good_count);
                ++goodCount;
                placeDetail.data.placedata.good_count = goodCount.ToString();
                placeDetail.data.placedata.comment_good = "true";
                Praise.Text = placeDetail.data.placedata.good_count + " " + AppResource.Praise;
                Yizan.Visibility = Visibility.Visible;
                Weizan.Visibility = Visibility.Collapsed;
            }
        }

        private void PictureName_LinkClicked(object sender, RoutedEventArgs e)
        {
            bar.Visibility = Visibility.Visible;
            Hyperlink hyperlink = (Hyperlink)sender;
            Run run = (Run)hyperlink.Inlines[0];
            if (run.Text.IndexOf('@') == 0)
            {
                //跳转到人
                string userName = run.Text.Substring(1, run.Text.Length - 1);
                string input = "/Person/OtherPersonPage.xaml?username=" + userName;
                this.NavigationService.Navigate(new Uri(input, UriKind.Relative));
            }
            else
            {
                //跳转到网站
                WebBrowserTask browser = new WebBrowserTask();
                try
                {
                    browser.Uri = new Uri(run.Text);
                    browser.Show();
                }
                catch (Exception)
                {
                    MessageBox.Show(AppResource.UnvalidLink);
                    bar.Visibility = Visibility.Collapsed;
                }

            }
        }

        /// <summary>
        /// Starts the entry audio under the "image" key. A play report is sent only when
        /// PlayMedia.isPrevious is false after that call. The local count goes up once for each
        /// loaded detail, guarded by is_play, for example "7" becomes "8".
        /// </summary>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            PlayMedia.PlayMediaAudio("image",sender);
            if (PlayMedia.isPrevious == false)
            {
                app.netWork.V2_Place_Play(app.login.data.USER_ID, pictureId, this);
            }
            if (placeDetail.data.placedata.is_play == "false")
            {
                int playTimes = int.Parse(placeDetail.data.placedata.play_count);
                ++playTimes;
                placeDetail.data.placedata.play_count = playTimes.ToString();
                playCount.Text = placeDetail.data.placedata.play_count + AppResource.PlayTimes;
                placeDetail.data.placedata.is_play = "true";
            }
        }

        /// <summary>
        /// Only plays the audio referenced by the sender. It sends no play report and does not
        /// change any count.
        /// </summary>
        private void btnPlay_Click2(object sender, RoutedEventArgs e)
        {
            PlayMedia.PlayMediaAudio("image",sender);
        }
    }
}
