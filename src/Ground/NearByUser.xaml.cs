/*
 * Shows nearby users in pages of 20. GetPageInfo asks app.netWork for the current page, and
 * ProgressCallBack parses the JSON reply into dictResInfo, keyed by the page that was requested.
 * InitializeList then rebuilds the bound itemList from that cached page and updates the app bar
 * buttons. The back and next buttons show a cached page when one exists and otherwise request it,
 * while the progress bar's visibility acts as a busy flag. Head images arrive later through
 * ProgressImgCallback and are matched to rows by image id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using syvinor.Controls;
using syvinor.Misc;
using syvinor.Network;

namespace syvinor.Ground
{
    public partial class NearByUser : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        
        private App app = Application.Current as App;
        private ObservableCollection<NearbyUserItem> itemList = new ObservableCollection<NearbyUserItem>();
        private ProgressBar bar = null;
        /// <summary>
        /// Id of the latest list request; a reply whose id differs is ignored.
        /// </summary>
        private int requestId = 0;
        /// <summary>
        /// Parsed pages keyed by 1-based page index, so revisiting a page needs no network call.
        /// </summary>
        private Dictionary<int, ResJsonInfo<ResStarDataInfo>> dictResInfo = new Dictionary<int, ResJsonInfo<ResStarDataInfo>>();
        private int pageIndex = 1;
        /// <summary>
        /// Page the pending request was made for, captured when the request is sent, so the reply
        /// is stored under that page even if pageIndex has changed since.
        /// </summary>
        private int requestPageIndex = 1;//请求的页
        /// <summary>
        /// Passed to GetNearByUser as the search radius argument.
        /// </summary>
        private int distance = 5;


        /// <summary>
        /// Set on the first Loaded. Loaded fires again when the user navigates back to this page,
        /// and this flag keeps that from refetching and resetting the list.
        /// </summary>
        private bool isBack = false;
        //初始化数据
        public NearByUser()
        {
            InitializeComponent();
            // The constructor throws if the app resources lack this progress bar style.
            Style style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (null == style)
            {
                throw new InvalidOperationException("The style was not found.");
            }

            bar = new ProgressBar()
            {
                IsIndeterminate = true,
                Style = style
            };
            LayoutRoot.Children.Add(bar);
            // The bar starts hidden; the refresh and next handlers treat a visible bar as a
            // request in flight.
            bar.Visibility = Visibility.Collapsed;
            Loaded += new RoutedEventHandler(NearByUser_Loaded);

            BulidApplicationBar();
            isBack = false;
        }


        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Stops the indeterminate animation while the page is not shown; OnNavigatedTo turns
            // it back on.
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {            
            bar.IsIndeterminate = true;
            base.OnNavigatedTo(e);
        }

        public void BulidApplicationBar()
        {
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.ForwardGroup;
            (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.Refresh;
            (ApplicationBar.Buttons[2] as ApplicationBarIconButton).Text = AppResource.NextGroup;

            // There is no previous group on page 1.
            if (pageIndex <= 1)
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;
            }
            else
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
            }

            // Next is disabled only when the current page is cached and has_next is the string
            // "false". An uncached page or any other value leaves it enabled.
            if (dictResInfo.ContainsKey(pageIndex) && dictResInfo[pageIndex].data.has_next == "false")
            {
                (ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = false;
                return;
            }
            (ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = true;
        }

        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            // Ignores taps while a request is pending.
            if (bar.Visibility == Visibility.Visible)
                return;
            bar.Visibility = Visibility.Visible;
            // Refresh restarts at page 1. Other cached pages are kept, and page 1's entry is
            // replaced when the reply arrives.
            pageIndex = 1;
            GetPageInfo();
        }

        //返回上一组
        private void ApplicationBarIconBack_Click(object sender, EventArgs e)
        {
            if (pageIndex == 1)
                return;
            pageIndex--;
            if (dictResInfo.ContainsKey(pageIndex))
            {
                InitializeList();
            }
            else
            {
                bar.Visibility = Visibility.Visible;
                GetPageInfo();
            }
        }

        //显示下一组
        private void ApplicationBarIconNext_Click(object sender, EventArgs e)
        {
            if (bar.Visibility == Visibility.Visible)
                return;
            // The current page must be loaded and report more results. Example: page 2 is cached
            // with has_next "true", so pageIndex becomes 3; if page 3 is not cached, a request
            // with offset 40 is sent.
            if (!dictResInfo.ContainsKey(pageIndex) || dictResInfo[pageIndex].data.has_next == "false")
            {
                return;
            }
            
            pageIndex++;
            if (dictResInfo.ContainsKey(pageIndex))
            {
                InitializeList();
            }
            else
            {
                bar.Visibility = Visibility.Visible;
                GetPageInfo();
            }
        }

        void NearByUser_Loaded(object sender, RoutedEventArgs e)
        {
            if (isBack)
                return;
            isBack = true;
            
            // Placeholder entry for page 1, replaced by ProgressCallBack when the first reply
            // arrives.
            dictResInfo[pageIndex] = new ResJsonInfo<ResStarDataInfo>();
                        
            GetPageInfo();
        }
               

        private void lstPhotoWall_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Selections do nothing unless the user is logged in.
            if (!app.JudgeIsLogined())
            {
                return;//没有登录
            }
            NearbyUserItem item;
            if (e.AddedItems.Count > 0)
            {
                item = e.AddedItems[0] as NearbyUserItem;
            }
            else
            {
                // With no added items, falls back to the event's OriginalSource.
                item = e.OriginalSource as NearbyUserItem;
            }
            
            if (null != item)
            {
                // Opens the selected user's profile, passing the user id in the query string.
                string uri = "/Person/OtherPersonPage.xaml?id=" + item.UserId + "&index=0";
                this.NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            }
        }


        private void GetPageInfo()
        {
            requestPageIndex = pageIndex;
            // Requests 20 users at offset 20 * (pageIndex - 1), so page 3 starts at 40. The
            // returned id is kept so ProgressCallBack can recognise the reply.
            requestId = app.netWork.GetNearByUser("false", app.lat, app.lon, distance, 20, 20 * (pageIndex - 1), this);
        }

        private void InitializeList()
        {
            // Rebuilds the rows from the cached entry for pageIndex, which must already be in
            // dictResInfo.
            itemList.Clear();
            ResStarDataInfo data = dictResInfo[pageIndex].data;
            
            foreach (var user in data.list)
            {
                NearbyUserItem newItem = new NearbyUserItem();
                newItem.UserId = user.user_id;
                // Queues the thumbnail download and keeps its id. The row shows app.headBigPictrue
                // until ProgressImgCallback supplies the real image.
                newItem.HeadImageId = app.netImg.AddRequest(user.thumbnail_url, this);
                newItem.Nickname = user.display_name;
                newItem.HeadImage = app.headBigPictrue;
                // Only the exact string "false" hides the online indicator.
                if (user.is_online == "false")
                {
                    newItem.IsOnline = Visibility.Collapsed;
                }
                else
                {
                    newItem.IsOnline = Visibility.Visible;
                }

                itemList.Add(newItem);
            }
            lstPhotoWall.ItemsSource = itemList;
            BulidApplicationBar();
        }

        #region INetCallBack接口

        public void ProgressCallBack(Stream stream, int id)
        {
            // Replies to earlier requests are dropped here.
            if (requestId == id)
            {
                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(ResJsonInfo<ResStarDataInfo>));

                // Stored under requestPageIndex rather than pageIndex.
                dictResInfo[requestPageIndex] = (ResJsonInfo<ResStarDataInfo>)json.ReadObject(stream);

                InitializeList();
                bar.Visibility = Visibility.Collapsed;
            }

        }

        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            // On failure only the bar is hidden; the list and the page cache stay unchanged.
            bar.Visibility = Visibility.Collapsed;
            return false;
        }
        #endregion

        #region INetImgCallback接口

        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            // Image ids come back as strings. Thumbnails for rows no longer shown, for example
            // after a page change, find no match and are dropped; SingleOrDefault throws if two
            // rows share an id.
            int imageId = Convert.ToInt32(id);
            NearbyUserItem item = itemList.SingleOrDefault(p => p.HeadImageId == imageId);
            if (null != item)
            {
                item.HeadImage = bmp;
            }
        }

        #endregion


    }

    /// <summary>
    /// Bindable row for the photo wall. Each setter stores the value and, except for HeadImageId,
    /// raises PropertyChanged only when the value actually changes.
    /// </summary>
    public class NearbyUserItem : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        // Used to notify Silverlight that a property has changed.
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        private string _UserId;
        public string UserId
        {
            get
            {
                return _UserId;
            }
            set
            {
                if (_UserId != value)
                {
                    _UserId = value;
                    OnPropertyChanged("UserId");
                }
            }
        }

        private BitmapImage _HeadImage;
        public BitmapImage HeadImage
        {
            get
            {
                return _HeadImage;
            }
            set
            {
                if (_HeadImage != value)
                {
                    _HeadImage = value;
                    OnPropertyChanged("HeadImage");
                }
            }
        }

        /// <summary>
        /// Raises no change notification, because it is used only to match image replies and is not
        /// displayed.
        /// </summary>
        private int _HeadImageId;
        public int HeadImageId
        {
            get
            {
                return _HeadImageId;
            }
            set
            {
                if (_HeadImageId != value)
                {
                    _HeadImageId = value;
                }
            }
        }

        private string _Nickname;
        public string Nickname
        {
            get
            {
                return _Nickname;
            }
            set
            {
                if (_Nickname != value)
                {
                    _Nickname = value;
                    OnPropertyChanged("Nickname");
                }
            }
        }

        /// <summary>
        /// Holds a Visibility rather than a bool so the online indicator can bind to it directly.
        /// </summary>
        private Visibility _IsOnline;
        public Visibility IsOnline
        {
            get
            {
                return _IsOnline;
            }
            set
            {
                if (_IsOnline != value)
                {
                    _IsOnline = value;
                    OnPropertyChanged("IsOnline");
                }
            }
        }
    }
}
