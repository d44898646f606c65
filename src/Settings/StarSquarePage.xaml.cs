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
        ObservableCollection<hello.Misc.StarItem> messageItems1 = new ObservableCollection<hello.Misc.StarItem>();
        ObservableCollection<hello.Misc.StarItem> messageItems2 = new ObservableCollection<hello.Misc.StarItem>();
        ObservableCollection<hello.Misc.StarItem> messageItems3 = new ObservableCollection<hello.Misc.StarItem>();
        App app = Application.Current as App;
        int message1Request=0;
        int popularRequest=0;
        int activestRequest=0;
        int addNewestRequest = 0;
        int addPopularRequest = 0;
        int addActivestRequest = 0;
        int addFellowRequest = 0;
        int newestOffset = 0;
        int popularOffset = 0;
        int activestOffset = 0;
        public StarSquarePage()
        {
            InitializeComponent();
            var style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (style == null)
                throw new InvalidOperationException("The style was not found.");

            bar = new ProgressBar { IsIndeterminate = true, Style = style };
            LayoutRoot.Children.Add(bar);
            message1Request = app.netWork.GetStarNewset(20, 0, this);
        }

        public void ProgressCallBack(System.IO.Stream str,int id)
        {
            this.Dispatcher.BeginInvoke(delegate {
                if (id == message1Request)
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    starNewestJosn = jsonSerializer.ReadObject(str) as StarJosn;
                    refresh = true;
                    InitializeStarNewest();
                    refresh = false;
                    bar.Visibility= System.Windows.Visibility.Collapsed;
                }
                else if (id == popularRequest)
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    starPopularJosn = jsonSerializer.ReadObject(str) as StarJosn;
                    refresh = true;
                    InitializeStarPopular();
                    refresh = false;
                    bar.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (id == activestRequest)
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    starActivestJosn = jsonSerializer.ReadObject(str) as StarJosn;
                    refresh = true;
                    InitializeStarActivest();
                    refresh = false;
                    bar.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (id == addNewestRequest)
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    StarJosn star = jsonSerializer.ReadObject(str) as StarJosn;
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
                    refresh = false;
                    InitializeStarNewest();
                    bar.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (id == addPopularRequest)
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    StarJosn star = jsonSerializer.ReadObject(str) as StarJosn;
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
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StarJosn));
                    StarJosn star = jsonSerializer.ReadObject(str) as StarJosn;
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
                    MessageBox.Show(AppResource.AddFellowSuccess);
                }

            }
            );
            
        }

        public bool ProgressCallBackFail(JosnCallBackData str, int id)
        {
            return false;
        }
        StarJosn starNewestJosn ;
        StarJosn starPopularJosn ;
        StarJosn starActivestJosn ;
        private void InitializeStarNewest()
        {
            if (starNewestJosn == null)
                return;
            if (refresh == true)
            {
                newestOffset = 0;
                this.messageItems1.Clear();
            }
            int allnum = starNewestJosn.data.data.Count();
            for (int i = newestOffset; i < allnum; i++)
            {
                StarJosnDataData message = starNewestJosn.data.data[i];
                var messageItem = new hello.Misc.StarItem();
                messageItem.TextOne = AppResource.PictureNum + message.place_count;
                messageItem.TextTwo = AppResource.FansNum + message.fans_count;
                messageItem.TextThree = message.display_name + " " + message.gender + " " + message.age;
                if (message.isfollow == "true")
                {
                    messageItem.showAdd = System.Windows.Visibility.Collapsed;
                    messageItem.showFellowed = System.Windows.Visibility.Visible;
                }
                else
                {
                    messageItem.showFellowed = System.Windows.Visibility.Collapsed;
                    messageItem.showAdd = System.Windows.Visibility.Visible;
                }
                messageItem.ImageId = app.netImg.AddRequest(message.thumbnail_url, this);
                this.messageItems1.Add(messageItem);
            }
            Newestlist.ItemsSource = this.messageItems1;
        }
        private void InitializeStarPopular()
        {
            if (starPopularJosn == null)
                return;
            if (refresh == true)
            {
                popularOffset = 0;
                this.messageItems2.Clear();
            }
            int allnum = starPopularJosn.data.data.Count();
            for (int i = popularOffset; i < allnum; i++)
            {
                StarJosnDataData message = starPopularJosn.data.data[i];
                var messageItem = new hello.Misc.StarItem();
                messageItem.TextOne = AppResource.PictureNum + message.place_count;
                messageItem.TextTwo = AppResource.FansNum + message.fans_count;
                messageItem.TextThree = message.display_name + " " + message.gender + " " + message.age;
                if (message.isfollow == "true")
                {
                    messageItem.showAdd = System.Windows.Visibility.Collapsed;
                    messageItem.showFellowed = System.Windows.Visibility.Visible;
                }
                else
                {
                    messageItem.showFellowed = System.Windows.Visibility.Collapsed;
                    messageItem.showAdd = System.Windows.Visibility.Visible;
                }
                messageItem.ImageId = app.netImg.AddRequest(message.thumbnail_url, this);
                this.messageItems2.Add(messageItem);
            }
            Popularlist.ItemsSource = this.messageItems2;
        }
        private void InitializeStarActivest()
        {
            if (starActivestJosn == null)
                return;
            if (refresh == true)
            {
                activestOffset = 0;
                this.messageItems3.Clear();
            }
            int allnum = starActivestJosn.data.data.Count();
            for (int i = activestOffset; i < allnum; i++)
            {
                StarJosnDataData message = starActivestJosn.data.data[i];
                var messageItem = new hello.Misc.StarItem();
                messageItem.TextOne = AppResource.PictureNum + message.place_count;
                messageItem.TextTwo = AppResource.FansNum + message.fans_count;
                messageItem.TextThree = message.display_name + " " + message.gender + " " + message.age;
                if (message.isfollow == "true")
                {
                    messageItem.showAdd = System.Windows.Visibility.Collapsed;
                    messageItem.showFellowed = System.Windows.Visibility.Visible;
                }
                else
                {
                    messageItem.showFellowed = System.Windows.Visibility.Collapsed;
                    messageItem.showAdd = System.Windows.Visibility.Visible;
                }
                messageItem.ImageId = app.netImg.AddRequest(message.thumbnail_url, this);
                this.messageItems3.Add(messageItem);
            }
            Activestlist.ItemsSource = this.messageItems3;
        }

        public void ProgressImgCallback(System.Windows.Media.Imaging.BitmapImage bmp, string id)
        {
            int request = int.Parse(id);

            for (int i = 0; i < this.messageItems1.Count; i++)
            {
                if (request == this.messageItems1[i].ImageId)
                {
                    this.messageItems1[i].Image = bmp;
                    return;
                }
            }
            for (int i = 0; i < this.messageItems2.Count; i++)
            {
                if (request == this.messageItems2[i].ImageId)
                {
                    this.messageItems2[i].Image = bmp;
                    return;
                }
            }
            for (int i = 0; i < this.messageItems3.Count; i++)
            {
                if (request == this.messageItems3[i].ImageId)
                {
                    this.messageItems3[i].Image = bmp;
                    return;
                }
            }
        }

       

        

        private void Fellow1_Click(object sender, RoutedEventArgs e)
        {
            Button b1 = sender as Button;
            DependencyObject item1 = VisualTreeHelper.GetParent(b1);
            DependencyObject item2 = VisualTreeHelper.GetParent(item1);
            DependencyObject item3 = VisualTreeHelper.GetParent(item2);
            DependencyObject item4 = VisualTreeHelper.GetParent(item3);
            DependencyObject item5 = VisualTreeHelper.GetParent(item4);
            DependencyObject item6 = VisualTreeHelper.GetParent(item5);
            DependencyObject item7 = VisualTreeHelper.GetParent(item6);
            DependencyObject listboxitem = VisualTreeHelper.GetParent(item7);
            ListBoxItem item = VisualTreeHelper.GetParent(item4) as ListBoxItem;
            int index = this.Newestlist.ItemContainerGenerator.IndexFromContainer(item);
            int starType = this.StarPanorama.SelectedIndex;
            switch (starType)
            {
                case 0:
                    if (this.Newestlist == null || index < 0 || index >= starNewestJosn.data.data.Count())
                        return;
                    string userid = starNewestJosn.data.data[index].user_id;
                    addFellowRequest = app.netWork.AddFellow(userid, this);
                    messageItems1[index].showAdd = System.Windows.Visibility.Collapsed;
                    messageItems1[index].showFellowed = System.Windows.Visibility.Visible;
                    Newestlist.ItemsSource = messageItems1;
                    break;
                case 1:
                    if (this.Popularlist != null)
                        index = this.Popularlist.ItemContainerGenerator.IndexFromContainer(item);
                    if (this.Popularlist == null || index < 0 || index >= starPopularJosn.data.data.Count())
                        return;
                    string userid1 = starPopularJosn.data.data[index].user_id;
                    addFellowRequest = app.netWork.AddFellow(userid1, this);
                    messageItems2[index].showAdd = System.Windows.Visibility.Collapsed;
                    messageItems2[index].showFellowed = System.Windows.Visibility.Visible;
                    Popularlist.ItemsSource = messageItems2;
                    break;
                case 2:
                    if (this.Activestlist != null)
                        index = this.Activestlist.ItemContainerGenerator.IndexFromContainer(item);
                    if (this.Activestlist == null || index < 0 || index >= starActivestJosn.data.data.Count())
                        return;
                    string userid2 = starActivestJosn.data.data[index].user_id;
                    addFellowRequest =  app.netWork.AddFellow(userid2, this);
                    messageItems3[index].showAdd = System.Windows.Visibility.Collapsed;
                    messageItems3[index].showFellowed = System.Windows.Visibility.Visible;
                    Activestlist.ItemsSource = messageItems3;
                    break;
            }
        }
        private void refreshPanel_RefreshRequested(object sender, EventArgs e)
        {
            this.refreshPanel.IsRefreshing = true;
            RefreshNewestList();
            this.refreshPanel.IsRefreshing = false;
        }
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
            newestOffset = this.starNewestJosn.data.data.Count();
            addNewestRequest = app.netWork.GetStarNewset(20, this.newestOffset, this);
            this.refreshPanel.IsRefreshing = false;
        }
        private void refreshPopularRequested(object sender, EventArgs e)
        {
            this.refreshPanel.IsRefreshing = true;
            RefreshPopularList();
            this.refreshPanel.IsRefreshing = false;
        }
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
            addPopularRequest = app.netWork.GetStarPopular(20, this.popularOffset, this);
            this.refreshPanel.IsRefreshing = false;
        }
        private void refreshActivestRequested(object sender, EventArgs e)
        {
            this.refreshPanel.IsRefreshing = true;
            RefreshActivestList();
            this.refreshPanel.IsRefreshing = false;
        }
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
            addActivestRequest = app.netWork.GetStarLive(20, activestOffset, this);
            this.refreshPanel.IsRefreshing = false;
        }
        ProgressBar bar ;
        bool refresh = false;
        void RefreshNewestList()
        {
            refresh = true;
            bar.Visibility = System.Windows.Visibility.Visible;
            message1Request = app.netWork.GetStarNewset(20, 0, this);
        }

        void RefreshPopularList()
        {
            refresh = true;
            bar.Visibility = System.Windows.Visibility.Visible;
            popularRequest = app.netWork.GetStarPopular(20, 0, this);
        }
        void RefreshActivestList()
        {
            refresh = true;
            bar.Visibility = System.Windows.Visibility.Visible;
            activestRequest = app.netWork.GetStarLive(20, 0, this);
        }

        private void NewestList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Newestlist.SelectedItem == null || starNewestJosn == null)
            {
                return;
            }
            if (messageItems1.Count() == 0 || Newestlist.SelectedIndex < 0)
                return;
            int index = Newestlist.SelectedIndex;
            Newestlist.SelectedIndex = -1;
            StarJosnDataData Star = starNewestJosn.data.data[index];
            string url = "/Person/OtherPersonPage.xaml?id=";
            url += Star.user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));
        }

        private void PopularList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Popularlist.SelectedItem == null || starPopularJosn == null)
            {
                return;
            }
            if (messageItems2.Count() == 0 || Popularlist.SelectedIndex < 0)
                return;
            int index = Popularlist.SelectedIndex;
            Popularlist.SelectedIndex = -1;
            
            StarJosnDataData Star = starPopularJosn.data.data[index];
            string url = "/Person/OtherPersonPage.xaml?id=";
            url += Star.user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));
        }

        private void ActivestList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Activestlist.SelectedItem == null || starActivestJosn == null)
            {
                return;
            }
            if (messageItems3.Count() == 0 || Activestlist.SelectedIndex < 0)
                return;
            int index = Activestlist.SelectedIndex;
            Activestlist.SelectedIndex = -1;
            StarJosnDataData Star = starActivestJosn.data.data[index];
            string url = "/Person/OtherPersonPage.xaml?id=";
            url += Star.user_id;
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new Uri(url, UriKind.Relative));
        }

        private void Panorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = this.StarPanorama.SelectedIndex;
            switch (index)
            {
                case 0:
                    if (this.starNewestJosn == null)
                    {
                        bar.Visibility = System.Windows.Visibility.Visible;
                        message1Request = app.netWork.GetStarNewset(20, 0, this);
                    }
                    break;
                case 1:
                    if (this.starPopularJosn == null)
                    {
                        bar.Visibility = System.Windows.Visibility.Visible;
                        popularRequest = app.netWork.GetStarPopular(20, 0, this);
                    }
                    break;
                case 2:
                    if (this.starActivestJosn == null)
                    {
                        bar.Visibility = System.Windows.Visibility.Visible;
                        activestRequest = app.netWork.GetStarLive(20, 0, this);
                    }
                    break;
            }
        }

    }
}
