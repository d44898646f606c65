/*
 * Lets the user write and send a private reply to another user. The target id comes from the
 * page's query string. Tapping Send encodes the text and passes it to
 * app.netWork.MessageWriteRequest, with this page as the INetCallBack. One of the two callbacks
 * then reports the result and navigates back. The progress bar also marks the sending state: while
 * it is visible a request is in flight, so a second tap only shows a notice, and each callback
 * collapses it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using syvinor.Misc;
using System.Device.Location;
using System.IO;
using System.IO.IsolatedStorage;

using syvinor.Network;

namespace syvinor.Message
{
    public partial class ReplyMessage : PhoneApplicationPage,INetCallBack
    {
        App app = Application.Current as App;
        string userId;
        ProgressBar bar;
        public ReplyMessage()
        {
            InitializeComponent();
            // The PerformanceProgressBar style must exist in the application resources; without it
            // the constructor throws InvalidOperationException.
            Style style = (Style)Application.Current.Resources["PerformanceProgressBar"];

            // Check that the style was found.
            if (style == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }

            // Set up the dynamic ProgressBar.

            bar = new ProgressBar() { IsIndeterminate = true, Style = style };
            // The bar is added in code and collapsed straight away. Its Visibility is the only
            // in-flight flag that the send handler checks.
            LayoutRoot.Children.Add(bar);
            bar.Visibility = Visibility.Collapsed;

            this.Loaded += new RoutedEventHandler(PhoneApplicationPage_Loaded);

            BulidApplicationBar();
        }

        /// <summary>
        /// Leaving the page hides the bar and stops its animation, so the page accepts a new send
        /// if it is shown again.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            bar.Visibility = Visibility.Collapsed;
            bar.IsIndeterminate = false;
            bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            bar.IsIndeterminate = true;
            base.OnNavigatedTo(e);
        }
        
        /// <summary>
        /// Requires the XAML to define an ApplicationBar whose first button is an
        /// ApplicationBarIconButton; this only replaces that button's label with the localized
        /// text.
        /// </summary>
        public void BulidApplicationBar()
        {
            (ApplicationBar.Buttons[0] as Microsoft.Phone.Shell.ApplicationBarIconButton).Text = AppResource.Send;
        }
        void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            textBox1.Focus();
            // Pages arrive here through ConstData.ReplyMessagePage, which ends in "?id=", so any
            // query string is expected to carry id. With no query string, userId stays null.
            if (NavigationContext.QueryString.Count > 0)
            {
                userId = NavigationContext.QueryString["id"].ToString();
            }
           
        }

        #region INetCallBack 成员

        public void ProgressCallBack(Stream stream, int id)
        {
            MessageBox.Show(AppResource.SendMessageSuccess);
            bar.Visibility = Visibility.Collapsed;
            if(NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// Shows the server's msg text when the reply carried one, and the generic failure text
        /// otherwise. It then leaves the page the same way the success path does.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = Visibility.Collapsed;
            if (data != null && data.msg != null)
            {
                MessageBox.Show(data.msg);
            }
            else
            {
                MessageBox.Show(AppResource.SendMessageFail);
            }
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();

            return true;
        }

        #endregion

        private void ApplicationBarIconSendMessage_Click(object sender, EventArgs e)
        {
            if (bar.Visibility == Visibility.Collapsed)
            {
                bar.Visibility = Visibility.Visible;
                // The trimmed text is encoded before the emptiness check, so whitespace-only input
                // becomes "" and is rejected without sending a request.
                string message = ConstData.GetEncodeString(textBox1.Text.Trim());
                if (message.Length > 0)
                    app.netWork.MessageWriteRequest(message, userId, this);
                else
                {
                    bar.Visibility = Visibility.Collapsed;
                    MessageBox.Show(AppResource.MessageCantBeNull);
                }
            }
            else
                MessageBox.Show(AppResource.MessageSending);
        }

        private void textBox1_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            // Cuts the text at 280 as measured by StringHelper.GetStringLen, then moves the caret
            // to the end so typing continues after the cut.
            if (StringHelper.GetStringLen(textBox1.Text) > 280)
            {
                textBox1.Text = StringHelper.GetSubString(textBox1.Text, 280);
                textBox1.SelectionStart = textBox1.Text.Length;
            }
        }
    }
}
