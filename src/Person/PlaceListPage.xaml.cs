/*
 * A page that lists one person's places, a page at a time, and opens a place's detail page on tap.
 * Loaded starts the first request, and ProgressCallBack deserializes each reply on the UI thread,
 * appending later pages to one merged array. InitializePlaceList shows the slice that starts at
 * offset. Back and Next move offset through data that is already loaded, or fetch more. The
 * fetched records are the shared state that every handler indexes with offset, and the thumbnails
 * arrive later through ProgressImgCallback.
 */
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
        /// <summary>
        /// Index into the merged array of the first row shown, always a multiple of PLACE_LIST_NUM.
        /// </summary>
        private int offset = 0;
        private PlaceListJosn placeListJosn = null;
        private PlaceListJosn nextPageJosn = null;
        #endregion

        #region 成员
        private App app = (Application.Current as App);
        private ObservableCollection<PopularListItem> placeListItems = new ObservableCollection<PopularListItem>();
        #endregion
        
        public PlaceListPage()
        {
            InitializeComponent();

            // Appends a semicolon-terminated entry to the app-wide Action_Chain string each time a
            // page instance is constructed.
            app.Action_Chain += "PlaceDetailDefault;";

            Loaded += new RoutedEventHandler(PhoneApplicationPage_Loaded);
        }
        #region social
        private void PhoneApplicationPage_Loaded(Object sender, RoutedEventArgs e)
        {
            // The null check keeps a later Loaded event from requesting page one again once data
            // has arrived.
            if (this.NavigationContext.QueryString.Count > 0&&placeListJosn==null)
            {
                personId = this.NavigationContext.QueryString["id"].ToString();
                app.netWork.GetPlaceList(personId, ConstData.PLACE_LIST_NUM, offset, this);
                // Hidden until ProgressCallBack shows it again, so Back and Next cannot run before
                // placeListJosn exists.
                this.ApplicationBar.IsVisible = false;
            }
        }

        public void ProgressCallBack(Stream stream, int id)
        {
            // The reply is deserialized and the list rebuilt inside BeginInvoke, so the controls
            // are touched on the UI thread.
            this.Dispatcher.BeginInvoke(
            () =>
            {

                // Offset zero means the first page, which replaces everything. Any other offset
                // means Next already advanced it, so the reply is appended.
                if (offset == 0)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(PlaceListJosn));
                    placeListJosn = (PlaceListJosn)ser.ReadObject(stream);
                }
                else
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(PlaceListJosn));
                    nextPageJosn = (PlaceListJosn)ser.ReadObject(stream);
                    int placeCount = placeListJosn.data.array.Count();
                    int nextPageCount= nextPageJosn.data.array.Count();
                    // Example: 10 loaded plus 10 new gives a 20-slot array, with the new items
                    // placed at indexes 10 to 19.
                    PlaceListJosnDataArray[] allPlaces = new PlaceListJosnDataArray[placeCount + nextPageCount];

                    placeListJosn.data.array.CopyTo(allPlaces, 0);
                    for (int i = placeCount; i < placeCount + nextPageCount; i++)
                    {
                        allPlaces[i] = nextPageJosn.data.array[i - placeCount];
                    }
                    placeListJosn.data.array = allPlaces;
                    // Only the newest page's flag matters for whether still more can be fetched.
                    placeListJosn.data.havenextpage = nextPageJosn.data.havenextpage;

                }
                this.ApplicationBar.IsVisible = true;
                InitializePlaceList();
            });
        }

        /// <summary>
        /// Returns false and leaves offset and the loaded data unchanged.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            return false;
        }
        #endregion

        #region UI
        private void InitializePlaceList()
        {
            placeListItems.Clear();
            // Takes the smaller of the page size and what remains after offset. With a page size
            // of 10, 25 loaded and offset 20, 5 remain, so rows 20 to 24 are shown.
            int pageCount = ConstData.PLACE_LIST_NUM > (placeListJosn.data.array.Count() - offset) ? (placeListJosn.data.array.Count() - offset) : ConstData.PLACE_LIST_NUM;
            for (int k = offset; k < pageCount + offset; k++)
            {
                PlaceListJosnDataArray place = placeListJosn.data.array[k];
                PopularListItem placeItem = new PopularListItem();
                // The id returned by AddRequest is stored so that ProgressImgCallback can find
                // this row when the thumbnail arrives.
                placeItem.ImageId = app.netImg.AddRequest(place.thumbnail_url, this);
                placeListItems.Add(placeItem);
            }
            this.placelist.ItemsSource = placeListItems;
        }

        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            int imgId = int.Parse(id);
            // Only rows of the current slice are searched, so an image for a slice no longer shown
            // finds no match and is dropped.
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
            int index = this.placelist.SelectedIndex;
            // Clearing the selection lets the same row be tapped again. The SelectionChanged this
            // raises returns early at the null check.
            this.placelist.SelectedIndex = -1;
            // The list index is relative to the shown slice. With offset 20, tapping the fourth
            // row (index 3) opens array[23].
            index += offset;
            if (index > placeListJosn.data.array.Count())
                return;
            string url;
            url = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
            url += placeListJosn.data.array[index].id;
            PhoneApplicationFrame rootFrame;
            rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(url, UriKind.Relative));
        }

        private void ApplicationBarIconBack_Click(object sender, EventArgs e)
        {
            // Going back only reshows data already in memory, with no network call.
            if (offset >= ConstData.PLACE_LIST_NUM)
            {
                offset -= ConstData.PLACE_LIST_NUM;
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
            // Fetches only when the server reports more and the next slice would start at or
            // beyond what is loaded. With page size 10, 20 loaded and offset 10, 20 >= 20 triggers
            // a request for offset 20.
            if (placeListJosn.data.havenextpage == "true" && offset + ConstData.PLACE_LIST_NUM >= placeListJosn.data.array.Count())
            {
                offset += ConstData.PLACE_LIST_NUM;
                app.netWork.GetPlaceList(personId,ConstData.PLACE_LIST_NUM, offset, this);
            }
            else if (offset + ConstData.PLACE_LIST_NUM < total)
            {
                offset += ConstData.PLACE_LIST_NUM;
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
