/*
 * Lets the user ask for a lost password by email. The send button checks the address, shows a busy
 * bar and hands the request to the app's network object with this page as the callback, keeping
 * the returned request id. When the success callback arrives with that id, the page shows a
 * message and goes back; a failure only hides the bar. The bar is created in code, and its
 * animation is stopped when the page is left and restarted when it is returned to.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using syvinor.Network;

namespace syvinor
{
    public partial class FindPwdPage : PhoneApplicationPage, INetCallBack
    {
        App app = Application.Current as App;
        private ProgressBar bar;
        // Constructor
        public FindPwdPage()
        {
            InitializeComponent();

            // If the app resources have no PerformanceProgressBar style, page construction stops
            // with an exception.
            var barStyle = (Style)Application.Current.Resources["PerformanceProgressBar"];
            if (barStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }

            bar = new ProgressBar { IsIndeterminate = true, Style = barStyle };
            LayoutRoot.Children.Add(bar);
            this.bar.Visibility = Visibility.Collapsed;
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.bar.Visibility = Visibility.Collapsed;
            this.bar.IsIndeterminate = false;
            this.bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            bar.IsIndeterminate = true;
            base.OnNavigatedTo(e);
        }
        private void txtEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                // The TextBox's Tag holds the placeholder text that refills an empty field, so Tag
                // must not be null or ToString throws.
                txtEmail.Text = ((TextBox)sender).Tag.ToString();
            }
        }

        private void txtEmail_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtEmail.Text == ((TextBox)sender).Tag.ToString())
            {
                txtEmail.Text = string.Empty;
            }
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            string email = this.txtEmail.Text.Trim();
            this.bar.Visibility = Visibility.Visible;
            // An address equal to the placeholder text counts as empty; the bar shown just before
            // is hidden again on that branch.
            if (!string.IsNullOrEmpty(email) && email != AppResource.TagEmail)
            {
                passwordRequestId = app.netWork.GetPassword(email,this);
            }
            else
            {
                this.bar.Visibility = Visibility.Collapsed;
                MessageBox.Show(AppResource.EmailIsNotNull);
                return;
            }
        }

        #region INetCallBack 成员
        int passwordRequestId = 0;
        public void ProgressCallBack(Stream stream, int id)
        {
            this.bar.Visibility = Visibility.Collapsed;
            // A response whose id differs from the last request still hides the bar but is
            // otherwise ignored.
            if (passwordRequestId == id)
            {
                MessageBox.Show(AppResource.GetPasswordSuccess);
                if (NavigationService.CanGoBack) NavigationService.GoBack();
            }
        }

        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            this.bar.Visibility = Visibility.Collapsed;
            return false;
        }

        #endregion
    }
}
