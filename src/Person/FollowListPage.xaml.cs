/*
 * Shows the list of users a person follows, with pull-to-refresh, paging and follow/unfollow
 * buttons. Each GetFollowList, AddFellow or DelFollow call returns an int request id that is
 * stored in a field, and ProgressCallBack compares the reply's id against those fields to decide
 * whether to replace, append to or merge into the parsed FansListJosn. InitializeFansList then
 * turns followJosn.data.array into StarItem rows in followItems and requests each row's thumbnail
 * through app.netImg, which arrives later in ProgressImgCallback. Row positions in followItems
 * line up with followJosn.data.array, and the click and selection handlers rely on that to map a
 * tapped row back to a user_id.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Collections.ObjectModel;
using syvinor.Misc;
using System.Windows.Media.Imaging;
using hello.Misc;
using syvinor.Misc.ClassDataModel;

namespace syvinor.Person
{
    public partial class FollowListPage : PhoneApplicationPage, Network.INetCallBack,Misc.INetImgCallback
    {
        
        private App app = Application.Current as App;
        /// <summary>
        /// Bound to Followlist; index i here corresponds to followJosn.data.array[i] as long as
        /// InitializeFansList built the rows in array order.
        /// </summary>
        private ObservableCollection<hello.Misc.StarItem> followItems = new ObservableCollection<hello.Misc.StarItem>();

        /// <summary>
        /// Last parsed server reply; paging code grows its data.array in place so it always holds
        /// every follow loaded so far.
        /// </summary>
        private FansListJosn followJosn;
        private ProgressBar bar;

        /// <summary>
        /// Request ids returned by app.netWork; ProgressCallBack uses them to tell which request a
        /// reply belongs to.
        /// </summary>
        private int followRequest;
        private int MorefollowRequest;
        /// <summary>
        /// Offset used by GetMore; reset to 0 whenever a fresh first page arrives.
        /// </summary>
        private int moreoffset;

        private int addListRequest;
        private int addFellowRequest;
        private int delFellowRequest;
        /// <summary>
        /// First array index InitializeFansList turns into rows; the add-more handler sets it to
        /// the old array length so only new entries are appended.
        /// </summary>
        private int followOffset;
        private string personId;

        // 构造函数
        public FollowListPage()
        {
            InitializeComponent();
            Loaded += this.PhoneApplicationPage_Loaded;    
            // The page cannot be built without this application resource, so a missing style fails
            // here instead of later.
            Style progressBarStyle = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (progressBarStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar { IsIndeterminate = true, Style = progressBarStyle };
            LayoutRoot.Children.Add(bar);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a navigation carrying a query string starts a load; the "id" key must then be
            // present or the indexer throws.
            if (NavigationContext.QueryString.Count > 0)
            {
                personId = NavigationContext.QueryString["id"].ToString();
                // Loaded can fire again when the user navigates back; the null check keeps an
                // already loaded list from being fetched again.
                if (personId.Length > 0 && followJosn == null)
                {
                    bar.Visibility = Visibility.Visible;
                    // Asks for the first page: 10 entries starting at offset 0.
                    followRequest = app.netWork.GetFollowList(personId, 10, 0, this);
                }
            }
        }

        #region INetCallBack 成员

        public void ProgressCallBack(Stream stream, int id)
        {

            // The callback may come from a non-UI thread, so parsing and all list and progress-bar
            // changes are marshalled onto the page's dispatcher.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (id == followRequest)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(FansListJosn));
                    followJosn = (FansListJosn)ser.ReadObject(stream);
                    // A fresh first page restarts GetMore paging from the beginning.
                    moreoffset = 0;
                    // Passing true clears followItems and rebuilds all rows from index 0.
                    InitializeFansList(true);
                    bar.Visibility = Visibility.Collapsed;
                }
                else if (id == addFellowRequest)
                {
                    // The button state was already switched in Fellow1_Click, so the reply only
                    // triggers a message.
                    MessageBox.Show(AppResource.AddFellowSuccess);
                }
                else if (id == delFellowRequest)
                {
                    MessageBox.Show(AppResource.DelFellowSuccess);
                }
                else if (id == addListRequest)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(FansListJosn));
                    FansListJosn moreFollows = (FansListJosn)ser.ReadObject(stream);
                    // havenextpage is taken from the newest page so the add-more guard sees
                    // whether the server has more.
                    this.followJosn.data.havenextpage = moreFollows.data.havenextpage;

                    // Builds a new array of old length plus new length, copies the old entries to
                    // the front and the new ones after them; e.g. 10 old and 7 new give 17 slots,
                    // with new items in 10..16.
                    int count = moreFollows.data.array.Count() + this.followJosn.data.array.Count();
                    FansListJosnDataData[] allFollows = new FansListJosnDataData[count];
                    this.followJosn.data.array.CopyTo(allFollows, 0);

                    int countOld = this.followJosn.data.array.Count();
                    for (int i = countOld; i < count; i++)
                    {
                        allFollows[i] = moreFollows.data.array[i - countOld];
                    }
                    this.followJosn.data.array = allFollows;

                    // Passing false keeps the existing rows; with followOffset set to the old
                    // length (10 in the example) only rows 10..16 are added.
                    this.InitializeFansList(false);
                    this.bar.Visibility = Visibility.Collapsed;
                }
                else if (id == MorefollowRequest)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(FansListJosn));
                    FansListJosn moreFollows = (FansListJosn)ser.ReadObject(stream);
                    this.followJosn.data.havenextpage = moreFollows.data.havenextpage;

                    int count = moreFollows.data.array.Count() + this.followJosn.data.array.Count();
                    FansListJosnDataData[] allFollows = new FansListJosnDataData[count];
                    this.followJosn.data.array.CopyTo(allFollows, 0);

                    int countOld = this.followJosn.data.array.Count();
                    for (int i = countOld; i < count; i++)
                    {
                        allFollows[i] = moreFollows.data.array[i - countOld];
                    }
                    this.followJosn.data.array = allFollows;

                    // Unlike the add-more branch, this rebuilds the whole list from index 0 after
                    // merging.
                    this.InitializeFansList(true);
                    this.bar.Visibility = Visibility.Collapsed;
                }
            });
        } 

        public bool ProgressCallBackFail(syvinor.Network.JosnCallBackData data, int id)
        {
            // Any failure hides the spinner; the list is left as it was.
            bar.Visibility = Visibility.Collapsed;
            return false;
        }

        #endregion

        private void InitializeFansList(bool isRefresh)
        {
            // Called before any reply has been parsed, there is nothing to show.
            if (followJosn == null)
            {
                return;
            }
        
            if (isRefresh == true)
            {
                this.followOffset = 0;
                this.followItems.Clear();
            }
            int count = followJosn.data.array.Count();
            // Starts at followOffset so appending pages does not duplicate rows already in
            // followItems.
            for (int i = followOffset; i < count; i++)
            {
                FansListJosnDataData followed = followJosn.data.array[i];
                hello.Misc.StarItem star = new hello.Misc.StarItem();
                star.TextOne = " " + followed.locdesc + " " + followed.age;
                star.TextThree = followed.display_name;
                // gender is compared with localized resource strings; a value matching neither
                // leaves Gender unset.
                if (followed.gender == AppResource.Male)
                {
                    star.Gender = new BitmapImage(new Uri("../Images/people_male.png", UriKind.Relative));
                }
                if (followed.gender == AppResource.Female)
                {
                    star.Gender = new BitmapImage(new Uri("../Images/people_female.png", UriKind.Relative));
                }
                // isfollow arrives as text, so only the exact string "true" marks the user as
                // already followed.
                if (followed.isfollow == "true")
                {
                    star.showAdd = Visibility.Collapsed;
                    star.showFellowed = Visibility.Visible;
                }
                else
                {
                    star.showAdd = Visibility.Visible;
                    star.showFellowed = Visibility.Collapsed;
                }
                // The returned id is stored on the row so ProgressImgCallback can find which row
                // the downloaded thumbnail belongs to.
                star.ImageId = app.netImg.AddRequest(followed.thumbnail_url, this);
                followItems.Add(star);
                
            }
            this.Followlist.ItemsSource = this.followItems;
        }

        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
                   // The image id comes back as a string; int.Parse throws if it is not numeric.
                   int imageId = int.Parse(id);
                   for (int i = 0; i < followItems.Count; i++)
                   {
                       // Only the first row with a matching ImageId gets the bitmap.
                       if (imageId == followItems[i].ImageId)
                       {
                           followItems[i].Image = bmp;
                           return;
                       }
                   }
        }

        private void Fellow1_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button; //得到这个事件源 
            var parent1 = System.Windows.Media.VisualTreeHelper.GetParent(button);
            var parent2 = System.Windows.Media.VisualTreeHelper.GetParent(parent1);
            var parent3 = System.Windows.Media.VisualTreeHelper.GetParent(parent2);
            var parent4 = System.Windows.Media.VisualTreeHelper.GetParent(parent3);
            var parent5 = System.Windows.Media.VisualTreeHelper.GetParent(parent4);
            var parent6 = System.Windows.Media.VisualTreeHelper.GetParent(parent5);
            var parent7 = System.Windows.Media.VisualTreeHelper.GetParent(parent6);
            var parent8 = System.Windows.Media.VisualTreeHelper.GetParent(parent7);
            // The button sits inside the row's item template; the ListBoxItem container is taken
            // as the parent of parent4, i.e. the button's fifth ancestor, so changing the
            // template's nesting depth breaks this lookup.
            ListBoxItem listBoxItem = System.Windows.Media.VisualTreeHelper.GetParent(parent4) as ListBoxItem;
            // IndexFromContainer returns -1 when the container is not found, which the guard below
            // rejects.
            int selectIndex = Followlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (Followlist == null || selectIndex < 0 || selectIndex >= followJosn.data.array.Count())
            {
                return;
            }
            // Row index maps to the same array index because followItems mirrors
            // followJosn.data.array.
            string userId = followJosn.data.array[selectIndex].user_id;
            addFellowRequest = app.netWork.AddFellow(userId, this);
            // The button swap happens immediately, before the server confirms the follow.
            this.followItems[selectIndex].showAdd = Visibility.Collapsed;
            this.followItems[selectIndex].showFellowed = Visibility.Visible;
            this.Followlist.ItemsSource = this.followItems;
        }

        private void Fellow2_Click(object sender, RoutedEventArgs e)
        {
             Button button = sender as Button; //得到这个事件源 
            var parent1 = System.Windows.Media.VisualTreeHelper.GetParent(button);
            var parent2 = System.Windows.Media.VisualTreeHelper.GetParent(parent1);
            var parent3 = System.Windows.Media.VisualTreeHelper.GetParent(parent2);
            var parent4 = System.Windows.Media.VisualTreeHelper.GetParent(parent3);
            var parent5 = System.Windows.Media.VisualTreeHelper.GetParent(parent4);
            var parent6 = System.Windows.Media.VisualTreeHelper.GetParent(parent5);
            var parent7 = System.Windows.Media.VisualTreeHelper.GetParent(parent6);
            var parent8 = System.Windows.Media.VisualTreeHelper.GetParent(parent7);
            // Same container lookup as Fellow1_Click; the template nesting depth must match.
            ListBoxItem listBoxItem = System.Windows.Media.VisualTreeHelper.GetParent(parent4) as ListBoxItem;
            int selectIndex = Followlist.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            if (Followlist == null || selectIndex < 0 || selectIndex >= followJosn.data.array.Count())
            {
                return;
            }
            string userId = followJosn.data.array[selectIndex].user_id;
            // Unfollow request; the row switches back to the add button right away without waiting
            // for the reply.
            delFellowRequest = app.netWork.DelFollow(userId, this);
            this.followItems[selectIndex].showAdd = Visibility.Visible;
            this.followItems[selectIndex].showFellowed = Visibility.Collapsed;
            this.Followlist.ItemsSource = this.followItems;
        }

        private void refreshPanel_RefreshRequested(object sender, EventArgs e)
        {
            // IsRefreshing is cleared right after the request is sent; the progress bar shows the
            // wait until ProgressCallBack hides it.
            this.refreshPanel.IsRefreshing = true;
            bar.Visibility = Visibility.Visible;
            // Reuses followRequest so the reply replaces followJosn and rebuilds the list from
            // scratch.
            followRequest = app.netWork.GetFollowList(personId, 10, 0, this);
            this.refreshPanel.IsRefreshing = false;
        }

        private void AddMorePanel_RefreshRequested(object sender, EventArgs e)
        {
            this.refreshPanel.IsRefreshing = true;

            // Stops when nothing is loaded yet, when the server reported havenextpage "false", or
            // when followOffset already reaches the array length.
            if (Followlist == null || followJosn == null || followOffset >= followJosn.data.array.Count() || followJosn.data.havenextpage == "false")
            {
                if (followJosn != null && followJosn.data.havenextpage == "false")
                {
                    MessageBox.Show(AppResource.HasNoNext);
                }
                this.refreshPanel.IsRefreshing = false;
                return;
            }
            // The next page starts after every entry loaded so far; e.g. with 10 loaded, the
            // request asks for offset 10.
            followOffset = followJosn.data.array.Count();
            bar.Visibility = Visibility.Visible;
            addListRequest = app.netWork.GetFollowList(personId, 10, followOffset, this);
            this.refreshPanel.IsRefreshing = false;
        }

        private void Followlist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (followJosn == null || this.Followlist.SelectedItem == null)
            {
                return;
            }
            // Setting SelectedIndex to -1 below raises SelectionChanged again; these checks make
            // that second call return early.
            if (followItems.Count() == 0 || Followlist.SelectedIndex < 0)
            {
                return;
            }
            int selectIndex = Followlist.SelectedIndex;
            // Clearing the selection lets the same row be tapped again later.
            Followlist.SelectedIndex = -1;

            // SelectedIndex maps directly into the array because rows were built in array order.
            FansListJosnDataData followed = followJosn.data.array[selectIndex];
            string url = "/Person/OtherPersonPage.xaml?id=";
                url += followed.user_id;
            PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            // Opens the profile page of the tapped user, passing user_id as the id query value.
            rootFrame.Navigate(new Uri(url, UriKind.Relative));
        }

        public void GetMore()
        {
            if (followJosn == null)
            {
                return;
            }
            int countNow = followJosn.data.array.Count();
            // Requests more only while havenextpage is exactly "true" and moreoffset is still
            // inside the loaded array.
            if (moreoffset >= countNow || followJosn.data.havenextpage.CompareTo("true") != 0)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            // First call after a fresh load moves from 0 to 10, so the request asks for 10 entries
            // at offset 10.
            moreoffset += 10;
            MorefollowRequest = app.netWork.GetFollowList(personId, 10, moreoffset, this);
        }
   }
}
