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
        private string personId;
        private string username;
        private int listIndex = -1;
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
        MyDetailJosn personDetail;
        ObservableCollection<StarItem> fansItems1 = new ObservableCollection<StarItem>();
        private bool isUpdate = false;
        private int calendarRequestId;
        CalendarListJosn calendarListJosn;
        FansListJosn fansJosn;
        int fansRequest;
        int fansOffset;
        int addFansRequest;
        FansListJosn followJosn;
        int followRequest;
        int MorefollowRequest;
        int moreoffset;
        List<Image> pkgs = new List<Image>();
        List<int> idPkgs = new List<int>();
        private App app = Application.Current as App;
        ObservableCollection<StarItem> followItems1 = new ObservableCollection<StarItem>();
        ObservableCollection<StarItem> visitorItems1 = new ObservableCollection<StarItem>();
        VisitorListJosn visitorJosn;
        int visitorId;
        int moreVisitorRequest;
        int moreVisitoroffset;
        ObservableCollection<BadgeListItem> badgeListItems = new ObservableCollection<BadgeListItem>();
        ProgressBar bar;
        ObservableCollection<CalendarListItem> calendarListItem = new ObservableCollection<CalendarListItem>();
        private bool isBack = false;
        int ShakeRequestId;
        public OtherPersonPage()
        {
            InitializeComponent();
            app.Action_Chain += "OtherPersonPage;";
            Style style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (style == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar() { IsIndeterminate = true, Style = style };
            LayoutRoot.Children.Add(bar);
            bar.Visibility = Visibility.Collapsed;
            ApplicationBar = (ApplicationBar)Resources["AppBar1"];
            ShowApplicationBar();
            isBack = false;
        }

        private void PhoneApplicationPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (isBack)
            {
                return;
            }
            isBack = true;
            GetOtherInfo();
        }
        public void GetOtherInfo()
        {
            if (NavigationContext.QueryString.Count > 0)
            {
                try
                {
                    string indexString = ((string)NavigationContext.QueryString["index"]).ToString();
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
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            bar.Visibility=System.Windows.Visibility.Collapsed;
            bar.IsIndeterminate=false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);          
            bar.IsIndeterminate = true;
            if (isBack)
            {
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
                try
                {
                    personId = ((string)NavigationContext.QueryString["id"]).ToString();
                }
                catch (Exception )
                {
                    username = ((string)NavigationContext.QueryString["username"]).ToString();
                }
                if (!string.IsNullOrEmpty(personId))
                {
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
                        string indexString = ((string)NavigationContext.QueryString["index"]).ToString();
                        if (!string.IsNullOrEmpty(indexString))
                        {
                            OtherPersonPanorama.SelectedIndex = int.Parse(indexString);
                            if (indexString == "0")
                            {
                                bar.Visibility = Visibility.Visible;
                                personDetailId = app.netWork.GetPersonDetail(personId, "calendar", app.lon.ToString(), app.lat.ToString(), this);
                            }
                        }
                        else
                        {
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
                    personDetailId = app.netWork.GetPersonDetailByUsername(username,"calendar",app.lon.ToString(),app.lat.ToString(),this);
                }

            }
        }        

        public void ProgressCallBack(Stream str, int id)
        {          
            try
            {
                bar.Visibility = Visibility.Collapsed;
                SetAddMoreVisible(false);
                if (personDetailId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(MyDetailJosn));
                    personDetail = (MyDetailJosn)serializer.ReadObject(str);
                    InitializeMyDetail();
                }
                else if (calendarRequestId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CalendarListJosn));
                    calendarListJosn = (CalendarListJosn)serializer.ReadObject(str);
                    InitializeCalendarList(true);
                }
                else if (addCalendarRequestId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(CalendarListJosn));
                    CalendarListJosn temp = (CalendarListJosn)serializer.ReadObject(str);
                    calendarListJosn.data.from_date = temp.data.from_date;
                    calendarListJosn.data.havenextpage = temp.data.havenextpage;
                    int tempCount1 = temp.data.data.Count();
                    int tempCount2 = calendarListJosn.data.data.Count();
                    int tempTotalCount = tempCount1 + tempCount2;
                    CalendarListJosnDataData[] allArray = new CalendarListJosnDataData[tempTotalCount];
                    calendarListJosn.data.data.CopyTo(allArray, 0);
                    for (int i = tempCount2; i < tempTotalCount; i++)
                    {
                        allArray[i] = temp.data.data[i - tempCount2];
                    }
                    calendarListJosn.data.data = allArray;
                    AddMyDetail(temp);
                }
                else if (visitorId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(VisitorListJosn));
                    visitorJosn = (VisitorListJosn)serializer.ReadObject(str);
                    isUpdate = false;
                    InitializeVisitorList(true);
                }
                else if (moreVisitorRequest == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(VisitorListJosn));
                    VisitorListJosn temp = (VisitorListJosn)serializer.ReadObject(str);
                    moreVisitoroffset = visitorJosn.data.visitorarr.Count();
                    visitorJosn.data.havenextpage = temp.data.havenextpage;
                    int tempCount1 = temp.data.visitorarr.Count() + visitorJosn.data.visitorarr.Count();
                    ClassDataModel.VisitorListJosnDataArrayItem[] allArray = new ClassDataModel.VisitorListJosnDataArrayItem[tempCount1];
                    visitorJosn.data.visitorarr.CopyTo(allArray, 0);
                    int tempCount2 = visitorJosn.data.visitorarr.Count();
                    for (int i = tempCount2; i < tempCount1; i++)
                    {
                        allArray[i] = temp.data.visitorarr[i - tempCount2];
                    }
                    visitorJosn.data.visitorarr = allArray;
                    InitializeVisitorList(false);
                }
                else if (waveId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(PeopleWaveJosn));
                    PeopleWaveJosn peopleWaveJosn = (PeopleWaveJosn)serializer.ReadObject(str);
                    if (peopleWaveJosn.data.data == "SUCCESS" && personDetail != null)
                    {
                        string tempString = AppResource.HaveAWaveSuccess1+" "+personDetail.data.name+AppResource.HaveAWaveSuccess2;
                        MessageBox.Show(tempString);
                    }
                }
                else if (addFollowId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(str);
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
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(str);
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
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(str);
                    if (peopleFollowJosn.data.follow == "SUCCESS")
                    {
                        UpdataFollowList(listIndex,true);
                        listIndex = -1;                    
                    }
                }
                else if (delFollowListId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(str);
                    if (peopleFollowJosn.data.follow == "SUCCESS")
                    {
                        UpdataFollowList(listIndex, false);
                        listIndex = -1;
                    }
                }
                else if (addFollowListFansId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(str);
                    if (peopleFollowJosn.data.follow == "SUCCESS")
                    {
                        UpdataFansList(listIndex, true);
                        listIndex = -1;
                    }
                }
                else if (delFollowListFansId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ClassDataModel.PeopleFollowJosn));
                    ClassDataModel.PeopleFollowJosn peopleFollowJosn = (ClassDataModel.PeopleFollowJosn)serializer.ReadObject(str);
                    if (peopleFollowJosn.data.follow == "SUCCESS")
                    {
                        UpdataFansList(listIndex, false);
                        listIndex = -1;
                    }
                }
                else if (fansRequest == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FansListJosn));
                    fansJosn = (FansListJosn)serializer.ReadObject(str);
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
                    FansListJosn temp = (FansListJosn)serializer.ReadObject(str);
                    fansOffset = fansJosn.data.array.Count();
                    fansJosn.data.havenextpage = temp.data.havenextpage;
                    int tempCount1=temp.data.array.Count()+fansJosn.data.array.Count();
                    FansListJosnDataData[] allArray = new FansListJosnDataData[tempCount1];
                    fansJosn.data.array.CopyTo(allArray, 0);
                    int tempCount2=fansJosn.data.array.Count();
                    for (int i = tempCount2; i < tempCount1; i++)
                    {
                        allArray[i] = temp.data.array[i - tempCount2];
                    }
                    fansJosn.data.array = allArray;
                    InitializeFansList(false);
                    bar.Visibility = Visibility.Collapsed;
                }
                else if (followRequest == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FansListJosn));
                    followJosn = (FansListJosn)serializer.ReadObject(str);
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
                else if (MorefollowRequest == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FansListJosn));
                    FansListJosn temp = (FansListJosn)serializer.ReadObject(str);
                    followJosn.data.havenextpage = temp.data.havenextpage;
                    moreoffset = followJosn.data.array.Count();
                    int tempCount1 = temp.data.array.Count() + followJosn.data.array.Count();
                    FansListJosnDataData[] allArray = new FansListJosnDataData[tempCount1];
                    followJosn.data.array.CopyTo(allArray, 0);
                    int tempCount2 = followJosn.data.array.Count();
                    for (int i = tempCount2; i < tempCount1; i++)
                    {
                        allArray[i] = temp.data.array[i - tempCount2];
                    }
                    followJosn.data.array = allArray;
                    InitializeFollowList(false);
                    bar.Visibility = Visibility.Collapsed;
                }         
                else if (unblockId == id)
                {
                    MessageBox.Show(AppResource.UnblockSuccess);
                    personDetail.data.block_from = "0";
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.DelBlock;
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).IconUri = new Uri("/Images/PersonPageIcon/me_unblock2.png", UriKind.Relative);
                }
                else if (blockId == id)
                {
                    MessageBox.Show(AppResource.BlockSuccess);
                    personDetail.data.block_from = "1";
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.Block;
                    (ApplicationBar.Buttons[3] as ApplicationBarIconButton).IconUri = new Uri("/Images/PersonPageIcon/me_block2.png", UriKind.Relative);
                }
                else if (ShakeRequestId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ZombieJson));
                    ZombieJson zombieJson = (ZombieJson)serializer.ReadObject(str);
                    MessageBox.Show(zombieJson.data.msg);
                    personDetailId = app.netWork.GetPersonDetail(personId, "calendar", app.lon.ToString(), app.lat.ToString(), this);
                }
                bar.Visibility = Visibility.Collapsed;                
                ShowApplicationBar();            
            }
            catch (Exception)
            {
                Dispatcher.BeginInvoke(() => { MessageBox.Show(AppResource.DataError); });
            }
        }
        public void UpdataFollowList(int index,bool addFollow)
        {
            if (index < 0 || index > followItems1.Count)
            {
                return;
            }
            if (index > followJosn.data.array.Count())
            {
                return;
            }
            if (addFollow)
            {
                followItems1[index].showAdd = Visibility.Collapsed;
                followItems1[index].showFellowed = Visibility.Collapsed;
                followJosn.data.array[index].isfollow = "true";
            }
            else
            {
                followItems1[index].showAdd = Visibility.Collapsed;
                followItems1[index].showFellowed = Visibility.Collapsed;
                followJosn.data.array[index].isfollow = "false";
            }
            isUpdate = true;
            InitializeFollowList(true);
            isUpdate = false;
        }

        public void UpdataFansList(int index, bool addFollow)
        {
            if (index < 0 || index > fansItems1.Count)
            {
                return;
            }
            if (index > fansJosn.data.array.Count())
            {
                return;
            }
            if (addFollow)
            {
                fansItems1[index].showAdd = Visibility.Collapsed;
                fansItems1[index].showFellowed = Visibility.Visible;
                fansJosn.data.array[index].isfollow = "true";
            }
            else
            {
                fansItems1[index].showAdd = Visibility.Visible;
                fansItems1[index].showFellowed = Visibility.Collapsed;
                fansJosn.data.array[index].isfollow = "false";
            }
            isUpdate = true;
            InitializeFansList(true);
            isUpdate = false;
        }
        public bool ProgressCallBackFail(JosnCallBackData str, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            return false;
        }

        private void ShowApplicationBar()
        {
            if (personId == app.login.data.USER_ID)
            {
                ApplicationBar = (ApplicationBar)Resources["AppBar2"];
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;                
                return;
            }
            int count = ApplicationBar.Buttons.Count;
            if (personDetail == null)
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;
                (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.HaveAWave;
                (ApplicationBar.Buttons[2] as ApplicationBarIconButton).Text = AppResource.SendPrivateLetter;
                (ApplicationBar.Buttons[3] as ApplicationBarIconButton).Text = AppResource.Block;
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
                ApplicationBar = (ApplicationBar)Resources["AppBar1"];
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;
                ApplicationBar.IsVisible = true;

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

        public void ProgressImgCallback(BitmapImage bmp, string id)
        {           
                int tempId = int.Parse(id);
                for (int i = 0; i < badgeListItems.Count; i++)
                {
                    if (tempId == badgeListItems[i].BadgeImgId)
                    {
                        badgeListItems[i].BadgeImg = bmp;
                        return;
                    }
                }
                for (int i = 0; i < fansItems1.Count; i++)
                {
                    if (tempId == fansItems1[i].ImageId)
                    {
                        fansItems1[i].Image = bmp;
                        return;
                    }
                }
                for (int i = 0; i < followItems1.Count; i++)
                {
                    if (tempId == followItems1[i].ImageId)
                    {
                        followItems1[i].Image = bmp;
                        return;
                    }
                }
                for (int i = 0; i < visitorItems1.Count; i++)
                {
                    if (tempId == visitorItems1[i].ImageId)
                    {
                        visitorItems1[i].Image = bmp;
                        return;
                    }
                }

                for (int i = 0; i < idPkgs.Count(); i++)
                {
                    if (tempId == idPkgs[i])
                    {
                        pkgs[i].Source = bmp;
                        return;
                    }
                }
           
        }
        private void InitializeVisitorList(bool isRefresh)
        {
                if (visitorJosn == null)
                {
                    return;
                }
                if (isRefresh)
                {
                    moreVisitoroffset = 0;
                    visitorItems1.Clear();
                }
                int tempCount = visitorJosn.data.visitorarr.Count();
                if (tempCount > 0)
                {
                    VisitorList.Visibility = Visibility.Visible;
                    noVistitors.Visibility = Visibility.Collapsed;
                }
                else
                {
                    VisitorList.Visibility = Visibility.Collapsed;
                    noVistitors.Visibility = Visibility.Visible;
                }
                for (int i = moreVisitoroffset; i < tempCount; i++)
                {
                    ClassDataModel.VisitorListJosnDataArrayItem galleryData = visitorJosn.data.visitorarr[i];
                    StarItem item = new StarItem();
                    item.TextOne = " " + galleryData.locdesc;
                    item.TextThree = galleryData.name + " " + galleryData.age;
                    item.VisitorTime = galleryData.viewedtime;
                    if (galleryData.distance_android != "-1")
                    {
                       item.DistanceText = galleryData.distance_android;
                    }
                    if (galleryData.gender == AppResource.Male)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_male.png", UriKind.Relative));
                    }
                    if (galleryData.gender == AppResource.Female)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_female.png", UriKind.Relative));
                    }
                    item.showAdd = Visibility.Collapsed;
                    item.showFellowed = Visibility.Collapsed;
                    item.Image = app.headPictrue;
                    if (!string.IsNullOrEmpty(galleryData.thumbnail_url))
                    {
                        item.ImageId = app.netImg1.AddRequest(galleryData.thumbnail_url, this);
                    }
                    visitorItems1.Add(item);

                }
                VisitorList.ItemsSource = visitorItems1;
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
                    wrapPanel.Children.Clear();
                    pkgs.Clear();
                    idPkgs.Clear();
                }
                int tempCount = calendarListJosn.data.data.Count();
                if (tempCount > 0)
                {
                    picture.Visibility = Visibility.Visible;
                    nopicture.Visibility = Visibility.Collapsed;
                }
                else
                {
                    picture.Visibility = Visibility.Collapsed;
                    nopicture.Visibility = Visibility.Visible;
                }
                for (int i = 0; i < tempCount; i++)
                {
                    CalendarListItem tempListItem = new CalendarListItem();
                    CalendarListJosnDataData tempData = calendarListJosn.data.data[i];
                    syvinor.Controls.TimeStackPanelControl TimeStackPanel = new syvinor.Controls.TimeStackPanelControl();
                    TimeStackPanel.SetTextValue(tempData.day, tempData.week, tempData.year);
                    wrapPanel.Children.Add(TimeStackPanel);
                    tempListItem.Day = tempData.day;
                    tempListItem.Year = tempData.year;
                    tempListItem.Week = tempData.week;
                    int tempCount1 = tempData.picture.Count();
                    for (int j = 0; j < tempCount1; j++)
                    {
                        Image tempImage = new Image();
                        tempImage.Margin = new Thickness(5, 5, 5, 5);
                        tempImage.Width = 100;
                        tempImage.Height = 100;
                        tempImage.Source = app.placefilled100;
                         int addPicture = app.netImg1.AddRequest(tempData.picture[j].thumbnail_url, this);
                        pkgs.Add(tempImage);
                        idPkgs.Add(addPicture);
                        tempImage.Tag = tempData.picture[j].id;
                        GestureListener gesListener = GestureService.GetGestureListener(tempImage);
                        gesListener.Tap += new EventHandler<GestureEventArgs>(WrapPanelSample_Tap);
                        wrapPanel.Children.Add(tempImage);


                        
                    }
                }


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

                if (personDetail.data.haveloc == "1" && !personDetail.data.locdesc.Contains("尚未公开位置"))
                {
                    pictureTitle.SetPersonAdd(personDetail.data.locdesc);
                }
                else
                {
                    pictureTitle.SetPersonAdd(string.Empty);
                }
                string tempShorm = personDetail.data.about_me.Trim();
                if (string.IsNullOrEmpty(tempShorm))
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
                    app.netImg1.AddRequest(personDetail.data.thumbnail_url, this.pictureTitle.PersonHead);
                }
                MyPlaceBtn.SetBtnNum(personDetail.data.placecount);
                if (personDetail.data.places.Count() > 0)
                {
                    int tempCount = personDetail.data.places.Count();
                    for (int i = 0; i < tempCount; i++)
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
                    fansItems1.Clear();
                }
                int tempCount = fansJosn.data.array.Count();
                if (tempCount > 0)
                {
                    FansList.Visibility = Visibility.Visible;
                    nofans.Visibility = Visibility.Collapsed;
                }
                else
                {
                    FansList.Visibility = Visibility.Collapsed;
                    nofans.Visibility = Visibility.Visible;
                }
                for (int i = fansOffset; i < tempCount; i++)
                {
                    FansListJosnDataData galleryData = fansJosn.data.array[i];
                    StarItem item = new StarItem();
                    item.TextOne = " " + galleryData.locdesc;
                    item.TextThree = galleryData.display_name + " " + galleryData.age;
                    if (galleryData.gender == AppResource.Male)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_male.png", UriKind.Relative));
                    }
                    if (galleryData.gender == AppResource.Female)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_female.png", UriKind.Relative));
                    }
                    if (galleryData.user_id == app.login.data.USER_ID)
                    {
                        item.showAdd = Visibility.Collapsed;
                        item.showFellowed = Visibility.Collapsed;
                    }
                    else
                    {
                        if (galleryData.isfollow == "true")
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
                    item.ImageId = app.netImg1.AddRequest(galleryData.thumbnail_url, this);
                    fansItems1.Add(item);

                }
                FansList.ItemsSource = fansItems1;                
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
                    moreoffset = 0;
                    followItems1.Clear();
                }
                int tempCount = followJosn.data.array.Count();
                if (tempCount > 0)
                {
                    FellowList.Visibility = Visibility.Visible;
                    nofellow.Visibility = Visibility.Collapsed;
                }
                else
                {
                    FellowList.Visibility = Visibility.Collapsed;
                    nofellow.Visibility = Visibility.Visible;
                }
                for (int i = moreoffset; i < tempCount; i++)
                {
                    FansListJosnDataData galleryData = followJosn.data.array[i];
                    StarItem item = new StarItem();
                    item.TextOne = " " + galleryData.locdesc;
                    item.TextThree = galleryData.display_name + " " + galleryData.age;
                    if (galleryData.gender == AppResource.Male)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_male.png", UriKind.Relative));
                    }
                    if (galleryData.gender == AppResource.Female)
                    {
                        item.Gender = new BitmapImage(new Uri("../Images/people_female.png", UriKind.Relative));
                    }
                    if (galleryData.user_id == app.login.data.USER_ID)
                    {
                        item.showAdd = Visibility.Collapsed;
                        item.showFellowed = Visibility.Collapsed;
                    }
                    else
                    {
                        if (galleryData.isfollow == "true")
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
                    item.ImageId = app.netImg1.AddRequest(galleryData.thumbnail_url, this);
                    followItems1.Add(item);

                }
                FellowList.ItemsSource = followItems1;                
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
        private void AddMyDetail(CalendarListJosn dataJosn)
        {
            try
            {
                if (dataJosn == null)
                {
                    return;
                }

                int tempCount = dataJosn.data.data.Count();
                for (int i = 0; i < tempCount; i++)
                {
                    CalendarListItem tempListItem = new CalendarListItem();
                    CalendarListJosnDataData tempData = dataJosn.data.data[i];
                    syvinor.Controls.TimeStackPanelControl TimeStackPanel = new syvinor.Controls.TimeStackPanelControl();
                    TimeStackPanel.SetTextValue(tempData.day, tempData.week, tempData.year);
                    wrapPanel.Children.Add(TimeStackPanel);
                    tempListItem.Day = tempData.day;
                    tempListItem.Year = tempData.year;
                    tempListItem.Week = tempData.week;
                    int tempCount1 = tempData.picture.Count();
                    for (int j = 0; j < tempCount1; j++)
                    {
                        Image tempImage = new Image();
                        tempImage.Margin = new Thickness(5, 5, 5, 5);
                        tempImage.Width = 100;
                        tempImage.Height = 100;
                        tempImage.Source = app.placefilled100;
                        int addPicture = app.netImg1.AddRequest(tempData.picture[j].thumbnail_url, this);
                        pkgs.Add(tempImage);
                        idPkgs.Add(addPicture);
                        tempImage.Tag = tempData.picture[j].id;
                        GestureListener gesListener = GestureService.GetGestureListener(tempImage);
                        gesListener.Tap += new EventHandler<GestureEventArgs>(WrapPanelSample_Tap);
                        wrapPanel.Children.Add(tempImage);

                    }
                }


                if (calendarListJosn.data.havenextpage == "true")
                {
                    BtnPictureMore.Visibility = Visibility.Visible;
                }
                else
                {
                    BtnPictureMore.Visibility = Visibility.Collapsed;
                }
                BtnPictureMore.Content = AppResource.LoadMore;
            }
            catch (Exception )
            {
                Dispatcher.BeginInvoke(() => { MessageBox.Show(AppResource.DataError); });
            }
        }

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
            SetAddMoreVisible(true);
            addFansRequest = app.netWork.GetFansList(personId, 10, addOffset, this);
        }

        public void AddFollowList()
        {
            if (followJosn == null)
            {
                return;
            }
            int addOffset = followJosn.data.array.Count();
            if (moreoffset >= addOffset)
            {
                return;
            }
            if (followJosn.data.havenextpage == "false")
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            SetAddMoreVisible(true);
            MorefollowRequest = app.netWork.GetFollowList(personId, 10, addOffset, this);

        }
        public void AddVisitorList()
        {
            if (visitorJosn == null)
            {
                return;
            }
            int addOffset = visitorJosn.data.visitorarr.Count();
            if (moreVisitoroffset >= addOffset)
            {
                return;
            }
            if (visitorJosn.data.havenextpage == "false")
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            SetAddMoreVisible(true);
            moreVisitorRequest = app.netWork.GetVisitorList(personId, 10, addOffset, this);
        }

        void WrapPanelSample_Tap(object sender, GestureEventArgs e)
        {
            Image temp = sender as Image;
            if (temp == null)
            {
                return;
            }
            string Nav = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
            Nav += temp.Tag;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(Nav, UriKind.Relative));
        }


        private void BadgeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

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
                        fansRequest = app.netWork.GetFansList(personId, 10, 0, this);
                    }
                    break;
                case 4:
                    if (visitorJosn == null)
                    {
                        bar.Visibility = Visibility.Visible;                        
                        visitorId = app.netWork.GetVisitorList(personId, 10, 0, this);
                    }
                    break;
                default:
                    break;
            }
        }

        private void SetAddMoreVisible(bool isVisible)
        {
            if (isVisible)
            {
                notesPanel.Visibility = Visibility.Visible;
                return;
            }
            notesPanel.Visibility = Visibility.Collapsed;
        }

        private void Picture_Click(object sender, RoutedEventArgs e)
        {
            OtherPersonPanorama.SelectedIndex = 1;
        }

        private void PersonBtn_Click(object sender, RoutedEventArgs e)
        {
            if (personDetail == null)
            {
                return;
            }
            if (personId == app.login.data.USER_ID)
            {
                string Nav = "/Settings/SettingPage.xaml";
                PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                frame.Navigate(new Uri(Nav, UriKind.Relative));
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
                        fansRequest = app.netWork.GetFansList(personId, 10, 0, this);
                    }
                    break;
                case 4:
                    {
                        bar.Visibility = Visibility.Visible;
                        visitorId = app.netWork.GetVisitorList(personId, 10, 0, this);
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

        private void ApplicationBarIconWave_Click(object sender, EventArgs e)
        {
            if (personDetail.data.zombie_activity == "1")
            {
                ShakeRequestId = app.netWork.Shake_Zombie(personId,this);
                return;
            }
            waveId = app.netWork.SendPeopleWave(personId, this);
        }

        private void ApplicationBarIconMessage_Click(object sender, EventArgs e)
        {
            if (personDetail == null)
            {
                return;
            }
            string Nav = "/Message/ReplyMessage.xaml?id=";
            Nav += personDetail.data.id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(Nav, UriKind.Relative));
        }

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
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            if (calendarListJosn == null || calendarListJosn.data == null || calendarListJosn.data.data == null)
            {
                return;
            }
            BtnPictureMore.Content = AppResource.Reloading;
            bar.Visibility = Visibility.Visible;
            addCalendarRequestId = app.netWork.GetPeopleCalendar(personId, calendarListJosn.data.from_date, this);
        }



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
            ListBoxItem temp = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index1 = FansList.ItemContainerGenerator.IndexFromContainer(temp);
            if (fansJosn == null || index1 < 0 || index1 >= fansJosn.data.array.Count())
            {
                return;
            }
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            listIndex = index1;
            string nUserId = fansJosn.data.array[index1].user_id;
            addFollowListFansId = app.netWork.AddFellow(nUserId, this);

        }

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
            ListBoxItem temp = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index1 = FansList.ItemContainerGenerator.IndexFromContainer(temp);
            if (fansJosn == null || index1 < 0 || index1 >= fansJosn.data.array.Count())
            {
                return;
            }
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            listIndex = index1;
            string nUserId = fansJosn.data.array[index1].user_id;
            delFollowListFansId = app.netWork.DelFollow(nUserId, this);
        }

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
            ListBoxItem temp = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index1 = FellowList.ItemContainerGenerator.IndexFromContainer(temp);
            if (followJosn == null || index1 < 0 || index1 >= followJosn.data.array.Count())
            {                
                return;
            }
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            listIndex = index1;
            string nUserId = followJosn.data.array[index1].user_id;
            addFollowListId = app.netWork.AddFellow(nUserId, this);
        }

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
            ListBoxItem temp = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index1 = FellowList.ItemContainerGenerator.IndexFromContainer(temp);
            if (followJosn == null || index1 < 0 || index1 >= followJosn.data.array.Count())
            {
                return;
            }
            if (bar.Visibility == Visibility.Visible)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            listIndex = index1;
            string nUserId = followJosn.data.array[index1].user_id;
            delFollowListId = app.netWork.DelFollow(nUserId, this);
        }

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
                        object val = scrollBar.GetValue(RangeBase.ValueProperty);
                        object val1 = scrollBar.GetValue(RangeBase.MaximumProperty);
                        if (val != null && val1 != null)
                        {                            
                            double am = (double)val;
                            double am1 = (double)val1;
                            if (am != 0)
                            {
                                double difference = am - am1;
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
                        object val = scrollBar.GetValue(RangeBase.ValueProperty);
                        object val1 = scrollBar.GetValue(RangeBase.MaximumProperty);
                        if (val != null && val1 != null)
                        {
                            double am = (double)val;
                            double am1 = (double)val1;
                            if (am != 0)
                            {
                                double difference = am - am1;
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
                        object val = scrollBar.GetValue(RangeBase.ValueProperty);
                        object val1 = scrollBar.GetValue(RangeBase.MaximumProperty);
                        if (val != null && val1 != null)
                        {
                            double am = (double)val;
                            double am1 = (double)val1;
                            if (am != 0)
                            {
                                double difference = am - am1;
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

        private void HeadImageBtn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            DependencyObject buttonStackPanel = VisualTreeHelper.GetParent(button);
            DependencyObject gridPanel1 = VisualTreeHelper.GetParent(buttonStackPanel);
            DependencyObject stackPanel1 = VisualTreeHelper.GetParent(gridPanel1);
            DependencyObject border1 = VisualTreeHelper.GetParent(stackPanel1);
            DependencyObject listBoxItem = VisualTreeHelper.GetParent(border1);
            DependencyObject selector = VisualTreeHelper.GetParent(listBoxItem);
            ListBoxItem temp = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index = FellowList.ItemContainerGenerator.IndexFromContainer(temp);
            if (followJosn == null || index < 0 || index >= followJosn.data.array.Count())
            {
                return;
            }
            FansListJosnDataData temp1 = followJosn.data.array[index];
            if (temp1 == null)
            {
                return;
            }
            string Nav = "/Person/OtherPersonPage.xaml?id=";
            Nav += temp1.user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(Nav, UriKind.Relative));
        }
        private void FansHeadImageBtn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            DependencyObject buttonStackPanel = VisualTreeHelper.GetParent(button);
            DependencyObject gridPanel1 = VisualTreeHelper.GetParent(buttonStackPanel);
            DependencyObject stackPanel1 = VisualTreeHelper.GetParent(gridPanel1);
            DependencyObject border1 = VisualTreeHelper.GetParent(stackPanel1);
            DependencyObject listBoxItem = VisualTreeHelper.GetParent(border1);
            DependencyObject selector = VisualTreeHelper.GetParent(listBoxItem);
            ListBoxItem temp = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index = FansList.ItemContainerGenerator.IndexFromContainer(temp);
            if (fansItems1 == null || index < 0 || index >= fansJosn.data.array.Count())
            {
                return;
            }
            FansListJosnDataData temp1 = fansJosn.data.array[index];
            if (temp1 == null)
            {
                return;
            }
            string Nav = "/Person/OtherPersonPage.xaml?id=";
            Nav += temp1.user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(Nav, UriKind.Relative));            
        }
        private void VisitorHeadImageBtn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            DependencyObject buttonStackPanel = VisualTreeHelper.GetParent(button);
            DependencyObject gridPanel1 = VisualTreeHelper.GetParent(buttonStackPanel);
            DependencyObject stackPanel1 = VisualTreeHelper.GetParent(gridPanel1);
            DependencyObject border1 = VisualTreeHelper.GetParent(stackPanel1);
            DependencyObject listBoxItem = VisualTreeHelper.GetParent(border1);
            DependencyObject selector = VisualTreeHelper.GetParent(listBoxItem);
            ListBoxItem temp = VisualTreeHelper.GetParent(border1) as ListBoxItem;
            int index = VisitorList.ItemContainerGenerator.IndexFromContainer(temp);
            if (visitorItems1 == null || index < 0 || index >= visitorJosn.data.visitorarr.Count())
            {
                return;
            }
            ClassDataModel.VisitorListJosnDataArrayItem temp1 = visitorJosn.data.visitorarr[index];
            if (temp1 == null)
            {
                return;
            }
            string Nav = "/Person/OtherPersonPage.xaml?id=";
            Nav += temp1.id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(Nav, UriKind.Relative));            
        }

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
