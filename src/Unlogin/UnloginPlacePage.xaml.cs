/*
 * Shows a place's details to a user who is not logged in. On the first navigation the page reads
 * the "id" query value and asks app.netWork for the detail, passing itself as the INetCallBack.
 * The reply arrives in ProgressCallBack, which checks the request id, deserializes the JSON into
 * PlaceDetailJosn, fills the text fields, and queues image downloads through app.netImg. Comment
 * avatars are requested with the page as the INetImgCallback, and ProgressImgCallback matches each
 * returned id to an item's HeadImageId. The two login buttons set the app's login flags and open
 * MainPage with different index values.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using syvinor.Ground;
using syvinor.Network;
using hello.Misc;
using syvinor.Misc;
using Microsoft.Phone.Shell;
using syvinor.PlaceDetail;


namespace syvinor.Unlogin
{
    public partial class UnloginPlacePage : PhoneApplicationPage, INetCallBack, INetImgCallback
    {

        /// <summary>
        /// Shared App instance that supplies the network and image loaders, the placeholder images
        /// and the login flags used below.
        /// </summary>
        private App app = Application.Current as App;
        private string pictureId;
        
        /// <summary>
        /// Id returned by GetPlaceDetailUnlogin. ProgressCallBack fills the page only for a reply
        /// with this id, so when Button_Click reissues the request, a reply to the earlier request
        /// is ignored.
        /// </summary>
        private int getPictrueDetailId;
        
        /// <summary>
        /// Bound to commentList. It is cleared and refilled on each matching reply, and
        /// ProgressImgCallback searches it to place avatar images.
        /// </summary>
        private ObservableCollection<PlaceDetailCommentItem> commentItems = new ObservableCollection<PlaceDetailCommentItem>();
        /// <summary>
        /// Stays null until the first reply is parsed, so OnNavigatedTo requests the detail only
        /// while nothing has loaded.
        /// </summary>
        private PlaceDetailJosn placeDetail;
        /// <summary>
        /// Becomes true at the end of the first successful OnNavigatedTo, so a later return to this
        /// page does not reread the query or request again.
        /// </summary>
        private bool isBack;
        
        
        private ProgressBar bar;

        public UnloginPlacePage()
        {
            InitializeComponent();
            this.isBack = false;
            
            Style style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            // Turns a missing PerformanceProgressBar resource into an InvalidOperationException in
            // the constructor.
            if (style == null) throw new InvalidOperationException("The style was not found.");
            this.bar = new ProgressBar { IsIndeterminate = true, Style = style };
            // The bar spins until ProgressCallBack finishes without an exception or the
            // OnNavigatedTo catch collapses it.
            LayoutRoot.Children.Add(bar);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            try
            {
                bar.IsIndeterminate = true;
                // A query string that lacks "id" makes the indexer throw, and the catch below
                // shows DataError. An empty id skips the request and leaves the bar spinning.
                if (!isBack && this.NavigationContext.QueryString.Count > 0)
                {
                    pictureId = this.NavigationContext.QueryString["id"].ToString();
                    if (pictureId.Length > 0 && placeDetail == null)
                    {
                        getPictrueDetailId = app.netWork.GetPlaceDetailUnlogin(pictureId, 30, 0, this);
                    }
                }
                // This is not reached after an exception, so isBack stays false and the next
                // navigation tries again.
                isBack = true;
            }
            catch (Exception)
            {
                bar.Visibility = Visibility.Collapsed;
                MessageBox.Show(AppResource.DataError);
            }
            
            base.OnNavigatedTo(e);
        }

        #region 通讯返回处理==========

        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                // A reply with any other id skips the filling step but still reaches the line that
                // hides the bar.
                if (getPictrueDetailId == id)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(PlaceDetailJosn));
                    placeDetail = (PlaceDetailJosn)ser.ReadObject(stream);
                    commentItems.Clear();
                    syvinor.PlaceDetail.PlaceDetailJosnDataPlaceData userPlaceData = placeDetail.data.placedata;
                    // The placeholder avatar is set before the download for HeadImg is queued.
                    HeadImg.Source = app.headPictrue;
                    app.netImg.AddRequest(userPlaceData.creator_thumbnail_url, HeadImg);
                    PersonName.Text = userPlaceData.display_name;
                    PictureTime.Text = userPlaceData.creation_datetime;
                    pictureTags.Text = AppResource.Tags + placeDetail.data.tag;
                    // The tag row is collapsed for a null or empty tag. With tag "" the label
                    // still holds the Tags prefix but is hidden.
                    if(string.IsNullOrEmpty(placeDetail.data.tag))
                    {
                        tagVisi.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        tagVisi.Visibility = Visibility.Visible;
                    }
                    // If locdesc is empty, the place text and icon keep their current state. A
                    // null locdesc throws here and ends in the catch.
                    if (userPlaceData.locdesc.Length > 0)
                    {
                        PicturePlace.Text = userPlaceData.locdesc;
                        PicturePlaceImage.Visibility = Visibility.Visible;
                    }
                    PictureName.Text = userPlaceData.name;
                    MainPicture.Source = app.mainPicture;

                    // Only the first picture's thumbnail is requested, and none is requested when
                    // picarray is empty.
                    if (userPlaceData.picarray.Count() > 0)
                        app.netImg.AddRequest(userPlaceData.picarray[0].thumbnail_url, MainPicture);

                    FromPhone.Text = userPlaceData.platform;
                    Comment.Text = AppResource.Comment;
                    // With comment_count 5 the label reads the Comment resource followed by "(5)".
                    // Forward and Praise follow the same pattern.
                    Comment.Text += ("(" + userPlaceData.comment_count + ")");
                    Comment.Visibility = Visibility.Visible;
                    Forward.Text = AppResource.Forward;
                    Forward.Text += ("(" + userPlaceData.forward_count + ")");
                    Forward.Visibility = Visibility.Visible;
                    Praise.Text = AppResource.Praise;
                    Praise.Text += ("(" + userPlaceData.good_count + ")");
                    Praise.Visibility = Visibility.Visible;

                    syvinor.Misc.ClassDataModel.PlaceDetailJosnDataCommentsArray[] comments = placeDetail.data.comments.commentarray;

                    // Shows the list when comments exist and the nocomment placeholder when none
                    // do. A null array throws in Count() and ends in the catch.
                    if (comments.Count() > 0)
                    {
                        commentList.Visibility = Visibility.Visible;
                        nocomment.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        commentList.Visibility = Visibility.Collapsed;
                        nocomment.Visibility = Visibility.Visible;
                    }

                    for (int i = 0; i < comments.Count(); i++)
                    {
                        PlaceDetailCommentItem commentItem = new PlaceDetailCommentItem();
                        commentItem.CommentUserName = comments[i].display_name;
                        commentItem.CommentTimes = comments[i].creation_datetime;
                        commentItem.Comment_Displayname = comments[i].comment;
                        commentItem.HeadImage = app.headPictrue;
                        // AddRequest is given the page rather than a control. Its returned int is
                        // stored so ProgressImgCallback can find this item when the image arrives.
                        commentItem.HeadImageId = app.netImg.AddRequest(comments[i].thumbnail_url, this);
                        commentItems.Add(commentItem);
                    }
                    commentList.ItemsSource = commentItems;
                }

                // Not reached after an exception, so the bar keeps spinning while the error is
                // shown.
                bar.Visibility = Visibility.Collapsed;
            }
            catch (Exception)
            {
                // The error message is queued on the page's Dispatcher instead of being shown
                // directly.
                this.Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }
        }

        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            // Always returns true, which under the interface's contract means the requester does
            // not report the error again. With null data the page shows nothing and stays where it
            // is.
            bool ret = true;

            if (data != null)
            {
                ret = true;
                MessageBox.Show(data.msg);
                // Goes back only when the back stack has a page.
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
            }
            return ret;
        }

        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            int imageId = int.Parse(id);
            for (int i = 0; i < commentItems.Count; i++)
            {
                if (imageId == commentItems[i].HeadImageId)
                {
                    commentItems[i].HeadImage = bmp;
                    // Only the first item with a matching HeadImageId is updated.
                    return;
                }
            }
        }
        #endregion

        private void Pivot_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int pivotIndex = PlaceDetailPrivot.SelectedIndex;
            switch (pivotIndex)
            {
                case 0:
                    
                    break;
                case 1:
                    break;

            }
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A top margin of -4 or more (for example 0) moves the panel up to -50. Any lower top,
            // such as -50, resets it to 0, so each tap toggles between the two positions.
            if (menuPanel.Margin.Top >= -4)
            {
                menuPanel.Margin = new Thickness(-12, -50, -12, 0);
            }
            else
            {
                menuPanel.Margin = new Thickness(-12, 0, -12, 0);
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bar.Visibility = Visibility.Visible;
            // Reissues the same request and overwrites getPictrueDetailId, so only the newest
            // reply fills the page.
            getPictrueDetailId = app.netWork.GetPlaceDetailUnlogin(pictureId, 30, 0, this);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Sets the login flags before navigating. Both buttons do the same except for the
            // index value in the query.
            app.isNeedLogin = true;
            app.isVerify = false;
            String uri = "/MainPage.xaml?index=0";
            // Navigates through the root frame rather than this page's NavigationService.
            PhoneApplicationFrame root = Application.Current.RootVisual as PhoneApplicationFrame;
            root.Navigate(new Uri(uri, UriKind.Relative));
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            app.isNeedLogin = true;
            app.isVerify = false;
            String uri = "/MainPage.xaml?index=1";
            PhoneApplicationFrame root = Application.Current.RootVisual as PhoneApplicationFrame;
            root.Navigate(new Uri(uri, UriKind.Relative));
        }
    }
}
