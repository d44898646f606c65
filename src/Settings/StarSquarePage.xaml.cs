/*
 * Shows three paged lists of users (newest, popular, active) in panorama tabs and lets the user
 * follow someone or open their profile. Each list has a request id, an offset, a parsed StarJosn
 * and an ObservableCollection of StarItem. Network calls pass this page as the callback, and
 * ProgressCallBack matches the returned id to decide whether to replace a list, append a page or
 * confirm a follow. The Initialize methods turn parsed rows into StarItems from the offset on, and
 * each row asks app.netImg for its thumbnail, which ProgressImgCallback later places by image id.
 * Only the newest list loads in the constructor; the other two load the first time their tab is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using syvinor.Misc;
using syvinor.Network;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Windows.Media;
using syvinor.Controls;

namespace syvinor.Settings
{
    public partial class StarSquarePage : PhoneApplicationPage,INetCallBack,INetImgCallback
    {
        /// <summary>
        /// Rows bound to Newestlist; the follow, selection and image handlers rely on item i
        /// matching row i of starNewestJosn.data.data.
        /// </summary>
        ObservableCollection<hello.Misc.StarItem> newestItems = new ObservableCollection<hello.Misc.StarItem>();
        ObservableCollection<hello.Misc.StarItem> popularItems = new ObservableCollection<hello.Misc.StarItem>();
        ObservableCollection<hello.Misc.StarItem> activestItems = new ObservableCollection<hello.Misc.StarItem>();
        App app = Application.Current as App;
        /// <summary>
        /// Ids returned by the full reload calls; ProgressCallBack compares the callback id against
        /// these to pick a branch.
        /// </summary>
        int newestRequest=0;
        int popularRequest=0;
        int activestRequest=0;
        /// <summary>
        /// Ids for the load-more requests and for the follow request, matched the same way.
        /// </summary>
        int addNewestRequest = 0;
        int addPopularRequest = 0;
        int addActivestRequest = 0;
        int addFellowRequest = 0;
        /// <summary>
        /// Number of rows already turned into StarItems for each list; the load-more handlers set
        /// it to the current row count before asking for the next page, and the Initialize methods
        /// start appending there.
        /// </summary>
        int newestOffset = 0;
        int popularOffset = 0;
        int activestOffset = 0;
        public StarSquarePage()
        {
            InitializeComponent();
            // The indeterminate bar is added to LayoutRoot in code and starts visible, so it
            // covers the newest load begun below until ProgressCallBack hides it.
            var style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (style == null)
                throw new InvalidOperationException("The style was not found.");

            bar = new ProgressBar { IsIndeterminate = true, Style = style };
            LayoutRoot.Children.Add(bar);
            newestRequest = app.netWork.GetStarNewset(ConstData.STAR_LIST_NUM, 0, this);
        }

        public void ProgressCallBack(System.IO.Stream stream,int id)
        {
            // Work runs on the UI thread through the Dispatcher because it touches controls and
            // bound collections. The branches are tested in order, and the first field equal to id
            // wins.
            this.Dispatcher.BeginInvoke(delegate {
                if (id == newestRequest)
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    starNewestJosn = jsonSerializer.ReadObject(stream) as StarJosn;
                    // refresh makes InitializeStarNewest reset the offset to 0 and clear the
                    // collection; it is cleared right after so later appends do not wipe the list.
                    refresh = true;
                    InitializeStarNewest();
                    refresh = false;
                    bar.Visibility= System.Windows.Visibility.Collapsed;
                }
                else if (id == popularRequest)
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    starPopularJosn = jsonSerializer.ReadObject(stream) as StarJosn;
                    refresh = true;
                    InitializeStarPopular();
                    refresh = false;
                    bar.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (id == activestRequest)
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    starActivestJosn = jsonSerializer.ReadObject(stream) as StarJosn;
                    refresh = true;
                    InitializeStarActivest();
                    refresh = false;
                    bar.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (id == addNewestRequest)
                {
                    // Merges the new page after the kept rows. With 20 kept and 15 received, all
                    // is 35: the old rows fill slots 0 to 19 and the loop copies new rows 0 to 14
                    // into slots 20 to 34. havenextpage is taken from the newest page.
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    StarJosn star = jsonSerializer.ReadObject(stream) as StarJosn;
                    starNewestJosn.data.havenextpage = star.data.havenextpage;
                    int all = star.data.data.Count() + starNewestJosn.data.data.Count();
                    StarJosnDataData[] data = new StarJosnDataData[all];
                    starNewestJosn.data.data.CopyTo(data, 0);
                    int oldnum = starNewestJosn.data.data.Count();
                    for (int i = oldnum; i < all; i++)
                    {
                        data[i] = star.data.data[i - oldnum];
                    }
                    starNewestJosn.data.data = data;
                    // With refresh false, InitializeStarNewest starts at newestOffset, which the
                    // load-more handler set to the old count, so only the 15 new rows become
                    // StarItems.
                    refresh = false;
                    InitializeStarNewest();
                    bar.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (id == addPopularRequest)
                {
                    // Same merge as the newest branch, for the popular list.
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    StarJosn star = jsonSerializer.ReadObject(stream) as StarJosn;
                    starPopularJosn.data.havenextpage = star.data.havenextpage;
                    int all = star.data.data.Count() + starPopularJosn.data.data.Count();
                    StarJosnDataData[] data = new StarJosnDataData[all];
                    starPopularJosn.data.data.CopyTo(data, 0);
                    int oldnum = starPopularJosn.data.data.Count();
                    for (int i = oldnum; i < all; i++)
                    {
                        data[i] = star.data.data[i - oldnum];
                    }
                    starPopularJosn.data.data = data;
                    refresh = false;
                    InitializeStarPopular();
                    bar.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (id == addActivestRequest)
                {
                    // Same merge as the newest branch, for the active list.
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    StarJosn star = jsonSerializer.ReadObject(stream) as StarJosn;
                    starActivestJosn.data.havenextpage = star.data.havenextpage;
                    int all = star.data.data.Count() + starActivestJosn.data.data.Count();
                    StarJosnDataData[] data = new StarJosnDataData[all];
                    starActivestJosn.data.data.CopyTo(data, 0);
                    int oldnum = starActivestJosn.data.data.Count();
                    for (int i = oldnum; i < all; i++)
                    {
                        data[i] = star.data.data[i - oldnum];
                    }
                    starActivestJosn.data.data = data;
                    refresh = false;
                    InitializeStarActivest();
                    bar.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (addFellowRequest == id)
                {
                    // The row was already switched to followed in Fellow1_Click; this only
                    // confirms the server's answer.
                    MessageBox.Show(AppResource.AddFellowSuccess);
                }

            }
            );
            
        }

        /// <summary>
        /// Every failed request returns false and leaves the lists, the bar and the offsets
        /// unchanged.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            return false;
        }
        /// <summary>
        /// Last parsed response for each list, holding every row loaded so far. Each stays null
        /// until its first answer, which the Initialize, load-more, selection and tab handlers
        /// test.
        /// </summary>
        StarJosn starNewestJosn ;
        StarJosn starPopularJosn ;
        StarJosn starActivestJosn ;
        /// <summary>
        /// Builds StarItems for rows from newestOffset to the end; on refresh it first empties the
        /// list so rows and items keep matching indexes. Only an isfollow of exactly "true" shows
        /// the followed mark; any other value shows the add button. Each row queues a thumbnail
        /// request and keeps its id in ImageId for ProgressImgCallback.
        /// </summary>
        private void InitializeStarNewest()
        {
            if (starNewestJosn == null)
                return;
            if (refresh == true)
            {
                newestOffset = 0;
                this.newestItems.Clear();
            }
            int allnum = starNewestJosn.data.data.Count();
            for (int i = newestOffset; i < allnum; i++)
            {
                StarJosnDataData star = starNewestJosn.data.data[i];
                var starItem = new hello.Misc.StarItem();
                starItem.TextOne = AppResource.PictureNum + star.place_count;
                starItem.TextTwo = AppResource.FansNum + star.fans_count;
                starItem.TextThree = star.display_name + " " + star.gender + " " + star.age;
                if (star.isfollow == "true")
                {
                    starItem.showAdd = System.Windows.Visibility.Collapsed;
                    starItem.showFellowed = System.Windows.Visibility.Visible;
                }
                else
                {
                    starItem.showFellowed = System.Windows.Visibility.Collapsed;
                    starItem.showAdd = System.Windows.Visibility.Visible;
                }
                starItem.ImageId = app.netImg.AddRequest(star.thumbnail_url, this);
                this.newestItems.Add(starItem);
            }
            Newestlist.ItemsSource = this.newestItems;
        }
        /// <summary>
        /// Same as InitializeStarNewest, for the popular rows and Popularlist.
        /// </summary>
        private void InitializeStarPopular()
        {
            if (starPopularJosn == null)
                return;
            if (refresh == true)
            {
                popularOffset = 0;
                this.popularItems.Clear();
            }
            int allnum = starPopularJosn.data.data.Count();
            for (int i = popularOffset; i < allnum; i++)
            {
                StarJosnDataData star = starPopularJosn.data.data[i];
                var starItem = new hello.Misc.StarItem();
                starItem.TextOne = AppResource.PictureNum + star.place_count;
                starItem.TextTwo = AppResource.FansNum + star.fans_count;
                starItem.TextThree = star.display_name + " " + star.gender + " " + star.age;
                if (star.isfollow == "true")
                {
                    starItem.showAdd = System.Windows.Visibility.Collapsed;
                    starItem.showFellowed = System.Windows.Visibility.Visible;
                }
                else
                {
                    starItem.showFellowed = System.Windows.Visibility.Collapsed;
                    starItem.showAdd = System.Windows.Visibility.Visible;
                }
                starItem.ImageId = app.netImg.AddRequest(star.thumbnail_url, this);
                this.popularItems.Add(starItem);
            }
            Popularlist.ItemsSource = this.popularItems;
        }
        /// <summary>
        /// Same as InitializeStarNewest, for the active rows and Activestlist.
        /// </summary>
        private void InitializeStarActivest()
        {
            if (starActivestJosn == null)
                return;
            if (refresh == true)
            {
                activestOffset = 0;
                this.activestItems.Clear();
            }
            int allnum = starActivestJosn.data.data.Count();
            for (int i = activestOffset; i < allnum; i++)
            {
                StarJosnDataData star = starActivestJosn.data.data[i];
                var starItem = new hello.Misc.StarItem();
                starItem.TextOne = AppResource.PictureNum + star.place_count;
                starItem.TextTwo = AppResource.FansNum + star.fans_count;
                starItem.TextThree = star.display_name + " " + star.gender + " " + star.age;
                if (star.isfollow == "true")
                {
                    starItem.showAdd = System.Windows.Visibility.Collapsed;
                    starItem.showFellowed = System.Windows.Visibility.Visible;
                }
                else
                {
                    starItem.showFellowed = System.Windows.Visibility.Collapsed;
                    starItem.showAdd = System.Windows.Visibility.Visible;
                }
                starItem.ImageId = app.netImg.AddRequest(star.thumbnail_url, this);
                this.activestItems.Add(starItem);
            }
            Activestlist.ItemsSource = this.activestItems;
        }

        /// <summary>
        /// The id arrives as a string and is parsed to match the int ImageId from
        /// app.netImg.AddRequest. The lists are searched newest, then popular, then active, and the
        /// first match gets the bitmap; an id with no match is dropped.
        /// </summary>
        public void ProgressImgCallback(System.Windows.Media.Imaging.BitmapImage bmp, string id)
        {
            int imageId = int.Parse(id);

            for (int i = 0; i < this.newestItems.Count; i++)
            {
                if (imageId == this.newestItems[i].ImageId)
                {
                    this.newestItems[i].Image = bmp;
                    return;
                }
            }
            for (int i = 0; i < this.popularItems.Count; i++)
            {
                if (imageId == this.popularItems[i].ImageId)
                {
                    this.popularItems[i].Image = bmp;
                    return;
                }
            }
            for (int i = 0; i < this.activestItems.Count; i++)
            {
                if (imageId == this.activestItems[i].ImageId)
                {
                    this.activestItems[i].Image = bmp;
                    return;
                }
            }
        }

       

        

        /// <summary>
        /// Finds the tapped row by walking up the visual tree from the button, taking the parent of
        /// item4 (five levels above the button) as the ListBoxItem. Its index is looked up in
        /// Newestlist first and, for the other tabs, again in that tab's list. The row is marked as
        /// followed at once, before the server answers.
        /// </summary>
        private void Fellow1_Click(object sender, RoutedEventArgs e)
        {
            Button followButton = sender as Button;
            DependencyObject item1 = VisualTreeHelper.GetParent(followButton);
            DependencyObject item2 = VisualTreeHelper.GetParent(item1);
            DependencyObject item3 = VisualTreeHelper.GetParent(item2);
            DependencyObject item4 = VisualTreeHelper.GetParent(item3);
            DependencyObject item5 = VisualTreeHelper.GetParent(item4);
            DependencyObject item6 = VisualTreeHelper.GetParent(item5);
            DependencyObject item7 = VisualTreeHelper.GetParent(item6);
            DependencyObject listboxitem = VisualTreeHelper.GetParent(item7);
            ListBoxItem item = VisualTreeHelper.GetParent(item4) as ListBoxItem;
            int index = this.Newestlist.ItemContainerGenerator.IndexFromContainer(item);
            switch (this.StarPanorama.SelectedIndex)
            {
                case 0:
                    // The index must fall inside the parsed rows, since user_id is read from the
                    // same position.
                    if (this.Newestlist == null || index < 0 || index >= starNewestJosn.data.data.Count())
                        return;
                    // Storing the id lets ProgressCallBack show the success message when this
                    // answer arrives.
                    addFellowRequest = app.netWork.AddFellow(starNewestJosn.data.data[index].user_id, this);
                    newestItems[index].showAdd = System.Windows.Visibility.Collapsed;
                    newestItems[index].showFellowed = System.Windows.Visibility.Visible;
                    Newestlist.ItemsSource = newestItems;
                    break;
                case 1:
                    if (this.Popularlist != null)
                        index = this.Popularlist.ItemContainerGenerator.IndexFromContainer(item);
                    if (this.Popularlist == null || index < 0 || index >= starPopularJosn.data.data.Count())
                        return;
                    addFellowRequest = app.netWork.AddFellow(starPopularJosn.data.data[index].user_id, this);
                    popularItems[index].showAdd = System.Windows.Visibility.Collapsed;
                    popularItems[index].showFellowed = System.Windows.Visibility.Visible;
                    Popularlist.ItemsSource = popularItems;
                    break;
                case 2:
                    if (this.Activestlist != null)
                        index = this.Activestlist.ItemContainerGenerator.IndexFromContainer(item);
                    if (this.Activestlist == null || index < 0 || index >= starActivestJosn.data.data.Count())
                        return;
                    addFellowRequest =  app.netWork.AddFellow(starActivestJosn.data.data[index].user_id, this);
                    activestItems[index].showAdd = System.Windows.Visibility.Collapsed;
                    activestItems[index].showFellowed = System.Windows.Visibility.Visible;
                    Activestlist.ItemsSource = activestItems;
                    break;
            }
        }
        /// <summary>
        /// The network call only starts the request, so IsRefreshing drops right away; the progress
        /// bar shown by RefreshNewestList marks the wait until ProgressCallBack hides it.
        /// </summary>
        private void refreshPanel_RefreshRequested(object sender, EventArgs e)
        {
            this.refreshPanel.IsRefreshing = true;
            RefreshNewestList();
            this.refreshPanel.IsRefreshing = false;
        }
        /// <summary>
        /// Asks for the next newest page, starting at the current row count. If the previous page
        /// has not answered, or the last page added no rows, newestOffset equals the count and
        /// nothing is sent. A havenextpage of "false" also stops it.
        /// </summary>
        private void AddMorePanel_RefreshRequested(object sender, EventArgs e)
        {
            this.refreshPanel.IsRefreshing = true;
            if (this.Newestlist == null)
            {
                this.refreshPanel.IsRefreshing = false;
                return;
            }
            if (this.starNewestJosn == null || 
                newestOffset >= this.starNewestJosn.data.data.Count()||
                starNewestJosn.data.havenextpage == "false" )
            {
                this.refreshPanel.IsRefreshing = false;
                return;
            }
            // For example, with 20 rows loaded, the request asks for STAR_LIST_NUM rows from
            // offset 20.
            newestOffset = this.starNewestJosn.data.data.Count();
            addNewestRequest = app.netWork.GetStarNewset(ConstData.STAR_LIST_NUM, this.newestOffset, this);
            this.refreshPanel.IsRefreshing = false;
        }
        /// <summary>
        /// Popular counterpart of refreshPanel_RefreshRequested.
        /// </summary>
        private void refreshPopularRequested(object sender, EventArgs e)
        {
            this.refreshPanel.IsRefreshing = true;
            RefreshPopularList();
            this.refreshPanel.IsRefreshing = false;
        }
        /// <summary>
        /// Same paging rules as AddMorePanel_RefreshRequested, applied to the popular list and
        /// GetStarPopular.
        /// </summary>
        private void AddMorePopularRequested(object sender, EventArgs e)
        {
            this.refreshPanel.IsRefreshing = true;
            if (this.Popularlist == null)
            {
                this.refreshPanel.IsRefreshing = false;
                return;
            }
            if (this.starPopularJosn == null ||
                popularOffset >= this.starPopularJosn.data.data.Count() ||
                this.starPopularJosn.data.havenextpage == "false")
            {
                this.refreshPanel.IsRefreshing = false;
                return;
            }
            popularOffset = this.starPopularJosn.data.data.Count();
            addPopularRequest = app.netWork.GetStarPopular(ConstData.STAR_LIST_NUM, this.popularOffset, this);
            this.refreshPanel.IsRefreshing = false;
        }
        /// <summary>
        /// Active counterpart of refreshPanel_RefreshRequested.
        /// </summary>
        private void refreshActivestRequested(object sender, EventArgs e)
        {
            this.refreshPanel.IsRefreshing = true;
            RefreshActivestList();
            this.refreshPanel.IsRefreshing = false;
        }
        /// <summary>
        /// Same paging rules as AddMorePanel_RefreshRequested, applied to the active list and
        /// GetStarLive.
        /// </summary>
        private void AddMoreActivestRequested(object sender, EventArgs e)
        {
            this.refreshPanel.IsRefreshing = true;
            if (this.Activestlist == null)
            {
                this.refreshPanel.IsRefreshing = false;
                return;
            }
            if (this.starActivestJosn == null ||
                activestOffset >= this.starActivestJosn.data.data.Count()||
                this.starActivestJosn.data.havenextpage == "false")
            {
                this.refreshPanel.IsRefreshing = false;
                return;
            }
            activestOffset =this.starActivestJosn.data.data.Count();
            addActivestRequest = app.netWork.GetStarLive(ConstData.STAR_LIST_NUM, activestOffset, this);
            this.refreshPanel.IsRefreshing = false;
        }
        ProgressBar bar ;
        /// <summary>
        /// Shared by all three lists; ProgressCallBack sets and clears it around each full rebuild.
        /// </summary>
        bool refresh = false;
        /// <summary>
        /// Reloads the first page from offset 0, and the answer replaces the whole list in
        /// ProgressCallBack.
        /// </summary>
        void RefreshNewestList()
        {
            refresh = true;
            bar.Visibility = System.Windows.Visibility.Visible;
            newestRequest = app.netWork.GetStarNewset(ConstData.STAR_LIST_NUM, 0, this);
        }

        /// <summary>
        /// Same as RefreshNewestList, for the popular list.
        /// </summary>
        void RefreshPopularList()
        {
            refresh = true;
            bar.Visibility = System.Windows.Visibility.Visible;
            popularRequest = app.netWork.GetStarPopular(ConstData.STAR_LIST_NUM, 0, this);
        }
        /// <summary>
        /// Same as RefreshNewestList, for the active list through GetStarLive.
        /// </summary>
        void RefreshActivestList()
        {
            refresh = true;
            bar.Visibility = System.Windows.Visibility.Visible;
            activestRequest = app.netWork.GetStarLive(ConstData.STAR_LIST_NUM, 0, this);
        }

        /// <summary>
        /// Opens the profile of the tapped row. Resetting SelectedIndex to -1 lets the same row be
        /// tapped again; that reset fires this handler once more with no selected item, and the
        /// first check ends it. The index is used directly on the parsed rows because items are
        /// built in the same order.
        /// </summary>
        private void NewestList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Newestlist.SelectedItem == null || starNewestJosn == null)
            {
                return;
            }
            if (newestItems.Count() == 0 || Newestlist.SelectedIndex < 0)
                return;
            int index = Newestlist.SelectedIndex;
            Newestlist.SelectedIndex = -1;
            StarJosnDataData star = starNewestJosn.data.data[index];
            string url = "/Person/OtherPersonPage.xaml?id=";
            url += star.user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));
        }

        /// <summary>
        /// Same as NewestList_SelectionChanged, for the popular rows.
        /// </summary>
        private void PopularList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Popularlist.SelectedItem == null || starPopularJosn == null)
            {
                return;
            }
            if (popularItems.Count() == 0 || Popularlist.SelectedIndex < 0)
                return;
            int index = Popularlist.SelectedIndex;
            Popularlist.SelectedIndex = -1;
            
            StarJosnDataData star = starPopularJosn.data.data[index];
            string url = "/Person/OtherPersonPage.xaml?id=";
            url += star.user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));
        }

        /// <summary>
        /// Same as NewestList_SelectionChanged, for the active rows.
        /// </summary>
        private void ActivestList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Activestlist.SelectedItem == null || starActivestJosn == null)
            {
                return;
            }
            if (activestItems.Count() == 0 || Activestlist.SelectedIndex < 0)
                return;
            int index = Activestlist.SelectedIndex;
            Activestlist.SelectedIndex = -1;
            StarJosnDataData star = starActivestJosn.data.data[index];
            string url = "/Person/OtherPersonPage.xaml?id=";
            url += star.user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));
        }

        /// <summary>
        /// Loads a tab's first page the first time it is shown, while its parsed response is still
        /// null. The constructor has already started the newest list.
        /// </summary>
        private void Panorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (this.StarPanorama.SelectedIndex)
            {
                case 0:
                    if (this.starNewestJosn == null)
                    {
                        bar.Visibility = System.Windows.Visibility.Visible;
                        newestRequest = app.netWork.GetStarNewset(ConstData.STAR_LIST_NUM, 0, this);
                    }
                    break;
                case 1:
                    if (this.starPopularJosn == null)
                    {
                        bar.Visibility = System.Windows.Visibility.Visible;
                        popularRequest = app.netWork.GetStarPopular(ConstData.STAR_LIST_NUM, 0, this);
                    }
                    break;
                case 2:
                    if (this.starActivestJosn == null)
                    {
                        bar.Visibility = System.Windows.Visibility.Visible;
                        activestRequest = app.netWork.GetStarLive(ConstData.STAR_LIST_NUM, 0, this);
                    }
                    break;
            }
        }

    }
}
