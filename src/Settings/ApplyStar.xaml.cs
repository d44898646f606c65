/*
 * Shows a web page for the signed-in user in an embedded browser, choosing the English or default
 * page by the app's language flag and appending the user id as the query value. The page loads on
 * each navigation to it and again from the refresh button. The progress bar is made visible on
 * refresh and collapsed again on leaving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace syvinor.Settings
{
    public partial class ApplyStar : PhoneApplicationPage
    {
        private App app = Application.Current as App;
        /// <summary>
        /// Both base URLs end in "id=", so the user id is appended directly; for example, user id
        /// 42 gives star.php?id=42 on the default page.
        /// </summary>
        private string star = "http://m.pinapp.example/star.php?id=";
        private string enstar = "http://m.pinapp.example/enstar.php?id=";
        private ProgressBar bar;
        public ApplyStar()
        {
            InitializeComponent();
            // Construction throws if the app resources lack the PerformanceProgressBar style, so
            // the page cannot open without it.
            Style PerformanceProgressBarStyle = Application.Current.Resources["PerformanceProgressBar"] as Style;
            if (PerformanceProgressBarStyle == null)
            {
                throw new InvalidOperationException("The style was not found.");
            }
            this.bar = new ProgressBar() { IsIndeterminate = true, Style = PerformanceProgressBarStyle };
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string url = star + app.login.data.USER_ID;
            if (app.isEnglish)
            {
                url = enstar + app.login.data.USER_ID;
            }
            webBrowser1.Navigate(new Uri(url, UriKind.Absolute));
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.bar.Visibility = System.Windows.Visibility.Collapsed;
            this.bar.IsIndeterminate = false;
            this.bar.UpdateLayout();
            base.OnNavigatedFrom(e);
        }

        private void ApplicationBarIconRefresh_Click(object sender, EventArgs e)
        {
            this.bar.Visibility = System.Windows.Visibility.Visible;
            string url = star + app.login.data.USER_ID;
            if (app.isEnglish)
            {
                url = enstar + app.login.data.USER_ID;
            }
            webBrowser1.Navigate(new Uri(url, UriKind.Absolute));
        }
    }
}
