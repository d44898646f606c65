/*
 * A Windows Phone page for picking a friend to mention. It shows a recent list kept in
 * app.login.data.nearAtfriend, or runs a name search through app.netWork.SearchMyFollowList with
 * the page as its INetCallBack. Choosing a row writes that user's name to app.atFriend and
 * navigates back. Before going back, the chosen entry is moved to the front of the recent list,
 * which is capped at ConstData.NEARLYATFRIENDNUM entries and saved to isolated storage when the
 * page is left. The classes at the end are the shapes the search response is deserialized into.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Runtime.Serialization.Json;
using System.IO;
using syvinor.Network;
using syvinor.Controls;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using hello.Misc;
using syvinor.Misc;

namespace syvinor.Message
{
    public partial class AtFriendPage : PhoneApplicationPage, INetCallBack
    {
        App app = Application.Current as App;
        /// <summary>
        /// Id returned by the latest search request. ProgressCallBack parses a response only when
        /// its id matches; other ids just hide the bar.
        /// </summary>
        int searchRequestId;

        /// <summary>
        /// Last parsed search response. The search list's SelectedIndex is used directly as an
        /// index into its peoplearray, so rows must stay in peoplearray order.
        /// </summary>
        SearchMyFollowJosn searchMyFellowJosn;
        ObservableCollection<SearchMyFellowListItem> searchMyFellowListItems = new ObservableCollection<SearchMyFellowListItem>();
        ObservableCollection<SearchMyFellowListItem> nearMyFellowListItems = new ObservableCollection<SearchMyFellowListItem>();
        ProgressBar bar;

        public AtFriendPage()
        {
            InitializeComponent();

            this.ApplicationBar = (ApplicationBar)this.Resources["AppBar1"];
            Style style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (style == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            // The bar's Visibility also serves as the busy flag that PhoneTextBox_ActionIconTapped
            // checks before starting a search.
            bar = new ProgressBar { IsIndeterminate = true, Style = style };
            LayoutRoot.Children.Add(bar);
            bar.Visibility = Visibility.Collapsed;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Clears any earlier pick, so backing out without choosing returns no name.
            app.atFriend = null;
            bar.IsIndeterminate = true;
            // Rebuilt on every visit because selections reorder nearAtfriend.
            InitNearlyList();
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            // Persists app.login under "LoginInfo", so the reordered and trimmed recent list
            // survives a restart.
            IsolatedStorageHelper.SaveObject<LoginJosn>("LoginInfo", app.login);
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Handles a successful response. A parse error, or any exception from InitSearchList, is
        /// caught here and reported as AppResource.DataError.
        /// </summary>
        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                bar.Visibility = Visibility.Collapsed;
                if (searchRequestId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SearchMyFollowJosn));
                    searchMyFellowJosn = serializer.ReadObject(stream) as SearchMyFollowJosn;
                    InitSearchList();
                    return;
                }
            }
            catch (Exception)
            {
                base.Dispatcher.BeginInvoke(delegate
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }
        }

        /// <summary>
        /// Fills the recent list from nearAtfriend in order, so row i is nearAtfriend[i]. If login,
        /// data or the list is null, it returns and leaves the UI unchanged. An empty list shows
        /// the "no friends" placeholder instead.
        /// </summary>
        public void InitNearlyList()
        {
            try
            {
                if (app.login == null)
                    return;
                if (app.login.data == null)
                    return;
                if (app.login.data.nearAtfriend == null)
                    return;
                if (app.login.data.nearAtfriend.Count() <= 0)
                {
                    nearlyAtFriendsList.Visibility = Visibility.Collapsed;
                    nearlyAtNullFriends.Visibility = Visibility.Visible;
                    searchAtNullFriends.Visibility = Visibility.Collapsed;
                    return;
                }

                nearlyAtFriendsList.Visibility = Visibility.Visible;
                nearlyAtNullFriends.Visibility = Visibility.Collapsed;
                NearPanel.Visibility = Visibility.Visible;
                SearchPanel.Visibility = Visibility.Collapsed;
                // Cleared before refilling so repeat visits don't duplicate rows. Only the
                // username is copied for display.
                nearMyFellowListItems.Clear();
                int friendCount = app.login.data.nearAtfriend.Count();
                for (int i = 0; i < friendCount; i++)
                {
                    SearchMyFollowJosnDataItme friendItme = app.login.data.nearAtfriend[i];
                    SearchMyFellowListItem item = new SearchMyFellowListItem();
                    item.FriendName = friendItme.username;
                    nearMyFellowListItems.Add(item);
                }
                nearlyAtFriendsList.ItemsSource = nearMyFellowListItems;
            }
            catch (Exception)
            {
                base.Dispatcher.BeginInvoke(delegate
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }
        }

        /// <summary>
        /// Same pattern as InitNearlyList, but for search results and the search panel. An empty
        /// result shows AppResource.SearchNullPeoole and the search placeholder, and hides the
        /// recent panel.
        /// </summary>
        public void InitSearchList()
        {
            if (searchMyFellowJosn == null)
                return;
            if (searchMyFellowJosn.data == null)
                return;
            if (searchMyFellowJosn.data.peoplearray == null)
                return;
            if (searchMyFellowJosn.data.peoplearray.Count() <= 0)
            {
                MessageBox.Show(AppResource.SearchNullPeoole);
                NearPanel.Visibility = Visibility.Collapsed;
                SearchPanel.Visibility = Visibility.Visible;
                SearchAtFriendsList.Visibility = Visibility.Collapsed;
                searchAtNullFriends.Visibility = Visibility.Visible;
                nearlyAtNullFriends.Visibility = Visibility.Collapsed;
                return;
            }

            SearchAtFriendsList.Visibility = Visibility.Visible;
            searchAtNullFriends.Visibility = Visibility.Collapsed;
            NearPanel.Visibility = Visibility.Collapsed;
            SearchPanel.Visibility = Visibility.Visible;
            searchMyFellowListItems.Clear();
            int friendCount = searchMyFellowJosn.data.peoplearray.Count();
            for (int i = 0; i < friendCount; i++)
            {
                SearchMyFollowJosnDataItme friendItme = searchMyFellowJosn.data.peoplearray[i];
                SearchMyFellowListItem item = new SearchMyFellowListItem();
                item.FriendName = friendItme.username;
                searchMyFellowListItems.Add(item);
            }
            SearchAtFriendsList.ItemsSource = searchMyFellowListItems;
        }

        /// <summary>
        /// UI work is posted through the Dispatcher. A failure whose id equals ConstData.noNetError
        /// only hides the bar. Otherwise the server's msg is shown when present. The method always
        /// returns true.
        /// </summary>
        public bool ProgressCallBackFail(syvinor.Network.JosnCallBackData data, int id)
        {
            base.Dispatcher.BeginInvoke(delegate
            {
                bar.Visibility = Visibility.Collapsed;
                if (id == ConstData.noNetError)
                {
                    return;
                }
                if (data != null && data.msg != null)
                {
                    MessageBox.Show(data.msg);
                }
            });
            return true;
        }

        /// <summary>
        /// Ignored when the box is empty or a request is already in progress, which prevents
        /// overlapping searches from overwriting searchRequestId.
        /// </summary>
        private void PhoneTextBox_ActionIconTapped(object sender, EventArgs e)
        {
            string name = searchBox.Text;
            if (string.IsNullOrEmpty(name))
                return;
            if (bar.Visibility == Visibility.Visible)
                return;
            bar.Visibility = Visibility.Visible;
            // Takes focus away from the search box before the request starts.
            base.Focus();
            searchRequestId = app.netWork.SearchMyFollowList(name, this);
        }

        private void SearchAtFriendsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectIndex = SearchAtFriendsList.SelectedIndex;
            if (selectIndex < 0)
                return;
            try
            {
                SearchMyFollowJosnDataItme item = searchMyFellowJosn.data.peoplearray[selectIndex];
                // Resetting the selection fires SelectionChanged again with -1, which the guard
                // above returns on. This lets the same row be tapped again later.
                SearchAtFriendsList.SelectedIndex = -1;
                // First ever pick: start the recent list with just this user.
                if (app.login.data.nearAtfriend == null)
                {
                    app.login.data.nearAtfriend = new List<SearchMyFollowJosnDataItme>();
                    app.login.data.nearAtfriend.Add(item);
                    app.atFriend = item.username;
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                    return;
                }
                int friendCount = app.login.data.nearAtfriend.Count();
                int indexOfFriend;
                // Linear search by userid, so re-picking a known user moves that user instead of
                // duplicating them.
                for (indexOfFriend = 0; indexOfFriend < friendCount; indexOfFriend++)
                {
                    if (item.userid == app.login.data.nearAtfriend[indexOfFriend].userid)
                    {
                        break;
                    }
                }
                if (indexOfFriend < friendCount)
                {
                    app.login.data.nearAtfriend.RemoveAt(indexOfFriend);
                }
                // Example: with list [A,B,C], picking B removes index 1 to give [A,C], then
                // inserting gives [B,A,C].
                app.login.data.nearAtfriend.Insert(0, item);
                friendCount = app.login.data.nearAtfriend.Count();
                // Trims from the tail after insertion. Example with a cap of 3: [A,B,C] plus new D
                // gives [D,A,B,C], needremove is 1, and RemoveRange leaves [D,A,B].
                int needremove = friendCount - ConstData.NEARLYATFRIENDNUM;
                if (needremove > 0)
                {
                    app.login.data.nearAtfriend.RemoveRange(ConstData.NEARLYATFRIENDNUM, needremove);
                }
                app.atFriend = item.username;
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Row index equals the nearAtfriend index because InitNearlyList builds rows in list
        /// order. The chosen entry is moved to the front. The count does not change, so no trimming
        /// is needed.
        /// </summary>
        private void nearlyAtFriendsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectIndex = nearlyAtFriendsList.SelectedIndex;
            if (selectIndex < 0)
                return;
            try
            {
                SearchMyFollowJosnDataItme item = app.login.data.nearAtfriend[selectIndex];
                nearlyAtFriendsList.SelectedIndex = -1;

                int friendCount = app.login.data.nearAtfriend.Count();
                int indexOfFriend;
                for (indexOfFriend = 0; indexOfFriend < friendCount; indexOfFriend++)
                {
                    // Reference comparison against entries of the same list, so it stops at
                    // selectIndex itself.
                    if (item == app.login.data.nearAtfriend[indexOfFriend])
                    {
                        break;
                    }
                }
                app.login.data.nearAtfriend.RemoveAt(indexOfFriend);
                app.login.data.nearAtfriend.Insert(0, item);
                app.atFriend = item.username;
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Deserialized by DataContractJsonSerializer, which matches public field names to JSON keys,
    /// so renaming a field breaks the mapping.
    /// </summary>
    public class SearchMyFollowJosn
    {
        public string rsp;
        public SearchMyFollowJosnData data;
    }
    public class SearchMyFollowJosnData
    {
        /// <summary>
        /// Search results. The order of this array defines the row order in SearchAtFriendsList.
        /// </summary>
        public SearchMyFollowJosnDataItme[] peoplearray;
        public string havenextpage;
        public string total;
    }
    /// <summary>
    /// One user record. Every value, including counts and coordinates, arrives as a string. userid
    /// is the key used to avoid duplicates in the recent list, and username is the value handed
    /// back through app.atFriend.
    /// </summary>
    public class SearchMyFollowJosnDataItme
    {
        public string userid;
        public string username;
        public string userlat;
        public string userlon;
        public string userurl;
        public string gender;
        public string birthday;
        public string locdesc;
        public string distance;
        public string is_tortabex_vip;
        public string place_count;
        public string follows_count;
        public string fans_count;
        public string isfollow;
    }
}
