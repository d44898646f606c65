/*
 * Lets the user post a new comment on a picture or reply to an existing comment. The Loaded
 * handler reads id, reply_uid and old_comment from the query string. When the last two are both
 * "0", the page shows TitleControl2 and sending calls AddCommentRequest; otherwise it shows
 * TitleControl and calls ReplyCommentRequest. A visible progress bar marks a pending request and
 * blocks a second send, and the INetCallBack methods report the outcome and navigate back. Friends
 * picked on AtFriendPage come back through app.atFriend and are appended to the text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO;
using System.Windows.Resources;
using hello.Misc;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Media;
using syvinor.Misc;
using syvinor.Misc.ClassDataModel;
using syvinor.Network;

namespace syvinor.Message
{
    public partial class ReplyComment : PhoneApplicationPage,INetCallBack
    {
        private App app = Application.Current as App;

        /// <summary>
        /// Query values set in the Loaded handler; reply_uid and old_comment both "0" selects a
        /// plain new comment.
        /// </summary>
        private string pictureId;
        private string reply_uid;
        private string old_comment;

        private ObservableCollection<QuestCommentListItem> listItems = new ObservableCollection<QuestCommentListItem>();
        /// <summary>
        /// Its visibility doubles as the pending-request flag checked in
        /// ApplicationBarIconSend_Click.
        /// </summary>
        ProgressBar bar;
        public ReplyComment()
        {
            InitializeComponent();
            Style style = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (style == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            bar = new ProgressBar { IsIndeterminate = true, Style = style };
            LayoutRoot.Children.Add(bar);

            bar.Visibility = Visibility.Collapsed;

            BuildApplicationBar();
            // Makes the first OnNavigatedTo skip the @-friend append.
            isBack = false;
            // The Loaded handler reads the query string on each load, so a return re-reads the
            // same values.
            this.Loaded += new RoutedEventHandler(PhoneApplicationPage_Loaded);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {

            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }

        bool isBack = true;
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            bar.IsIndeterminate = true;
            // Appends at the end rather than at the caret, e.g. "nice" plus atFriend "bob" gives
            // "nice@bob ".
            if (isBack && !String.IsNullOrEmpty(app.atFriend))
            {
                textBox1.Text += "@" + app.atFriend+" ";
            }
            isBack = true;
            // Cleared so a later return does not append the same friend again.
            app.atFriend = null;
            base.OnNavigatedTo(e);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.NavigationContext.QueryString.Count > 0)
            {
                textBox1.Focus();
                textBox1.SelectionLength = 0;
                textBox1.SelectionStart = int.MaxValue;
                pictureId = this.NavigationContext.QueryString["id"].ToString();
                reply_uid = this.NavigationContext.QueryString["reply_uid"].ToString();
                old_comment = this.NavigationContext.QueryString["old_comment"].ToString();

                // Both "0" means there is no comment to answer, so the new-comment title is shown.
                if (reply_uid == "0" && old_comment == "0")
                {
                    TitleControl2.Visibility = Visibility.Visible;
                }
                else
                {
                    TitleControl.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// The application bar buttons are created in code: Sure sends, and AtMenu opens the friend
        /// picker.
        /// </summary>
        public void BuildApplicationBar()
        {
            ApplicationBarIconButton SendButton = new ApplicationBarIconButton(new Uri("/Images/appbar_check.png", UriKind.Relative));
            SendButton.Text = AppResource.Sure;
            SendButton.Click += new EventHandler(ApplicationBarIconSend_Click);
            
            ApplicationBar.Buttons.Add(SendButton);

            ApplicationBarIconButton QuestButton = new ApplicationBarIconButton(new Uri("/Images/AtIcon.png", UriKind.Relative));
            QuestButton.Text = AppResource.AtMenu;
            QuestButton.Click += new EventHandler(ApplicationBarIconAtFriend_Click);
            ApplicationBar.Buttons.Add(QuestButton);
            
        }

        #region INetCallBack Members

        /// <summary>
        /// Success callback: the stream is not read; it reports success, hides the bar and pops the
        /// page, showing DataError if any of that throws.
        /// </summary>
        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                MessageBox.Show(AppResource.CommentSuccess);
                bar.Visibility = Visibility.Collapsed;
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            catch (Exception ex)
            { 
                MessageBox.Show(AppResource.DataError);
            }
        }

        /// <summary>
        /// Failure callback: shows data.msg when present, otherwise SendCommentFail, and leaves the
        /// page either way.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            if (data != null && data.msg!=null)
            {
                MessageBox.Show(data.msg);
            }
            else
            {
                MessageBox.Show(AppResource.SendCommentFail);
            }
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            return true;
        }

        #endregion
        private void ApplicationBarIconSend_Click(object sender, EventArgs e)
        {
            // The text is encoded before the emptiness check, so an empty box is refused before
            // any request is made.
            string comment = ConstData.GetEncodeString(textBox1.Text);

            if (String.IsNullOrEmpty(comment))
            {
                MessageBox.Show(AppResource.CommentCantBeNull);
                return;
            }

            // A visible bar means a request is already pending, so only MessageSending is shown.
            if (bar.Visibility == Visibility.Collapsed)
            {
                bar.Visibility = Visibility.Visible;
                if (reply_uid == "0" && old_comment == "0")
                {
                    app.netWork.AddCommentRequest(pictureId, comment, ConstData.ADD_COMMENT_NUM, 0, this);
                }
                else
                {
                    // Reply path passes old_comment and reply_uid from the query string along with
                    // the encoded text.
                    app.netWork.ReplyCommentRequest(pictureId, comment, old_comment, reply_uid, "false", "true", 5, 0, this);
                }
            }
            else
            {
                MessageBox.Show(AppResource.MessageSending);
            }
        }
        private void ApplicationBarIconAtFriend_Click(object sender, EventArgs e)
        {
            String NavigationUrl = "/Message/AtFriendPage.xaml";
            PhoneApplicationFrame rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            rootFrame.Navigate(new Uri(NavigationUrl, UriKind.Relative));
        }

        /// <summary>
        /// Same 280 cap as the forward page, measured by StringHelper.GetStringLen, with the caret
        /// moved to the end after cutting.
        /// </summary>
        private void textBox1_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            if (StringHelper.GetStringLen(textBox1.Text) > 280)
            {
                textBox1.Text = StringHelper.GetSubString(textBox1.Text, 280);
                textBox1.SelectionStart = textBox1.Text.Length;
            }
        }
    }
}
