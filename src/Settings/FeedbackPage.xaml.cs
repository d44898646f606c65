/*
 * Lets the user type feedback and send it through the app's network object, which reports back to
 * this page as an INetCallBack. The text box is prefilled with two resource strings around the OS
 * version, and input is capped at 600 units as StringHelper measures them. Sending shows a
 * progress bar. A reply whose data.back equals "SUCCESS" returns to the previous page, and any
 * other reply only hides the bar.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using syvinor.Misc;
using syvinor.Network;

namespace syvinor.Settings
{
    public partial class FeedbackPage : PhoneApplicationPage, INetCallBack
    {
        private App app = Application.Current as App;
        private ProgressBar bar;
        public FeedbackPage()
        {
            InitializeComponent();
            BulidApplicationBar();
            Style PerformanceProgressBarStyle = Application.Current.Resources["PerformanceProgressBar"] as Style;
            if (PerformanceProgressBarStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            // The bar is added to the layout collapsed and is shown only while a send is pending.
            this.bar = new ProgressBar() { IsIndeterminate = true, Style = PerformanceProgressBarStyle };
            this.LayoutRoot.Children.Add(this.bar);
            this.bar.Visibility = System.Windows.Visibility.Collapsed;
            this.Loaded += new RoutedEventHandler(FeedbackPage_Loaded);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            this.bar.Visibility = System.Windows.Visibility.Collapsed;
            this.bar.IsIndeterminate = false;
            this.bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }

        void FeedbackPage_Loaded(object sender, RoutedEventArgs e)
        {
            app.Action_Chain += "FeedbackPage;";
            bar.IsIndeterminate = true;
            this.textBox1.Text = AppResource.FeedBackContent1 + System.Environment.OSVersion.ToString() + AppResource.FeedBackContent2 + " ";
            this.textBox1.Focus();
            this.textBox1.SelectionLength = 0;
            // Putting the caret after the prefilled text means the user's typing follows it.
            this.textBox1.SelectionStart = Int32.MaxValue;
        }

        /// <summary>
        /// 以编程方式添加应用程序栏按钮。
        /// </summary>
        public void BulidApplicationBar()
        {
            ApplicationBarIconButton sendButton = new ApplicationBarIconButton(new Uri("/Images/appbar_check.png", UriKind.Relative));
            sendButton.Text = AppResource.Send;
            sendButton.Click +=new EventHandler(appBarButton_Click);
            ApplicationBar.Buttons.Add(sendButton);
        }

        public void ProgressCallBack(Stream stream, int id)
        {
            // Dispatcher.BeginInvoke runs the parsing and UI updates on the UI thread, so the
            // stream must still be readable when that queued action runs.
            Dispatcher.BeginInvoke(() =>
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(backJson));
                backJson feedbackResult = serializer.ReadObject(stream) as backJson;
                this.bar.Visibility = System.Windows.Visibility.Collapsed;
                if (feedbackResult.data.back == "SUCCESS")
                {
                    // With no back entry the page simply stays open after a successful send.
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }
            }
            );
        }

        /// <summary>
        /// Hides the bar and returns false; the typed text stays, so the user can send again.
        /// </summary>
        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            this.bar.Visibility = System.Windows.Visibility.Collapsed;
            return false;
        }



        private void appBarButton_Click(object sender, EventArgs e)
        {
            // Because of the prefilled text, the prompt shows only when the user has cleared the
            // box completely.
            if (this.textBox1.Text.Length > 0)
            {
                this.bar.Visibility = System.Windows.Visibility.Visible;
                app.netWork.SendFeedback(this.textBox1.Text, this);
            }
            else
            {
                MessageBox.Show(AppResource.PlaceWrite);
            }
        }

        private void textBox1_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            // The 600 limit counts in StringHelper's length units rather than Length, and after
            // trimming the caret is moved to the end of the cut text.
            if (StringHelper.GetStringLen(this.textBox1.Text) > 600)
            {
                this.textBox1.Text = StringHelper.GetSubString(this.textBox1.Text, 600);
                this.textBox1.SelectionStart = this.textBox1.Text.Length;
            }
        }
    }

    /// <summary>
    /// Shape of the send reply; only data.back is read, and it is compared with "SUCCESS".
    /// </summary>
    public class backJson
    {
        public string rsp
        {
            get;
            set;
        }
        public backJsonData data
        {
            get;
            set;
        }
    }
    public class backJsonData
    {
        public string back
        {
            get;
            set;
        }
    }
}
