/*
 * Shows a list of newly added places as thumbnails and opens a place's detail page when one is
 * tapped. On the first navigation to the page, and on each refresh tap, a place-news request goes
 * to app.netWork with this page as callback. The returned request id is kept, so ProgressCallBack
 * only parses the response to the latest request. The parsed PopularListJosn is kept in a field
 * and drives both the list items and the later lookup of a tapped place's id, so list position and
 * array position must stay equal. Thumbnails are fetched separately through app.netImg and matched
 * back to items by their image request id.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.ObjectModel;
using System.Runtime.Serialization.Json;
using syvinor.Misc;
using syvinor.Network;
using System.Windows.Media.Imaging;
using syvinor.PlaceDetail;
using System.Windows.Ink;
using hello.Misc;
using syvinor.Controls;
using syvinor.Person;
using syvinor.Settings;
using Coding4Fun.Phone.Controls;
namespace syvinor.HomePage
{
    /// <summary>
    /// Response shape for a list of events; this and the other Josn classes here are read by
    /// DataContractJsonSerializer, which matches their member names to the JSON keys.
    /// </summary>
    public class EventListJosn
    {
        public string rsp;
        public syvinor.Misc.ClassDataModel.EventsItem data;
    }
    public class UploadHeadImageJosn
    {
        public string rsp;
        public UploadHeadImageJosnData data;
    }
    public class UploadHeadImageJosnData
    {
        public string thumbnail_url;
    }
    /// <summary>
    /// Response parsed by ProgressCallBack: the place entries sit two levels down, at data.data,
    /// and their order sets the order of the items shown on the page.
    /// </summary>
    public class PopularListJosn
    {
        public string rsp;
        public PopularListJosnData data;
    }
    public class PopularListJosnData
    {
        public PopularListJosnDataData[] data;
    }
    public class PopularListJosnDataData
    {
        public string thumbnail_url;
        public string id;
        public string url;
    }
    /// <summary>
    /// Profile response in which every scalar value, including counts, flags and coordinates, is a
    /// string, so any numeric use needs parsing first.
    /// </summary>
    public class MyDetailJosn
    {
        public string rsp { get; set; }
        public MyDetailJosnData data { get; set; }
        public string id { get; set; }
    }
    public class MyDetailJosnData
    {
        public string id;
        public string name;
        public string thumbnail_url;
        public string datetime;
        public string latitude;
        public string longitude;
        public string distance;
        public string gender;
        public string description;
        public string about_me;
        public string url;
        public string movies;
        public string books;
        public string music;
        public string phone_number;
        public string age;
        public string relationship;
        public string hobbies;
        public string isfriend;
        public string isfollow;
        public string isme;
        public string country;
        public string province;
        public string city;
        public string gpoint;
        public string is_tortabex_vip;
        public string is_super_star;
        public string is_organization;
        public string birthday;
        public string email_address;
        public string member_since;
        public string placecount;
        public string locdesc;
        public string haveloc;
        public string fanscount;
        public string followscount;
        public string badgescount;
        public string block_to;
        public string block_from;
        public string havenextpage;
        public string advdata;
        public string is_zombie;
        public string zombie_activity;
        public MyDetailJosnDataPlaceArray[] places;
        public MyDetailJosnDataBadge badge;
    }
    public class MyDetailJosnDataPlaceArray
    {
        public string id;
        public string thumbnail_url;
    }
    public class MyDetailJosnDataBadge
    {
        public string total;
        public string havenextpage;
        public string response_code;
        public MyDetailJosnDataBadgeArray[] list;
    }
    public class MyDetailJosnDataBadgeArray
    {
        public string have_badge;
        public string upgrade_desc;
        public string create_date;
        public string thumbnail_url;
        public string badge_level_name;
        public string badge_id;
    }
    public class DeleteWarnJson
    {
        public string rsp { get; set; }
        public DeleteWarnJsonData data { get; set; }
        public string id { get; set; }
    }
    public class DeleteWarnJsonData
    {
        public string data { get; set; }
    }
    public class PlaceSquareJosn
    {
        public string rsp;
        public PlaceSquareJsonData data;
    }
    public class PlaceSquareJsonData
    {
        public PlaceSquareJsonDataList[] list;
    }
    public class PlaceSquareJsonDataList
    {
        public string activity;
        public string category;
        public string category_ext;
        public string type;
        public string title;
        public string value;
        public PlaceSquareJsonPlaceList[] placelist;
    }
    public class PlaceSquareJsonPlaceList
    {
        public string id;
        
        public int imgid;
        public string thumbnail_url;
    }
    public partial class NewPlaceList : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        /// <summary>
        /// Shared application object that supplies the network client, the image loader and the
        /// placeholder image; the as cast yields null if the current application is not App.
        /// </summary>
        private App app = App.Current as App;
        /// <summary>
        /// Bound to polularlist and refilled in place by InitializePopularList, so the binding
        /// keeps pointing at the same collection.
        /// </summary>
        private ObservableCollection<PopularListItem> popularListItems = new ObservableCollection<PopularListItem>();
        /// <summary>
        /// Id of the latest place-news request; responses with any other id are ignored, so a
        /// refresh supersedes a request still in flight.
        /// </summary>
        private int placeNewRequestId;
        private PopularListJosn popularListJosn;
        /// <summary>
        /// False until the first OnNavigatedTo, so the list is fetched only once; coming back to
        /// the page reuses the list already loaded.
        /// </summary>
        private bool isBack;
        ProgressBar bar;
        public NewPlaceList()
        {
            InitializeComponent();
            isBack = false;
            // The progress bar style comes from application resources; without it the page cannot
            // be built and the constructor throws.
            Style progressBarStyle = App.Current.Resources["PerformanceProgressBar"] as Style;
            if (progressBarStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            // Created in code and added last to LayoutRoot; it starts visible, so it shows while
            // the first request is pending.
            bar = new ProgressBar { IsIndeterminate = true, Style = progressBarStyle };
            LayoutRoot.Children.Add(bar);
        }
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Hides the bar and stops its animation while the page is away; OnNavigatedTo restarts
            // the animation but leaves the bar collapsed, so on return it stays hidden until a
            // refresh shows it.
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (!isBack)
            {
                placeNewRequestId = app.netWork.GetPlaceNews(ConstData.NewPlaceListNum, 0, this);
            }
            bar.IsIndeterminate = true;
            isBack = true;
            BulidApplicationBar();
            base.OnNavigatedTo(e);
        }
        public void ProgressCallBack(System.IO.Stream stream, int id)
        {
            try
            {
                // The bar is hidden for every completed request, even one whose id no longer
                // matches.
                bar.Visibility = Visibility.Collapsed; 
                if (placeNewRequestId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(PopularListJosn));
                    // Storing the response before rebuilding means SelectionChanged reads ids from
                    // the same array the items were built from.
                    popularListJosn = (PopularListJosn)serializer.ReadObject(stream);
                    this.InitializePopularList();
                }
            }
            catch (Exception)
            {
                // Parse or build errors show a generic data error; the message box is queued on
                // the page's dispatcher rather than shown inline.
                this.Dispatcher.BeginInvoke(delegate()
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }
        }
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            // Server messages are shown for any failed request except the token request.
            if (id != (int)RequestIdEnum.token && data != null && data.msg != null)
            {
                MessageBox.Show(data.msg);
            }
            return true;
        }
        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            // id is the image request id as a string, and a non-numeric id makes int.Parse throw;
            // only the first item with that ImageId gets the bitmap, e.g. an id of "7" updates the
            // item whose AddRequest returned 7.
            int requestId = int.Parse(id);
            for (int i = 0; i < popularListItems.Count; i++)
            {
                if (requestId == popularListItems[i].ImageId)
                {
                    popularListItems[i].Image = bmp;
                    break;
                }
            }
        }
        private void InitializePopularList()
        {
            try
            {
                // Clearing first makes a refresh replace the old items instead of appending to
                // them.
                popularListItems.Clear();
                PopularListJosnData listData = popularListJosn.data;
                if (listData != null)
                {
                    // At most NewPlaceListNum items are shown: if the limit were 20 and 12 places
                    // came back, count becomes 12; with 30 places it stays 20.
                    int count = ConstData.NewPlaceListNum;
                    if (listData.data.Count() < count)
                    {
                        count = listData.data.Count();
                    }
                    for (int i = 0; i < count; i++)
                    {
                        PopularListItem listItem = new PopularListItem();
                        PopularListJosnDataData place = listData.data[i];
                        // Each item starts with the shared placeholder, which ProgressImgCallback
                        // swaps for the thumbnail once it arrives; an item with no thumbnail URL
                        // keeps the placeholder and sends no image request.
                        listItem.Image = app.placefilled100;
                        if (!string.IsNullOrEmpty(place.thumbnail_url))
                        {
                            listItem.ImageId = app.netImg.AddRequest(place.thumbnail_url, this);
                        }
                        this.popularListItems.Add(listItem);
                    }
                    // When data is null this line is skipped, but the collection has already been
                    // cleared, so a list bound earlier shows empty.
                    this.polularlist.ItemsSource = popularListItems;
                }
            }
            catch (Exception)
            {
                this.Dispatcher.BeginInvoke(delegate()
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }
        }
        /// <summary>
        /// Sets the label of the first application bar button at run time; this needs an
        /// ApplicationBar whose first button is an ApplicationBarIconButton, otherwise the cast
        /// gives null and the assignment throws.
        /// </summary>
        public void BulidApplicationBar()
        {
            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;
        }
        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            // Shows the bar again, since OnNavigatedFrom and every callback collapse it, then
            // sends a fresh request whose id replaces the stored one.
            bar.Visibility = Visibility.Visible;
            placeNewRequestId = app.netWork.GetPlaceNews(ConstData.NewPlaceListNum, 0, this);
        }
        private void PopularList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex below raises this handler again with no selection; these
            // guards make that second call return early.
            if (this.polularlist.SelectedItem == null) return;
            if (popularListItems.Count() == 0 || this.polularlist.SelectedIndex < 0) return;
            int index = this.polularlist.SelectedIndex;
            // Clearing the selection lets the same place be tapped again after returning to this
            // page.
            this.polularlist.SelectedIndex = -1;
            string url = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
            // The list index doubles as the array index because items were added in array order
            // starting at 0.
            url += popularListJosn.data.data[index].id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new System.Uri(url, UriKind.Relative));
        }
    }
}
