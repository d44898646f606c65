using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Runtime.Serialization.Json;

using syvinor.Network;
using syvinor.Misc;

using hello.Misc;
using System.IO;


namespace syvinor.Person
{
    public partial class PlaceListPage : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        #region social数据
        private string personId;
        private int offset = 0;
        private PlaceListJosn placeListJosn = null;
        private PlaceListJosn temJosn = null;
        #endregion

        #region 成员
        private App app = (Application.Current as App);
        private ObservableCollection<PopularListItem> placeListItems = new ObservableCollection<PopularListItem>();
        #endregion
        
        public PlaceListPage()
        {
            InitializeComponent();

            app.Action_Chain += "PlaceDetailDefault;";

            Loaded += new RoutedEventHandler(PhoneApplicationPage_Loaded);
        }
        #region social
        private void PhoneApplicationPage_Loaded(Object sender, RoutedEventArgs e)
        {
            if (this.NavigationContext.QueryString.Count > 0&&placeListJosn==null)
            {
                personId = this.NavigationContext.QueryString["id"].ToString();
                app.netWork.GetPlaceList(personId, 20, offset, this);
                this.ApplicationBar.IsVisible = false;
            }
        }

        public void ProgressCallBack(Stream str, int id)
        {
            this.Dispatcher.BeginInvoke(
            () =>
            {

                if (offset == 0)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(PlaceListJosn));
                    placeListJosn = (PlaceListJosn)ser.ReadObject(str);
                }
                else
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(PlaceListJosn));
                    temJosn = (PlaceListJosn)ser.ReadObject(str);
                    int placeCount = placeListJosn.data.array.Count();
                    int temCount= temJosn.data.array.Count();
                    PlaceListJosnDataArray[] temArray = new PlaceListJosnDataArray[placeCount + temCount];

                    placeListJosn.data.array.CopyTo(temArray, 0);
                    for (int i = placeCount; i < placeCount + temCount; i++)
                    {
                        temArray[i] = temJosn.data.array[i - placeCount];
                    }
                    placeListJosn.data.array = temArray;
                    placeListJosn.data.havenextpage = temJosn.data.havenextpage;

                }
                this.ApplicationBar.IsVisible = true;
                InitializePlaceList();
            });
        }

        public bool ProgressCallBackFail(JosnCallBackData str, int id)
        {
            return false;
        }
        #endregion

        #region UI
        private void InitializePlaceList()
        {
            placeListItems.Clear();
            int i = 20 > (placeListJosn.data.array.Count() - offset) ? (placeListJosn.data.array.Count() - offset) : 20;
            for (int k = offset; k < i + offset; k++)
            {
                PlaceListJosnDataArray temPlaceList = placeListJosn.data.array[k];
                PopularListItem temPopularListItem = new PopularListItem();
                temPopularListItem.ImageId = app.netImg.AddRequest(temPlaceList.thumbnail_url, this);
                placeListItems.Add(temPopularListItem);
            }
            this.placelist.ItemsSource = placeListItems;
        }

        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            int imgId = int.Parse(id);
            for (int i = 0; i < this.placeListItems.Count; i++)
            {
                if (imgId == this.placeListItems[i].ImageId)
                {
                    this.placeListItems[i].Image = bmp;
                    return;
                }
            }
        }

        private void PlaceList_SelectionChanged(object sender, EventArgs e)
        {
            if (this.placelist.SelectedItem == null)
                return;
            if (this.placelist.SelectedIndex < 0)
                return;
            int i = this.placelist.SelectedIndex;
            this.placelist.SelectedIndex = -1;
            i += offset;
            if (i > placeListJosn.data.array.Count())
                return;
            string url;
            url = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
            url += placeListJosn.data.array[i].id;
            PhoneApplicationFrame rootFrame;
            rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(url, UriKind.Relative));
        }

        private void ApplicationBarIconBack_Click(object sender, EventArgs e)
        {
            if (offset >= 20)
            {
                offset -= 20;
                InitializePlaceList();
            }
            else
            {
                MessageBox.Show(AppResource.PlaceListPageNoBack);
            }
        }

        private void ApplicationBarIconNext_Click(object sender, EventArgs e)
        {
            int total = int.Parse(placeListJosn.data.total);
            if (placeListJosn.data.havenextpage == "true" && offset + 20 >= placeListJosn.data.array.Count())
            {
                offset += 20;
                app.netWork.GetPlaceList(personId,20, offset, this);
            }
            else if (offset + 20 < total)
            {
                offset += 20;
                InitializePlaceList();
            }
            else
            {
                MessageBox.Show(AppResource.PlaceListPageNoNext);
            }
        }
        #endregion
    }
}
