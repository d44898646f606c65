/*
 * Provides a search page with a place search box, a person search box and a list of hot tags, each
 * leading to a results page that gets the key URL-encoded in its searchKey query parameter. The
 * hot tag request is sent from the constructor. The list is filled by InitializeHotTagsList, which
 * runs on the first navigation to the page and again when the tag response arrives. A tapped tag
 * is looked up by its list position in the stored response, so items must be added in array order.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using syvinor.Misc;
using syvinor.Network;
using hello.Misc;
using System.Collections.ObjectModel;
namespace syvinor.HomePage
{
    /// <summary>
    /// Hot tag response parsed by ProgressCallBack; of its lists, this page uses only hot_tag_list.
    /// </summary>
    public class PeopleTagsJosn
    {
        public string rsp { get; set; }
        public PeopleTagsJosnData data { get; set; }
        public string id { get; set; }
    }
    public class PeopleTagsJosnData
    {
        public string[] hot_tag_list { get; set; }
        public string[] tag_list { get; set; }
        public string[] user_tag_list { get; set; }
        public string[] activity_tag_list { get; set; }
    }
    public partial class SearchPage : PhoneApplicationPage,INetCallBack
    {
        private string searchImageKey;
        private string searchPersonKey;
        /// <summary>
        /// Id returned by GetHotTags; only a response carrying this id is parsed.
        /// </summary>
        private int hotTagsRequestId;
        private PeopleTagsJosn peopleTagsJosn;
        /// <summary>
        /// Stays false until the first OnNavigatedTo, so the early InitializeHotTagsList call runs
        /// only once.
        /// </summary>
        private bool isBack;
        ProgressBar bar;
        private App app = App.Current as App;
        /// <summary>
        /// Filled by InitializeHotTagsList, which only appends; nothing on this page clears it.
        /// </summary>
        private ObservableCollection<MessageItem> hotTagItems = new ObservableCollection<MessageItem>();
        public SearchPage()
        {
            InitializeComponent();
            // Appends this page's name to the app-wide Action_Chain string, once for each page
            // instance.
            app.Action_Chain += "SearchPage;";
            Style progressBarStyle = App.Current.Resources["PerformanceProgressBar"] as Style;
            if (progressBarStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar { IsIndeterminate = true, Style = progressBarStyle };
            LayoutRoot.Children.Add(bar);
            // The request starts in the constructor, before the first navigation, so its response
            // can arrive before or after OnNavigatedTo.
            hotTagsRequestId = app.netWork.GetHotTags(this);
        }
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (!isBack)
            {
                // If the response has not come in yet, peopleTagsJosn is null and this call adds
                // nothing; the callback fills the list later.
                this.InitializeHotTagsList();
            }
            bar.IsIndeterminate = true;
            isBack = true;
            base.OnNavigatedTo(e);
        }
        public void ProgressCallBack(System.IO.Stream stream, int id)
        {
            // Any parse or build error is swallowed here with no message, leaving the tag list
            // empty or partly built.
            try
            {
                bar.Visibility = Visibility.Collapsed;
                if (hotTagsRequestId == id)
                {
                    System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(PeopleTagsJosn));
                    peopleTagsJosn = (PeopleTagsJosn)serializer.ReadObject(stream);
                    InitializeHotTagsList();
                }
            }
            catch (Exception){}
        }
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            // Shows the server message for any failed request other than the token request.
            if (id != (int)RequestIdEnum.token && data != null && data.msg != null)
            {
                MessageBox.Show(data.msg);
            }
            return true;
        }
        private void InitializeHotTagsList()
        {
            // Needs a parsed response with at least one hot tag; an empty hot_tag_list leaves the
            // list unbound.
            if (peopleTagsJosn != null && peopleTagsJosn.data.hot_tag_list.Count() > 0)
            {
                int count = peopleTagsJosn.data.hot_tag_list.Count();
                for (int i = 0; i < count; i++)
                {
                    MessageItem tagItem = new MessageItem();
                    // Item i holds hot_tag_list[i] as its first text line, which
                    // hotTagsList_SelectionChanged relies on when it maps a tap back to a tag.
                    tagItem.TextOne = peopleTagsJosn.data.hot_tag_list[i];
                    this.hotTagItems.Add(tagItem);
                }
                this.hotTagsList.ItemsSource = hotTagItems;
            }
        }
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = this.SearchPagePrivot.SelectedIndex;
            switch (index)
            {
                case 0:
                    break;
                case 1:
                    break;
                default:
                    break;
            }
        }
        private void PhoneTextBox_ActionIconTapped(object sender, System.EventArgs e)
        {
            // A null or empty key shows a prompt and stays on this page.
            searchImageKey = this.searchImageBox.Text;
            if (string.IsNullOrEmpty(searchImageKey))
            {
                MessageBox.Show(AppResource.InputSearchedName);
                return;
            }
            string url = "/HomePage/SearchPlaceResultPage.xaml?searchKey=";
            // Encoding stops spaces, ampersands and other reserved characters in the key from
            // breaking the query string, e.g. "a b" is sent as a+b.
            url += HttpUtility.UrlEncode(searchImageKey);
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new System.Uri(url, UriKind.Relative));
            // Focus moves from the text box to the page after the navigation request.
            this.Focus();
        }
        private void PhoneTextBox_ActionIconTapped2(object sender, System.EventArgs e)
        {
            searchPersonKey = this.searchPersonBox.Text;
            if (string.IsNullOrEmpty(searchPersonKey))
            {
                MessageBox.Show(AppResource.InputSearchedName);
                return;
            }
            // Person searches go to the people results page instead, with the same encoded
            // searchKey parameter.
            string url = "/Person/FindPeopleInnerPage.xaml?searchKey=";
            url += HttpUtility.UrlEncode(searchPersonKey);
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            frame.Navigate(new System.Uri(url, UriKind.Relative));
            this.Focus();
        }
        private void hotTagsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Errors during lookup or navigation are swallowed without any message.
            try
            {
                // Resetting SelectedIndex below raises this handler again with no selection, and
                // these checks end that second call early.
                if (this.hotTagsList.SelectedItem == null) return;
                if (hotTagItems.Count() == 0 || this.hotTagsList.SelectedIndex < 0) return;
                int index = this.hotTagsList.SelectedIndex;
                this.hotTagsList.SelectedIndex = -1;
                string url = "/HomePage/SearchPlaceResultPage.xaml?searchKey=";
                // The tapped tag becomes a place search key, read from the stored response at the
                // list index.
                url += HttpUtility.UrlEncode(peopleTagsJosn.data.hot_tag_list[index]);
                PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                frame.Navigate(new System.Uri(url, UriKind.Relative));
            }
            catch (Exception){}
        }
    }
}
