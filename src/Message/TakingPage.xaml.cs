/*
 * Chat screen for one contact. It loads the newest page of the conversation, polls it every 20
 * seconds, pages in older messages, sends messages and deletes the thread. Each network call
 * returns an id that is stored in its own field, and ProgressCallBack matches the incoming id
 * against those fields to choose a branch. The last accepted response is cached in converJosn and
 * turned into rows by InitializeConversation. Avatars arrive later through ProgressImgCallback and
 * are matched by HeadId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using syvinor.Network;
using System.IO;
using syvinor.Misc;
using hello.Misc;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using syvinor.Controls;

using System.Windows.Resources;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
namespace syvinor.Message
{
    public partial class TakingPage : PhoneApplicationPage, INetCallBack, INetImgCallback
    {
        private App app = Application.Current as App;
        /// <summary>
        /// Set from the "id" query parameter in the Loaded handler.
        /// </summary>
        private string personId;//对方的id
        /// <summary>
        /// Rows bound to list. Paged rows are inserted at index 0 and a sent message is appended,
        /// so the bottom row is the latest.
        /// </summary>
        ObservableCollection<ConversationItem> conversationItems = new ObservableCollection<ConversationItem>();
        /// <summary>
        /// Last accepted response. Paging merges older items into its array, and each poll compares
        /// against its element 0.
        /// </summary>
        private ConversationJosn converJosn;
        /// <summary>
        /// Each new first-page request from load, poll or refresh overwrites this id, so only the
        /// latest response reaches the refresh branch.
        /// </summary>
        private int converRequestId;

        /// <summary>
        /// Shown while a request runs. The send handler also reads its visibility as a busy flag.
        /// </summary>
        private ProgressBar bar;
       

        /// <summary>
        /// Index in converJosn.data.data at which InitializeConversation starts building rows. It
        /// is 0 after a refresh and equals the old array length after a merge.
        /// </summary>
        private int conversationOffset;
        private int addConverRequestId;

        private int sendMessageRequestId;

        /// <summary>
        /// Kept after the editor is cleared so the success branch can draw the sent text.
        /// </summary>
        private string comment;

        private DispatcherTimer timer = new DispatcherTimer();

        private int deleteMessageRequestId;

        /// <summary>
        /// A missing PerformanceProgressBar style aborts construction. The timer starts here,
        /// before the page is first shown.
        /// </summary>
        public TakingPage()
        {
            InitializeComponent();
            Style progBarStyle = (Style)Application.Current.Resources["PerformanceProgressBar"];

            if (progBarStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar { IsIndeterminate = true, Style = progBarStyle };
            LayoutRoot.Children.Add(bar);
            bar.Visibility = Visibility.Collapsed;
            this.Loaded += new RoutedEventHandler(PhoneApplicationPage_Loaded);
            BulidApplicationBar();
            timer.Interval = TimeSpan.FromSeconds(20);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }
        /// <summary>
        /// Reuses converRequestId with offset 0, so the reply takes the same compare-and-redraw
        /// path as a refresh, but the bar is not shown.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (this.personId.Length > 0)
            {
                converRequestId = app.netWork.GetMessageConversation(personId, ConstData.TALKINGLISTNUM, 0, this);
            }

        }
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            timer.Stop();
            timer.Tick -= new EventHandler(timer_Tick);
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        /// <summary>
        /// On the first visit the constructor has already started the timer, so this check prevents
        /// a second Tick subscription and double polling.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            bar.IsIndeterminate = true;
            if (!timer.IsEnabled)
            {
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
            base.OnNavigatedTo(e);
        }
        /// <summary>
        /// Labels the buttons by index, so the XAML must declare them in the order send, delete,
        /// refresh.
        /// </summary>
        public void BulidApplicationBar()
        {
            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Send;
            (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = AppResource.Delete;
            (this.ApplicationBar.Buttons[2] as ApplicationBarIconButton).Text = AppResource.Refresh;
        }
        private void PhoneApplicationPage_Loaded(Object sender, RoutedEventArgs e)
        {
            if (NavigationContext.QueryString.Count > 0)
            {
                personId = NavigationContext.QueryString["id"].ToString();
                if (personId.Length > 0)
                {
                    converRequestId = app.netWork.GetMessageConversation(personId, ConstData.TALKINGLISTNUM, 0, this);
                    bar.Visibility = Visibility.Visible;
                }
            }
        }


        #region NetCallbackClass Method
        /// <summary>
        /// Any exception while parsing or updating, including a null data object in the JSON, ends
        /// in the DataError message box.
        /// </summary>
        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                bar.Visibility = Visibility.Collapsed;
                if (converRequestId == id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ConversationJosn));
                    ConversationJosn conversation = (ConversationJosn)serializer.ReadObject(stream);
                    // The first response is always cached and drawn. The next test then compares
                    // that response with itself: for a non-empty array the bodies are equal, and
                    // for an empty one the first clause fails, so the list is not drawn twice.
                    if (converJosn == null)
                    {
                        converJosn = conversation;
                        InitializeConversation(true);
                    }
                    // A later response replaces the cache only if it has messages, the cache is
                    // empty or the latest body differs, and the latest message is not from the
                    // logged-in user. This keeps the bubble that was drawn locally after sending.
                    if (conversation.data.data.Count() > 0 && (converJosn.data.data.Count() <= 0 || conversation.data.data[0].body != converJosn.data.data[0].body) && conversation.data.data[0].from_userid != app.login.data.USER_ID)
                    {
                        converJosn = conversation;
                        InitializeConversation(true);

                    }
                    bar.Visibility = Visibility.Collapsed;

                }
                else if(addConverRequestId==id)
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ConversationJosn));
                    ConversationJosn conversation = (ConversationJosn)serializer.ReadObject(stream);

                    // An empty page leaves the cache unchanged. The flag is stored only when it is
                    // not "true".
                    if (conversation.data.data.Count() <= 0)
                    {
                        if (conversation.data.havenextpage == "true")
                        {
                            BtnMore.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            this.converJosn.data.havenextpage = conversation.data.havenextpage;
                            BtnMore.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        return;
                    }
                    this.converJosn.data.havenextpage = conversation.data.havenextpage;
                     // Worked case: 10 cached items and a page of 10 give an offset of 10 and a
                     // total of 20. Slots 10 to 19 take page items 0 to 9, because the subtraction
                     // still uses the old array, which is replaced only after the loop.
                     conversationOffset = this.converJosn.data.data.Count();
                     int total = this.converJosn.data.data.Count() + conversation.data.data.Count();
                    ConversationJosnDataData[] allData = new ConversationJosnDataData[total];
                    this.converJosn.data.data.CopyTo(allData, 0);
                    for (int i = this.converJosn.data.data.Count<ConversationJosnDataData>(); i < total; i++)
                    {
                        allData[i] = conversation.data.data[i - this.converJosn.data.data.Count()];
                    }
                    this.converJosn.data.data = allData;
                    // Only the new items become rows, each inserted at the top, so older messages
                    // appear above the rows already shown.
                    InitializeConversation(false);
                }
                else if (sendMessageRequestId == id)
                {
                    ConversationItem item = new ConversationItem();
                    item.content = comment;
                    DateTime dt = DateTime.Now;
                    // Pads each part below 10 with a leading zero, so 9:05 on 3 May gives "05-03
                    // 09:05".
                    int small=10;
                    string month = dt.Month.ToString();
                    if (dt.Month < small)
                    {
                        month = "0"+month;
                    }
                    string day=dt.Day.ToString();
                    if (dt.Day < small)
                    {
                        day = "0"+day;
                    }
                    string hour=dt.Hour.ToString();
                    if (dt.Hour < small)
                    {
                        hour = "0"+hour;
                    }
                    string minute=dt.Minute.ToString();
                    if (dt.Minute < small)
                    {
                        minute = "0" + minute;
                    }
                    item.msgTime = string.Format("{0}-{1} {2}:{3}", month, day, hour, minute);
                    
                    item.showleft = System.Windows.Visibility.Collapsed;
                    item.showright = System.Windows.Visibility.Visible;
                    item.HeadId=app.netImg.AddRequest(app.login.data.THUMBNAIL_URL, this);
                    conversationItems.Add(item);
                    list.ItemsSource = conversationItems;
                    NomsgTips.Visibility = Visibility.Collapsed;
                    msgGroup.UpdateLayout();
                    // Layout is updated first so that ScrollableHeight includes the new row.
                    msgGroup.ScrollToVerticalOffset(this.msgGroup.ScrollableHeight);
                    MessageBox.Show(AppResource.SendMessageSuccess);
                }
                else if (deleteMessageRequestId == id)
                {
                    MessageBox.Show(AppResource.DeletePicSuccess);
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }
               
            }
            catch (Exception)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }
        }

        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            return false;
        }
        #endregion

        /// <summary>
        /// With isRefresh the list is cleared and rebuilt from index 0. Otherwise only the items
        /// from conversationOffset onward are added.
        /// </summary>
        private void InitializeConversation(bool isRefresh)
        {
            if (this.converJosn == null)
            {
                return;
            }
            
            int converJosnCount = converJosn.data.data.Count();
            if (isRefresh)
            {
                this.conversationItems.Clear();
                this.conversationOffset = 0;
            }
            if(converJosnCount<=0)
            {
                NomsgTips.Visibility = Visibility.Visible;
                NomsgTips.Text = AppResource.NoMessages;
            }
            // Inserting at index 0 reverses the order: items 0, 1, 2 become rows 2, 1, 0.
            for (int i = conversationOffset; i < converJosnCount; i++)
            {
                ConversationJosnDataData data = converJosn.data.data[i];
                ConversationItem item = new ConversationItem();
                item.content = data.body;
                item.msgTime = data.received_date;
                // Any value other than "right", including a missing one, draws the bubble on the
                // left.
                if (data.pos == "right")
                {
                    item.showleft = Visibility.Collapsed;
                    item.showright = Visibility.Visible;
                }
                else
                {
                    item.showleft = Visibility.Visible;
                    item.showright = Visibility.Collapsed;
                }
                item.HeadId = app.netImg.AddRequest(data.from_account_image, this);
                this.conversationItems.Insert(0, item);
            }
            this.list.ItemsSource = this.conversationItems;
            // Runs after the new rows are laid out. With no older page the view scrolls to the
            // top, and a refresh then scrolls to the bottom, so the bottom wins.
            Dispatcher.BeginInvoke(() =>
            {

                if (converJosn.data.havenextpage == "true")
                {
                    BtnMore.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    BtnMore.Visibility = System.Windows.Visibility.Collapsed;
                    this.msgGroup.UpdateLayout();
                    this.msgGroup.ScrollToVerticalOffset(0);
                    this.msgGroup.Focus();
                }
                if (isRefresh)
                {
                    this.msgGroup.UpdateLayout();
                    this.msgGroup.ScrollToVerticalOffset(this.msgGroup.ScrollableHeight);
                }
            });
            
           
        }

        /// <summary>
        /// Only the first row with a matching HeadId is updated. A non-numeric id makes Int32.Parse
        /// throw.
        /// </summary>
        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            int headId = Int32.Parse(id);
            for (int i = 0; i < conversationItems.Count; ++i)
            {
                if (headId == conversationItems[i].HeadId)
                {
                    conversationItems[i].Head = bmp;
                    break;
                }
            }
        }

        private void ApplicationBarIconSendMessage_Click(object sender, EventArgs e)
        {
            comment = txtEditor.Text;
            if (string.IsNullOrEmpty(comment))
            {
                MessageBox.Show(AppResource.CommentCantBeNull);
                this.bar.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            // The bar is also shown for refresh, paging and delete, so any pending request blocks
            // a send.
            if (this.bar.Visibility == System.Windows.Visibility.Visible)
            {
                MessageBox.Show(AppResource.MessageSending);
                return;
            }
            this.bar.Visibility = Visibility.Visible;
            sendMessageRequestId = app.netWork.MessageWriteRequest(ConstData.GetEncodeString( comment), personId, this);
            this.txtEditor.Text = string.Empty;
            this.Focus();
        }

        private void ApplicationBarIconDeleteMessage_Click(object sender, EventArgs e)
        {
            this.bar.Visibility = Visibility.Visible;
            deleteMessageRequestId = app.netWork.ContactDeleteRequest(personId, this);
        }

        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            ContactListAddMore();
        }
        /// <summary>
        /// Uses the cached item count as the offset, so 20 cached items fetch from offset 20.
        /// </summary>
        private void ContactListAddMore()
        {
            if (converJosn == null)
            {
                return;
            }
            int itemCount = converJosn.data.data.Count();
            // Skips the request only when the offset has reached the count and the cached flag
            // equals "true" exactly.
            if (conversationOffset >= itemCount && converJosn.data.havenextpage.CompareTo("true") == 0)
            {
                return;
            }
            this.bar.Visibility = Visibility.Visible;
            addConverRequestId=app.netWork.GetMessageConversation(personId, ConstData.TALKINGLISTNUM, itemCount, this);
        }

        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            if (this.personId.Length > 0)
            {
                converRequestId = app.netWork.GetMessageConversation(personId, ConstData.TALKINGLISTNUM, 0, this);
                this.bar.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Truncates to 280 as counted by StringHelper.GetStringLen and moves the caret to the end.
        /// </summary>
        private void txtEditor_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            if (StringHelper.GetStringLen(txtEditor.Text) > 280)
            {
                txtEditor.Text=StringHelper.GetSubString(txtEditor.Text, 280);
                txtEditor.SelectionStart=txtEditor.Text.Length;
            }
        }

    }
}
