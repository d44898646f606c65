/*
 * Tests another person's page and the lists around it. These cover the profile, the photo
 * calendar, follows, fans and visitors, following and unfollowing from each list, and the app
 * bar's wave, shake, message and block. They also cover paged place lists, badges, and taps that
 * open photo and person pages. Helpers create users with unique names and backdated photos, write
 * follows and blocks into the shared server state under its lock, and log in as the demo user (id
 * "1") unless told otherwise. Named searches the whole visual tree, while Row, Items and Shown
 * work on the realized rows of a list, so each check first waits until the page has loaded what it
 * asserts on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelrenorServer;
using PhoneHost;
using Xunit;

namespace syvinor.Tests
{
    public class PersonTests
    {
        const string Person = "/Person/OtherPersonPage.xaml";
        static ServerState State => PhoneSession.Server.State;

        /// <summary>A new user with a unique name and <paramref name="places"/> photos, one a day back from 2013-01-01.</summary>
        static User NewUser(string name, int places = 0)
        {
            lock (State)
            {
                // Six hex characters of a Guid keep names and e-mails unique across tests that
                // share the server.
                name += Guid.NewGuid().ToString("N").Substring(0, 6);
                var u = State.AddUser(new User { Email = name + "@person.example", UserName = name + "@person.example", DisplayName = name, Password = "pw1234", Gender = "FEMALE" });
                for (int i = 0; i < places; i++)
                    State.AddPlace(new Place { UserId = u.Id, Title = "day " + i, Picture = ServerState.PictureUrl("place_1.jpg"), Created = new DateTime(2013, 1, 1).AddDays(-i) });
                return u;
            }
        }

        /// <summary>
        /// Follows are (follower, followed) pairs, which is the shape the later Contains checks
        /// use.
        /// </summary>
        static void Follow(User follower, User followed) { lock (State) State.Follows.Add((follower.Id, followed.Id)); }

        static PhoneSession LoggedIn(string email = "demo@belrenor.example", string password = "demo123")
        {
            var phone = PhoneSession.LoggedIn(email, password);
            phone.WaitFor("Navigated: /HomePage/HomePage.xaml");
            return phone.Run("wait 1");       // the home page's requests answered: a new request aborts the one under way
        }

        static void Open(PhoneSession phone, string uri, Func<bool> shown)
        {
            phone.Run("go " + uri);
            phone.WaitFor("Navigated: " + uri);
            // On failure, both the line log and the screen are dumped.
            Assert.True(phone.Host.WaitFor(shown), string.Join("\n", phone.Lines()) + "\n" + phone.Show());
        }

        /// <summary>An element of the page by x:Name, inside its user controls too.</summary>
        static FrameworkElement Named(PhoneSession phone, string name) =>
            Host.Descendants(phone.Host.Page).OfType<FrameworkElement>().First(e => e.Name == name);
        static string Text(PhoneSession phone, string name) => ((TextBlock)Named(phone, name)).Text;
        /// <summary>
        /// Row joins, with spaces, the texts of every TextBlock in realized row i, in tree order.
        /// </summary>
        static string Row(PhoneSession phone, string list, int i) =>
            string.Join(" ", Host.Descendants(((ItemsControl)phone.Host.Find(list)).RealizedContainers[i]).OfType<TextBlock>().Select(t => t.Text));
        static int Items(PhoneSession phone, string list) => ((ItemsControl)phone.Host.Find(list)).RealizedContainers.Count;
        static Visibility Shown(PhoneSession phone, string list, int i, string name) => phone.Host.FindInList(list, i, name).Visibility;
        /// <summary>
        /// Days counts the TimeStackPanelControl elements in wrapPanel, one per day of photos
        /// shown.
        /// </summary>
        static int Days(PhoneSession phone) => Host.Descendants(phone.Host.Find("wrapPanel")).OfType<Controls.TimeStackPanelControl>().Count();

        [Fact]
        public void A_persons_page_by_name_shows_the_profile_and_each_pivot_and_an_unknown_person_goes_back()
        {
            // There is one photo more than the calendar shows at first, each on its own day, so
            // More has exactly one day left to load.
            var pia = NewUser("Pia", places: Commands.CalendarDays + 1);
            Follow(pia, NewUser("Idol"));
            Follow(NewUser("Fan"), pia);
            var phone = LoggedIn();
            // The page is opened by display name, and the profile counts as loaded once PersonName
            // has text.
            Open(phone, Person + "?username=" + pia.DisplayName, () => Text(phone, "PersonName") != "");
            Assert.Equal(pia.DisplayName, Text(phone, "TitleName"));
            // Gender FEMALE is shown as Female with a trailing space.
            Assert.Equal("Female ", Text(phone, "PersonSex"));
            Assert.Equal("Follow", ((Button)Named(phone, "PersonBtn")).Content);
            // The first TextBlock in FansBtn holds the fan count, and one fan was added.
            Assert.Equal("1", Host.Descendants(phone.Host.Find("FansBtn")).OfType<TextBlock>().First().Text);
            // Opening the page records the demo user as a visitor.
            Assert.Equal("1", pia.Visitors.Single().UserId);

            phone.Run("select OtherPersonPanorama 1");
            Assert.True(phone.Host.WaitFor(() => Days(phone) == Commands.CalendarDays));
            phone.Run("tap BtnPictureMore");
            Assert.True(phone.Host.WaitFor(() => Days(phone) == Commands.CalendarDays + 1));
            // With nothing left to load, the More button is hidden.
            Assert.Equal(Visibility.Collapsed, phone.Host.Find("BtnPictureMore").Visibility);

            // Pivots 2, 3 and 4 list follows, fans and visitors, each with one row that starts
            // with the expected name; the visitor is the demo user.
            foreach (var (pivot, list, name) in new[] { (2, "FellowList", "Idol"), (3, "FansList", "Fan"), (4, "VisitorList", "Demo") })
            {
                phone.Run("select OtherPersonPanorama " + pivot);
                Assert.True(phone.Host.WaitFor(() => Items(phone, list) == 1));
                Assert.StartsWith(name, Row(phone, list, 0));
            }

            // An unknown id shows a message and goes back to the previous person page, the one
            // opened by name.
            phone.Run("go " + Person + "?id=999999");
            phone.WaitFor("MessageBox: This user does not exist.");
            Assert.True(phone.Host.WaitFor(() => phone.Host.Frame.CurrentSource.OriginalString.Contains(pia.DisplayName)));

            Open(phone, Person + "?id=2", () => Text(phone, "PersonName") == "Lina");      // data.json makes Lina an organization
            // starImage_blue is the mark shown for an organization.
            Assert.Equal(Visibility.Visible, Named(phone, "starImage_blue").Visibility);
        }

        [Fact]
        public void The_profiles_button_follows_and_unfollows_and_on_ones_own_page_edits_the_profile()
        {
            var kim = NewUser("Kim");
            var phone = LoggedIn();
            Open(phone, Person + "?id=" + kim.Id, () => Text(phone, "PersonName") != "");
            phone.Run("tap PersonBtn");
            // The button turns to Unfollow once the server holds the follow pair from the demo
            // user.
            Assert.True(phone.Host.WaitFor(() => (string)((Button)Named(phone, "PersonBtn")).Content == "Unfollow"));
            Assert.Contains(("1", kim.Id), State.Follows);
            phone.Run("tap PersonBtn");
            Assert.True(phone.Host.WaitFor(() => !State.Follows.Contains(("1", kim.Id))));

            Open(phone, Person + "?id=1", () => Text(phone, "PersonName") != "");
            // On one's own page, the same button opens the settings instead.
            phone.Run("tap PersonBtn");
            phone.WaitFor("Navigated: /Settings/SettingPage.xaml");
        }

        [Fact]
        public void Following_and_unfollowing_from_the_lists_flips_the_row_and_refresh_and_more_page_the_lists()
        {
            var fay = NewUser("Fay");
            // Eleven followed users are one more than the first page of 10.
            var idols = Enumerable.Range(0, 11).Select(i => NewUser("Idol")).ToList();
            idols.ForEach(i => Follow(fay, i));
            Follow(NewUser("Fan"), fay);
            var phone = LoggedIn(fay.Email, "pw1234");

            Open(phone, "/Person/FollowListPage.xaml?id=" + fay.Id, () => Items(phone, "Followlist") == 10);
            // Pulling the more panel loads the eleventh.
            phone.Run("pull AddMorePanel_RefreshRequested");
            Assert.True(phone.Host.WaitFor(() => Items(phone, "Followlist") == 11));
            // Row 0 is the latest follow, idols[10]; Fellow2_Click unfollows, and the row flips to
            // show Fellow1_Click.
            phone.Run("tap Followlist 0 Fellow2_Click");
            phone.WaitFor("MessageBox: Unfollowed.");
            Assert.Equal(Visibility.Visible, Shown(phone, "Followlist", 0, "Fellow1_Click"));
            Assert.DoesNotContain((fay.Id, idols[10].Id), State.Follows);
            phone.Run("pull refreshPanel");
            // A refresh reloads from the server, where 10 follows remain.
            Assert.True(phone.Host.WaitFor(() => Items(phone, "Followlist") == 10));

            Open(phone, "/Person/FansPage.xaml?id=" + fay.Id, () => Items(phone, "Fanslist") == 1);
            phone.Run("tap Fanslist 0 Fellow1_Click");
            phone.WaitFor("MessageBox: Followed.");
            Assert.Equal(Visibility.Visible, Shown(phone, "Fanslist", 0, "Fellow2_Click"));
            // Following back the only fan takes the count from 10 to 11.
            Assert.Equal(11, State.Follows.Count(f => f.Follower == fay.Id));

            Open(phone, Person + "?id=" + fay.Id, () => Text(phone, "PersonName") != "");
            phone.Run("select OtherPersonPanorama 3");
            Assert.True(phone.Host.WaitFor(() => Items(phone, "FansList") == 1));
            phone.Run("tap FansList 0 Fans2_Click");
            // Unfollowing the fan from the person page's FansList brings the count back to 10.
            Assert.True(phone.Host.WaitFor(() => Shown(phone, "FansList", 0, "Fans1_Click") == Visibility.Visible));
            // The wait lets the pivot's load finish before the scroll asks for the list.
            phone.Run("select OtherPersonPanorama 2", "wait 1", "scroll FellowList");
            Assert.True(phone.Host.WaitFor(() => Items(phone, "FellowList") == 10));
            phone.Run("tap FellowList 9 Fellow2_Click");
            Assert.True(phone.Host.WaitFor(() => Shown(phone, "FellowList", 9, "Fellow1_Click") == Visibility.Visible));
            // Unfollowing row 9 leaves 10 - 1 = 9 follows.
            Assert.Equal(9, State.Follows.Count(f => f.Follower == fay.Id));
        }

        [Fact]
        public void The_app_bar_waves_shakes_an_inactive_person_writes_and_blocks()
        {
            var wes = NewUser("Wes", places: 1);
            var zed = NewUser("Zed");
            var phone = LoggedIn();
            Open(phone, Person + "?id=" + wes.Id, () => Text(phone, "PersonName") != "");
            phone.Run("appbar 1");
            // Waving records a wave from the demo user to this one on the server.
            phone.WaitFor("MessageBox: You waved at " + wes.DisplayName + "!");
            Assert.Contains(State.Waves, w => w.From == "1" && w.To == wes.Id);

            // App bar button 3 blocks; it then reads Unblock, and waving at a blocked user only
            // shows a message.
            phone.Run("appbar 3");
            phone.WaitFor("MessageBox: User blocked.");
            Assert.Contains("AppBar [3] Unblock", phone.Show());
            phone.Run("appbar 1");
            phone.WaitFor("MessageBox: You have blocked this user");
            phone.Run("appbar 3");
            phone.WaitFor("MessageBox: User unblocked.");
            Assert.DoesNotContain(("1", wes.Id), State.Blocks);
            phone.Run("appbar 2");
            // Once the user is unblocked, button 2 opens a private message to them.
            phone.WaitFor("Navigated: /Message/ReplyMessage.xaml?id=" + wes.Id);

            Open(phone, Person + "?id=" + zed.Id, () => Text(phone, "PersonName") != "");
            // The user created without photos is shown as inactive: jiangshiImage appears and
            // button 1 reads Inactive until shaken.
            Assert.Equal(Visibility.Visible, phone.Host.Find("jiangshiImage").Visibility);
            Assert.Contains("AppBar [1] Inactive", phone.Show());
            phone.Run("appbar 1");
            phone.WaitFor("MessageBox: You shook " + zed.DisplayName);
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("AppBar [1] Wave")));
            Assert.Contains(("1", zed.Id), State.ZombieShakes);
        }

        [Fact]
        public void Someone_who_blocked_you_cannot_be_waved_at_or_written_to()
        {
            var bea = NewUser("Bea", places: 1);
            // The block runs from the other user to the demo user, the reverse of the pair in the
            // previous test.
            lock (State) State.Blocks.Add((bea.Id, "1"));
            var phone = LoggedIn();
            Open(phone, Person + "?id=" + bea.Id, () => Text(phone, "PersonName") != "");
            var bar = phone.Show();
            // Both buttons are shown, but disabled.
            Assert.Contains("AppBar [1] Wave (disabled)", bar);
            Assert.Contains("AppBar [2] Message (disabled)", bar);
        }

        [Fact]
        public void A_users_places_come_twenty_a_page_back_and_forth_and_one_opens()
        {
            var pat = NewUser("Pat", places: 45);
            var phone = LoggedIn();
            Open(phone, "/Person/PlaceListPage.xaml?id=" + pat.Id, () => Items(phone, "placelist") == 20);
            // 45 photos at 20 a page give pages of 20, 20 and 5; next, previous, next and next
            // again reach the third page.
            phone.Run("appbar 1").Answered().Run("appbar 0", "appbar 1", "wait 1", "appbar 1");     // the second page again, as it was loaded
            Assert.True(phone.Host.WaitFor(() => Items(phone, "placelist") == 5));
            phone.Run("appbar 1");
            // Going past the last page only shows a message.
            phone.WaitFor("MessageBox: This is the last page.");
            phone.Run("appbar 0");
            Assert.Equal(20, Items(phone, "placelist"));
            phone.Run("select placelist 3");
            // Row 3 of the second page is the place at index 20 + 3 = 23 in PlacesOf's order.
            phone.WaitFor("Navigated: /PlaceDetail/PlaceDetailDefault.xaml?id=" + State.PlacesOf(pat)[23].Id);
            phone.Run("back", "wait 1", "appbar 0", "appbar 0");
            // Back returns to page 2; the two previous steps go to page 1 and then try to go past
            // it.
            phone.WaitFor("MessageBox: This is the first page.");
        }

        [Fact]
        public void My_badges_show_the_levels_earned()
        {
            var bo = NewUser("Bo", places: 5);
            // User "2" likes the first photo once.
            lock (State) State.PlacesOf(bo)[0].Praises.Add("2");
            var phone = LoggedIn(bo.Email, "pw1234");
            phone.Run("select HomePanorama 2", "tap BageBtn");
            phone.WaitFor("Navigated: /Person/MybadgesPage.xaml");
            Assert.True(phone.Host.WaitFor(() => Items(phone, "Badgelist") == 2));
            // Five photos and one like must give two badge rows with these levels, dates and
            // counts.
            Assert.Equal("Photographer level 2 2013-01-01 00:00 15 more to reach level 3", Row(phone, "Badgelist", 0));
            Assert.StartsWith("Popular level 1 2013-01-01 00:00 9 more", Row(phone, "Badgelist", 1));
        }

        [Fact]
        public void Tapping_a_photo_or_an_avatar_opens_its_page()
        {
            var ann = NewUser("Ann", places: 1);
            var (idol, fan) = (NewUser("Idol"), NewUser("Fan"));
            Follow(ann, idol);
            Follow(fan, ann);
            var phone = LoggedIn();
            Open(phone, Person + "?id=" + ann.Id, () => Text(phone, "PersonName") != "");
            phone.Run("select OtherPersonPanorama 1");
            Assert.True(phone.Host.WaitFor(() => Days(phone) == 1));
            // Tapping the day's photo opens that place.
            phone.Run("tap WrapPanelSample_Tap");
            phone.WaitFor("Navigated: /PlaceDetail/PlaceDetailDefault.xaml?id=" + State.PlacesOf(ann)[0].Id);
            phone.Run("back", "wait 1");

            // For follows and for fans, each row's avatar button opens that user's page.
            foreach (var (pivot, list, avatar, who) in new[] { (2, "FellowList", "HeadImageBtn_Click", idol), (3, "FansList", "FansHeadImageBtn_Click", fan) })
            {
                phone.Run("select OtherPersonPanorama " + pivot);
                Assert.True(phone.Host.WaitFor(() => Items(phone, list) == 1), string.Join("\n", phone.Lines()));
                phone.Run("tap " + list + " 0 " + avatar);
                phone.WaitFor("Navigated: " + Person + "?id=" + who.Id);
                phone.Run("back", "wait 1");
            }
        }
    }
}
