/*
 * Drives the app through scripted PhoneSession steps against the shared in-process server, then
 * checks the server's state (PhoneSession.Server.State) and isolated storage. The tests cover
 * registering, logging in and the saved log-in, third-party log-in through an inline form and
 * through the web-view page, the password reminder, and the pages reachable before logging in. A
 * new PhoneSession is expected to start from the log-in page; keepStore: true is what lets a
 * second session find the stored log-in.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using Microsoft.Phone.Controls;
using Xunit;

namespace syvinor.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Unlike the other test classes, Home here is the bare page path rather than a full
        /// Navigated: line.
        /// </summary>
        const string Home = "/HomePage/HomePage.xaml";

        [Fact]
        public void Registering_logs_in_and_goes_home_and_differing_passwords_send_nothing()
        {
            var phone = new PhoneSession();
            // The user count is taken before the attempt, so the test can show that mismatched
            // passwords add no account.
            int users = PhoneSession.Server.State.Users.Count;
            phone.Run("select main 1", "type txtEmail reg1@example.org", "type txtName Reggie",
                      "type txtInputPwd secret1", "type txtInputPwd2 secret2", "appbar 0");
            phone.WaitFor("MessageBox: Reminder | The passwords do not match.");
            // Pumping for half a second gives any request that was sent time to reach the server
            // before the counts are compared.
            phone.Host.Pump(0.5);
            Assert.Equal(users, PhoneSession.Server.State.Users.Count);

            // Only the second password is retyped; the other fields keep what was typed above, and
            // the same OK now registers.
            phone.Run("type txtInputPwd2 secret1", "appbar 0");
            phone.WaitFor(Home);
            Assert.NotNull(PhoneSession.Server.State.FindByEmail("reg1@example.org"));
            // Registering also leaves the log-in under the LoginInfo key in isolated storage, as a
            // normal log-in does.
            var saved = IsolatedStorageHelper.GetObject<LoginJosn>("LoginInfo");
            Assert.Equal("reg1@example.org", saved.data.username);
        }

        [Fact]
        public void Logging_in_saves_the_log_in_a_wrong_password_shows_the_servers_message_and_no_server_a_network_error()
        {
            // A wrong password must show the server's own message text and store nothing under
            // LoginInfo.
            var phone = PhoneSession.LoggedIn(password: "nope999");
            phone.WaitFor("MessageBox: Wrong password");
            Assert.Null(IsolatedStorageHelper.GetObject<LoginJosn>("LoginInfo"));

            phone = PhoneSession.LoggedIn();
            phone.WaitFor(Home);
            var saved = IsolatedStorageHelper.GetObject<LoginJosn>("LoginInfo");
            Assert.Equal("1", saved.data.USER_ID);
            // The saved password is kept encrypted, and decrypting userpassword2 with the
            // triple-DES helper must give back the typed password.
            Assert.Equal("demo123", EncryptHelper.DecryptTripleDES(saved.data.userpassword2));
            // The session id saved on the phone must be one the server knows, and it must map to
            // the demo user's id.
            Assert.Equal("1", PhoneSession.Server.State.Sessions[saved.data.sid]);

            // The default proxy is process-wide, so it is restored in finally; otherwise later
            // requests in the run would fail too.
            var proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");          // nothing listens there
            try
            {
                phone = PhoneSession.LoggedIn();
                phone.WaitFor("MessageBox: Network error.");
                // After the failed request the log-in progress bar must be collapsed again rather
                // than left showing.
                Assert.True(phone.Host.WaitFor(() => phone.Host.Find("loginProgressBar").Visibility == Visibility.Collapsed));
            }
            finally { WebRequest.DefaultWebProxy = proxy; }
        }

        [Fact]
        public void A_saved_log_in_starts_on_the_home_page()
        {
            PhoneSession.LoggedIn().WaitFor(Home);
            // keepStore: true leaves the saved log-in in place, so the app is expected to open the
            // home page directly.
            var again = new PhoneSession(keepStore: true);
            again.WaitFor(Home);
            // Skipping the log-in page means that no Navigated line for MainPage.xaml may appear
            // in this session at all.
            Assert.DoesNotContain(again.Lines(), l => l.StartsWith("Navigated: /MainPage.xaml"));
        }

        [Fact]
        public void Third_party_log_in_through_the_163_form_and_the_oauth_page()
        {
            var phone = new PhoneSession();
            phone.Run("tap wangyibigbtn");
            // wangyibigbtn shows the inline thirdLogin form instead of navigating to a web page.
            Assert.Equal(Visibility.Visible, phone.Host.Find("thirdLogin").Visibility);
            phone.Run("type txtThirdUserName neteasy", "type txtThirdPassword pass163", "appbar 0");
            phone.WaitFor(Home);
            // The server records the account under third-party type "163" with the typed user
            // name.
            Assert.Equal("163", PhoneSession.Server.State.FindThirdParty("163", "neteasy").ThirdType);

            phone = new PhoneSession();
            phone.Run("tap sinabigbtn");
            // The sinabigbtn button navigates to TengxunLoginPage with index=sinalogin, and that
            // page's browser opens the web-view log-in.
            phone.WaitFor("Navigated: /Unlogin/TengxunLoginPage.xaml?index=sinalogin");
            phone.WaitFor("Browser: https://www.webview-portal.example/belrenor/webview/sina/");
            var browser = (WebBrowser)phone.Host.Find("webBrowser1");
            // Moving the browser to a mid-form step gives the page a state that it loses when it
            // is left and shown again.
            browser.Navigate(new Uri("https://www.webview-portal.example/belrenor/webview/sina/form.php?step=1"));
            phone.Run("go /Settings/Privacy_Statement.xaml", "back");      // away and back: the page's own browser opens the log-in page again
            browser = (WebBrowser)phone.Host.Find("webBrowser1");
            Assert.StartsWith("https://www.webview-portal.example/belrenor/webview/sina/index.php", browser.Source.ToString());
            // Reaching done.php with the user name and password in its query finishes the log-in
            // and records the user as a sina2 third party.
            browser.Navigate(new Uri("https://www.webview-portal.example/belrenor/webview/sina/done.php?username=weibo_fan&password=tok123"));
            phone.WaitFor(Home);
            Assert.NotNull(PhoneSession.Server.State.FindThirdParty("sina2", "weibo_fan"));

            phone = new PhoneSession();
            phone.Run("tap facebookbigbtn");
            // facebookbigbtn uses index=4 and an authlogin address with an empty uid.
            phone.WaitFor("Navigated: /Unlogin/TengxunLoginPage.xaml?index=4");
            phone.WaitFor("Browser: http://www.webview-portal.example/belrenor/webview/facebook/index.php?en=facebook&uid=&action=authlogin");
        }

        [Fact]
        public void Finding_a_password_sends_the_reminder_and_goes_back()
        {
            var phone = new PhoneSession();
            // The forgotten-password link sits on the panel that tudingbigbtn opens.
            phone.Run("tap tudingbigbtn", "tap txbForgetPwd");
            phone.WaitFor("Navigated: /FindPwdPage.xaml");
            phone.Run("type txtEmail demo@belrenor.example", "tap btnSend");
            phone.WaitFor("MessageBox: Check your email to reset your password.");
            // After the message, the page returns to the log-in page without further input.
            phone.WaitFor("Navigated: /MainPage.xaml?index=", 5);
            // The server keeps each reminder request by e-mail address.
            Assert.Contains("demo@belrenor.example", PhoneSession.Server.State.PasswordReminders);
        }

        [Fact]
        public void A_place_can_be_seen_before_logging_in_and_its_buttons_lead_to_log_in()
        {
            var phone = new PhoneSession();
            phone.Run("go /Unlogin/UnloginPlacePage.xaml?id=1", "wait 1");
            // The place loads asynchronously, so the test waits for its text before reading the
            // screen.
            phone.Host.WaitFor(() => phone.Show().Contains("Beautiful light!"));
            var screen = phone.Show();
            Assert.Contains("TextBlock PersonName Text=\"Demo\"", screen);
            Assert.Contains("Comment(2)", screen);
            phone.Run("tap button2");
            // Two navigations to the log-in page are counted: the one at the app's start and the
            // one caused by button2.
            Assert.True(phone.Host.WaitFor(() => phone.Lines().Count(l => l == "Navigated: /MainPage.xaml?index=") == 2));
        }

        [Fact]
        public void The_intro_terms_and_privacy_pages()
        {
            var phone = new PhoneSession();
            // txbRead is on the register pivot and opens the terms in the browser, with the client
            // and the language in the query.
            phone.Run("select main 1", "tap txbRead");
            phone.WaitFor("Browser: http://wap.example/termsforclient.php?comefrom=WP&lan=en-us");
            phone.Run("go /Settings/Privacy_Statement.xaml");
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("never shown to others")));
            // The new-user intro page leads to the home page from its image8_Tap element.
            phone.Run("go /Unlogin/NewUserLoadPage.xaml", "tap image8_Tap");
            phone.WaitFor(Home);
        }
    }
}
