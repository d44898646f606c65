/*
 * Shows the fans of the user whose id arrives in the "id" query string, paging them in from
 * app.netWork and binding them to Fanslist through fansItems. Loading, pull-to-refresh and
 * load-more each start a GetFansList request and store the returned id in a field.
 * ProgressCallBack compares an incoming id against those fields to decide whether to rebuild the
 * list, append a page or confirm a follow change. fansJosn holds the parsed data and fansItems
 * mirrors it index for index, which the click and selection handlers rely on. Thumbnails load
 * separately through app.netImg and come back in ProgressImgCallback keyed by ImageId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using syvinor.Misc;
using syvinor.Network;
using System.Windows.Media;

namespace syvinor.Person
{
    public partial class FansPage : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        /// <summary>
        /// Parsed server response; its array grows as pages are appended and keeps the same order
        /// as fansItems.
        /// </summary>
        FansListJosn fansJosn;
        App app = Application.Current as App;
        private System.Collections.ObjectModel.ObservableCollection<hello.Misc.StarItem> fansItems =
                     new System.Collections.ObjectModel.ObservableCollection<hello.Misc.StarItem>();

        private ProgressBar bar;
        /// <summary>
        /// Ids returned by app.netWork for the latest request of each kind, used by
        /// ProgressCallBack to tell responses apart; a new request overwrites the previous id of
        /// its kind.
        /// </summary>
        int fansRequest;
        int addFansRequest;
        int addFellowRequest;
        int delFellowRequest;
        /// <summary>
        /// Position in fansJosn.data.array where InitializeFansList starts creating items: 0 on a
        /// refresh, the old array length when a page is appended.
        /// </summary>
        int fansOffset;
        private string personId;

        // Constructor
        public FansPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PhoneApplicationPage_Loaded);
            // The progress bar is built in code from an app-level style, so construction throws if
            // that resource is absent.
            var progressIndicatorStyle = Application.Current.Resources["PerformanceProgressBar"] as Style;
            if (null == progressIndicatorStyle)
            {
                throw new InvalidOperationException("The style was not found.");
            }

            bar = new ProgressBar()
            {
                IsIndeterminate = true,
                Style = progressIndicatorStyle,
            };

            LayoutRoot.Children.Add(bar);

        }

        /// <summary>  
        /// Notifies the page that the application has initialized.  
        /// </summary>  
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (NavigationContext.QueryString.Count > 0)
            {
                personId = NavigationContext.QueryString["id"].ToString();
                // Fetches only while fansJosn is still null, so coming back to the page does not
                // reload and reset the list.
                if (personId.Length > 0 && fansJosn == null)
                {
                    bar.Visibility = Visibility.Visible;

                    fansRequest = app.netWork.GetFansList(personId, ConstData.FANSLISTNUM, 0, this);

                }
            }
        }

        public void ProgressCallBack(System.IO.Stream stream, int id)
        {
            // Parsing and UI updates run as a queued dispatcher action, so the stream is read when
            // that action runs rather than inside this callback.
            this.Dispatcher.BeginInvoke(() =>
            {
                // The first field whose id matches wins; an id that matches none of them is
                // ignored.
                if (id == fansRequest)
                {
                    System.Runtime.Serialization.Json.DataContractJsonSerializer ser =
                            new DataContractJsonSerializer(typeof(FansListJosn));
                    fansJosn = (FansListJosn)ser.ReadObject(stream);
                    InitializeFansList(true);
                    bar.Visibility = Visibility.Collapsed;
                }
                else if (id == addFellowRequest)
                {
                    MessageBox.Show(AppResource.AddFellowSuccess);
                }
                else if (id == delFellowRequest)
                {
                    MessageBox.Show(AppResource.DelFellowSuccess);
                }
                else if (id == addFansRequest)
                {
                    System.Runtime.Serialization.Json.DataContractJsonSerializer ser =
                              new DataContractJsonSerializer(typeof(FansListJosn));
                    FansListJosn moreFans = (FansListJosn)ser.ReadObject(stream);
                    fansJosn.data.havenextpage = moreFans.data.havenextpage;

                    // Joins old and new entries: with 20 loaded and 20 received, newSize is 40,
                    // the old entries fill slots 0–19 and the new ones fill 20–39.
                    int newSize = moreFans.data.array.Count() + fansJosn.data.array.Count();
                    var newArray = new FansListJosnDataData[newSize];

                    fansJosn.data.array.CopyTo(newArray, 0);

                    int oldSize = fansJosn.data.array.Count();
                    for (int i = oldSize; i < newSize; i++)
                    {
                        newArray[i] = moreFans.data.array[i - oldSize];
                    }

                    fansJosn.data.array = newArray;

                    // false keeps the existing items; AddMorePanel_RefreshRequested has already
                    // set fansOffset to the old length, so only the appended entries become new
                    // list items.
                    InitializeFansList(false);
                    bar.Visibility = Visibility.Collapsed;
                }
            }
            );
        }

        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            return false;
        }

        void InitializeFansList(bool isRefresh)
        {
            if (fansJosn == null) return;

            // A refresh starts over with offset 0 and an empty collection, so every entry in the
            // array is rebuilt.
            if (isRefresh)
            {
                fansOffset = 0;
                fansItems.Clear();
            }

            var count = fansJosn.data.array.Count();
            for (int i = fansOffset; i < count; i++)
            {
                FansListJosnDataData item = fansJosn.data.array[i];
                hello.Misc.StarItem starItem = new hello.Misc.StarItem();
                starItem.TextOne = " " + item.locdesc + " " + item.age;
                starItem.TextThree = item.display_name;

                // Gender is compared with the localized resource strings; a value equal to neither
                // leaves the Gender image unset.
                if (item.gender == AppResource.Male)
                {
                    starItem.Gender = new BitmapImage(new Uri("../Images/people_male.png", UriKind.Relative));
                }
                if (item.gender == AppResource.Female)
                {
                    starItem.Gender = new BitmapImage(new Uri("../Images/people_female.png", UriKind.Relative));
                }

                // isfollow is text, so only the exact string "true" shows the followed state; any
                // other value shows the add button.
                if (item.isfollow == "true")
                {
                    starItem.showAdd = Visibility.Collapsed;
                    starItem.showFellowed = Visibility.Visible;
                }
                else
                {
                    starItem.showFellowed = Visibility.Collapsed;
                    starItem.showAdd = Visibility.Visible;
                }
                
                // The id from AddRequest is kept so ProgressImgCallback can find this item when
                // its thumbnail arrives.
                starItem.ImageId = app.netImg.AddRequest(item.thumbnail_url, this);
                fansItems.Add(starItem);
            }

            Fanslist.ItemsSource = fansItems;

        }

        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            // The id arrives as a string and is parsed back to the int stored in ImageId; only the
            // first matching item is updated.
            int imageId = int.Parse(id);
            for (int i = 0; i < fansItems.Count; i++)
            {
                if (imageId == fansItems[i].ImageId)
                {
                    this.fansItems[i].Image = bmp;
                    break;
                }
            }
        }

        private void Fellow1_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Walks up the visual tree from the clicked button and takes the ListBoxItem as its
            // fifth ancestor, so the lookup depends on how deeply the item template nests the
            // button.
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);
            DependencyObject parent6 = VisualTreeHelper.GetParent(parent5);
            DependencyObject parent7 = VisualTreeHelper.GetParent(parent6);

            ListBoxItem item = VisualTreeHelper.GetParent(parent3) as ListBoxItem;
            // IndexFromContainer gives -1 when that ancestor is not one of this list's containers,
            // and the guard then returns without sending a request.
            int index = Fanslist.ItemContainerGenerator.IndexFromContainer(item);
            if (Fanslist == null || index < 0 || index >= fansJosn.data.array.Count())
            {
                return;
            }

            string userId = fansJosn.data.array[index].user_id;
            // The row switches state right away, before the server answers; the stored id lets
            // ProgressCallBack show the success message when the response comes in.
            addFellowRequest = app.netWork.AddFellow(userId, this);

            fansItems[index].showAdd = Visibility.Collapsed;
            fansItems[index].showFellowed = Visibility.Visible;

            Fanslist.ItemsSource = fansItems;
        }

        private void Fellow2_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DependencyObject parent = VisualTreeHelper.GetParent(btn);
            DependencyObject parent1 = VisualTreeHelper.GetParent(parent);
            DependencyObject parent2 = VisualTreeHelper.GetParent(parent1);
            DependencyObject parent3 = VisualTreeHelper.GetParent(parent2);
            DependencyObject parent4 = VisualTreeHelper.GetParent(parent3);
            DependencyObject parent5 = VisualTreeHelper.GetParent(parent4);
            DependencyObject parent6 = VisualTreeHelper.GetParent(parent5);
            DependencyObject parent7 = VisualTreeHelper.GetParent(parent6);

            ListBoxItem item = VisualTreeHelper.GetParent(parent3) as ListBoxItem;
            int index = Fanslist.ItemContainerGenerator.IndexFromContainer(item);
            if (Fanslist == null || index < 0 || index >= fansJosn.data.array.Count())
            {
                return;
            }

            string userId = fansJosn.data.array[index].user_id;
            // Same ancestor lookup as Fellow1_Click, but this request unfollows the user and the
            // row goes back to the add button.
            delFellowRequest = app.netWork.DelFollow(userId, this);

            fansItems[index].showAdd = Visibility.Visible;
            fansItems[index].showFellowed = Visibility.Collapsed;

            Fanslist.ItemsSource = fansItems;
        }

        private void refreshPanel_RefreshRequested(object sender, EventArgs e)
        {
            refreshPanel.IsRefreshing = true;
            bar.Visibility = Visibility.Visible;

            // Asks for the first page again; replacing fansRequest sends the response through the
            // full rebuild path in ProgressCallBack.
            fansRequest = app.netWork.GetFansList(personId, ConstData.FANSLISTNUM, 0, this);

            refreshPanel.IsRefreshing = false;
        }

        private void AddMorePanel_RefreshRequested(object sender, EventArgs e)
        {
            refreshPanel.IsRefreshing = true;

            // Stops when nothing is loaded yet, when the offset has already reached the array
            // length (the last appended page was empty), or when havenextpage is "false"; only
            // that last case shows a message.
            if (Fanslist == null || fansJosn == null || 
                fansOffset >= fansJosn.data.array.Count() ||
                fansJosn.data.havenextpage == "false")
            {
                if (fansJosn != null && fansJosn.data.havenextpage == "false")
                {
                    MessageBox.Show(AppResource.HasNoNext);
                }
                refreshPanel.IsRefreshing = false;
                return;
            }

            // The next page starts after the loaded entries: with 20 loaded, the request asks from
            // offset 20, and the merged result later builds items from index 20.
            fansOffset = fansJosn.data.array.Count();

            bar.Visibility = Visibility.Visible;
            addFansRequest = app.netWork.GetFansList(personId, ConstData.FANSLISTNUM, fansOffset, this);

            refreshPanel.IsRefreshing = false;
        }

        private void Fanslist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (fansJosn == null) return;

            if (Fanslist.SelectedItem == null)
            {
                return;
            }

            if (fansItems.Count() == 0 || Fanslist.SelectedIndex < 0)
            {
                return;
            }
            int index = Fanslist.SelectedIndex;

            // Clearing the selection lets the same row be tapped again; the change this causes
            // re-enters the handler with no selected item and returns early.
            Fanslist.SelectedIndex = -1;
            // The selected index is used directly in fansJosn.data.array, which works because
            // fansItems was built from that array in the same order.
            var item = fansJosn.data.array[index];

            string applicationUrl = "/Person/OtherPersonPage.xaml?id=";
            applicationUrl += item.user_id;

            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(applicationUrl, UriKind.Relative));
        }

    }

    /// <summary>
    /// Shape of the GetFansList response for DataContractJsonSerializer; property names must match
    /// the JSON keys, and every value, including flags such as havenextpage and isfollow, is read
    /// as a string.
    /// </summary>
    public class FansListJosn
    {
        public string rsp { set; get; }
        public FansListJosnData data { set; get; }
        public string id { set; get; }
    }

    public class FansListJosnData
    {
        public FansListJosnDataData[] array { set; get; }
        public string havenextpage { set; get; }
        public string total { set; get; }
    }

    public class FansListJosnDataData
    {
        public string user_id { set; get; }
        public string display_name { set; get; }
        public string thumbnail_url { set; get; }
        public string member_since { set; get; }
        public string is_tortabex_vip { set; get; }
        public string online { set; get; }
        public string place_count { set; get; }
        public string follows_count { set; get; }
        public string fans_count { set; get; }
        public string distance { set; get; }
        public string locdesc { set; get; }
        public string gender { set; get; }
        public string age { set; get; }
        public string isfollow { set; get; }
    }

}
