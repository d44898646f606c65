/*
 * Shows the places matching a search key as pages of 24 thumbnails, with app-bar buttons to move
 * back, refresh and move forward. OnNavigatedTo starts the first search only on the first arrival.
 * ProgressCallBack matches each reply to its request id and deserializes the JSON: a first-search
 * reply replaces placeListJosn, and a follow-up reply is appended to it. InitializePopularList
 * then rebuilds the visible slice starting at offset, and BulidApplicationBar enables the buttons
 * to suit. Thumbnails arrive later through ProgressImgCallback and are matched by image id, and a
 * tapped item is mapped back to its place id to open the detail page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

using System.Runtime.Serialization.Json;
using hello.Misc;
using System.Collections.ObjectModel;
using syvinor.Misc;
using System.Linq;
using System.IO;
using System.Windows.Media.Imaging;
using syvinor.Controls;
using syvinor.Network;

namespace syvinor.HomePage
{
    public partial class SearchPlaceResultPage : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        /// <summary>
        /// Serves as both the number of results requested from the server and the length of one
        /// visible page; offset moves in steps of this size.
        /// </summary>
        const int SearchPageCount = 24;
        App app = Application.Current as App;
        ObservableCollection<PopularListItem> popularListItems = new ObservableCollection<PopularListItem>();
        string searchKey;
        /// <summary>
        /// Ids returned by SearchPlaces; ProgressCallBack compares an incoming id with these two to
        /// decide whether the reply replaces the list or extends it.
        /// </summary>
        int searchPlaceRequestId;
        int addSearchRequestId;
        /// <summary>
        /// Every result downloaded so far, across all replies; it stays null until the first search
        /// reply has been deserialized.
        /// </summary>
        SearchPlaceListJosn placeListJosn;
        /// <summary>
        /// Set after the first navigation, so that coming back from the detail page keeps the
        /// current list instead of searching again.
        /// </summary>
        bool isBack;
        /// <summary>
        /// Index in placeListJosn.data.data of the first item currently shown.
        /// </summary>
        int offset;
        ProgressBar bar;
        public SearchPlaceResultPage()
        {
            InitializeComponent();
            isBack = false;
            // The app resources must define this style; otherwise the page cannot be constructed.
            Style defaultStyle = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (defaultStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar() { IsIndeterminate = true, Style = defaultStyle };
            this.LayoutRoot.Children.Add(bar);
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                bar.IsIndeterminate = true;
                // The query string is read only on the first arrival; on later arrivals the
                // existing results and offset stay as they are.
                if (!isBack && NavigationContext.QueryString.Count > 0)
                {
                    searchKey = NavigationContext.QueryString["searchKey"].ToString();
                    if (!string.IsNullOrEmpty(searchKey))
                    {
                        PageTitle.Text = searchKey;
                        searchPlaceRequestId = app.netWork.SearchPlaces(SearchPageCount, 0, searchKey, this);
                    }
                }
                isBack = true;
                BulidApplicationBar();
            }
            catch (Exception)
            {
            }
            base.OnNavigatedTo(e);
        }
        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                // The progress bar is hidden for any reply, even one whose id matches neither
                // request.
                this.bar.Visibility = Visibility.Collapsed;

                if (searchPlaceRequestId == id)
                {
                    DataContractJsonSerializer jsonSearch = new DataContractJsonSerializer(typeof(SearchPlaceListJosn));
                    placeListJosn = (SearchPlaceListJosn)jsonSearch.ReadObject(stream);
                    InitializePopularList(true);
                }
                else if (addSearchRequestId == id)
                {
                    DataContractJsonSerializer jsonSearch = new DataContractJsonSerializer(typeof(SearchPlaceListJosn));
                    SearchPlaceListJosn morePlaces = (SearchPlaceListJosn)jsonSearch.ReadObject(stream);
                    // The new page starts at the first appended item. Example: with 24 items
                    // already held and 24 received, offset becomes 24, count becomes 48, and slots
                    // 24..47 are filled from morePlaces[0..23].
                    offset = placeListJosn.data.data.Count();
                    int count = offset + morePlaces.data.data.Count();
                    SearchPlaceListJosnDataData[] allPlaces = new SearchPlaceListJosnDataData[count];
                    placeListJosn.data.data.CopyTo(allPlaces, 0);
                    for (int i = offset; i < count; i++)
                    {
                        allPlaces[i] = morePlaces.data.data[i - offset];
                    }
                    placeListJosn.data.data = allPlaces;
                    // The latest reply decides whether the server has more pages.
                    placeListJosn.data.havenextpage = morePlaces.data.havenextpage;

                    InitializePopularList(false);
                }
                BulidApplicationBar();
            }
            catch (Exception)
            {
                // A parse failure or any missing field in either branch ends here, and the message
                // is shown on the UI thread.
                this.Dispatcher.BeginInvoke(() => { MessageBox.Show(AppResource.DataError); });
            }
        }
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            // No message is shown when the id equals ConstData.noNetError or when the reply
            // carries no msg; the method returns true in every case.
            if (id != ConstData.noNetError && data != null && data.msg != null)
            {
                MessageBox.Show(data.msg);
            }
            return true;
        }
        public void ProgressImgCallback(BitmapImage bmp, string id)
        {

            // int.Parse throws if the id string is not numeric.
            int imageId = int.Parse(id);

            // Only the first item with a matching ImageId receives the bitmap.
            for (int i = 0; i < popularListItems.Count; i++)
            {
                if (imageId == popularListItems[i].ImageId)
                {
                    popularListItems[i].Image = bmp;
                    break;
                }
            }
        }
        void InitializePopularList(bool refresh)
        {
            try
            {
                SearchPlaceListJosnData content = placeListJosn.data;
                if (content != null)
                {
                    popularListItems.Clear();
                    int count = content.data.Count();

                    // An empty result set shows a tip and leaves the page when a back entry
                    // exists.
                    if (count <= 0)
                    {
                        MessageBox.Show(AppResource.SearchPictureNoPictureTips);
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                        return;
                    }
                    int page = SearchPlaceResultPage.SearchPageCount;
                    // The last page may be short. Example: count 30 and offset 24 give page 6, so
                    // items 24..29 are shown.
                    if ((count - offset) < SearchPlaceResultPage.SearchPageCount)
                    {
                        page = count - offset;
                    }

                    for (int i = offset; i < page + offset; i++)
                    {
                        PopularListItem listitem = new PopularListItem();
                        SearchPlaceListJosnDataData place = content.data[i];
                        // A placeholder image is shown until the thumbnail arrives; ImageId is set
                        // only when the place has a thumbnail URL.
                        listitem.Image = app.placefilled100;
                        if (!string.IsNullOrEmpty(place.thumbnail_url))
                        {
                            listitem.ImageId = app.netImg.AddRequest(place.thumbnail_url, this);
                        }

                        popularListItems.Add(listitem);
                    }
                    this.polularlist.ItemsSource = popularListItems;
                }
            }
            catch (Exception)
            {
                this.Dispatcher.BeginInvoke(() => { MessageBox.Show(AppResource.DataError); });
            }
        }
        /// <summary>
        /// The code expects the application bar to hold three icon buttons, in the order back,
        /// refresh and next.
        /// </summary>
        public void BulidApplicationBar()
        {
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.ForwardGroup;
            (ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.Refresh;
            (ApplicationBar.Buttons[2] as ApplicationBarIconButton).Text = AppResource.NextGroup;

            if (offset <= 0)
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;
            }
            else
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
            }
            // Next is disabled only when the server reports no further page and the current page
            // already reaches the end of the downloaded data. Example: 40 items, offset 24 and
            // havenextpage "false" give 48 ≥ 40, so the button is disabled.
            if (placeListJosn.data.havenextpage == "false" && offset + SearchPageCount >= placeListJosn.data.data.Count())
            {
                (ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = false;
            }
            else
            {
                (ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = true;
            }
        }
        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            this.bar.Visibility = Visibility.Visible;
            // Refresh goes back to the first page; its reply uses searchPlaceRequestId, so the
            // whole list is replaced.
            offset = 0;
            searchPlaceRequestId = app.netWork.SearchPlaces(SearchPageCount, 0, searchKey, this);
        }
        private void ApplicationBarIconBack_Click(object sender, EventArgs e)
        {
            // Steps back one page and never goes below 0; for example, offset 30 becomes 6 and
            // offset 10 becomes 0.
            if (offset >= SearchPageCount)
            {
                offset -= SearchPageCount;
                InitializePopularList(false);
            }
            else if (offset >= 0)
            {
                offset = 0;
                InitializePopularList(false);
            }

            BulidApplicationBar();
        }
        private void ApplicationBarIconNext_Click(object sender, EventArgs e)
        {
            // Clicks are ignored while a request is in progress (the bar is visible) or before the
            // first results have arrived.
            if (this.bar.Visibility == Visibility.Visible || placeListJosn == null)
            {
                return;
            }
            bar.Visibility = Visibility.Visible;
            int count = placeListJosn.data.data.Count();
            // If enough results are already downloaded, the page changes without a network call.
            if ((offset + SearchPageCount) < count)
            {
                offset += SearchPageCount;
                InitializePopularList(false);
                bar.Visibility = Visibility.Collapsed;
            }
            else if (placeListJosn.data.havenextpage == "true")
            {
                int nextPageOffset = offset + SearchPageCount;
                int total = int.Parse(placeListJosn.data.total);
                // The start index of the next request is raised to the next page boundary when the
                // server total shows more results. Example: offset 0, 20 items held and total 100
                // make the request start at 24 instead of 20.
                if (count < total && count < nextPageOffset)
                {
                    count = nextPageOffset;
                }
                // The bar stays visible until ProgressCallBack handles this reply.
                addSearchRequestId = app.netWork.SearchPlaces(SearchPageCount, count, searchKey, this);
            }

            BulidApplicationBar();
        }
        private void PopularList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex below raises this event again with no selected item; this
            // check ends that second call.
            if (this.polularlist.SelectedItem == null)//移除掉了
            {
                return;
            }

            if (popularListItems.Count() == 0 || polularlist.SelectedIndex < 0)
                return;

            // The index within the visible page plus offset gives the position in the full result
            // array.
            int index = polularlist.SelectedIndex + offset;
            // Clearing the selection lets the same item be tapped again.
            polularlist.SelectedIndex = -1;
            string url = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
            if (index < placeListJosn.data.data.Count())
            {
                url += placeListJosn.data.data[index].id;
                PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                frame.Navigate(new Uri(url, UriKind.Relative));
            }
        }
    }
    #region 触景生情
    /// <summary>
    /// DataContractJsonSerializer fills these public fields by name, so each field name must match
    /// its JSON key.
    /// </summary>
    public class SearchPlaceListJosn
    {
        public string rsp;
        public SearchPlaceListJosnData data;
    }
    public class SearchPlaceListJosnData
    {
        /// <summary>
        /// total is parsed with int.Parse when more results are requested, and havenextpage is
        /// compared with the exact strings "true" and "false".
        /// </summary>
        public string total;
        public string havenextpage;
        public SearchPlaceListJosnDataData[] data;
    }
    public class SearchPlaceListJosnDataData
    {
        public string thumbnail_url;
        public string id;
    }
    #endregion
}
