/*
 * Searches users by a key, taken from the "searchKey" query string on the first navigation or
 * typed into searchBox, and lists the results in listUser through userItems. Each search or page
 * request goes through app.netWork.SearchUser with the loaded count as its start position.
 * ProgressCallBack tells a new search from an appended page by the request id stored for each.
 * userJson holds the merged results in the same order as userItems, so a selected index maps
 * straight to a user. More results load from the More button or when scrolling stops at the end of
 * the list, and the progress bar's visibility acts as a busy flag for new searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using syvinor.Network;
using LazyListBox;
using Microsoft.Phone.Shell;

namespace syvinor.Person
{
    public partial class FindPeopleInnerPage : PhoneApplicationPage, INetCallBack, Misc.INetImgCallback
    {
        private System.Collections.ObjectModel.ObservableCollection<hello.Misc.MessageItem> userItems =
                                 new System.Collections.ObjectModel.ObservableCollection<hello.Misc.MessageItem>();

        App app = Application.Current as App;
        int SearchRequestId;
        int addRequestId;
        int offset;
        string searchKey;
        UserJson userJson;
        /// <summary>
        /// Set after the first OnNavigatedTo, so returning from a user page keeps the current
        /// results instead of searching again.
        /// </summary>
        private bool isBack;

        private System.Windows.Controls.ProgressBar bar;
        public FindPeopleInnerPage()
        {
            InitializeComponent();
            var progressIndicatorStyle = Application.Current.Resources["PerformanceProgressBar"] as Style;
            if (null == progressIndicatorStyle)
            {
                throw new InvalidOperationException("The style was not found.");
            }

            bar = new System.Windows.Controls.ProgressBar()
            {
                IsIndeterminate = true,
                Style = progressIndicatorStyle,
            };

            LayoutRoot.Children.Add(bar);
            bar.Visibility = Visibility.Collapsed;
        }

        /// <summary>  
        /// Notifies the page that the application has initialized.  
        /// </summary>  
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            BuildApplicationBar();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Any exception in this block is caught and discarded, so base.OnNavigatedTo still
            // runs.
            try
            {
                if (!isBack)
                {
                    if (NavigationContext.QueryString.Count > 0)
                    {
                        searchKey = NavigationContext.QueryString["searchKey"].ToString();
                        if (!string.IsNullOrEmpty(searchKey))
                        {
                            PageTitle.Text = searchKey;

                            // The third argument is the start position in the results; 0 asks for
                            // the beginning, and GetMoreUser passes the loaded count instead.
                            SearchRequestId = app.netWork.SearchUser(searchKey, 10, 0, true, "1000", true, this);

                        }

                    }
                }

                isBack = true;

                BuildApplicationBar();
            }
            catch (Exception)
            {
            }

            base.OnNavigatedTo(e);
        }

        private void BuildApplicationBar()
        {
            // Expects the application bar defined in XAML to have at least one icon button; its
            // label comes from the localized resources.
            var refreshButton = base.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            refreshButton.Text = AppResource.Refresh;
        }

        void SetAddMoreVisible(bool isVisible)
        {
            if (isVisible)
            {
                notesPanel.Visibility = Visibility.Visible;
            }
            else
            {
                notesPanel.Visibility = Visibility.Collapsed;
            }
        }

        public void ProgressCallBack(System.IO.Stream stream, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            SetAddMoreVisible(false);

            // Both checks run on their own; a search response replaces userJson and rebuilds the
            // list from scratch.
            if (SearchRequestId == id)
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer ser =
                          new DataContractJsonSerializer(typeof(UserJson));
                userJson = (UserJson)ser.ReadObject(stream);
                InitializeUsers(true);
            }

            if (addRequestId == id)
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer ser =
                    new DataContractJsonSerializer(typeof(UserJson));
                UserJson moreUsers = (UserJson)ser.ReadObject(stream);
                // offset becomes the old length before the merge, so InitializeUsers(false) adds
                // only new entries: 10 loaded plus 10 received gives newCount 20, with items built
                // from index 10.
                offset = userJson.data.peoplearray.Count();

                userJson.data.havenextpage = moreUsers.data.havenextpage;

                var newCount = userJson.data.peoplearray.Count() + moreUsers.data.peoplearray.Count();
                var newArray = new UserJsonDatapeoplearray[newCount];

                userJson.data.peoplearray.CopyTo(newArray, 0);
                
                // peoplearray still refers to the old array inside this loop because it is
                // replaced only afterwards, so slot 10 maps to the first new entry.
                for (int i = userJson.data.peoplearray.Count(); i < newCount; i++)
                {
                    newArray[i] = moreUsers.data.peoplearray[i - userJson.data.peoplearray.Count()];
                }

                userJson.data.peoplearray = newArray;

                InitializeUsers(false);
            }
            BuildApplicationBar();
        }


        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            // Only resets the busy indicators; the error data and id are not used.
            bar.Visibility = Visibility.Collapsed;
            SetAddMoreVisible(false);
            return false;
        }

        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            var imageId = int.Parse(id);
            // Unlike FansPage there is no break, so every item that shares the id receives the
            // image.
            for (int i = 0; i < userItems.Count(); i++)
            {
                if (imageId == userItems[i].ImageId)
                {
                    this.userItems[i].Image = bmp;
                }
            }
        }

        public void InitializeUsers(bool isRefresh)
        {
            if (userJson == null) return;

            if (isRefresh)
            {
                offset = 0;
                userItems.Clear();
            }

            // An empty result shows a notice and leaves the page when back navigation is possible;
            // this also happens for a repeated search.
            if (userJson.data.peoplearray.Count() <= 0)
            {
                MessageBox.Show(AppResource.SearchPictureNoPersonTips1);
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
                return;
            }

            for (int i = offset; i < userJson.data.peoplearray.Count(); i++)
            {
                hello.Misc.MessageItem msgItem = new hello.Misc.MessageItem();
                UserJsonDatapeoplearray item = userJson.data.peoplearray[i];
                msgItem.TextOne = item.username;
                msgItem.TextThree = " " + item.locdesc + " " + item.birthday;

                if (item.gender == AppResource.Male)
                {
                    msgItem.Gender = new BitmapImage(new Uri("../Images/people_male.png", UriKind.Relative));
                }
                if (item.gender == AppResource.Female)
                {
                    msgItem.Gender = new BitmapImage(new Uri("../Images/people_female.png", UriKind.Relative));
                }
                // Users with an empty picture url get no image request.
                if (item.userurl.Length > 0)
                {
                    msgItem.ImageId = app.netImg.AddRequest(item.userurl, this);
                }

                userItems.Add(msgItem);
                listUser.ItemsSource = userItems;
            }
        }

        private void txtKey_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtKey_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void listUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var index = listUser.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            // Resetting the selection re-enters this handler with index -1, which returns at once,
            // and lets the same row be chosen again.
            listUser.SelectedIndex = -1;

            string applicationUrl = "/Person/OtherPersonPage.xaml?id=";
            applicationUrl += userJson.data.peoplearray[index].userid;

            this.NavigationService.Navigate(new Uri(applicationUrl, UriKind.Relative));
        }

        public void appBarButton_Click(object sender, EventArgs e)
        {
            bar.Visibility = Visibility.Visible;

            // Reloads from the start for the current key; the new SearchRequestId sends the
            // response through the rebuild path.
            SearchRequestId = app.netWork.SearchUser(searchKey, 10, 0, true, "1000", true, this);
            this.Focus();
        }

        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            GetMoreUser();
        }

        public void GetMoreUser()
        {
            if (userJson == null)
            {
                return;
            }
            var total = userJson.data.peoplearray.Count();
            // Loads more only while offset is below the loaded count and havenextpage equals
            // "true": after a first page of 10, offset 0 is below 10, so the request starts at 10.
            if (offset < total && userJson.data.havenextpage.CompareTo("true") == 0)
            {
                bar.Visibility = Visibility.Visible;
                SetAddMoreVisible(true);

                addRequestId = app.netWork.SearchUser(searchKey, 10, total, true, "1000", true, this);
            }
        }

        private void listUser_ScrollingStateChanged(object sender, LazyListBox.ScrollingStateChangedEventArgs e)
        {
            LazyListBox.LazyListBox listBox = sender as LazyListBox.LazyListBox;

            // Runs only once scrolling has stopped, and checks every ScrollBar found in the list's
            // visual tree, whether horizontal or vertical.
            if (listBox != null && !listBox.IsScrolling)
            {
                var scrollBars = syvinor.Misc.ConstData.GetVisualChildCollection<ScrollBar>(listBox);
                foreach (var scrollBar in scrollBars)
                {
                    var valueObj = scrollBar.GetValue(RangeBase.ValueProperty);
                    var maximumObj = scrollBar.GetValue(RangeBase.MaximumProperty);

                    if (valueObj != null && maximumObj != null)
                    {
                        double value = (double)valueObj;
                        double maximum = (double)maximumObj;
                        // it wont skip the first time
                        if (value != 0)
                        {
                            // Being within one unit of the maximum counts as the end: with a
                            // maximum of 500, a value of 499.5 gives a gap of -0.5 and calls
                            // GetMoreUser, while 498 does not.
                            var gap = value - maximum;

                            if (gap >= -1)//find the end of the listBox
                            {
                                GetMoreUser();

                            }
                        }
                    }
                }

            }
        }


        private void PhoneTextBox_ActionIconTapped(object sender, EventArgs e)
        {
            // The key comes from the text box, and any later pages that GetMoreUser requests use
            // it too.
            searchKey = this.searchBox.Text;
            if (string.IsNullOrEmpty(searchKey))
            {
                return;
            }

            // A visible progress bar means a request is pending, so no new search starts.
            if (this.bar.Visibility == Visibility.Visible) return;

            bar.Visibility = Visibility.Visible;
            SetAddMoreVisible(true);
            SearchRequestId = app.netWork.SearchUser(searchKey, 10, 0, true, "1000", true, this);
            this.Focus();
        }


    }

    /// <summary>
    /// Shape of the SearchUser response for DataContractJsonSerializer; property names must match
    /// the JSON keys, and every value, havenextpage included, is read as a string.
    /// </summary>
    public class UserJson
    {
        public string rsp { set; get; }
        public UserJsonData data { set; get; }
    }

    public class UserJsonData
    {
        public string total { set; get; }
        public UserJsonDatapeoplearray[] peoplearray { set; get; }
        public string havenextpage { set; get; }
    }

    public class UserJsonDatapeoplearray
    {
        public string userid { set; get; }
        public string username { set; get; }
        public string userlat { set; get; }
        public string userlon { set; get; }
        public string userurl { set; get; }
        public string online { set; get; }
        public string gender { set; get; }
        public string birthday { set; get; }
        public string locdesc { set; get; }
        public string userlastplacename { set; get; }
        public string userlastplaceid { set; get; }
        public string userlastplacetime { set; get; }
    }
}
