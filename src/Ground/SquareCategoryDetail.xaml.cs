/*
 * Shows the places of one life category as a grid of thumbnails, paged through a server cursor. On
 * load, query-string parameters pick the category and a details request is sent. ProgressCallBack
 * accepts only the reply to the latest request id, merges it into the cached data and hands the
 * new items to InitializePhotoList, which builds Image controls and queues their downloads.
 * ProgressImgCallback then swaps each placeholder for its downloaded bitmap. The isRefresh flag,
 * set before each request, decides whether the arriving page replaces or extends the grid, and
 * since_id carries the paging position between requests.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using syvinor.Network;
using syvinor.Misc;

namespace syvinor.Ground
{
    public partial class SquareCategoryDetail : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        /// <summary>
        /// Indeterminate progress bar added to the layout in code; while it is visible a request is
        /// pending, and the load-more handler checks that.
        /// </summary>
        private ProgressBar bar;
        private string updateTime = string.Empty;
        private string place_id = string.Empty;
        private string since_id = string.Empty;
        /// <summary>
        /// Number returned by the latest details request; replies carrying any other number are
        /// ignored.
        /// </summary>
        private int detailsRequestId;
        /// <summary>
        /// Accumulated reply data: after each page its list holds every item received since the
        /// last refresh. A non-null value also stops the query string from being read again.
        /// </summary>
        private CategoryJson cateJson;
        private App app = Application.Current as App;
        private ObservableCollection<PhotoItem> photoList = new ObservableCollection<PhotoItem>();

        /// <summary>
        /// True makes the next arriving page clear the grid first; false appends it.
        /// </summary>
        private bool isRefresh = true;
        private string type = string.Empty;
        private string sub_type = string.Empty;
        private string category_ext = string.Empty;    //为1时，表明该生活类型适合做地图展示，后台会生成地图图片 


        public SquareCategoryDetail()
        {
            InitializeComponent();

            // The style must exist in the application resources, otherwise construction fails at
            // once.
            Style style = Application.Current.Resources["PerformanceProgressBar"] as Style;
            if (style == null)
                throw new InvalidOperationException("The style was not found.");

            bar = new ProgressBar() { IsIndeterminate = true, Style = style };
            LayoutRoot.Children.Add(bar);

            BulidApplicationBar();
        }
        private void PhoneApplicationPage_Loaded_1(object sender, RoutedEventArgs e)
        {
            getQueryString();
        }

        private void getQueryString()
        {
            try
            {
                // Runs only while no data has arrived, so coming back to the page does not refetch
                // or reset the grid.
                if (cateJson == null)
                {
                    if (NavigationContext.QueryString.Keys.Contains("Type") && !string.IsNullOrEmpty(NavigationContext.QueryString["Type"]))
                    {
                        type = NavigationContext.QueryString["Type"];
                        sub_type = NavigationContext.QueryString.Keys.Contains("sub_type") ? NavigationContext.QueryString["sub_type"] : "";
                        // Read without a key check, so a missing category_ext throws and lands in
                        // the catch below, which hides the bar and shows the data error.
                        category_ext = NavigationContext.QueryString["category_ext"];


                        PivotItem item = pvMain.Items[0] as PivotItem;
                        item.Header = NavigationContext.QueryString.Keys.Contains("title") ? NavigationContext.QueryString["title"] : "生活";

                        isRefresh = true;
                        // Map-capable categories send the device latitude, the longitude and a
                        // "true" flag; other categories send empty strings for all three.
                        if (category_ext == "1")
                        {
                            detailsRequestId = app.netWork.V2_Place_CustomizedsquareDetail(20, since_id, type, sub_type, app.lat.ToString(), app.lon.ToString(), "true", this);
                        }
                        else
                        {
                            detailsRequestId = app.netWork.V2_Place_CustomizedsquareDetail(20, since_id, type, sub_type, "", "", "", this);
                        }
                    }
                    else
                    {
                        // Without a category type there is nothing to show, so the page goes back.
                        this.NavigationService.GoBack();
                    }

                }
            }
            catch
            {
                bar.Visibility = Visibility.Collapsed;
                MessageBox.Show(AppResource.DataError);
            }
        }


        private void InitializePhotoList(CategoryJsonData data)
        {
            InitializePhotoList(data, false);
        }
        private void InitializePhotoList(CategoryJsonData data, bool isFromUp)
        {
            try
            {
                if (data == null || data.list == null) return;

                // First load and refresh start from an empty grid; load-more keeps the existing
                // tiles.
                if (isRefresh)
                {
                    photoList.Clear();
                    wrapPanel.Children.Clear();
                }

                // The map panel appears only for map-capable categories with at least one item;
                // with an empty list the no-location text is shown instead.
                if (category_ext == "1")
                {
                    if (data.list.Count() > 0)
                    {
                        spMap.Visibility = System.Windows.Visibility.Visible;
                        txbNolocation.Visibility = System.Windows.Visibility.Collapsed;

                        txtMapDesc.Text = data.mapPoint.locdesc;
                        imgMap.Source = new BitmapImage(new Uri(data.mapPoint.mapUrl, UriKind.Absolute));
                    }
                    else
                    {
                        spMap.Visibility = System.Windows.Visibility.Collapsed;
                        txbNolocation.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    spMap.Visibility = System.Windows.Visibility.Collapsed;
                }

                int count = 0;
                int end = photoList.Count;
                foreach (CategoryJsonDataList item in data.list)
                {
                    PhotoItem photoItem = new PhotoItem();
                    photoItem.id = item.id;
                    // Items without a thumbnail URL keep thumbnailId 0 and only ever show the
                    // placeholder.
                    if (!string.IsNullOrEmpty(item.s_thumbnail_url))
                    {
                        photoItem.thumbnailId = app.netImgSquareSmall.AddRequest(item.s_thumbnail_url, this);
                    }

                    // The Tag carries the place id that the tap handler puts into the navigation
                    // URI.
                    photoItem.thumbnailImg = new Image() { Margin = new Thickness(5, 5, 5, 5), Width = 100, Height = 100 };
                    photoItem.thumbnailImg.Source = app.placefilled100;
                    photoItem.thumbnailImg.Tag = item.id;
                    photoItem.thumbnailImg.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(thumbnailImg_Tap);
                    // 插入列表控件
                    if (isFromUp)
                    {
                        // With isFromUp, count places the items at the front in the order
                        // received: three items go to indexes 0, 1 and 2, ahead of the existing
                        // tiles. Otherwise they are appended.
                        wrapPanel.Children.Insert(count, photoItem.thumbnailImg);
                        photoList.Insert(count, photoItem);
                    }
                    else
                    {
                        wrapPanel.Children.Add(photoItem.thumbnailImg);
                        photoList.Add(photoItem);
                    }
                    count++;
                }

            }
            catch { }
        }

        void thumbnailImg_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Tapping does nothing unless the user is logged in.
            if (!app.JudgeIsLogined()) return;

            Image img = (Image)sender;
            if (img == null) return;
            //进入地风云，该地点的详细和评价
            string openPage = "/PlaceDetail/PlaceDetailDefault.xaml?id=";               
            // The Tag set when the tile was built becomes the id parameter; a Tag of 123 opens
            // PlaceDetailDefault.xaml?id=123.
            openPage = openPage + img.Tag;
            Microsoft.Phone.Controls.PhoneApplicationFrame frame = App.Current.RootVisual as Microsoft.Phone.Controls.PhoneApplicationFrame;
            frame.Navigate(new Uri(openPage, UriKind.Relative));
        }

        /// 加载更多按钮
        private void BtnPictureMore_Click(object sender, RoutedEventArgs e)
        {
            // A visible bar means a request is pending, so a second tap is ignored; a loaded list
            // must also exist to extend.
            if (bar.Visibility == Visibility.Visible) return;
            if (cateJson == null || cateJson.data == null || cateJson.data.list == null) return;

            Button btn = sender as Button;
            if (btn != null) btn.Content = AppResource.Reloading;
            bar.Visibility = Visibility.Visible;

            // Tells the reply handler to append rather than replace. since_id still holds the
            // cursor from the last reply, so the server returns the next page.
            isRefresh = false;

            if (category_ext == "1")
            {
                detailsRequestId = app.netWork.V2_Place_CustomizedsquareDetail(20, since_id, type, sub_type, app.lat.ToString(), app.lon.ToString(), "true", this);
            }
            else
            {
                detailsRequestId = app.netWork.V2_Place_CustomizedsquareDetail(20, since_id, type, sub_type, "", "", "", this);
            }
        }



        /// 按分类返回的地风云详解
        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                // A reply to an older request is dropped, so only the latest request updates the
                // page.
                if (detailsRequestId == id)
                {
                    DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(CategoryJson));
                    CategoryJson reply = (CategoryJson)json.ReadObject(stream);

                    this.updateTime = reply.data.update_time;

                    // 准备数组
                    int oldCount = cateJson == null ? 0 : (isRefresh ? 0 : (cateJson.data != null && cateJson.data.list != null ? cateJson.data.list.Count() : 0));
                    // oldCount is zero on first load or refresh, so the cache restarts. When
                    // loading more with 20 cached items and 20 new ones, the array holds 40, with
                    // the old items first.
                    CategoryJsonDataList[] mergedList = new CategoryJsonDataList[oldCount + reply.data.list.Count()];
                    // 插入旧数据
                    int index = 0;
                    if (!isRefresh && cateJson.data != null && cateJson.data.list != null)
                    {
                        foreach (var listItem in cateJson.data.list)
                        {
                            mergedList[index++] = listItem;
                        }
                    }

                    foreach (CategoryJsonDataList listItem in reply.data.list)
                    {
                        mergedList[index++] = listItem;
                    }

                    // Order matters here: InitializePhotoList must see reply.data while its list
                    // still holds only the new page, so the grid gets just those items. Only
                    // afterwards is the list replaced by the merged array.
                    cateJson = reply;

                    InitializePhotoList(reply.data);

                    cateJson.data.list = mergedList;
                    since_id = reply.data.since_id;


                    BtnPictureMore.Content = AppResource.LoadMore;
                    // The server sends this flag as text; only the exact string "false" hides the
                    // load-more button.
                    if (reply.data.havenextpage == "false")
                    {
                        BtnPictureMore.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        BtnPictureMore.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                // With a debugger attached the stack trace is shown first; the user-facing error
                // is queued on the dispatcher.
                if (Debugger.IsAttached)
                {
                    MessageBox.Show(ex.StackTrace);
                }
                this.Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }
            // Runs after success and failure alike.
            bar.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Network failure path: hides the bar, restores the button text and always returns true.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            BtnPictureMore.Content = AppResource.LoadMore;
            return true;
        }

        /// 图片下载回调函数
        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            // The string id is the number AddRequest returned, and every item waiting on that
            // number gets the bitmap. A non-numeric id makes int.Parse throw.
            int imageId = int.Parse(id);
            var photoItems = from p in photoList where p.thumbnailId == imageId select p;

            if (photoItems.Count() > 0)
                foreach (PhotoItem photoItem in photoItems)
                {
                    int index = photoList.IndexOf(photoItem);
                    photoItem.thumbnailImg.Source = bmp;
                }
        }

        #region 应用程序栏
        /// <summary>
        /// Sets the label of the first application-bar button, which must already exist in the page
        /// markup.
        /// </summary>
        public void BulidApplicationBar()
        {
            (base.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;
        }

        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            isRefresh = true;
            // Clearing the cursor makes the request fetch the first page; isRefresh makes the
            // reply replace both the grid and the cached list.
            since_id = string.Empty;
            bar.Visibility = Visibility.Visible;

            if (category_ext == "1")
            {
                detailsRequestId = app.netWork.V2_Place_CustomizedsquareDetail(20, since_id, type, sub_type, app.lat.ToString(), app.lon.ToString(), "true", this);
            }
            else
            {
                detailsRequestId = app.netWork.V2_Place_CustomizedsquareDetail(20, since_id, type, sub_type, "", "", "", this);
            }
        }
        #endregion
    }

    /// <summary>
    /// Shape of the details reply read by DataContractJsonSerializer; the field names must match
    /// the JSON keys.
    /// </summary>
    public class CategoryJson
    {
        public string rsp;
        public CategoryJsonData data;
    }
    public class CategoryJsonData
    {
        public string havenextpage;
        public string total;
        /// <summary>
        /// Cursor sent back on the next request to get the following page.
        /// </summary>
        public string since_id;
        public string update_time;
        public CategoryJsonDataList[] list;
        public CagegoryJsonDataMap mapPoint;

    }
    public class CategoryJsonDataList
    {
        public string id;
        public string s_thumbnail_url;
    }

    public class CagegoryJsonDataMap  //生活ext=1之后，地图的相关信息
    {
        public string mapUrl;
        public string locdesc;
    }
}
