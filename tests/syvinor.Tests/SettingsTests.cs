/*
 * Drives the app's settings pages end to end through a PhoneSession talking to an in-process
 * server, whose State the tests both change and inspect directly. Most tests make a throwaway User
 * with NewUser, log in with LoggedIn, and reach the wanted pivot with Settings, which returns only
 * once the loaded profile is on screen. Each test then sends scripted commands such as "tap",
 * "type", "check", "select", "menu N" and "appbar N". It checks the phone's printed lines
 * (navigations, message boxes) together with the server's User objects or isolated storage.
 * Environment variables, cultures and app settings that a test changes are put back in finally
 * blocks.
 */
using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelrenorServer;
using Microsoft.Phone.Notification;
using syvinor.Misc;
using Xunit;

namespace syvinor.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Home page path, used to wait for logins and for returns to the home page.
        /// </summary>
        const string Home = "/HomePage/HomePage.xaml";

        /// <summary>A new user of the server (password pass123), so that a test's changes touch no one else.</summary>
        static User NewUser()
        {
            var state = PhoneSession.Server.State;
            // "set" plus the first 8 hex characters of a new GUID, so each call gets a name and
            // email that no earlier run or other test has used.
            string name = "set" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Added under the server state's lock, like the other access to it in these tests; the
            // returned User is the server's own object, so later asserts read server-side changes
            // straight from it.
            lock (state) return state.AddUser(new User { Email = name + "@example.org", UserName = name + "@example.org", DisplayName = name, Password = "pass123" });
        }

        /// <summary>Logged in, on the home page once its first requests are answered (a request sent while another is
        /// being set up aborts it, and .NET's HttpWebRequest.Abort can fail then).</summary>
        static PhoneSession LoggedIn(User u)
        {
            var phone = PhoneSession.LoggedIn(u.Email, "pass123");
            // Seeing this navigation shows the page has arrived but not that its requests are
            // done, hence the extra pause that follows.
            phone.WaitFor("Navigated: " + Home);
            phone.Run("wait 1");
            return phone;
        }

        /// <summary>Logged in, on the settings page of the home page's menu at pivot N, the user's settings loaded.</summary>
        static PhoneSession Settings(User u, int pivot)
        {
            var phone = LoggedIn(u);
            // Menu entry 3 opens the settings page; its pivot indexes, as these tests use them,
            // are 0 for other settings, 1 for the profile and 2 for the password.
            phone.Run("menu 3");
            phone.WaitFor("Navigated: /Settings/SettingPage.xaml");
            phone.Run("select HomePivot " + pivot);
            // The nickname box holding the user's DisplayName shows the settings request has
            // answered; without this wait a late load could overwrite what the test types next.
            Assert.True(phone.Host.WaitFor(() => ((TextBox)phone.Host.Find("txtNiCheng")).Text == u.DisplayName));
            return phone;
        }

        [Fact]
        public void The_profile_and_an_address_from_select_address_are_saved_and_the_next_load_shows_them()
        {
            var u = NewUser();
            var phone = Settings(u, 1);
            // Fills every profile field, picks the female and yihun options, appends "_x" to the
            // nickname, then saves with the first app bar button.
            phone.Run("tap txtSex", "tap female", "type txtBirthday 1990-05-03", "tap txtMarry", "tap yihun",
                      "type txtPhone 13800138000", "type txtIntroduce Tea & cakes", "type txtNiCheng " + u.DisplayName + "_x", "appbar 0");
            phone.WaitFor("MessageBox: Profile saved.");

            // The state lock is held only for this statement, so the server cannot answer the
            // address page's list requests until both commands have run. The next line checks that
            // saving with no lists loaded printed no unhandled exception.
            lock (PhoneSession.Server.State) phone.Run("tap txtaddress", "appbar 0");      // before the lists come: nothing to send yet
            Assert.DoesNotContain(phone.Lines(), l => l.StartsWith("Unhandled"));
            phone.WaitFor("Navigated: /Settings/SelectAddress.xaml");
            // Before a country is chosen the city picker holds one entry, at index 0.
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("ListPicker city SelectedIndex=0 items=1")));
            // Country index 1 makes the page fetch that country's provinces and cities; the wait
            // ends when San Francisco is shown.
            phone.Run("select country 1");
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("San Francisco")));
            phone.Run("appbar 0");
            // Saving on the address page returns with the chosen names URL-escaped in the query
            // and an empty index.
            phone.WaitFor("Navigated: /Settings/SettingPage.xaml?index=&country=United%20States&province=California&city=San%20Francisco");
            Assert.True(phone.Host.WaitFor(() => ((TextBox)phone.Host.Find("txtNiCheng")).Text == u.DisplayName));
            // The return lands on the settings page again, so the profile pivot is chosen anew and
            // saved; the profile message must now appear twice.
            phone.Run("select HomePivot 1", "appbar 0");
            Assert.True(phone.Host.WaitFor(() => phone.Lines().Count(l => l == "MessageBox: Profile saved.") == 2));
            // The two options arrive on the server as FEMALE and TAKEN, and the free text keeps
            // its ampersand.
            Assert.Equal(("FEMALE", "TAKEN", "13800138000", "Tea & cakes"), (u.Gender, u.Relationship, u.Phone, u.AboutMe));
            Assert.Equal(("United States", "California", "San Francisco"), (u.Country, u.Province, u.City));
            // Compared as a parsed date so the server's exact text format does not matter.
            Assert.Equal(new DateTime(1990, 5, 3), DateTime.Parse(u.Birthday));

            // Reopening with index=1 loads everything from the server again; the wait is on the
            // marital field, and the other fields are read from one snapshot taken after it.
            phone.Run("go /Settings/SettingPage.xaml?index=1");
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("txtMarry Text=\"Married\"")));
            var screen = phone.Show();
            Assert.Contains("txtSex Text=\"Female\"", screen);
            // The birthday view uses the current culture's short date pattern "d".
            Assert.Contains("txtBirthdayView Text=\"" + new DateTime(1990, 5, 3).ToString("d") + "\"", screen);
            Assert.Contains("txtIntroduce Text=\"Tea & cakes\"", screen);
            Assert.Contains("txtaddress Text=\"United States California San Francisco\"", screen);
        }

        [Fact]
        public void The_password_changes_only_when_both_entries_match_and_the_new_one_logs_in()
        {
            var u = NewUser();
            var phone = Settings(u, 2);
            // Different new entries must be refused before any request changes the password.
            phone.Run("type txtNewPwd1 newpass1", "type txtNewPwd2 newpass2", "appbar 0");
            phone.WaitFor("MessageBox: The passwords do not match.");
            phone.Run("type txtNewPwd2 newpass1", "appbar 0");
            phone.WaitFor("MessageBox: Password changed.");
            // The server's User object itself now holds the new password.
            Assert.Equal("newpass1", u.Password);
            // A fresh session logging in with the new password proves the change took effect on
            // the server.
            PhoneSession.LoggedIn(u.Email, "newpass1").WaitFor("Navigated: " + Home);
        }

        [Fact]
        public void A_nickname_someone_else_has_is_refused_with_the_servers_message_and_nothing_is_saved()
        {
            var u = NewUser();
            string name = u.DisplayName;
            var phone = Settings(u, 1);
            // The phone number changes too, so the refusal can be checked to cover the whole save
            // and not only the nickname.
            phone.Run("type txtPhone 13900139000", "type txtNiCheng Lina", "appbar 0");
            phone.WaitFor("MessageBox: This nickname is already taken");
            // Nickname unchanged and phone still empty: nothing from the refused save was stored.
            Assert.Equal((name, ""), (u.DisplayName, u.Phone));
        }

        [Fact]
        public void An_account_of_a_third_party_log_in_gets_no_password_pivot()
        {
            var phone = new PhoneSession();
            // Logs in through the third-party button with a random user name; no server User is
            // made beforehand.
            phone.Run("tap wangyibigbtn", "type txtThirdUserName fan" + Guid.NewGuid().ToString("N").Substring(0, 6), "type txtThirdPassword pass163", "appbar 0");
            phone.WaitFor("Navigated: " + Home);
            phone.Run("wait 1", "menu 3");
            phone.WaitFor("Navigated: /Settings/SettingPage.xaml");
            phone.Run("select HomePivot 2");
            // Such an account gets no password fields, a tip in their place, and no app bar to
            // save with.
            Assert.Equal(Visibility.Collapsed, phone.Host.Find("PasswordGroup").Visibility);
            Assert.Equal(Visibility.Visible, phone.Host.Find("ThirdSNSLoginTips").Visibility);
            Assert.False(phone.Host.Page.ApplicationBar.IsVisible);
        }

        [Fact]
        public void Other_settings_permissions_location_saving_push_language_and_the_picture_cache()
        {
            var u = NewUser();
            // Starting from PRIVATE, so that turning the switch on can be seen as a change to
            // PUBLIC.
            u.LocPermissions = "PRIVATE";
            // The previous value is kept so the finally block can restore it; the new value gives
            // the phone a position with latitude 30.25.
            string location = Environment.GetEnvironmentVariable("PHONE_LOCATION");
            Environment.SetEnvironmentVariable("PHONE_LOCATION", "30.25,120.15");
            try
            {
                var phone = Settings(u, 0);
                var app = phone.Host.App;
                Assert.Contains("ToggleSwitch selfLocation IsChecked=False", phone.Show());
                phone.Run("check selfLocation on");
                Assert.True(phone.Host.WaitFor(() => u.LocPermissions == "PUBLIC"));

                phone.Run("check Location off");
                // Turning location off both clears the flag and resets the app's latitude to 0.
                Assert.Equal((false, 0.0), (app.login.data.isOpenLocation, app.lat));
                phone.Run("check Location on", "check SaveImage off", "select PushServer 1");
                // Turning it back on reads the position again, giving the latitude 30.25 from the
                // variable.
                Assert.Equal((true, 30.25), (app.login.data.isOpenLocation, app.lat));
                // The switches are also written to isolated storage under "LoginInfo", which a
                // restart would read.
                var saved = IsolatedStorageHelper.GetObject<LoginJosn>("LoginInfo").data;
                Assert.Equal((true, false, PushServerEnum.EOnlyTile), (saved.isOpenLocation, saved.isSaveImage, saved.isToastOpen));
                var channel = HttpNotificationChannel.Find("BelrenorChannel");
                // Push choice 1 is EOnlyTile, so the channel is bound to the tile but not to
                // toasts.
                Assert.True(channel.IsShellTileBound && !channel.IsShellToastBound);

                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    store.CreateDirectory("imageTmp");
                    // A file in the cache folder, so clearing has something to delete; the wait
                    // then requires the folder itself to be gone.
                    store.CreateFile("imageTmp/cached.jpg").Dispose();
                    phone.Run("tap btnClearImage");
                    phone.WaitFor("MessageBox: Image cache cleared.");
                    Assert.True(phone.Host.WaitFor(() => !store.DirectoryExists("imageTmp")));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_LOCATION", location);
            }
        }

        [Fact]
        public void Chinese_chosen_in_settings_shows_on_new_pages_and_after_a_restart()
        {
            // The cultures as found, restored in the finally block and before the simulated
            // restart.
            var (culture, uiCulture) = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
            try
            {
                var phone = Settings(NewUser(), 0);
                // Language 1 is Chinese; going back and opening menu entry 7 shows the about page
                // built after the switch.
                phone.Run("select languageChoose 1", "back", "menu 7");
                // The choice is stored as "zh-CN" in app settings and turns the app's isEnglish
                // flag off.
                Assert.Equal(("zh-CN", false), (AppSettingHelper.GetValueOrDefault("language", ""), phone.Host.App.isEnglish));
                phone.WaitFor("Navigated: /Settings/AboutBelrenorPage.xaml");
                Assert.Contains("TextBlock textBlock1 Text=\"Belrenor是一款照片分享应用。\"", phone.Show());

                (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture, AppResource.Culture) = (culture, uiCulture, null);   // a new start of the app
                // keepStore keeps isolated storage, so the new session reads the saved language as
                // a real restart would; the home pivot header must come up in Chinese.
                var again = new PhoneSession(keepStore: true);
                again.WaitFor("Navigated: " + Home);
                Assert.True(again.Host.WaitFor(() => again.Show().Contains("PivotItem Header=\"关注\"")));
            }
            finally
            {
                // Clearing the setting makes the next sessions start in English again.
                AppSettingHelper.AddOrUpdateValue("language", "");
                (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture, AppResource.Culture) = (culture, uiCulture, null);   // as the app found them
            }
        }

        [Fact]
        public void Linked_accounts_come_from_the_log_in_one_is_linked_through_set_share_page_and_one_unlinked()
        {
            var u = NewUser();
            // Linked on the server before login, so the switch must take its state from the login
            // answer.
            u.Connected.Add("douban");
            var phone = LoggedIn(u);
            phone.Run("menu 2");
            phone.WaitFor("Navigated: /Settings/SharingSettingsDefaultPage.xaml");
            Assert.Contains("ToggleSwitch douban IsChecked=True", phone.Show());

            // Turning on an account that is not linked opens the credentials page for it instead
            // of sending a request.
            phone.Run("check sohu on");
            phone.WaitFor("Navigated: /Settings/SetSharePage.xaml?en=sohu");
            phone.Run("type textBox1 sohu_fan", "type textBox2 secret", "appbar 0");
            // The sharing page has now been navigated to twice: the first visit and the return
            // after linking.
            Assert.True(phone.Host.WaitFor(() => phone.Lines().Count(l => l == "Navigated: /Settings/SharingSettingsDefaultPage.xaml") == 2));
            Assert.Contains("ToggleSwitch sohu IsChecked=True", phone.Show());
            // The server records the account under the user name typed on the credentials page.
            Assert.Equal("sohu_fan", u.ConnectedAs["sohu"]);

            // Turning a linked account off unlinks it directly, with a message and no extra page.
            phone.Run("check douban off");
            phone.WaitFor("MessageBox: Account unlinked.");
            Assert.DoesNotContain("douban", u.Connected);
            Assert.Contains("ToggleSwitch douban IsChecked=False", phone.Show());
        }

        [Fact]
        public void Feedback_is_capped_sent_and_closes_and_the_star_and_about_pages_show_their_content()
        {
            // The default login is the account with id "1", the id the feedback is checked against
            // below.
            var phone = PhoneSession.LoggedIn();
            phone.WaitFor("Navigated: " + Home);
            phone.Run("menu 5");
            phone.WaitFor("Navigated: /Settings/FeedbackPage.xaml");
            var box = (TextBox)phone.Host.Find("textBox1");
            // The box starts filled with the phone's OS information.
            Assert.StartsWith("[OS:", box.Text);
            phone.Run("type textBox1 " + new string('x', 700));
            // Typing 700 characters leaves 600, the box's length cap.
            Assert.Equal(600, box.Text.Length);
            // A unique text, so the server's feedback list can be searched for exactly this entry.
            string text = "Nice app " + Guid.NewGuid().ToString("N");
            phone.Run("type textBox1 " + text, "appbar 0");
            // Sending returns to the home page, which makes two home navigations in this session.
            Assert.True(phone.Host.WaitFor(() => phone.Lines().Count(l => l == "Navigated: " + Home) == 2));
            Assert.Contains(PhoneSession.Server.State.Feedbacks, f => f.UserId == "1" && f.Text == text);

            phone.Run("menu 4");
            // Menu entry 4 opens an external browser address carrying the user id 1 rather than an
            // app page.
            Assert.Equal("Browser: http://m.pinapp.example/enstar.php?id=1", phone.WaitFor("Browser: "));
            phone.Run("back", "menu 7");
            phone.WaitFor("Navigated: /Settings/AboutBelrenorPage.xaml");
            var screen = phone.Show();
            Assert.Contains("Image image1 Picture=", screen);
            Assert.Contains("TextBlock textBlock1 Text=\"Belrenor is a photo sharing app.\"", screen);
            Assert.Contains("TextBlock textBlock6 Text=\"Belrenor for Windows Phone\"", screen);
        }

        [Fact]
        public void A_chosen_picture_is_uploaded_and_becomes_the_users_picture()
        {
            var u = NewUser();
            // Kept to prove the upload replaced the picture.
            string before = u.HeadPicture;
            var phone = Settings(u, 1);
            phone.Run("tap btnChange");
            phone.WaitFor("Navigated: /Settings/UploadHeadImagePage.xaml");
            // The upload button is used only after the chosen picture is on screen.
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("Image image1 Picture=")));
            phone.Run("tap button1");
            phone.WaitFor("MessageBox: Photo uploaded.");
            // StartsWith, because the return to the settings page may carry a query; two
            // navigations mean the first visit plus the return.
            Assert.True(phone.Host.WaitFor(() => phone.Lines().Count(l => l.StartsWith("Navigated: /Settings/SettingPage.xaml")) == 2));
            Assert.NotEqual(before, u.HeadPicture);

            PhoneSession.LoggedIn(u.Email, "pass123").WaitFor("Navigated: " + Home);
            // A fresh login writes its data to isolated storage, whose thumbnail must be the newly
            // uploaded picture.
            Assert.Equal(u.HeadPicture, IsolatedStorageHelper.GetObject<LoginJosn>("LoginInfo").data.THUMBNAIL_URL);
        }
    }
}
