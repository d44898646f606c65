/*
 * Runs a two-pane panorama page: pane 0 lists reminders about follows, comments, mentions, likes
 * and forwards, and pane 1 lists contact conversations. Each network call through app.netWork
 * returns an int request id, which the page keeps in a field; ProgressCallBack compares the
 * incoming id with those fields to pick the JSON type to read and the list to rebuild. Paging
 * works in a fixed order: a scroll stop near the end calls GetMoreRemind or GetMoreMessage, the
 * reply is appended to the stored array, the offset is set to the old length, and
 * InitializeMessages or InitializeContacts with false builds items only for the new rows. Avatars
 * and thumbnails are requested through app.netImg, and ProgressImgCallback matches the returned
 * ids to items. A single progress bar is shared by all requests and is hidden by every callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Runtime.Serialization.Json;
using System.IO;
using hello.Misc;
using syvinor.Network;
using syvinor.HomePage;
using syvinor.Misc;
using LazyListBox;
using System.Linq;


namespace syvinor.Message
{
    public partial class MessageDefault : PhoneApplicationPage, INetCallBack,INetImgCallback
    {
        /// <summary>
        /// Shared application object that supplies the network clients, the unread counters
        /// message_0 and message_1, and the placeholder images used below.
        /// </summary>
        private App app = Application.Current as App;
        /// <summary>
        /// False until the first OnNavigatedTo has run. After that, returning to the page takes the
        /// short path that only reloads contacts.
        /// </summary>
        private bool isBack;
        /// <summary>
        /// Holds the text "true" while a context menu is open and "false" otherwise. Only
        /// ContextMenu_Opened and ContextMenu_Closed set it.
        /// </summary>
        private string isOpenContextMenu = "false";
        private ProgressBar bar;

        /// <summary>
        /// Parsed reminder data. A refresh replaces it, and each further page is appended to its
        /// data.data array.
        /// </summary>
        private MessageJosn reminds = null;//感兴趣的人的josn信息
        /// <summary>
        /// Index in reminds.data.data from which InitializeMessages starts building items. It is 0
        /// after a refresh and the old array length after an append.
        /// </summary>
        private int remindsOffset = 0;
        /// <summary>
        /// Each request id field keeps the id of the latest request of its kind. ProgressCallBack
        /// tests them in a fixed order, so the first field that matches decides the branch.
        /// </summary>
        private int delWarnRequestId = 0;                           //放弃提醒请求
        private int moreRemindsRequestId = 0;
        /// <summary>
        /// Arguments for GetMessageList. Pane 0 sets both to "1", and pane 1 sets "0" and "4",
        /// which are the starting values.
        /// </summary>
        private String message_type = "0";
        private String folder_type = "4";
        private int remindsRequestId = 0;
        /// <summary>
        /// Bound to lstPictures2 in InitializeMessages, and searched by ProgressImgCallback for
        /// avatar and thumbnail ids.
        /// </summary>
        private ObservableCollection<MessageItem> remindItems = new ObservableCollection<MessageItem>();

        //关注的人发布的josn信息
        private ContactsJosn contacts = null;
        /// <summary>
        /// Same role for contacts as remindsOffset has for reminders: the first row of
        /// contacts.data.data that still needs an item.
        /// </summary>
        private int contactsOffset = 0;
        private int moreContactsRequestId = 0;
        private int contactsRequestId = 0;
        /// <summary>
        /// Bound to lstPictures1 in InitializeContacts, and searched first by ProgressImgCallback.
        /// </summary>
        private ObservableCollection<MessageItem> contactItems = new ObservableCollection<MessageItem>();

        public MessageDefault()
        {
            InitializeComponent();

            // Appends this page's name and a separator to the app-wide action chain string.
            app.Action_Chain+="MessageDefault;";
            this.BackKeyPress += MessageDefault_BackKeyPress;
            
            // The progress bar style must exist in the application resources, or the constructor
            // throws and the page cannot be created.
            Style progressBarStyle = Application.Current.Resources["PerformanceProgressBar"] as Style;
            if (progressBarStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar();
            bar.IsIndeterminate = true;
            bar.Style = progressBarStyle;
            // The bar is added to LayoutRoot in code, so it exists before any request is made and
            // can be toggled by every callback.
            this.LayoutRoot.Children.Add(bar);
            // Swaps in the app bar defined in the page resources. BulidApplicationBar then needs
            // at least one icon button in it.
            this.ApplicationBar = (ApplicationBar)this.Resources["MessageAppBar1"];
            this.ApplicationBar.IsVisible = true;

            app.UpdataTile();
            isBack = false;
            BulidApplicationBar();
        }

        void MessageDefault_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stops playback only when both app.imgMedia and PlayMedia.previousUri are set, so
            // leaving with the back key does not keep audio running.
            if (app.imgMedia != null && !string.IsNullOrEmpty(PlayMedia.previousUri)) //使音乐停止
                {
                    Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
                }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            bar.IsIndeterminate = true;
            // On a return visit, only the contacts pane is reloaded, and only when it is the
            // selected pane. This path returns without calling base.OnNavigatedTo.
            if (isBack)
            {
                if (HomePanorama.SelectedIndex == 1)
                {
                    bar.Visibility = Visibility.Visible;
                    contactsRequestId = app.netWork.GetMessageContacts(ConstData.MESSAGELISTNUM, 0, this);
                }
                return;
            }
            isBack = true;
            // A "type" query value picks the starting pane; for example "?type=1" opens contacts.
            // A missing key or a non-numeric value is swallowed, and the default pane stays.
            if (NavigationContext.QueryString.Count > 0)
            {
                try
                {
                    String type = NavigationContext.QueryString["type"].ToString();
                    if (!string.IsNullOrEmpty(type))
                    {
                       HomePanorama.SelectedIndex = int.Parse(type);
                    }
                }
                catch (Exception ex)
                {
                }
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (app.imgMedia != null && !string.IsNullOrEmpty(PlayMedia.previousUri)) //使音乐停止
            {
                Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
            }
            // Collapses and stops the bar so no animation runs while the page is off screen.
            // OnNavigatedTo turns IsIndeterminate back on.
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Sets the localized refresh label on the first app bar button. The constructor calls it
        /// after the app bar has been assigned.
        /// </summary>
        public void BulidApplicationBar()
        {
            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.Refresh;
        }

        // 执行请求的回调
        public void ProgressCallBack(Stream stream, int id)
        {
            // Any parse error or null along the data path lands in the catch below, which shows a
            // generic data error through the dispatcher.
            try
            {
            // Hidden before branching, so the bar and the load-more panel are cleared whichever
            // request answered.
            bar.Visibility = Visibility.Collapsed;
            SetAddMoreVisible(false);
            if (id == remindsRequestId)
            {
                // A fresh reminder reply replaces the stored data. InitializeMessages(true) then
                // clears the list and rebuilds it from row 0.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(MessageJosn));
                reminds = (MessageJosn)serializer.ReadObject(stream);
                InitializeMessages(true);
                bar.Visibility = Visibility.Collapsed;
            }
            else if (id == contactsRequestId)
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ContactsJosn));
                contacts = (ContactsJosn)serializer.ReadObject(stream);
                InitializeContacts(true);
                bar.Visibility = Visibility.Collapsed;
            }
            else if (id == moreContactsRequestId)
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ContactsJosn));
                ContactsJosn nextPage = (ContactsJosn)serializer.ReadObject(stream);
                // The offset is set to the old length before the arrays are merged.
                // InitializeContacts(false) therefore creates items only for the appended rows.
                contactsOffset = contacts.data.data.Count();
                // Taking havenextpage from the new page is what lets GetMoreMessage stop once the
                // server reports "false".
                contacts.data.havenextpage = nextPage.data.havenextpage;
                // Worked case: 20 stored rows plus 20 new rows give a 40-slot array. Slots 0 to 19
                // are copied, slots 20 to 39 take nextPage rows 0 to 19, and items are built from
                // index 20.
                int total_count = contacts.data.data.Count() + nextPage.data.data.Count();
                ContactsJosnDataData[] newdata = new ContactsJosnDataData[total_count];
                contacts.data.data.CopyTo(newdata, 0);
                for (int i = contacts.data.data.Count(); i < newdata.Count(); i++)
                {
                    newdata[i] = nextPage.data.data[i - contacts.data.data.Count()];
                }
                contacts.data.data = newdata;
                InitializeContacts(false);
                bar.Visibility = Visibility.Collapsed;
            }
            else if (id == moreRemindsRequestId)
            {
                 DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(MessageJosn));
                 MessageJosn nextPage = (MessageJosn)serializer.ReadObject(stream);
                 // Same merge as for contacts. In addition, since_id is carried forward so the
                 // next GetMoreRemind request continues from it.
                 remindsOffset = reminds.data.data.Count();
                 reminds.data.havenextpage = nextPage.data.havenextpage;
                 reminds.data.since_id = nextPage.data.since_id;
                 int total_count = reminds.data.data.Count() + nextPage.data.data.Count();
                 MessageJosnDataData[] newdata = new MessageJosnDataData[total_count];
                 reminds.data.data.CopyTo(newdata, 0);
                 for (int i = reminds.data.data.Count();i < newdata.Count();i++)
                 {
                     newdata[i] = nextPage.data.data[i - reminds.data.data.Count()];
                 }
                 reminds.data.data = newdata;
                 InitializeMessages(false);
                 bar.Visibility = Visibility.Collapsed;
            }
            else if(delWarnRequestId == id)
            {
               DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(DeleteWarnJson));
               DeleteWarnJson data = (DeleteWarnJson)serializer.ReadObject(stream);
               if (data.data.data == "success")
               {
                   MessageBox.Show(AppResource.DeletePicSuccess);
               }
               app.UpdataTile();
               app.message_1="0";
               TitleControl.SetRemindNum(app.message_1);
               message_type = "1";
               folder_type = "1";
               ApplicationBar.IsVisible = true;
               remindsRequestId = app.netWork.GetMessageList(message_type, folder_type, ConstData.MESSAGELISTNUM, 0, "0", this);
            }
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }
                
        }

        /// <summary>
        /// Returns true only when a server message was shown. For ConstData.noNetError, or when no
        /// message is present, nothing is shown and false is returned; the bar and the load-more
        /// panel are hidden either way.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data,int id)
        {
            bar.Visibility = Visibility.Collapsed;
            SetAddMoreVisible(false);
            if (id != ConstData.noNetError)                                //2代表用户登录没注册时的，异步回调，此时没有弹框提示
            {
                if (data != null && data.msg != null)
                {
                    MessageBox.Show(data.msg);
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// The id string is parsed as int and checked against contact avatars first, then reminder
        /// avatars, then reminder thumbnails. The first match gets the bitmap and the search stops.
        /// </summary>
        public void ProgressImgCallback(BitmapImage bmp, string id)
        {
            int imageId = int.Parse(id);
            for (int i = 0; i < contactItems.Count; i++)
            {
                if (imageId == contactItems[i].ImageId)
                {
                    contactItems[i].Image = bmp;
                    return;
                }
            }
            for (int i = 0; i < remindItems.Count; i++)
            {
                if (imageId == remindItems[i].ImageId)
                {
                    remindItems[i].Image = bmp;
                    return;
                }
            }
            for(int i = 0;i < remindItems.Count;i++)
            {
                if (imageId == remindItems[i].PictrueImgId)
                {
                    remindItems[i].PictrueImg = bmp;
                    return;
                }
            }
        }
        /// <summary>
        /// Switching panes loads that pane's list when it is empty or when its unread counter
        /// parses to more than 0. For example, message_1 = "3" triggers a reload from offset 0 and
        /// resets the counter and title badge to "0".
        /// </summary>
        private void Panorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (HomePanorama.SelectedIndex)
            {
                case 0: //感兴趣的人
                    message_type = "1";
                    folder_type = "1";
                    bool is_has_remind = false;
                    if (!string.IsNullOrEmpty(app.message_1))
                    {
                        int remindCount = int.Parse(app.message_1);
                        if (remindCount > 0)
                        {
                            is_has_remind = true;
                        }
                    }
                    if (remindItems.Count() <= 0 || is_has_remind)
                    {
                        app.UpdataTile();
                        app.message_1 = "0";
                        TitleControl.SetRemindNum(app.message_1);
                        bar.Visibility = Visibility.Visible;
                        remindsRequestId = app.netWork.GetMessageList(message_type, folder_type, ConstData.MESSAGELISTNUM, 0, "0", this);
                    }
                    break;
                case 1: //关注的人
                    message_type = "0";
                    folder_type = "4";
                    bool is_has_message = false;
                    if (!string.IsNullOrEmpty(app.message_0))
                    {
                        int messageCount = int.Parse(app.message_0);
                        if (messageCount > 0)
                        {
                            is_has_message = true;
                        }
                    }
                    if (contactItems.Count() <= 0 || is_has_message)
                    {
                        app.UpdataTile();
                        app.message_0 = "0";
                        TitleControl.SetMessageNum(app.message_0);
                        bar.Visibility = Visibility.Visible;
                        contactsRequestId = app.netWork.GetMessageContacts(ConstData.MESSAGELISTNUM, 0, this);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Shows or hides notesPanel, the indicator used while a next-page request is pending.
        /// Every callback hides it.
        /// </summary>
        private void SetAddMoreVisible(bool isVisible)
        {
            if (isVisible)
                notesPanel.Visibility = System.Windows.Visibility.Visible;
            else
                notesPanel.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Reloads whichever pane is selected from offset 0. Any index other than 0 is treated as
        /// the contacts pane.
        /// </summary>
        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            app.UpdataTile();
            if (HomePanorama.SelectedIndex == 0)
            {
                message_type = "1";
                folder_type = "1";
                app.message_1 = "0";
                bar.Visibility = Visibility.Visible;
                remindsRequestId = app.netWork.GetMessageList(message_type, folder_type, ConstData.MESSAGELISTNUM, 0, "0", this);
            }
            else
            {
               app.message_0 = "0";
               bar.Visibility = Visibility.Visible;
               contactsRequestId = app.netWork.GetMessageContacts(ConstData.MESSAGELISTNUM, 0, this);
            }
        }
         /// <summary>
         /// When refresh is true, the list is cleared and rebuilt from row 0. Otherwise only rows
         /// from remindsOffset onward are added. If any level of the data is null, it returns
         /// without changing the list.
         /// </summary>
         private void InitializeMessages(bool refresh)
        {
            if (reminds == null || reminds.data == null || reminds.data.data == null)
            {
                return;
            }
            int count = reminds.data.data.Count();
            // The list and the nowarn placeholder are toggled so that exactly one of them is
            // visible.
            if (count > 0)
            {
                lstPictures2.Visibility = System.Windows.Visibility.Visible;
                nowarn.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                lstPictures2.Visibility = System.Windows.Visibility.Collapsed;
                nowarn.Visibility = System.Windows.Visibility.Visible;
            }
            if (refresh)
            {
                remindItems.Clear();
                remindsOffset = 0;
            }
            for (int j = remindsOffset; j < count; j++)
            {
                MessageItem item = new MessageItem();
                item.TextOne = reminds.data.data[j].subject;
                item.TextTwo = reminds.data.data[j].received_date;
                item.UserId = reminds.data.data[j].from_userid;
                item.PictureId = reminds.data.data[j].target_id;
                item.Tag = reminds.data.data[j].id;
                item.PictureDiscrThickness = new Thickness(0, 0, 0, 5);
                // target_type decides where the item leads and which buttons show. "addfollow", an
                // empty type and unknown types all lead to ReplyMessage with both buttons hidden.
                if (reminds.data.data[j].target_type == "addfollow" || reminds.data.data[j].target_type == "")              //关注操作    回个关注
                {
                    item.Navigation = "/Message/ReplyMessage.xaml?id="+reminds.data.data[j].from_userid;
                    item.btnShareVisibility = Visibility.Collapsed;
                    item.btnReplyVisibility = Visibility.Collapsed;
                }
                else if (reminds.data.data[j].target_type == "addcomment" || reminds.data.data[j].target_type == "replycomment" || reminds.data.data[j].target_type == "addat") 
                {            //被评论或回复回去评论
                    // The original body is escaped so characters such as & or = cannot break the
                    // query string; for example "a&b" becomes "a%26b".
                    item.Navigation = "/Message/ReplyComment.xaml?id=" + reminds.data.data[j].target_id
                        + "&reply_uid=" + reminds.data.data[j].from_userid 
                        + "&old_comment=" + Uri.EscapeDataString(reminds.data.data[j].body);
                    // The placeholder stays until ProgressImgCallback replaces it with the
                    // downloaded thumbnail.
                    item.PictrueImg = app.placefilled100;
                    item.PictureDiscr = reminds.data.data[j].target_name;
                    if (!string.IsNullOrEmpty(item.PictureDiscr))
                    {
                        // A larger top margin is used only when there is a picture name to display
                        // above the text.
                        item.PictureDiscrThickness = new Thickness(0, 15, 0, 5);
                    }
                    if (!string.IsNullOrEmpty(reminds.data.data[j].thumbnail_url))
                    {
                        item.PictrueImgId = app.netImg.AddRequest(reminds.data.data[j].thumbnail_url, this);
                    }
                    item.btnReplyVisibility = Visibility.Visible;
                    if (reminds.data.data[j].target_type == "addat")
                    {
                        // A mention still navigates to ReplyComment, but its reply button stays
                        // hidden.
                        item.btnReplyVisibility = Visibility.Collapsed;
                    }
                }
                else if(reminds.data.data[j].target_type == "addgood" || reminds.data.data[j].target_type == "addforward" || reminds.data.data[j].target_type == "infocus")
                {              //赞、转发图片 回个关注
                     item.Navigation = "/Message/ReplyMessage.xaml?id="+reminds.data.data[j].from_userid;
                     item.PictrueImg = app.placefilled100;
                     item.PictureDiscr = reminds.data.data[j].target_name;
                     // "infocus" items show the thumbnail without a caption, so the text is
                     // cleared and the margin is set to zero.
                     if (reminds.data.data[j].target_type == "infocus")
                     {
                         item.PictureDiscr = string.Empty;
                         item.PictureDiscrThickness = new Thickness(0);
                     }
                     if (!string.IsNullOrEmpty(reminds.data.data[j].thumbnail_url))
                     {
                         item.PictrueImgId = app.netImg.AddRequest(reminds.data.data[j].thumbnail_url, this);
                     }
                    item.btnReplyVisibility = Visibility.Collapsed;
                }
                else
                {
                    item.Navigation = "/Message/ReplyMessage.xaml?id="+reminds.data.data[j].from_userid;
                    item.btnShareVisibility = Visibility.Collapsed;
                    item.btnReplyVisibility = Visibility.Collapsed;
                }
                item.TextThree = reminds.data.data[j].body;
                // The audio button is shown only when the row has an audio value.
                if (string.IsNullOrEmpty(reminds.data.data[j].audio))
                {
                    item.commentAudioVis = Visibility.Collapsed;
                }
                else
                {
                    item.commentAudioVis = Visibility.Visible;
                    item.commentAudio = reminds.data.data[j].audio;
                    item.commentAudio_Length = reminds.data.data[j].audio_length + "\"";
                    // With audio present, the text is cut to make room: a body longer than 20 by
                    // StringHelper's measure is shortened to its first 20 followed by "... ".
                    if (StringHelper.GetStringLen(reminds.data.data[j].body) > 20)
                    {
                        item.TextThree = StringHelper.GetSubString(reminds.data.data[j].body,  20) + "... ";
                    }
                }
                // The default head picture is shown until the avatar request, if any, completes.
                item.Image = app.headPictrue;
                if (!string.IsNullOrEmpty(reminds.data.data[j].from_account_image))
                {
                    item.ImageId = app.netImg.AddRequest(reminds.data.data[j].from_account_image, this);
                }
                remindItems.Add(item);
            }
            // The same collection is assigned each time, so appended items show without rebinding
            // elsewhere.
            lstPictures2.ItemsSource = remindItems;
            if (refresh)
            {
                // Deferred through the dispatcher so the list has its items before the first one
                // is selected after a refresh.
                Dispatcher.BeginInvoke(() =>
                {
                    if (lstPictures2 != null && lstPictures2.Items.Count() > 0)
                    {
                        lstPictures2.SelectedIndex = 0;
                        lstPictures2.UpdateLayout();
                    }
                });
            }
        }

         /// <summary>
         /// The menu item's Tag carries the message id. After the user confirms, the server reply
         /// is handled by the delete branch of ProgressCallBack.
         /// </summary>
         private void delBtn_Click(object sender, RoutedEventArgs e)
         {
             if (((MenuItem)sender).Tag != null)
             {
                 MessageBoxResult result = MessageBox.Show(AppResource.DoYouSureDeleteWarn,string.Empty, MessageBoxButton.OKCancel);
                 if (result == MessageBoxResult.OK)               //点击ok,删除图片
                 {
                     String messageId = ((MenuItem)sender).Tag.ToString();
                     delWarnRequestId = app.netWork.MessageDeleteRequest(messageId, this);
                 }
             }
         }
         private void Lst2_SelectionChanged(object sender, SelectionChangedEventArgs e)
         {
         }
         private void ContextMenu_Opened(object sender, RoutedEventArgs e)
         {
             isOpenContextMenu = "true";
         }
         private void ContextMenu_Closed(object sender, RoutedEventArgs e)
         {
             isOpenContextMenu = "false";
         }
         /// <summary>
         /// Stops when there is no data, when the list is empty (offset 0 equals count 0), or when
         /// havenextpage is exactly "false". Otherwise it requests the next page starting at the
         /// current count and passing the stored since_id.
         /// </summary>
         private void GetMoreRemind()
         {
             if (reminds == null)
             {
                 return;
             }
             int count = reminds.data.data.Count();
             if (remindsOffset >= count || reminds.data.havenextpage.CompareTo("false") == 0)
                 return;

             bar.Visibility = Visibility.Visible;
             SetAddMoreVisible(true);
             moreRemindsRequestId = app.netWork.GetMessageList(message_type, folder_type, ConstData.MESSAGELISTNUM, count, reminds.data.since_id, this);
         }
         /// <summary>
         /// Checked only once scrolling has stopped. Each scroll bar found in the list's visual
         /// tree is examined, and a position of 0 never triggers a load.
         /// </summary>
         private void lstPictures2_ScrollingStateChanged(object sender, ScrollingStateChangedEventArgs e)
         {
             LazyListBox.LazyListBox box = sender as LazyListBox.LazyListBox;
                     if (box != null)
                     {
                         if (!box.IsScrolling)
                         {
                             List<System.Windows.Controls.Primitives.ScrollBar> bars = ConstData.GetVisualChildCollection<System.Windows.Controls.Primitives.ScrollBar>(box);
                             foreach (var sb in bars)
                             {
                                 object valueObject = sb.GetValue(System.Windows.Controls.Primitives.ScrollBar.ValueProperty);
                                 object maximumObject = sb.GetValue(System.Windows.Controls.Primitives.ScrollBar.MaximumProperty);
                                 if (valueObject != null && maximumObject != null)
                                 {
                                     double position = (double)valueObject;//代表当前所在位置
                                     double maximum = (double)maximumObject;//代表最大距离
                                     if (position != 0)
                                     {
                                         double distance = position - maximum;
                                         // Loads more when within 1 of the end or past two thirds
                                         // of it. With maximum 900, position 700 gives 1050 > 900
                                         // and loads; position 500 gives 750 and does not.
                                         if (distance >= -1)
                                         {
                                             GetMoreRemind();
                                         }
                                         else if (position * 1.5 > maximum)
                                         {
                                             GetMoreRemind();
                                         }
                                     }
                                 }
                             }
                         }
                     }
         }

         /// <summary>
         /// The button's Tag holds the picture id, which is appended to the detail page URI and
         /// opened through the root frame.
         /// </summary>
         private void btnShare_Click(object sender, RoutedEventArgs e)
         {
             String target_url = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
             String picture_id = (((Button)sender).Tag).ToString();
             target_url += picture_id;
             PhoneApplicationFrame phoneApplicationFrame = Application.Current.RootVisual as PhoneApplicationFrame;
             phoneApplicationFrame.Navigate(new Uri(target_url, UriKind.Relative));
         }

        /// <summary>
        /// The menu item's Tag is used directly as a relative page URI.
        /// </summary>
        private void MenuItemReply_Click(object sender, RoutedEventArgs e)
        {
            if (((MenuItem)sender).Tag != null)
            {
                String url = ((MenuItem)sender).Tag.ToString();
                this.NavigationService.Navigate(new Uri(url, UriKind.Relative));
            }
        }
        /// <summary>
        /// Same build pattern as InitializeMessages, but any exception inside is caught here and
        /// reported as a data error.
        /// </summary>
        private void InitializeContacts(bool isRefresh)
        {
            try
            {
                if (contacts == null || contacts.data == null || contacts.data.data == null)
                {
                    return;
                }
                int count = contacts.data.data.Count();
                if (count > 0)
                {
                    lstPictures1.Visibility = System.Windows.Visibility.Visible;
                    nomessage.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    lstPictures1.Visibility = System.Windows.Visibility.Collapsed;
                    nomessage.Visibility = System.Windows.Visibility.Visible;
                }
                if (isRefresh)
                {
                    contactItems.Clear();
                    contactsOffset = 0;
                }
                for (int j = contactsOffset; j < count; j++)
                {
                    MessageItem item = new MessageItem();
                    ContactsJosnDataData data = contacts.data.data[j];
                    item.TextOne = data.display_name;
                    item.TextTwo = data.last_contact_time;
                    item.TextThree = data.content;
                    item.UserId = data.user_id;
                    item.Image = app.headPictrue;
                    if (!string.IsNullOrEmpty(data.thumbnail_url))
                    {
                        item.ImageId = app.netImg.AddRequest(data.thumbnail_url, this);    //回调函数赋值
                    }
                    contactItems.Add(item);
                }
                lstPictures1.ItemsSource = contactItems;
                if (isRefresh)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (lstPictures1 != null && lstPictures1.Items.Count() > 0)
                        {
                            // After a refresh, the list scrolls back to the first item instead of
                            // selecting it.
                            this.lstPictures1.ScrollIntoView(lstPictures1.Items[0]);
                        }
                    });
                }
            }
            catch(Exception ex)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }
        }
        private void Lst1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Same guards as GetMoreRemind. The contacts request takes only the page size and the
        /// current count as offset.
        /// </summary>
        private void GetMoreMessage()
        {
            if (contacts == null)
            {
                return;
            }
            int count = contacts.data.data.Count();
            if (contactsOffset >= count || contacts.data.havenextpage.CompareTo("false") == 0)
                return;

            bar.Visibility = Visibility.Visible;
            SetAddMoreVisible(true);
            moreContactsRequestId = app.netWork.GetMessageContacts(ConstData.MESSAGELISTNUM, count, this);
        }
        private void lstPictures1_ScrollingStateChanged(object sender, ScrollingStateChangedEventArgs e)
        {
            LazyListBox.LazyListBox box = sender as LazyListBox.LazyListBox;
            if (box != null)
            {
                if (!box.IsScrolling)
                {
                    List<System.Windows.Controls.Primitives.ScrollBar> bars = ConstData.GetVisualChildCollection<System.Windows.Controls.Primitives.ScrollBar>(box);
                    foreach (var sb in bars)
                    {
                        object valueObject = sb.GetValue(System.Windows.Controls.Primitives.ScrollBar.ValueProperty);
                        object maximumObject = sb.GetValue(System.Windows.Controls.Primitives.ScrollBar.MaximumProperty);
                        if (valueObject != null && maximumObject != null)
                        {
                            double position = (double)valueObject;//代表当前所在位置
                            double maximum = (double)maximumObject;//代表最大距离
                            if (position != 0)
                            {
                                double distance = position - maximum;
                                // Unlike the reminder list, contacts load more only when the
                                // position is within 1 of the maximum; there is no two-thirds
                                // rule.
                                if (distance >= -1)
                                {
                                    GetMoreMessage();
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The button's Tag holds the user id used to open the conversation page.
        /// </summary>
        private void btnReplyContacts_Click(object sender, RoutedEventArgs e)
        {
              String target_url = "/Message/TakingPage.xaml?id=";
              String follow_uid = ((((Button)sender).Tag).ToString());
              target_url += follow_uid;
              PhoneApplicationFrame phoneApplicationFrame = Application.Current.RootVisual as PhoneApplicationFrame;
              phoneApplicationFrame.Navigate(new Uri(target_url, UriKind.Relative));
        }
        private void PictureName_LinkClicked(object sender, RoutedEventArgs e)
         {
             bar.Visibility = Visibility.Visible;
             Hyperlink link = (Hyperlink)sender;
             // This reads the first inline of the link as a Run.
             Run run = (Run)link.Inlines[0];
             if (run.Text.IndexOf('@') == 0)
             {
                 string userName = run.Text.Substring(1, run.Text.Length - 1);
                 String target_url = "/Person/OtherPersonPage.xaml?username=" + userName;
                 this.NavigationService.Navigate(new Uri(target_url, UriKind.Relative));
                 bar.Visibility = Visibility.Collapsed;
             }
             else
             {
                 Microsoft.Phone.Tasks.WebBrowserTask task = new Microsoft.Phone.Tasks.WebBrowserTask();
                 try
                 {
                     task.Uri = new Uri((run.Text));
                     task.Show();
                 }
                 catch (Exception)
                 {
                     bar.Visibility = Visibility.Collapsed;
                 }
             }
         }
        /// <summary>
        /// The button's Tag is used directly as a relative page URI.
        /// </summary>
        private void btnReply_Click(object sender, RoutedEventArgs e)
        {
            if (((Button)sender).Tag != null)
            {
                String url = ((Button)sender).Tag.ToString();
                this.NavigationService.Navigate(new Uri(url, UriKind.Relative));
            }
        }

        /// <summary>
        /// The button's Tag holds the user id for the profile page.
        /// </summary>
        private void HeadImageBtn_Click1(object sender, RoutedEventArgs e)
        {
            String target_url = "/Person/OtherPersonPage.xaml?id=";
            String uid = ((((Button)sender).Tag).ToString());
            target_url += uid;
            PhoneApplicationFrame phoneApplicationFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            phoneApplicationFrame.Navigate(new Uri(target_url, UriKind.Relative));
        }
        //点击播放私信语音
        private void playbtn_Click(object sender, RoutedEventArgs e)
        {
            PlayMedia.PlayMediaAudio("image", sender);
        }

    }
}
