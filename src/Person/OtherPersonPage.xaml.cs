/*
 * Shows one user's profile in a panorama with sections for a profile summary, a picture calendar,
 * followed users, fans, visitors and badges, and loads the first five sections the first time
 * their panorama item is selected. Each call on app.netWork returns an integer request id that is
 * kept in a field, and ProgressCallBack compares each reply's id with those fields to pick the
 * JSON type to read and the Initialize or Add method that rebuilds the view. Image downloads also
 * return ids, and ProgressImgCallback matches each one against the badge, fans, follow, visitor
 * and calendar items to place the bitmap. Paging appends each new server page to the stored arrays
 * and builds only the rows past a saved offset. The shared progress bar also serves as a busy flag
 * that blocks some taps while a request is pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using Coding4Fun.Phone.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls.Maps;
using syvinor.Misc;
using syvinor.Controls;
using hello.Misc;
using System.Device.Location;
using LazyListBox;
using syvinor.Network;
using System.Xml.Serialization;
using syvinor.HomePage;
using ClassDataModel = syvinor.Misc.ClassDataModel;

namespace syvinor.Person
{
    public partial class OtherPersonPage : PhoneApplicationPage,INetCallBack,INetImgCallback
    {
        /// <summary>
        /// Id of the user whose profile is shown. It comes from the "id" query value or, after a
        /// lookup by username, from the id in the detail reply. It is compared with
        /// app.login.data.USER_ID to choose between own-profile and other-profile texts and app
        /// bars.
        /// </summary>
        private string personId;
        /// <summary>
        /// Read only when the query string has no "id" entry, and used once to request the profile
        /// by name.
        /// </summary>
        private string username;
        /// <summary>
        /// Row of the fans or follow list whose follow button was tapped, so the follow reply knows
        /// which row to update. It is reset to -1 after a SUCCESS reply.
        /// </summary>
        private int listIndex = -1;
        /// <summary>
        /// This and the following int fields hold the id returned by the last request of each kind.
        /// ProgressCallBack tests them in a fixed else-if order, so a reply goes to the first field
        /// that equals its id. All of them start at 0.
        /// </summary>
        private int personDetailId;
        private int addCalendarRequestId;
        private int badgeId;
        private int waveId;
        private int addFollowId;
        private int addFollowListFansId;
        private int delFollowListFansId;
        private int addFollowListId;
        private int delFollowListId;
        private int delFollowId;
        private int blockId;
        private int unblockId;
        /// <summary>
        /// Last profile reply. It stays null until the first detail reply arrives, and the app bar,
        /// follow and message handlers use its data fields for their state.
        /// </summary>
        MyDetailJosn personDetail;
        /// <summary>
        /// Rows bound to FansList, built from fansJosn.data.array in the same order, so a list row
        /// index is also an index into that array.
        /// </summary>
        ObservableCollection<StarItem> fansItems = new ObservableCollection<StarItem>();
        /// <summary>
        /// Set true only while UpdataFansList or UpdataFollowList rebuilds a list, so that rebuild
        /// does not move the selection back to the first row. The first-page reply branches clear
        /// it again.
        /// </summary>
        private bool isUpdate = false;
        private int calendarRequestId;
        /// <summary>
        /// Accumulated calendar days. from_date and havenextpage always come from the newest page,
        /// and the next "load more" request continues from that from_date.
        /// </summary>
        CalendarListJosn calendarListJosn;
        FansListJosn fansJosn;
        int fansRequest;
        /// <summary>
        /// Number of fans rows already turned into StarItems. InitializeFansList(false) starts
        /// building at this index, so only newly merged rows are added.
        /// </summary>
        int fansOffset;
        int addFansRequest;
        /// <summary>
        /// The follow list uses the same JSON type as the fans list, so both lists share
        /// row-building logic and the same array element type.
        /// </summary>
        FansListJosn followJosn;
        int followRequest;
        int moreFollowRequest;
        int followOffset;
        /// <summary>
        /// calendarImages and calendarImageIds are parallel lists. Entry i of calendarImageIds is
        /// the image request whose bitmap goes into calendarImages[i], so both lists must always be
        /// added to and cleared together.
        /// </summary>
        List<Image> calendarImages = new List<Image>();
        List<int> calendarImageIds = new List<int>();
        private App app = Application.Current as App;
        ObservableCollection<StarItem> followItems = new ObservableCollection<StarItem>();
        ObservableCollection<StarItem> visitorItems = new ObservableCollection<StarItem>();
        VisitorListJosn visitorJosn;
        int visitorId;
        int moreVisitorRequest;
        int visitorOffset;
        ObservableCollection<BadgeListItem> badgeListItems = new ObservableCollection<BadgeListItem>();
        /// <summary>
        /// Progress bar created in code and added to LayoutRoot. It is visible while a request is
        /// pending, and several handlers check its visibility as a busy flag.
        /// </summary>
        ProgressBar bar;
        ObservableCollection<CalendarListItem> calendarListItem = new ObservableCollection<CalendarListItem>();
        /// <summary>
        /// False until the first-load work has run. After that, OnNavigatedTo treats every later
        /// arrival as a return to the page.
        /// </summary>
        private bool isBack = false;
        int ShakeRequestId;
        /// <summary>
        /// Adds the page name to a trail kept on the App object, builds the progress bar from a
        /// shared resource style and starts with the AppBar1 bar.
        /// </summary>
        public OtherPersonPage()
        {
            InitializeComponent();
            app.Action_Chain += "OtherPersonPage;";
            Style style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (style == null)
            {
                // The page cannot build its progress bar without the PerformanceProgressBar style,
                // so construction stops here.
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar() { IsIndeterminate = true, Style = style };
            // The bar is added last so it is drawn above the earlier LayoutRoot children, and it
            // stays collapsed until a request starts.
            LayoutRoot.Children.Add(bar);
            bar.Visibility = Visibility.Collapsed;
            ApplicationBar = (ApplicationBar)Resources["AppBar1"];
            // No profile is loaded yet, so unless personId equals the logged-in id,
            // ShowApplicationBar takes its null-detail branch: it labels buttons 0 to 3 and
            // disables every button except refresh.
            ShowApplicationBar();
            // Keeps the first OnNavigatedTo or Loaded call on the full first-load path.
            isBack = false;
        }

        /// <summary>
        /// Whichever of this handler and OnNavigatedTo runs first while isBack is false does the
        /// first-load work and sets isBack. The other then returns early or takes the return-visit
        /// path.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (isBack)
            {
                return;
            }
            isBack = true;
            GetOtherInfo();
        }
        /// <summary>
        /// Selects the panorama item named by the "index" query value. Without one, it only shows
        /// the progress bar when a profile is expected but not loaded yet. Unlike OnNavigatedTo, it
        /// sends no request.
        /// </summary>
        public void GetOtherInfo()
        {
            if (NavigationContext.QueryString.Count > 0)
            {
                // A missing "index" key or a value that int.Parse cannot read throws, and the
                // catch falls back to the same progress-bar check as the empty-string case.
                try
                {
                    string indexString = NavigationContext.QueryString["index"].ToString();
                    if (!string.IsNullOrEmpty(indexString))
                    {
                        OtherPersonPanorama.SelectedIndex = int.Parse(indexString);
                    }
                    else
                    {
                        if (personId.Length > 0 && personDetail == null)
                        {
                            bar.Visibility = Visibility.Visible;
                        }
                    }
                }
                catch (Exception)
                {
                    if (personId.Length > 0 && personDetail == null)
                    {
                        bar.Visibility = Visibility.Visible;
                    }
                }

            }

        }
        /// <summary>
        /// Stops and hides the progress bar while the page is off screen. OnNavigatedTo turns
        /// IsIndeterminate back on when the page returns.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            bar.Visibility=System.Windows.Visibility.Collapsed;
            bar.IsIndeterminate=false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        /// <summary>
        /// On the first arrival, reads the target user from the query string, sets the empty-list
        /// texts and requests the profile. Later arrivals only reload the calendar when the app
        /// asks for it.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);          
            bar.IsIndeterminate = true;
            if (isBack)
            {
                // The app-wide flag asks for a calendar reload when the page is returned to. It is
                // cleared either way, so one setting causes at most one reload.
                if (app.otherPersonisneedrefresh)
                {
                    bar.Visibility = Visibility.Visible;
                    calendarRequestId = app.netWork.GetPeopleCalendar(personId, "", this);
                }
                app.otherPersonisneedrefresh = false;
                return;
            }
            isBack = true;
            if (NavigationContext.QueryString.Count > 0)
            {
                // A query without "id" makes the indexer throw, and the catch falls back to a
                // lookup by "username".
                try
                {
                    personId = NavigationContext.QueryString["id"].ToString();
                }
                catch (Exception )
                {
                    username = NavigationContext.QueryString["username"].ToString();
                }
                if (!string.IsNullOrEmpty(personId))
                {
                    // The empty-list hints differ for one's own profile and someone else's. The
                    // visitor hint is the same in both branches.
                    if (personId == app.login.data.USER_ID)
                    {
                        meit.Text = AppResource.NoPhoto_Me;
                        meitFellow.Text = AppResource.NoFellow_Me;
                        meitFans.Text = AppResource.NoFans_Me;
                        NoVistitorText.Text = AppResource.NoVistitorTips;
                    }
                    else
                    {
                        meit.Text = AppResource.NoPhoto_It ;
                        meitFellow.Text = AppResource.NoFellow_It;
                        meitFans.Text = AppResource.NoFans_It;
                        NoVistitorText.Text = AppResource.NoVistitorTips;
                    }
                    try
                    {
                        // Only index "0", the summary section, sends the detail request here.
                        // Other indexes just select their panorama item.
                        string indexString = NavigationContext.QueryString["index"].ToString();
                        if (!string.IsNullOrEmpty(indexString))
                        {
                            OtherPersonPanorama.SelectedIndex = int.Parse(indexString);
                            if (indexString == "0")
                            {
                                bar.Visibility = Visibility.Visible;
                                // The detail request always asks for "calendar" and sends the
                                // app's current longitude and latitude as strings.
                                personDetailId = app.netWork.GetPersonDetail(personId, "calendar", app.lon.ToString(), app.lat.ToString(), this);
                            }
                        }
                        else
                        {
                            // No index was given, so the summary is requested unless a profile is
                            // already loaded.
                            if (personId.Length > 0 && personDetail == null)
                            {
                                bar.Visibility = Visibility.Visible;
                                personDetailId = app.netWork.GetPersonDetail(personId, "calendar", app.lon.ToString(), app.lat.ToString(), this);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        if (personId.Length > 0 && personDetail == null)
                        {
                            bar.Visibility = Visibility.Visible;
                            personDetailId = app.netWork.GetPersonDetail(personId, "calendar", app.lon.ToString(), app.lat.ToString(), this);
                        }
                    }

                }
                else if (!string.IsNullOrEmpty(username))
                {
                    // Lookup by username. personId is still empty here and gets filled from the
                    // reply in InitializeMyDetail. Until then, Panorama_SelectionChanged does
                    // nothing.
                    personDetailId = app.netWork.GetPersonDetailByUsername(username,"calendar",app.lon.ToString(),app.lat.ToString(),this);
                }

            }
        }        

        /// <summary>
        /// Single entry point for every JSON reply. It hides the progress bar and the loading-more
        /// panel, picks the branch whose stored request id equals id, then rebuilds the app bar
        /// from the current personDetail. Any exception while reading or applying a reply shows the
        /// DataError message through the dispatcher instead of escaping.
        /// </summary>
        public void ProgressCallBack(Stream stream, int id)
        {          
            try
            {
                bar.Visibility = Visibility.Collapsed;
                SetAddMoreVisible(false);
                if (personDetailId == id)
                {
                    // A full profile reply replaces the cached one, and InitializeMyDetail redraws
                    // the header from it.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(MyDetailJosn));
                    personDetail = (MyDetailJosn)serializer.ReadObject(stream);
                    InitializeMyDetail();
                }
                else if (calendarRequestId == id)
                {
                    // A first or refreshed calendar page replaces the stored days and redraws the
                    // whole picture panel.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CalendarListJosn));
                    calendarListJosn = (CalendarListJosn)serializer.ReadObject(stream);
                    InitializeCalendarList(true);
                }
                else if (addCalendarRequestId == id)
                {
                    // Follow-up calendar page. The stored from_date and havenextpage are advanced,
                    // the day arrays are joined with the old days first, and only the new days are
                    // drawn. For example, 3 stored days and 2 new days give a 5-slot array, with
                    // the old days at 0..2 and the new days at 3..4.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CalendarListJosn));
                    CalendarListJosn moreDays = (CalendarListJosn)serializer.ReadObject(stream);
                    calendarListJosn.data.from_date = moreDays.data.from_date;
                    calendarListJosn.data.havenextpage = moreDays.data.havenextpage;
                    int newCount = moreDays.data.data.Count();
                    int oldCount = calendarListJosn.data.data.Count();
                    int totalCount = newCount + oldCount;
                    CalendarListJosnDataData[] allArray = new CalendarListJosnDataData[totalCount];
                    calendarListJosn.data.data.CopyTo(allArray, 0);
                    for (int i = oldCount; i < totalCount; i++)
                    {
                        allArray[i] = moreDays.data.data[i - oldCount];
                    }
                    calendarListJosn.data.data = allArray;
                    // AddMyDetail draws only moreDays, because the earlier days are already in
                    // wrapPanel.
                    AddMyDetail(moreDays);
                }
                else if (visitorId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(VisitorListJosn));
                    // A first visitor page replaces the stored list. isUpdate is cleared so the
                    // rebuild selects the first row.
                    visitorJosn = (VisitorListJosn)serializer.ReadObject(stream);
                    isUpdate = false;
                    InitializeVisitorList(true);
                }
                else if (moreVisitorRequest == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(VisitorListJosn));
                    VisitorListJosn moreVisitors = (VisitorListJosn)serializer.ReadObject(stream);
                    // The offset is set to the old count before merging, so
                    // InitializeVisitorList(false) builds only the new rows. For example, 20
                    // stored and 10 new visitors give offset 20 and a 30-slot array, and rows
                    // 20..29 are added.
                    visitorOffset = visitorJosn.data.visitorarr.Count();
                    visitorJosn.data.havenextpage = moreVisitors.data.havenextpage;
                    int totalCount = moreVisitors.data.visitorarr.Count() + visitorJosn.data.visitorarr.Count();
                    ClassDataModel.VisitorListJosnDataArrayItem[] allArray = new ClassDataModel.VisitorListJosnDataArrayItem[totalCount];
                    visitorJosn.data.visitorarr.CopyTo(allArray, 0);
                    int oldCount = visitorJosn.data.visitorarr.Count();
                    for (int i = oldCount; i < totalCount; i++)
                    {
                        allArray[i] = moreVisitors.data.visitorarr[i - oldCount];
                    }
                    visitorJosn.data.visitorarr = allArray;
                    InitializeVisitorList(false);
                }
                else if (waveId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(PeopleWaveJosn));
                    PeopleWaveJosn peopleWaveJosn = (PeopleWaveJosn)serializer.ReadObject(stream);
                    // The wave is confirmed only when the server answers "SUCCESS" and a profile
                    // is loaded, because the message needs the person's name.
                    if (peopleWaveJosn.data.data == "SUCCESS" && personDetail != null)
                    {
                        MessageBox.Show(AppResource.HaveAWaveSuccess1+" "+personDetail.data.name+AppResource.HaveAWaveSuccess2);
                    }
                }
                else if (addFollowId == id)
                {
                    // After a follow succeeds, the cached isfollow becomes "true", so the next tap
                    // on the header button or the follow action sends a DelFollow instead.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(stream);
                    if (peopleFollowJosn.data.follow == "SUCCESS")
                    {
                        if (personDetail != null)
                        {
                            personDetail.data.isfollow = "true";
                        }
                        pictureTitle.SetPersonBtnText(AppResource.DelFollow);
                    }
                }
                else if (delFollowId == id)
                {
                    // Mirror of the follow case: the cached flag becomes "false" and the header
                    // button offers to follow again.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(stream);
                    if (peopleFollowJosn.data.follow == "SUCCESS")
                    {
                        if (personDetail != null)
                        {
                            personDetail.data.isfollow = "false";
                        }
                        pictureTitle.SetPersonBtnText(AppResource.AddFellow);
                    }
                }
                else if (addFollowListId == id)
                {
                    // Follow action on a row of the follow list. listIndex, saved when the row
                    // button was tapped, says which row to update.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(stream);
                    if (peopleFollowJosn.data.follow == "SUCCESS")
                    {
                        UpdataFollowList(listIndex,true);
                        listIndex = -1;                    
                    }
                }
                else if (delFollowListId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(stream);
                    if (peopleFollowJosn.data.follow == "SUCCESS")
                    {
                        UpdataFollowList(listIndex, false);
                        listIndex = -1;
                    }
                }
                else if (addFollowListFansId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(stream);
                    if (peopleFollowJosn.data.follow == "SUCCESS")
                    {
                        UpdataFansList(listIndex, true);
                        listIndex = -1;
                    }
                }
                else if (delFollowListFansId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(stream);
                    if (peopleFollowJosn.data.follow == "SUCCESS")
                    {
                        UpdataFansList(listIndex, false);
                        listIndex = -1;
                    }
                }
                else if (fansRequest == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FansListJosn));
                    fansJosn = (FansListJosn)serializer.ReadObject(stream);
                    // The empty-list hint is reset from whether the shown profile is the logged-in
                    // user's before the list is rebuilt.
                    if (personId == app.login.data.USER_ID)
                    {
                        meitFans.Text = AppResource.NoFans_Me;
                    }
                    else
                    {
                        meitFans.Text = AppResource.NoFans_It;
                    }
                    isUpdate = false;
                    InitializeFansList(true);
                    bar.Visibility = Visibility.Collapsed;
                }
                else if (addFansRequest == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FansListJosn));
                    FansListJosn moreFans = (FansListJosn)serializer.ReadObject(stream);
                    // Same merge as for visitors: fansOffset becomes the old count, so only the
                    // appended rows are built. If the new page is empty, fansOffset equals the
                    // array count and AddFansList stops asking for more.
                    fansOffset = fansJosn.data.array.Count();
                    fansJosn.data.havenextpage = moreFans.data.havenextpage;
                    int totalCount=moreFans.data.array.Count()+fansJosn.data.array.Count();
                    FansListJosnDataData[] allArray = new FansListJosnDataData[totalCount];
                    fansJosn.data.array.CopyTo(allArray, 0);
                    int oldCount=fansJosn.data.array.Count();
                    for (int i = oldCount; i < totalCount; i++)
                    {
                        allArray[i] = moreFans.data.array[i - oldCount];
                    }
                    fansJosn.data.array = allArray;
                    InitializeFansList(false);
                    bar.Visibility = Visibility.Collapsed;
                }
                else if (followRequest == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FansListJosn));
                    followJosn = (FansListJosn)serializer.ReadObject(stream);
                    if (personId == app.login.data.USER_ID)
                    {
                        meitFellow.Text = AppResource.NoFellow_Me;
                    }
                    else
                    {
                        meitFellow.Text = AppResource.NoFellow_It;
                    }
                    isUpdate = false;                    
                    InitializeFollowList(true);
                    bar.Visibility = Visibility.Collapsed;
                }
                else if (moreFollowRequest == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FansListJosn));
                    FansListJosn moreFollows = (FansListJosn)serializer.ReadObject(stream);
                    // Same append-and-offset merge as for fans, applied to the follow list.
                    followJosn.data.havenextpage = moreFollows.data.havenextpage;
                    followOffset = followJosn.data.array.Count();
                    int totalCount = moreFollows.data.array.Count() + followJosn.data.array.Count();
                    FansListJosnDataData[] allArray = new FansListJosnDataData[totalCount];
                    followJosn.data.array.CopyTo(allArray, 0);
                    int oldCount = followJosn.data.array.Count();
                    for (int i = oldCount; i < totalCount; i++)
                    {
                        allArray[i] = moreFollows.data.array[i - oldCount];
                    }
                    followJosn.data.array = allArray;
                    InitializeFollowList(false);
                    bar.Visibility = Visibility.Collapsed;
                }         
                else if (unblockId == id)
                {
                    // block_from "0" marks the person as not blocked by the viewer.
                    // ShowApplicationBar at the end of this method sets button 3's label and icon
                    // again from that value.
                    MessageBox.Show(AppResource.UnblockSuccess);
                    personDetail.data.block_from = "0";
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.DelBlock;
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).IconUri = new Uri("/Images/PersonPageIcon/me_unblock2.png", UriKind.Relative);
                }
                else if (blockId == id)
                {
                    // block_from "1" is the value ApplicationBarIconBlock_Click reads to send an
                    // unblock next time.
                    MessageBox.Show(AppResource.BlockSuccess);
                    personDetail.data.block_from = "1";
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.Block;
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).IconUri = new Uri("/Images/PersonPageIcon/me_block2.png", UriKind.Relative);
                }
                else if (ShakeRequestId == id)
                {
                    // The reply to the button-1 zombie action carries a server message to show.
                    // The profile is then requested again, so zombie state and the app bar are
                    // redrawn from fresh data.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ZombieJson));
                    ZombieJson zombieJson = (ZombieJson)serializer.ReadObject(stream);
                    MessageBox.Show(zombieJson.data.msg);
                    personDetailId = app.netWork.GetPersonDetail(personId, "calendar", app.lon.ToString(), app.lat.ToString(), this);
                }
                // Runs after every reply, including one whose id matches no stored field, so the
                // bar is hidden and the app bar is rebuilt even then.
                bar.Visibility = Visibility.Collapsed;                
                ShowApplicationBar();            
            }
            catch (Exception)
            {
                Dispatcher.BeginInvoke(() => { MessageBox.Show(AppResource.DataError); });
            }
        }
        /// <summary>
        /// Updates the follow state of one follow-list row after the server confirmed it, then
        /// rebuilds the whole list from followJosn. Because the rebuild creates new items from
        /// isfollow, the row's final buttons depend on the cached isfollow value, not on the
        /// visibilities set first. isUpdate is raised around the rebuild so the selection is not
        /// reset.
        /// </summary>
        public void UpdataFollowList(int index,bool addFollow)
        {
            // Returns without change for the -1 "no row pending" value or any index past the
            // current item count.
            if (index < 0 || index > followItems.Count)
            {
                return;
            }
            if (index > followJosn.data.array.Count())
            {
                return;
            }
            if (addFollow)
            {
                followItems[index].showAdd = Visibility.Collapsed;
                followItems[index].showFellowed = Visibility.Collapsed;
                followJosn.data.array[index].isfollow = "true";
            }
            else
            {
                followItems[index].showAdd = Visibility.Collapsed;
                followItems[index].showFellowed = Visibility.Collapsed;
                followJosn.data.array[index].isfollow = "false";
            }
            isUpdate = true;
            InitializeFollowList(true);
            isUpdate = false;
        }

        /// <summary>
        /// Fans-list counterpart of UpdataFollowList. It flips the row between the add button and
        /// the followed marker, records the new isfollow in fansJosn and rebuilds the list with
        /// isUpdate raised.
        /// </summary>
        public void UpdataFansList(int index, bool addFollow)
        {
            if (index < 0 || index > fansItems.Count)
            {
                return;
            }
            if (index > fansJosn.data.array.Count())
            {
                return;
            }
            if (addFollow)
            {
                fansItems[index].showAdd = Visibility.Collapsed;
                fansItems[index].showFellowed = Visibility.Visible;
                fansJosn.data.array[index].isfollow = "true";
            }
            else
            {
                fansItems[index].showAdd = Visibility.Visible;
                fansItems[index].showFellowed = Visibility.Collapsed;
                fansJosn.data.array[index].isfollow = "false";
            }
            isUpdate = true;
            InitializeFansList(true);
            isUpdate = false;
        }
        /// <summary>
        /// Failure callback for JSON requests. It only hides the progress bar and leaves every
        /// stored request id and cached list as it was.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            return false;
        }

        /// <summary>
        /// Chooses and labels the app bar. For one's own profile it uses AppBar2 with just a
        /// refresh label. With no profile loaded, it labels buttons 0 to 3 as refresh, wave,
        /// private message and block and disables all but button 0. With a profile, it enables
        /// them, switches to AppBar1 and sets button 1 and button 3 from the profile's zombie,
        /// block_to and block_from fields.
        /// </summary>
        private void ShowApplicationBar()
        {
            if (personId == app.login.data.USER_ID)
            {
                ApplicationBar = (ApplicationBar)Resources["AppBar2"];
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;                
                return;
            }
            // Taken from the bar in place when the method starts, which is the bar the enable and
            // disable loops then walk.
            int count = ApplicationBar.Buttons.Count;
            if (personDetail == null)
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.HaveAWave;
                (ApplicationBar.Buttons[2] as ApplicationBarIconButton).Text = AppResource.SendPrivateLetter;
                (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.Block;
                // Starts at 1 so refresh stays usable while no profile is loaded.
                for (int i = 1; i < count; i++)
                {
                     (ApplicationBar.Buttons[i] as ApplicationBarIconButton).IsEnabled = false;
                }

                return;
            }
            else
            {
                if (personId == app.login.data.USER_ID)
                {
                    ApplicationBar = (ApplicationBar)Resources["AppBar2"];
                    (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;
                    return;
                }
                for (int i = 1; i < count; i++)
                {
                    (ApplicationBar.Buttons[i] as ApplicationBarIconButton).IsEnabled = true;
                }
                // Button labels and icons below are set on AppBar1, which is assumed to have at
                // least four buttons in refresh, wave, message, block order.
                ApplicationBar = (ApplicationBar)Resources["AppBar1"];
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;
                ApplicationBar.IsVisible = true;

                // zombie_activity "1" turns button 1 into the zombie action, and
                // ApplicationBarIconWave_Click then sends Shake_Zombie instead of a wave. Either
                // isfollow value gives the same wave label and icon.
                if (personDetail.data.zombie_activity == "1")
                {
                    (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.TagZombie;
                    (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri=new Uri("/Images/huangjiangshi.png",UriKind.Relative);
                }
                else
                {
                    if (personDetail.data.isfollow == "true")
                    {
                        (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.HaveAWave;
                        (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri("/Images/PersonPageIcon/me_wave2.png", UriKind.Relative);
                    }
                    else if (personDetail.data.isfollow == "false")
                    {
                        (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.HaveAWave;
                        (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IconUri = new Uri("/Images/PersonPageIcon/me_wave2.png", UriKind.Relative);
                    }
                }
                // Any block_to other than "0" disables waving and private messages, while refresh
                // and block stay enabled.
                if (personDetail.data.block_to != "0")
                {
                    (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = false;
                    (ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = false;
                }
                if (personDetail.data.block_from=="0")
                {                   
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.Block;
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).IconUri = new Uri("/Images/PersonPageIcon/me_block2.png", UriKind.Relative);
                }
                else
                {                    
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.DelBlock;
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).IconUri = new Uri("/Images/PersonPageIcon/me_unblock2.png", UriKind.Relative);
                }
            }
        }

        /// <summary>
        /// Receives downloaded bitmaps. The string id is parsed back to the int id AddRequest
        /// returned, and the collections are searched in order: badges, fans, follows, visitors,
        /// then calendar pictures. The first match gets the bitmap and the method returns, so each
        /// download fills one slot. For example, if calendarImageIds[3] is 57, a reply with id "57"
        /// and no earlier match sets calendarImages[3].Source.
        /// </summary>
        public void ProgressImgCallback(BitmapImage bmp, string id)
        {           
                int imageId = int.Parse(id);
                for (int i = 0; i < badgeListItems.Count; i++)
                {
                    if (imageId == badgeListItems[i].BadgeImgId)
                    {
                        badgeListItems[i].BadgeImg = bmp;
                        return;
                    }
                }
                for (int i = 0; i < fansItems.Count; i++)
                {
                    if (imageId == fansItems[i].ImageId)
                    {
                        fansItems[i].Image = bmp;
                        return;
                    }
                }
                for (int i = 0; i < followItems.Count; i++)
                {
                    if (imageId == followItems[i].ImageId)
                    {
                        followItems[i].Image = bmp;
                        return;
                    }
                }
                for (int i = 0; i < visitorItems.Count; i++)
                {
                    if (imageId == visitorItems[i].ImageId)
                    {
                        visitorItems[i].Image = bmp;
                        return;
                    }
                }

                for (int i = 0; i < calendarImageIds.Count(); i++)
                {
                    if (imageId == calendarImageIds[i])
                    {
                        calendarImages[i].Source = bmp;
                        return;
                    }
                }
           
        }
        /// <summary>
        /// Builds visitor rows from visitorJosn. With isRefresh true it clears the rows and starts
        /// at index 0. Otherwise it appends rows from visitorOffset to the end, so with an offset
        /// of 20 and a count of 30 it adds ten rows. It also switches between the list and its
        /// empty-state panel from the total count.
        /// </summary>
        private void InitializeVisitorList(bool isRefresh)
        {
                if (visitorJosn == null)
                {
                    return;
                }
                if (isRefresh)
                {
                    visitorOffset = 0;
                    visitorItems.Clear();
                }
                int count = visitorJosn.data.visitorarr.Count();
                if (count > 0)
                {
                    VisitorList.Visibility = Visibility.Visible;
                    noVistitors.Visibility = Visibility.Collapsed;
                }
                else
                {
                    VisitorList.Visibility = Visibility.Collapsed;
                    noVistitors.Visibility = Visibility.Visible;
                }
                for (int i = visitorOffset; i < count; i++)
                {
                    ClassDataModel.VisitorListJosnDataArrayItem visitor = visitorJosn.data.visitorarr[i];
                    StarItem item = new StarItem();
                    item.TextOne = " " + visitor.locdesc;
                    item.TextThree = visitor.name + " " + visitor.age;
                    item.VisitorTime = visitor.viewedtime;
                    // A distance of "-1" leaves DistanceText unset, so no distance is shown for
                    // that visitor.
                    if (visitor.distance_android != "-1")
                    {
                       item.DistanceText = visitor.distance_android;
                    }
                    // Gender is compared with the localized Male and Female strings. Any other
                    // value leaves the gender icon empty.
                    if (visitor.gender == AppResource.Male)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_male.png", UriKind.Relative));
                    }
                    if (visitor.gender == AppResource.Female)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_female.png", UriKind.Relative));
                    }
                    // Visitor rows never show follow or followed buttons.
                    item.showAdd = Visibility.Collapsed;
                    item.showFellowed = Visibility.Collapsed;
                    // Each row starts with the shared default head picture. The thumbnail request
                    // id is stored on the row so ProgressImgCallback can replace it, and rows with
                    // no thumbnail_url keep the default.
                    item.Image = app.headPictrue;
                    if (!string.IsNullOrEmpty(visitor.thumbnail_url))
                    {
                        item.ImageId = app.netImg1.AddRequest(visitor.thumbnail_url, this);
                    }
                    visitorItems.Add(item);

                }
                VisitorList.ItemsSource = visitorItems;
                // Selecting row 0 is queued on the dispatcher so it runs after the list has taken
                // the new items. Appending a page leaves the current selection alone.
                if (isRefresh)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (VisitorList != null && VisitorList.Items.Count() > 0)
                        {
                            VisitorList.SelectedIndex = 0;
                            VisitorList.UpdateLayout();
                        }
                    });
                }
            }
        /// <summary>
        /// Redraws the picture calendar into wrapPanel. For each day it adds a date header control,
        /// then one 100-by-100 image per picture with a placeholder source. The image's request id
        /// goes into the parallel lists so ProgressImgCallback can fill it later, and the picture
        /// id goes in Tag for tap navigation.
        /// </summary>
        private void InitializeCalendarList(bool isRefresh)
        {
            try
            {
                if (calendarListJosn == null)
                {
                    return;
                }
                if (isRefresh)
                {
                    // The panel and both parallel lists are cleared together so image i still
                    // matches request id i after the redraw.
                    wrapPanel.Children.Clear();
                    calendarImages.Clear();
                    calendarImageIds.Clear();
                }
                int count = calendarListJosn.data.data.Count();
                if (count > 0)
                {
                    picture.Visibility = Visibility.Visible;
                    nopicture.Visibility = Visibility.Collapsed;
                }
                else
                {
                    picture.Visibility = Visibility.Collapsed;
                    nopicture.Visibility = Visibility.Visible;
                }
                for (int i = 0; i < count; i++)
                {
                    CalendarListItem calendarItem = new CalendarListItem();
                    CalendarListJosnDataData calendarDay = calendarListJosn.data.data[i];
                    syvinor.Controls.TimeStackPanelControl timeStackPanel = new syvinor.Controls.TimeStackPanelControl();
                    timeStackPanel.SetTextValue(calendarDay.day, calendarDay.week, calendarDay.year);
                    wrapPanel.Children.Add(timeStackPanel);
                    calendarItem.Day = calendarDay.day;
                    calendarItem.Year = calendarDay.year;
                    calendarItem.Week = calendarDay.week;
                    int pictureCount = calendarDay.picture.Count();
                    for (int j = 0; j < pictureCount; j++)
                    {
                        Image pictureImage = new Image();
                        pictureImage.Margin = new Thickness(5, 5, 5, 5);
                        pictureImage.Width = 100;
                        pictureImage.Height = 100;
                        pictureImage.Source = app.placefilled100;
                         int pictureRequestId = app.netImg1.AddRequest(calendarDay.picture[j].thumbnail_url, this);
                        calendarImages.Add(pictureImage);
                        calendarImageIds.Add(pictureRequestId);
                        // The Tag holds the picture's id, which WrapPanelSample_Tap appends to the
                        // place detail URL.
                        pictureImage.Tag = calendarDay.picture[j].id;
                        GestureListener gesListener = GestureService.GetGestureListener(pictureImage);
                        gesListener.Tap += new EventHandler<GestureEventArgs>(WrapPanelSample_Tap);
                        wrapPanel.Children.Add(pictureImage);


                        
                    }
                }


                // havenextpage is a string, so only the exact text "true" shows the load-more
                // button.
                if (calendarListJosn.data.havenextpage == "true")
                {
                    BtnPictureMore.Visibility = Visibility.Visible;
                }
                else
                {
                    BtnPictureMore.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception )
            {
                Dispatcher.BeginInvoke(() => { MessageBox.Show(AppResource.DataError); });
            }
        }
        /// <summary>
        /// Fills the summary section from personDetail. A reply with an empty id shows the
        /// not-found message and leaves the page. Otherwise personId is replaced by the returned
        /// id, which is how a lookup by username gets an id for the later section requests.
        /// </summary>
        private void InitializeMyDetail()
        {
            try
            {
                if (personDetail == null || personDetail.data == null)
                {
                    return;
                }                
                if (string.IsNullOrEmpty(personDetail.data.id))
                {
                    MessageBox.Show(AppResource.NoThisUserInBelrenor);
                    NavigationService.GoBack();
                    return;
                }
                personId = personDetail.data.id;
                if (personDetail.data.is_zombie == "true")
                {
                    jiangshiImage.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    jiangshiImage.Visibility = System.Windows.Visibility.Collapsed;
                }
                TitleControl.SetTitleName(personDetail.data.name);
                FellowBtn.SetNumValue(personDetail.data.followscount);
                FansBtn.SetNumValue(personDetail.data.fanscount);

                // Only one header mark is set: an organization gets the blue mark, otherwise a
                // super star gets the plain mark, and otherwise a VIP gets the red mark.
                if (personDetail.data.is_organization =="true")
                {
                    pictureTitle.SetStarUser_blue(true);
                }
                else
                {
                    if (personDetail.data.is_super_star == "true")
                    {
                        pictureTitle.SetStarUser(true);
                    }
                    else if (personDetail.data.is_tortabex_vip == "true")
                    {
                        pictureTitle.SetStarUser_red(true);
                    }
                }
                if (personId == app.login.data.USER_ID)
                {
                    meit.Text = AppResource.NoPhoto_Me;
                    pictureTitle.SetPersonBtnText(AppResource.ChangeSetting);
                }
                else
                {
                    meit.Text = AppResource.NoPhoto_It;
                    // Only an exact "false" offers to follow. Any other isfollow value shows the
                    // unfollow label.
                    if (personDetail.data.isfollow == "false")
                    {
                        pictureTitle.SetPersonBtnText(AppResource.AddFellow);
                    }
                    else
                    {
                        pictureTitle.SetPersonBtnText(AppResource.DelFollow);
                    }
                }
                pictureTitle.SetPersonName(personDetail.data.name);
                pictureTitle.SetPersonSex(personDetail.data.gender + " " + personDetail.data.age);     

                // The location is shown only when haveloc is "1" and locdesc does not contain the
                // fixed Chinese phrase checked here. In every other case the location line is
                // blanked.
                if (personDetail.data.haveloc == "1" && !personDetail.data.locdesc.Contains("尚未公开位置"))
                {
                    pictureTitle.SetPersonAdd(personDetail.data.locdesc);
                }
                else
                {
                    pictureTitle.SetPersonAdd(string.Empty);
                }
                // The trimmed text decides whether a hint is shown, but the untrimmed about_me is
                // what gets displayed.
                string aboutMe = personDetail.data.about_me.Trim();
                if (string.IsNullOrEmpty(aboutMe))
                {
                    pictureTitle.SelfIntrodouct.Visibility = Visibility.Visible;
                    if (personId == app.login.data.USER_ID)
                    {
                        pictureTitle.SetPersonTitle(AppResource.PersonSignedTips);
                    }
                    else
                    {
                        pictureTitle.SetPersonTitle(AppResource.PersonSignedTips2);
                    }
                }
                else
                {
                    pictureTitle.SelfIntrodouct.Visibility = Visibility.Visible;
                    pictureTitle.SetPersonTitle(personDetail.data.about_me);
                }

                pictureTitle.SetPersonSignenVisitiable(false);
                if (personDetail.data.thumbnail_url.Length > 0)
                {
                    // The head image request is handed the header's PersonHead control as its
                    // target rather than this page.
                    app.netImg1.AddRequest(personDetail.data.thumbnail_url, this.pictureTitle.PersonHead);
                }
                MyPlaceBtn.SetBtnNum(personDetail.data.placecount);
                // One thumbnail request is sent per place that has a thumbnail_url, into the
                // matching image slot of MyPlaceBtn.
                if (personDetail.data.places.Count() > 0)
                {
                    int placeCount = personDetail.data.places.Count();
                    for (int i = 0; i < placeCount; i++)
                    {
                        if (!string.IsNullOrEmpty(personDetail.data.places[i].thumbnail_url))
                        app.netImg1.AddRequest(personDetail.data.places[i].thumbnail_url, this.MyPlaceBtn.GetBtnImg(i));
                    }
                }
            }
            catch (Exception )
            {
                Dispatcher.BeginInvoke(() => { MessageBox.Show(AppResource.DataError); });
            }
        }
        /// <summary>
        /// Builds fans rows, following the same refresh or append rules as InitializeVisitorList.
        /// The logged-in user's own row shows no follow controls. Other rows show the followed
        /// marker when isfollow is "true" and the add button otherwise.
        /// </summary>
        private void InitializeFansList(bool isRefresh)
        {
            try
            {
                if (fansJosn == null)
                {
                    return;
                }
                if (isRefresh)
                {
                    fansOffset = 0;                
                    fansItems.Clear();
                }
                int count = fansJosn.data.array.Count();
                if (count > 0)
                {
                    FansList.Visibility = Visibility.Visible;
                    nofans.Visibility = Visibility.Collapsed;
                }
                else
                {
                    FansList.Visibility = Visibility.Collapsed;
                    nofans.Visibility = Visibility.Visible;
                }
                for (int i = fansOffset; i < count; i++)
                {
                    FansListJosnDataData fan = fansJosn.data.array[i];
                    StarItem item = new StarItem();
                    item.TextOne = " " + fan.locdesc;
                    item.TextThree = fan.display_name + " " + fan.age;
                    if (fan.gender == AppResource.Male)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_male.png", UriKind.Relative));
                    }
                    if (fan.gender == AppResource.Female)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_female.png", UriKind.Relative));
                    }
                    if (fan.user_id == app.login.data.USER_ID)
                    {
                        item.showAdd = Visibility.Collapsed;
                        item.showFellowed = Visibility.Collapsed;
                    }
                    else
                    {
                        if (fan.isfollow == "true")
                        {
                            item.showAdd = Visibility.Collapsed;
                            item.showFellowed = Visibility.Visible;
                        }
                        else
                        {
                            item.showFellowed = Visibility.Collapsed;
                            item.showAdd = Visibility.Visible;
                        }
                    }
                    item.Image = app.headPictrue;
                    // Unlike visitors, a thumbnail is requested for every fan, whether or not its
                    // URL is empty.
                    item.ImageId = app.netImg1.AddRequest(fan.thumbnail_url, this);
                    fansItems.Add(item);

                }
                FansList.ItemsSource = fansItems;                
                // Skipped while isUpdate is set, so a rebuild after a row's follow toggle does not
                // select row 0.
                if (isRefresh && !isUpdate)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (FansList != null && FansList.Items.Count() > 0)
                        {
                            FansList.SelectedIndex = 0;
                            FansList.UpdateLayout();
                        }
                    });
                }
            }
            catch (Exception )
            {
                Dispatcher.BeginInvoke(() => { MessageBox.Show(AppResource.DataError); });
            }
        }

        /// <summary>
        /// Follow-list counterpart of InitializeFansList, with the same own-row, isfollow and
        /// selection rules, bound to FellowList.
        /// </summary>
        private void InitializeFollowList(bool isRefresh)
        {
            try
            {
                if (followJosn == null)
                {
                    return;
                }
                if (isRefresh)
                {
                    followOffset = 0;
                    followItems.Clear();
                }
                int count = followJosn.data.array.Count();
                if (count > 0)
                {
                    FellowList.Visibility = Visibility.Visible;
                    nofellow.Visibility = Visibility.Collapsed;
                }
                else
                {
                    FellowList.Visibility = Visibility.Collapsed;
                    nofellow.Visibility = Visibility.Visible;
                }
                for (int i = followOffset; i < count; i++)
                {
                    FansListJosnDataData followed = followJosn.data.array[i];
                    StarItem item = new StarItem();
                    item.TextOne = " " + followed.locdesc;
                    item.TextThree = followed.display_name + " " + followed.age;
                    if (followed.gender == AppResource.Male)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_male.png", UriKind.Relative));
                    }
                    if (followed.gender == AppResource.Female)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_female.png", UriKind.Relative));
                    }
                    if (followed.user_id == app.login.data.USER_ID)
                    {
                        item.showAdd = Visibility.Collapsed;
                        item.showFellowed = Visibility.Collapsed;
                    }
                    else
                    {
                        if (followed.isfollow == "true")
                        {
                            item.showAdd = Visibility.Collapsed;
                            item.showFellowed = Visibility.Visible;
                        }
                        else
                        {
                            item.showFellowed = Visibility.Collapsed;
                            item.showAdd = Visibility.Visible;
                        }
                    }
                    item.Image = app.headPictrue;
                    item.ImageId = app.netImg1.AddRequest(followed.thumbnail_url, this);
                    followItems.Add(item);

                }
                FellowList.ItemsSource = followItems;                
                if (isRefresh && !isUpdate)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (FellowList != null && FellowList.Items.Count() > 0)
                        {
                            FellowList.SelectedIndex = 0;
                            FellowList.UpdateLayout();
                        }
                    });
                }
            }
            catch (Exception )
            {
                Dispatcher.BeginInvoke(() => { MessageBox.Show(AppResource.DataError); });
            }
        }
        /// <summary>
        /// Appends the days of a follow-up calendar page to wrapPanel without clearing it. It adds
        /// to calendarImages and calendarImageIds, so indexes for images already on screen stay
        /// valid for ProgressImgCallback.
        /// </summary>
        private void AddMyDetail(CalendarListJosn dataJosn)
        {
            try
            {
                if (dataJosn == null)
                {
                    return;
                }

                int count = dataJosn.data.data.Count();
                for (int i = 0; i < count; i++)
                {
                    CalendarListItem calendarItem = new CalendarListItem();
                    CalendarListJosnDataData calendarDay = dataJosn.data.data[i];
                    syvinor.Controls.TimeStackPanelControl timeStackPanel = new syvinor.Controls.TimeStackPanelControl();
                    timeStackPanel.SetTextValue(calendarDay.day, calendarDay.week, calendarDay.year);
                    wrapPanel.Children.Add(timeStackPanel);
                    calendarItem.Day = calendarDay.day;
                    calendarItem.Year = calendarDay.year;
                    calendarItem.Week = calendarDay.week;
                    int pictureCount = calendarDay.picture.Count();
                    for (int j = 0; j < pictureCount; j++)
                    {
                        Image pictureImage = new Image();
                        pictureImage.Margin = new Thickness(5, 5, 5, 5);
                        pictureImage.Width = 100;
                        pictureImage.Height = 100;
                        pictureImage.Source = app.placefilled100;
                        int pictureRequestId = app.netImg1.AddRequest(calendarDay.picture[j].thumbnail_url, this);
                        calendarImages.Add(pictureImage);
                        calendarImageIds.Add(pictureRequestId);
                        pictureImage.Tag = calendarDay.picture[j].id;
                        GestureListener gesListener = GestureService.GetGestureListener(pictureImage);
                        gesListener.Tap += new EventHandler<GestureEventArgs>(WrapPanelSample_Tap);
                        wrapPanel.Children.Add(pictureImage);

                    }
                }


                // This reads the stored calendar rather than dataJosn, which is correct here
                // because ProgressCallBack has already copied the new page's havenextpage into it.
                if (calendarListJosn.data.havenextpage == "true")
                {
                    BtnPictureMore.Visibility = Visibility.Visible;
                }
                else
                {
                    BtnPictureMore.Visibility = Visibility.Collapsed;
                }
                // Restores the button text that BtnPictureMore_Click switched to Reloading.
                BtnPictureMore.Content = AppResource.LoadMore;
            }
            catch (Exception )
            {
                Dispatcher.BeginInvoke(() => { MessageBox.Show(AppResource.DataError); });
            }
        }

        /// <summary>
        /// Requests the next page of fans, starting at the current array count. It does nothing
        /// when there is no list yet, when the last page added no rows (fansOffset equals the
        /// count), or when the server said there is no next page. For example, after a first page
        /// of 20 fans the offset is 0 and the request asks from 20.
        /// </summary>
        private void AddFansList()
        {
            if (fansJosn == null)
            {
                return;
            }
            if (fansOffset >= fansJosn.data.array.Count())
            {
                return;
            }
            if (fansJosn.data.havenextpage == "false")
            {
                return;
            }
            int addOffset = fansJosn.data.array.Count();
            bar.Visibility = Visibility.Visible;
            // Shows the loading-more panel. ProgressCallBack hides it again on any reply.
            SetAddMoreVisible(true);
            addFansRequest = app.netWork.GetFansList(personId, ConstData.FANSLISTNUM, addOffset, this);
        }

        /// <summary>
        /// Follow-list paging with the same guards as AddFansList. The page size here is the
        /// literal 10, the same as in the first-page requests.
        /// </summary>
        public void AddFollowList()
        {
            if (followJosn == null)
            {
                return;
            }
            int addOffset = followJosn.data.array.Count();
            if (followOffset >= addOffset)
            {
                return;
            }
            if (followJosn.data.havenextpage == "false")
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            SetAddMoreVisible(true);
            moreFollowRequest = app.netWork.GetFollowList(personId, 10, addOffset, this);

        }
        /// <summary>
        /// Visitor paging with the same guards, using ConstData.VISITOR_LIST_NUM as the page size.
        /// </summary>
        public void AddVisitorList()
        {
            if (visitorJosn == null)
            {
                return;
            }
            int addOffset = visitorJosn.data.visitorarr.Count();
            if (visitorOffset >= addOffset)
            {
                return;
            }
            if (visitorJosn.data.havenextpage == "false")
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            SetAddMoreVisible(true);
            moreVisitorRequest = app.netWork.GetVisitorList(personId, ConstData.VISITOR_LIST_NUM, addOffset, this);
        }

        /// <summary>
        /// Opens the place detail page for the tapped calendar picture, using the picture id stored
        /// in the image's Tag.
        /// </summary>
        void WrapPanelSample_Tap(object sender, GestureEventArgs e)
        {
            Image picture = sender as Image;
            if (picture == null)
            {
                return;
            }
            string url = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
            url += picture.Tag;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));
        }


        private void BadgeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Loads a section the first time its panorama item is selected: 0 is the profile, 1 the
        /// calendar, 2 the follow list, 3 fans and 4 visitors. Each one loads only while its stored
        /// data is null. Nothing is sent until personId is known.
        /// </summary>
        private void Panorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = OtherPersonPanorama.SelectedIndex;
            if (string.IsNullOrEmpty(personId))
            {
                return;
            }
            switch (index)
            {
                case 0:
                    if (personDetail == null)
                    {
                        bar.Visibility = Visibility.Visible;
                        personDetailId = app.netWork.GetPersonDetail(personId, "calendar", app.lon.ToString(), app.lat.ToString(), this); 
                    }
                    break;
                case 1:
                    if (calendarListJosn == null)
                    {
                        bar.Visibility = Visibility.Visible;
                        // An empty from date asks for the first calendar page.
                        calendarRequestId = app.netWork.GetPeopleCalendar(personId, "", this);
                    }
                    break;
                case 2:
                    if (followJosn == null)
                    {
                        bar.Visibility = Visibility.Visible;
                        followRequest = app.netWork.GetFollowList(personId, 10, 0, this);
                    }
                    break;
                case 3:
                    if (fansJosn == null)
                    {
                        bar.Visibility = Visibility.Visible;
                        fansRequest = app.netWork.GetFansList(personId, ConstData.FANSLISTNUM, 0, this);
                    }
                    break;
                case 4:
                    if (visitorJosn == null)
                    {
                        bar.Visibility = Visibility.Visible;                        
                        visitorId = app.netWork.GetVisitorList(personId, ConstData.VISITOR_LIST_NUM, 0, this);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows or hides the panel displayed while a further page is loading.
        /// </summary>
        private void SetAddMoreVisible(bool isVisible)
        {
            if (isVisible)
            {
                notesPanel.Visibility = Visibility.Visible;
                return;
            }
            notesPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This and the similar click handlers below only move the panorama.
        /// Panorama_SelectionChanged then loads the section if it is still empty.
        /// </summary>
        private void Picture_Click(object sender, RoutedEventArgs e)
        {
            OtherPersonPanorama.SelectedIndex = 1;
        }

        /// <summary>
        /// Header button. On one's own profile it opens settings. Otherwise it toggles the follow
        /// state from the cached isfollow, and the reply branch updates the flag and the button
        /// text.
        /// </summary>
        private void PersonBtn_Click(object sender, RoutedEventArgs e)
        {
            if (personDetail == null)
            {
                return;
            }
            if (personId == app.login.data.USER_ID)
            {
                string url = "/Settings/SettingPage.xaml";
                PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                frame.Navigate(new Uri(url, UriKind.Relative));
                return;
            }
            if (personDetail.data.isfollow == "true")
            {
                delFollowId = app.netWork.DelFollow(personId, this);
                return;
            }
            addFollowId = app.netWork.AddFellow(personId, this);
        }

        private void refreshPanel_RefreshEventRequested(object sender, EventArgs e)
        {

        }

        private void refreshPanel_AddEventRequested(object sender, EventArgs e)
        {

        }

        private void EventListAddMore()
        {
           
        }

        private void RefreshEventList()
        {
            bar.Visibility = Visibility.Visible;           
           
        }

        private void Fans_Click(object sender, RoutedEventArgs e)
        {
            OtherPersonPanorama.SelectedIndex = 3;
        }

        private void Fellow_Click(object sender, RoutedEventArgs e)
        {
            OtherPersonPanorama.SelectedIndex = 2;
        }

        private void BageBtn_Click(object sender, RoutedEventArgs e)
        {
           
            OtherPersonPanorama.SelectedIndex = 5;
        }
        private void VisitorBtn_Click(object sender, RoutedEventArgs e)
        {
            OtherPersonPanorama.SelectedIndex = 4;
        }

        /// <summary>
        /// Reloads the section now shown, even if its data is already cached. The replies return to
        /// the first-page branches, so lists restart at their first row. Index 5 requests the badge
        /// list.
        /// </summary>
        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            int index = OtherPersonPanorama.SelectedIndex;
            switch (index)
            {
                case 0:
                    {
                        bar.Visibility = Visibility.Visible;
                        personDetailId = app.netWork.GetPersonDetail(personId, "calendar", app.lon.ToString(), app.lat.ToString(), this);
                    }
                    break;
                case 1:
                    {
                        bar.Visibility = Visibility.Visible;
                        calendarRequestId = app.netWork.GetPeopleCalendar(personId, "", this);
                    }
                    break;
                case 2:
                    {
                        bar.Visibility = Visibility.Visible;
                        followRequest = app.netWork.GetFollowList(personId, 10, 0, this);
                    }
                    break;
                case 3:
                    {
                        bar.Visibility = Visibility.Visible;
                        fansRequest = app.netWork.GetFansList(personId, ConstData.FANSLISTNUM, 0, this);
                    }
                    break;
                case 4:
                    {
                        bar.Visibility = Visibility.Visible;
                        visitorId = app.netWork.GetVisitorList(personId, ConstData.VISITOR_LIST_NUM, 0, this);
                    }
                    break;
                case 5:
                    {
                        bar.Visibility = Visibility.Visible;
                        badgeId = app.netWork.GetBadgeList(personId, this);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Button 1 sends Shake_Zombie while zombie_activity is "1", matching the zombie label set
        /// in ShowApplicationBar, and sends a wave otherwise.
        /// </summary>
        private void ApplicationBarIconWave_Click(object sender, EventArgs e)
        {
            if (personDetail.data.zombie_activity == "1")
            {
                ShakeRequestId = app.netWork.Shake_Zombie(personId,this);
                return;
            }
            waveId = app.netWork.SendPeopleWave(personId, this);
        }

        /// <summary>
        /// Opens the reply-message page addressed to the loaded profile's id.
        /// </summary>
        private void ApplicationBarIconMessage_Click(object sender, EventArgs e)
        {
            if (personDetail == null)
            {
                return;
            }
            string url = "/Message/ReplyMessage.xaml?id=";
            url += personDetail.data.id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));
        }

        /// <summary>
        /// App-bar follow toggle with the same rule as the header button, minus the own-profile
        /// settings case.
        /// </summary>
        private void ApplicationBarIconFollow_Click(object sender, EventArgs e)
        {
            if (personDetail == null)
            {
                return;
            }
            if (personDetail.data.isfollow == "true")
            {
                delFollowId = app.netWork.DelFollow(personId, this);
                return;
            }
            addFollowId = app.netWork.AddFellow(personId, this);
        }

        /// <summary>
        /// block_from "1" means the viewer currently blocks this person, so the tap unblocks. Any
        /// other value sends a block.
        /// </summary>
        private void ApplicationBarIconBlock_Click(object sender, EventArgs e)
        {
            if (personDetail.data.block_from == "1")
            {
                unblockId = app.netWork.SetBlock(personId, "unblock", this);
                return;
            }
            blockId = app.netWork.SetBlock(personId, "block", this);
        }

        //加载更多
        private void BtnPictureMore_Click(object sender, RoutedEventArgs e)
        {               
            // A visible progress bar means a request is pending, so a second load-more request is
            // not sent.
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            if (calendarListJosn == null || calendarListJosn.data == null || calendarListJosn.data.data == null)
            {
                return;
            }
            // The label stays on Reloading until AddMyDetail sets it back after the page arrives.
            // from_date from the last page tells the server where to continue.
            BtnPictureMore.Content = AppResource.Reloading;
            bar.Visibility = Visibility.Visible;
            addCalendarRequestId = app.netWork.GetPeopleCalendar(personId, calendarListJosn.data.from_date, this);
        }



        /// <summary>
        /// Follow button on a fans row. It walks up the visual tree from the button, and the parent
        /// of border1 is cast to the ListBoxItem, so this depends on the item template's nesting
        /// depth. The container's index is also the index into fansJosn.data.array. The row is
        /// saved in listIndex and a follow request is sent for that fan's user_id.
        /// </summary>
        private void Fans1_Click(object sender, RoutedEventArgs e)
        {

            Button button = sender as Button;
            DependencyObject buttonStackPanel = VisualTreeHelper.GetParent(button);
            DependencyObject gridPanel1 = VisualTreeHelper.GetParent(buttonStackPanel);
            DependencyObject stackPanel1 = VisualTreeHelper.GetParent(gridPanel1);
            DependencyObject border1 = VisualTreeHelper.GetParent(stackPanel1);
            DependencyObject border2 = VisualTreeHelper.GetParent(border1);            
            DependencyObject itemsControl = VisualTreeHelper.GetParent(border2);
            DependencyObject listBoxItem = VisualTreeHelper.GetParent(itemsControl);
            DependencyObject selector = VisualTreeHelper.GetParent(listBoxItem);
            ListBoxItem container = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index = FansList.ItemContainerGenerator.IndexFromContainer(container);
            if (fansJosn == null || index < 0 || index >= fansJosn.data.array.Count())
            {
                return;
            }
            // Only one row action runs at a time. While the bar is visible, listIndex still
            // belongs to the pending request.
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            listIndex = index;
            string userId = fansJosn.data.array[index].user_id;
            addFollowListFansId = app.netWork.AddFellow(userId, this);

        }

        /// <summary>
        /// Unfollow button on a fans row. It finds the row the same way as Fans1_Click and sends
        /// DelFollow for that fan.
        /// </summary>
        private void Fans2_Click(object sender, RoutedEventArgs e)
        {
            
            Button button = sender as Button;
            DependencyObject buttonStackPanel = VisualTreeHelper.GetParent(button);
            DependencyObject gridPanel1 = VisualTreeHelper.GetParent(buttonStackPanel);
            DependencyObject stackPanel1 = VisualTreeHelper.GetParent(gridPanel1);
            DependencyObject border1 = VisualTreeHelper.GetParent(stackPanel1);
            DependencyObject border2 = VisualTreeHelper.GetParent(border1);            
            DependencyObject itemsControl = VisualTreeHelper.GetParent(border2);
            DependencyObject listBoxItem = VisualTreeHelper.GetParent(itemsControl);
            DependencyObject selector = VisualTreeHelper.GetParent(listBoxItem);
            ListBoxItem container = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index = FansList.ItemContainerGenerator.IndexFromContainer(container);
            if (fansJosn == null || index < 0 || index >= fansJosn.data.array.Count())
            {
                return;
            }
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            listIndex = index;
            string userId = fansJosn.data.array[index].user_id;
            delFollowListFansId = app.netWork.DelFollow(userId, this);
        }

        /// <summary>
        /// Follow button on a follow-list row. It finds the row in FellowList the same way and
        /// saves it for the addFollowListId reply.
        /// </summary>
        private void Fellow1_Click(object sender, RoutedEventArgs e)
        {
            
            Button button = sender as Button;
            DependencyObject buttonStackPanel = VisualTreeHelper.GetParent(button);
            DependencyObject gridPanel1 = VisualTreeHelper.GetParent(buttonStackPanel);
            DependencyObject stackPanel1 = VisualTreeHelper.GetParent(gridPanel1);
            DependencyObject border1 = VisualTreeHelper.GetParent(stackPanel1);
            DependencyObject border2 = VisualTreeHelper.GetParent(border1);            
            DependencyObject itemsControl = VisualTreeHelper.GetParent(border2);
            DependencyObject listBoxItem = VisualTreeHelper.GetParent(itemsControl);
            DependencyObject selector = VisualTreeHelper.GetParent(listBoxItem);
            ListBoxItem container = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index = FellowList.ItemContainerGenerator.IndexFromContainer(container);
            if (followJosn == null || index < 0 || index >= followJosn.data.array.Count())
            {                
                return;
            }
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            listIndex = index;
            string userId = followJosn.data.array[index].user_id;
            addFollowListId = app.netWork.AddFellow(userId, this);
        }

        /// <summary>
        /// Unfollow button on a follow-list row. Its reply updates the row through UpdataFollowList
        /// with addFollow false.
        /// </summary>
        private void Fellow2_Click(object sender, RoutedEventArgs e)
        {
           
            Button button = sender as Button;
            DependencyObject buttonStackPanel = VisualTreeHelper.GetParent(button);
            DependencyObject gridPanel1 = VisualTreeHelper.GetParent(buttonStackPanel);
            DependencyObject stackPanel1 = VisualTreeHelper.GetParent(gridPanel1);
            DependencyObject border1 = VisualTreeHelper.GetParent(stackPanel1);
            DependencyObject border2 = VisualTreeHelper.GetParent(border1);            
            DependencyObject itemsControl = VisualTreeHelper.GetParent(border2);
            DependencyObject listBoxItem = VisualTreeHelper.GetParent(itemsControl);
            DependencyObject selector = VisualTreeHelper.GetParent(listBoxItem);
            ListBoxItem container = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index = FellowList.ItemContainerGenerator.IndexFromContainer(container);
            if (followJosn == null || index < 0 || index >= followJosn.data.array.Count())
            {
                return;
            }
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            listIndex = index;
            string userId = followJosn.data.array[index].user_id;
            delFollowListId = app.netWork.DelFollow(userId, this);
        }

        /// <summary>
        /// When scrolling stops, this checks the list's scroll bars and asks for the next follow
        /// page if one is at its end. Pages arrive through AddFollowList, whose guards stop
        /// requests that cannot return more rows.
        /// </summary>
        private void FellowList_ScrollingStateChanged(object sender, ScrollingStateChangedEventArgs e)
        {
            LazyListBox.LazyListBox listBox = sender as LazyListBox.LazyListBox;
            if (listBox != null)
            {                
                if (!listBox.IsScrolling)
                {                   
                    List<ScrollBar> scrollBars = ConstData.GetVisualChildCollection<ScrollBar>(listBox);
                    foreach (ScrollBar scrollBar in scrollBars)
                    {   
                        object valueObj = scrollBar.GetValue(RangeBase.ValueProperty);
                        object maximumObj = scrollBar.GetValue(RangeBase.MaximumProperty);
                        if (valueObj != null && maximumObj != null)
                        {                            
                            double value = (double)valueObj;
                            double maximum = (double)maximumObj;
                            // A value of 0 means the list is at its top, or both values are 0 for
                            // a list that cannot scroll, so nothing is loaded.
                            if (value != 0)
                            {
                                double difference = value - maximum;
                                // Within 0.1 of the maximum counts as the end. For example, a
                                // value of 812.95 and a maximum of 813 give -0.05, which loads
                                // more, while 812.8 gives -0.2, which does not.
                                if (difference >= -0.1)
                                {
                                    AddFollowList();
                                }
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Fans-list version of the scroll-end check, which calls AddFansList.
        /// </summary>
        private void FansList_ScrollingStateChanged(object sender, ScrollingStateChangedEventArgs e)
        {
            LazyListBox.LazyListBox listBox = sender as LazyListBox.LazyListBox;
            if (listBox != null)
            {
                if (!listBox.IsScrolling)
                {
                    List<ScrollBar> scrollBars = ConstData.GetVisualChildCollection<ScrollBar>(listBox);
                    foreach (ScrollBar scrollBar in scrollBars)
                    {
                        object valueObj = scrollBar.GetValue(RangeBase.ValueProperty);
                        object maximumObj = scrollBar.GetValue(RangeBase.MaximumProperty);
                        if (valueObj != null && maximumObj != null)
                        {
                            double value = (double)valueObj;
                            double maximum = (double)maximumObj;
                            if (value != 0)
                            {
                                double difference = value - maximum;
                                if (difference >= -0.1)
                                {
                                    AddFansList();
                                }
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Visitor-list version of the scroll-end check, which calls AddVisitorList.
        /// </summary>
        private void VisitorList_ScrollingStateChanged(object sender, ScrollingStateChangedEventArgs e)
        {
            LazyListBox.LazyListBox listBox = sender as LazyListBox.LazyListBox;
            if (listBox != null)
            {
                if (!listBox.IsScrolling)
                {
                    List<ScrollBar> scrollBars = ConstData.GetVisualChildCollection<ScrollBar>(listBox);
                    foreach (ScrollBar scrollBar in scrollBars)
                    {
                        object valueObj = scrollBar.GetValue(RangeBase.ValueProperty);
                        object maximumObj = scrollBar.GetValue(RangeBase.MaximumProperty);
                        if (valueObj != null && maximumObj != null)
                        {
                            double value = (double)valueObj;
                            double maximum = (double)maximumObj;
                            if (value != 0)
                            {
                                double difference = value - maximum;
                                if (difference >= -0.1)
                                {
                                    AddVisitorList();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Head picture on a follow-list row. The template here is one level shallower than the
        /// follow buttons' template: the ListBoxItem is the parent of border1, four steps up from
        /// the button. It navigates to this page type with the row's user_id.
        /// </summary>
        private void HeadImageBtn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            DependencyObject buttonStackPanel = VisualTreeHelper.GetParent(button);
            DependencyObject gridPanel1 = VisualTreeHelper.GetParent(buttonStackPanel);
            DependencyObject stackPanel1 = VisualTreeHelper.GetParent(gridPanel1);
            DependencyObject border1 = VisualTreeHelper.GetParent(stackPanel1);
            DependencyObject listBoxItem = VisualTreeHelper.GetParent(border1);
            DependencyObject selector = VisualTreeHelper.GetParent(listBoxItem);
            ListBoxItem container = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index = FellowList.ItemContainerGenerator.IndexFromContainer(container);
            if (followJosn == null || index < 0 || index >= followJosn.data.array.Count())
            {
                return;
            }
            FansListJosnDataData followed = followJosn.data.array[index];
            if (followed == null)
            {
                return;
            }
            string url = "/Person/OtherPersonPage.xaml?id=";
            url += followed.user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));
        }
        /// <summary>
        /// Head picture on a fans row. It uses the same tree walk and opens the fan's profile by
        /// user_id.
        /// </summary>
        private void FansHeadImageBtn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            DependencyObject buttonStackPanel = VisualTreeHelper.GetParent(button);
            DependencyObject gridPanel1 = VisualTreeHelper.GetParent(buttonStackPanel);
            DependencyObject stackPanel1 = VisualTreeHelper.GetParent(gridPanel1);
            DependencyObject border1 = VisualTreeHelper.GetParent(stackPanel1);
            DependencyObject listBoxItem = VisualTreeHelper.GetParent(border1);
            DependencyObject selector = VisualTreeHelper.GetParent(listBoxItem);
            ListBoxItem container = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index = FansList.ItemContainerGenerator.IndexFromContainer(container);
            if (fansItems == null || index < 0 || index >= fansJosn.data.array.Count())
            {
                return;
            }
            FansListJosnDataData fan = fansJosn.data.array[index];
            if (fan == null)
            {
                return;
            }
            string url = "/Person/OtherPersonPage.xaml?id=";
            url += fan.user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));            
        }
        /// <summary>
        /// Head picture on a visitor row. Visitors carry their user id in the id field rather than
        /// user_id.
        /// </summary>
        private void VisitorHeadImageBtn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            DependencyObject buttonStackPanel = VisualTreeHelper.GetParent(button);
            DependencyObject gridPanel1 = VisualTreeHelper.GetParent(buttonStackPanel);
            DependencyObject stackPanel1 = VisualTreeHelper.GetParent(gridPanel1);
            DependencyObject border1 = VisualTreeHelper.GetParent(stackPanel1);
            DependencyObject listBoxItem = VisualTreeHelper.GetParent(border1);
            DependencyObject selector = VisualTreeHelper.GetParent(listBoxItem);
            ListBoxItem container = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index = VisitorList.ItemContainerGenerator.IndexFromContainer(container);
            if (visitorItems == null || index < 0 || index >= visitorJosn.data.visitorarr.Count())
            {
                return;
            }
            ClassDataModel.VisitorListJosnDataArrayItem visitor = visitorJosn.data.visitorarr[index];
            if (visitor == null)
            {
                return;
            }
            string url = "/Person/OtherPersonPage.xaml?id=";
            url += visitor.id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));            
        }

        /// <summary>
        /// Tapping the zombie mark shows one message on one's own profile and a different one on
        /// anyone else's.
        /// </summary>
        private void jiangshiImage_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (personId == app.login.data.USER_ID)
            {                
                MessageBox.Show(AppResource.ZombieSelfMsg);
                return;
            }
            MessageBox.Show(AppResource.ZombieOtherMsg);
        }
    }
}
