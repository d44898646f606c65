/*
 * Tests the square pages (category walls and lists, the star station, hot and nearby users, and
 * the stars' square) through PhoneSession against the shared in-process server. Crowd adds a fixed
 * set of star users with backdated pet photos once per process. As a result, list pages of 20, or
 * 10 on the star station, have more to load, and every test logging in through LoggedIn sees the
 * same data. Until, Items, Stars and Shown read the phone's visual tree; Until fails with
 * everything the phone printed and showed. Tests that move the phone through PHONE_LOCATION reset
 * it to null in finally.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using BelrenorServer;
using Xunit;

namespace syvinor.Tests
{
    /// <summary>The square's categories, the star station, hot and nearby people and the stars' square.</summary>
    public class SquareTests
    {
        const string Near = "64.1000,-21.9000";   // where the crowd's photos were taken
        /// <summary>
        /// Guards the crowd flag; the server state is shared by all tests, so the crowd must be
        /// added just once.
        /// </summary>
        static readonly object crowdLock = new object();
        static bool crowd;

        static ServerState State { get { return PhoneSession.Server.State; } }

        /// <summary>25 star users near <see cref="Near"/>, each with five old pet photos: more than the app's pages hold.</summary>
        static void Crowd()
        {
            lock (crowdLock)
            {
                // The flag check and all the adding run inside crowdLock, so a second caller waits
                // until the data is in and then returns at once.
                if (crowd) return;
                crowd = true;
                lock (State)
                    for (int i = 0; i < 25; i++)
                    {
                        // User i sits at latitude 64.1 + i × 0.001, so Crowd 0 is at Near and
                        // Crowd 24 is 0.024 degrees north of it.
                        var u = State.AddUser(new User { Email = "crowd" + i + "@example.org", DisplayName = "Crowd " + i, Password = "crowd" });
                        // Five photos per user, reusing place "3"'s picture. Each is dated i × 5 +
                        // j minutes earlier than the last: Pet 0.0 is the newest of the crowd's
                        // photos and Pet 24.4, 124 minutes back, the oldest.
                        for (int j = 0; j < 5; j++)
                            State.AddPlace(new Place
                            {
                                UserId = u.Id, Title = "Pet " + i + "." + j, Tags = { "宠物" }, Picture = State.Places["3"].Picture,
                                Lat = (64.1 + i * 0.001).ToString(System.Globalization.CultureInfo.InvariantCulture), Lon = "-21.9",
                                Created = new DateTime(2011, 1, 1).AddMinutes(-(i * 5 + j)),
                            });
                        ((JsonArray)State.Reference["stars"]).Add(new JsonObject { ["user_id"] = u.Id, ["kind"] = "vip" });
                    }
            }
        }

        /// <summary>
        /// The demo account by default; Crowd runs first so every logged-in test sees the crowd.
        /// </summary>
        static PhoneSession LoggedIn(string email = "demo@belrenor.example", string password = "demo123")
        {
            Crowd();
            var phone = PhoneSession.LoggedIn(email, password);
            phone.WaitFor("Navigated: /HomePage/HomePage.xaml");
            phone.Run("wait 1");   // the home page's own requests: the app sends one at a time, a new one drops the last
            return phone;
        }

        static User NewUser(string name)
        {
            // A GUID part in the email keeps repeated names such as "Walker" apart, while the
            // display name stays as given.
            lock (State) return State.AddUser(new User { Email = name + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.org", DisplayName = name, Password = "pw1234" });
        }

        /// <summary>A tap that opens another page; back to this page after.</summary>
        static void Opens(PhoneSession phone, string tap, string uri)
        {
            phone.Run(tap);
            phone.WaitFor("Navigated: " + uri);
            phone.Run("back");
        }

        /// <summary>Pumps until the condition holds; fails with what the phone printed.</summary>
        static void Until(PhoneSession phone, Func<bool> condition, double seconds = 30)
        {
            // Waits up to 30 seconds by default, pumping the phone meanwhile.
            Assert.True(phone.Host.WaitFor(condition, seconds), string.Join("\n", phone.Lines()) + "\n" + phone.Show());
        }

        /// <summary>
        /// Counts the rows the list has actually built, not its source items.
        /// </summary>
        static int Items(PhoneSession phone, string list) { return ((ItemsControl)phone.Host.Find(list)).RealizedContainers.Count; }

        static hello.Misc.StarItem[] Stars(PhoneSession phone, string list)
        {
            // A list with no source yields an empty array.
            return (((ItemsControl)phone.Host.Find(list)).ItemsSource as System.Collections.IEnumerable ?? new object[0]).Cast<hello.Misc.StarItem>().ToArray();
        }

        static bool Shown(PhoneSession phone, string list, int index, string name)
        {
            // Looks up the named element inside row index of the list.
            return phone.Host.FindInList(list, index, name).Visibility == Visibility.Visible;
        }

        [Fact]
        public void A_square_category_from_the_home_page_shows_its_thumbnails_more_and_opens_one()
        {
            var phone = LoggedIn();
            // Panorama item 1 is the square; the pets caption shows once its categories have
            // loaded.
            phone.Run("select HomePanorama 1");
            Until(phone, () => phone.Show().Contains("TextBlock imageGroupText Text=\"Pets\""));
            phone.Run("tap chongwu");
            phone.WaitFor("Navigated: /Ground/SquareCategoryDetail.xaml?Type=tag&sub_type=pets&title=Pets&category_ext=0");
            var wall = (Panel)phone.Host.Find("wrapPanel");
            // All pet-tagged places on the server, which caps what a second page can add.
            int pets = State.Places.Values.Count(p => p.Tags.Contains("宠物"));
            Until(phone, () => wall.Children.Count == 20);
            phone.Run("tap BtnPictureMore");
            // A second page brings the wall to 40 unless there are fewer pets; the crowd alone has
            // 125.
            Until(phone, () => wall.Children.Count == Math.Min(40, pets));
            // The first app bar button reloads, leaving the first page of 20.
            phone.Run("appbar 0");
            Until(phone, () => wall.Children.Count == 20);
            // Place 3 heads the wall, ahead of the crowd's backdated photos.
            Assert.Equal("3", ((Image)wall.Children[0]).Tag);
            phone.Run("tap wrapPanel 0");
            phone.WaitFor("Navigated: /PlaceDetail/PlaceDetailDefault.xaml?id=3");

            // The nearby category needs a position, so a fresh login is made after setting it.
            Environment.SetEnvironmentVariable("PHONE_LOCATION", Near);
            try
            {
                phone = LoggedIn();
                phone.Run("go /Ground/SquareCategoryDetail.xaml?Type=nearbyplace&sub_type=nearby&title=Nearby&category_ext=1");
                Until(phone, () => ((Panel)phone.Host.Find("wrapPanel")).Children.Count == 20);
                Assert.Equal(Visibility.Visible, phone.Host.Find("spMap").Visibility);
                // The map image name carries the position at three decimals.
                Assert.Contains("map_64.100_-21.900.png", phone.Show());
            }
            finally { Environment.SetEnvironmentVariable("PHONE_LOCATION", null); }
        }

        [Fact]
        public void A_square_list_item_is_praised_played_reported_deleted_and_leads_to_its_pages()
        {
            var me = NewUser("Squarer");
            Place mine;
            // A place owned by this user, with audio, so playing and deleting it are both allowed.
            lock (State) mine = State.AddPlace(new Place { UserId = me.Id, Title = "Mine", Picture = State.Places["3"].Picture, Audio = State.Places["3"].Audio, AudioLength = 2 });
            var phone = LoggedIn(me.Email, me.Password);
            // The latest list puts the newest place, this one, in row 0.
            phone.Run("go /Ground/SquareCategory.xaml?Type=elite&sub_type=latest&title=Latest");
            Until(phone, () => phone.Show().Contains("TextBlock Text=\"Mine\""));

            phone.Run("tap lazyDetailList 0 PraiseBtn");
            // The like count changes on screen at once, before the server has recorded the praise.
            Assert.Contains("Button PraiseBtn Content=\"1 Like\"", phone.Show());
            Until(phone, () => { lock (State) return mine.Praises.Contains(me.Id); });
            phone.Run("tap lazyDetailList 0 playbtn");
            Until(phone, () => { lock (State) return mine.PlayCount == 1; });
            Until(phone, () => ((ItemsControl)phone.Host.Find("lazyDetailList")).ItemsSource.Cast<hello.Misc.EventListItem>().First().MainPicture != phone.Host.App.mainPicture);   // saved from the downloaded picture
            phone.Run("tap lazyDetailList 0 MoreBtn", "tap savePhoto1");
            phone.WaitFor("MessageBox: Photo saved.");
            // Delete is offered on the menu because the user owns the place; afterwards the server
            // no longer has it.
            phone.Run("tap lazyDetailList 0 MoreBtn", "tap delete");
            phone.WaitFor("MessageBox: Photo deleted.");
            Assert.False(State.Places.ContainsKey(mine.Id));
            Until(phone, () => !phone.Show().Contains("TextBlock Text=\"Mine\""));

            // After the delete, row 0 shows someone else's place; the remaining taps expect its id
            // and owner.
            var shown = ((ItemsControl)phone.Host.Find("lazyDetailList")).ItemsSource.Cast<hello.Misc.EventListItem>().First();
            var first = State.Places[shown.id];                // the place the list now shows first
            phone.Run("tap lazyDetailList 0 MoreBtn", "tap report");
            phone.WaitFor("MessageBox: Photo reported.");
            Assert.Contains(State.Reports, r => r.UserId == me.Id && r.PlaceId == first.Id);
            phone.Run("tap lazyDetailList 0 MoreBtn");
            // The menu opened by MoreBtn offers a message to the place's owner; Opens then goes
            // back to the list.
            Opens(phone, "tap sendmsg", "/Message/ReplyMessage.xaml?id=" + first.UserId);
            Opens(phone, "tap lazyDetailList 0 HeadImageBtn", "/Person/OtherPersonPage.xaml?id=" + first.UserId);
            Opens(phone, "tap lazyDetailList 0 CommentBtn", "/Message/ReplyComment.xaml?id=" + first.Id + "&reply_uid=0&old_comment=0");
            Opens(phone, "tap lazyDetailList 0 ForwardBtn", "/Message/ForwardPage.xaml?id=" + first.Id);
            Opens(phone, "tap lazyDetailList 0 AllComments", "/PlaceDetail/PlaceDetailDefault.xaml?id=" + first.Id + "&index=1");
        }

        [Fact]
        public void A_square_category_as_a_photo_wall_loads_more_and_earlier_ones_and_the_choice_is_kept()
        {
            var phone = LoggedIn();
            // The second app bar button switches the category from the list to the photo wall.
            phone.Run("go /Ground/SquareCategory.xaml?Type=tag&sub_type=pets&title=Pets", "appbar 1");
            var wall = (Panel)phone.Host.Find("wrapPanel");
            Until(phone, () => wall.Children.Count == 20);
            // Five more pages make 40, 60, 80, 100 and 120 photos.
            for (int page = 2; page <= 6; page++)
            {
                phone.Run("tap BtnPictureMore");
                Until(phone, () => wall.Children.Count == 20 * page);
            }
            phone.Run("appbar 1", "appbar 1");   // to the list and back: each photo once on the wall
            Assert.Equal(120, wall.Children.Count);
            phone.Run("tap BtnPictureMore");   // a seventh page: the first 20 leave the wall
            // The button for earlier photos appears once the first ones have left the wall.
            Until(phone, () => phone.Host.Find("BtnPictureUpMore").Visibility == Visibility.Visible);
            Assert.NotEqual("3", ((Image)wall.Children[0]).Tag);
            // Loading earlier photos restores the first page, led by place 3, and hides the button
            // again.
            phone.Run("tap BtnPictureUpMore");
            Assert.Equal("3", ((Image)wall.Children[0]).Tag);
            Assert.Equal(Visibility.Collapsed, phone.Host.Find("BtnPictureUpMore").Visibility);

            phone.Run("back");
            // A restart keeping isolated storage shows the wall straight away with the list
            // hidden, so the view choice was saved.
            var again = new PhoneSession(keepStore: true);
            again.WaitFor("Navigated: /HomePage/HomePage.xaml");
            again.Run("go /Ground/SquareCategory.xaml?Type=tag&sub_type=pets&title=Pets");
            Until(again, () => ((Panel)again.Host.Find("wrapPanel")).Children.Count == 20);
            Assert.Equal(Visibility.Collapsed, again.Host.Find("lazyDetailList").Visibility);
        }

        [Fact]
        public void The_star_station_and_hot_users_show_people_more_and_follow_one()
        {
            var me = NewUser("Fan");
            var phone = LoggedIn(me.Email, me.Password);
            phone.Run("go /Ground/StarStation.xaml?Type=star");
            // The star station shows 10 stars per page.
            Until(phone, () => Items(phone, "lazyStarStation") == 10);
            Assert.Contains("TextBlock Text=\"Demo\"", phone.Show());
            string sid;
            // Removing the user's session makes the server refuse the next request.
            lock (State) { sid = State.Sessions.First(s => s.Value == me.Id).Key; State.Sessions.Remove(sid); }
            phone.Run("tap lazyStarStation 0 btnAddAttention");     // refused: the follow can be tried again
            phone.WaitFor("MessageBox: Your session has expired, please log in again");
            // The same session id is restored, so the retry carries valid credentials.
            lock (State) State.Sessions[sid] = me.Id;
            phone.Run("tap lazyStarStation 0 btnAddAttention");
            // The follow button in row 0 hides once the follow succeeds.
            Until(phone, () => !Shown(phone, "lazyStarStation", 0, "btnAddAttention"));
            Assert.Contains((me.Id, "1"), State.Follows);
            // Taps in row 0 open the star's person page at tab 0, 1 or 3, or the place whose id is
            // in HotPlace1's Tag.
            Opens(phone, "tap lazyStarStation 0 HeadImage", "/Person/OtherPersonPage.xaml?id=1&index=0");
            Opens(phone, "tap lazyStarStation 0 txtPhotos", "/Person/OtherPersonPage.xaml?id=1&index=1");
            Opens(phone, "tap lazyStarStation 0 txtFans", "/Person/OtherPersonPage.xaml?id=1&index=3");
            Opens(phone, "tap lazyStarStation 0 HotPlace1", "/PlaceDetail/PlaceDetailDefault.xaml?id=" + phone.Host.FindInList("lazyStarStation", 0, "HotPlace1").Tag);
            int stars = ((JsonArray)State.Reference["stars"]).Count;
            // The more button in the last row loads the next 10; from row 19 it loads the rest of
            // the stars.
            phone.Run("tap lazyStarStation 9 ListBtnPictureMore");
            Until(phone, () => Items(phone, "lazyStarStation") == 20);
            phone.Run("tap lazyStarStation 19 ListBtnPictureMore");
            Until(phone, () => Items(phone, "lazyStarStation") == stars);      // the whole list: has_next "false"
            // A new follower of user 1 added directly on the server, so the refresh must show the
            // higher fan count.
            lock (State) State.Follows.Add((NewUser("Late").Id, "1"));
            phone.Run("appbar 0");
            // Refreshing resets to 10 rows, and row 0's fan count equals the server's number of
            // follows of user 1.
            Until(phone, () => Items(phone, "lazyStarStation") == 10 && ((TextBlock)phone.Host.FindInList("lazyStarStation", 0, "txtFans")).Text == State.Follows.Count(f => f.Followed == "1").ToString());

            phone.Run("go /Ground/StarStation.xaml?Type=hotuser");
            Until(phone, () => Items(phone, "lazyStarStation") == 10);
            Assert.True(Shown(phone, "lazyStarStation", 9, "ListBtnPictureMore"));
            phone.Run("tap lazyStarStation 9 ListBtnPictureMore");
            // The hot users' second page is capped by the number of users on the server.
            Until(phone, () => Items(phone, "lazyStarStation") == Math.Min(20, State.Users.Count));
            phone.Run("appbar 0");
            Until(phone, () => Items(phone, "lazyStarStation") == 10);

            phone = LoggedIn();
            phone.Run("go /Ground/StarStation.xaml?Type=star");
            Until(phone, () => Items(phone, "lazyStarStation") == 10);
            // For the demo account, the same follow tap on row 0 leads to the settings page
            // instead.
            phone.Run("tap lazyStarStation 0 btnAddAttention");
            phone.WaitFor("Navigated: /Settings/SettingPage.xaml");
        }

        [Fact]
        public void Nearby_users_are_paged_by_distance_and_open()
        {
            Environment.SetEnvironmentVariable("PHONE_LOCATION", Near);
            try
            {
                var phone = LoggedIn(NewUser("Walker").Email, "pw1234");
                phone.Run("go /Ground/NearByUser.xaml");
                // Nearest first: Crowd 0 at Near leads the first 20 rows.
                Until(phone, () => Items(phone, "lstPhotoWall") == 20);
                Assert.Contains("TextBlock Text=\"Crowd 0\"", phone.Show());
                // The next group holds the remaining 5 crowd users, ending with Crowd 24.
                phone.Run("appbar 2");
                Until(phone, () => Items(phone, "lstPhotoWall") == 5);
                Assert.Contains("TextBlock Text=\"Crowd 24\"", phone.Show());
                phone.Run("appbar 0");
                Until(phone, () => phone.Show().Contains("TextBlock Text=\"Crowd 0\""));
                // Row 1 is Crowd 1, whose person page opens at tab 0.
                phone.Run("appbar 1", "wait 1", "select lstPhotoWall 1");
                phone.WaitFor("Navigated: /Person/OtherPersonPage.xaml?id=" + State.FindByEmail("crowd1@example.org").Id + "&index=0");

                Environment.SetEnvironmentVariable("PHONE_LOCATION", "10.0000,10.0000");   // 41 hikers: three groups
                lock (State)
                    for (int i = 0; i < 41; i++)
                        State.AddPlace(new Place { UserId = NewUser("Hiker" + i).Id, Title = "Hill", Picture = State.Places["3"].Picture, Lat = (10 + i * 0.001).ToString(System.Globalization.CultureInfo.InvariantCulture), Lon = "10" });
                phone = LoggedIn(NewUser("Walker").Email, "pw1234");
                phone.Run("go /Ground/NearByUser.xaml");
                Until(phone, () => Items(phone, "lstPhotoWall") == 20);
                phone.Run("appbar 2");
                Until(phone, () => phone.Show().Contains("TextBlock Text=\"Hiker20\""));
                lock (State) phone.Run("appbar 2", "appbar 0");       // back to the second group while the third is on its way
                // The page must switch to the second group's rows; waiting for a new first item
                // and then checking for Hiker20 shows the third group's delayed answer did not
                // replace it.
                var list = (ItemsControl)phone.Host.Find("lstPhotoWall");
                var shown = list.ItemsSource.Cast<object>().First();
                Until(phone, () => list.ItemsSource.Cast<object>().First() != shown);
                Assert.Contains("TextBlock Text=\"Hiker20\"", phone.Show());
                phone.Run("appbar 2");
                // The third group is the single row for Hiker40.
                Until(phone, () => Items(phone, "lstPhotoWall") == 1 && phone.Show().Contains("TextBlock Text=\"Hiker40\""));
            }
            finally { Environment.SetEnvironmentVariable("PHONE_LOCATION", null); }
        }

        [Fact]
        public void The_stars_square_shows_newest_popular_and_live_stars_refreshes_pages_and_follows()
        {
            var me = NewUser("Admirer");
            // This user is made a star too, so they show in the live stars list.
            lock (State) ((JsonArray)State.Reference["stars"]).Add(new JsonObject { ["user_id"] = me.Id, ["kind"] = "vip" });
            var phone = LoggedIn(me.Email, me.Password);
            phone.Run("go /Settings/StarSquarePage.xaml");
            Until(phone, () => Items(phone, "Newestlist") == 20);
            // Pulling the lower panel adds a page, up to 40 or the number of stars if fewer.
            phone.Run("pull AddMorePanel_RefreshRequested");
            int stars = ((JsonArray)State.Reference["stars"]).Count;
            Until(phone, () => Items(phone, "Newestlist") == Math.Min(40, stars));
            // Pulling the refresh panel goes back to the first 20.
            phone.Run("pull refreshPanel");
            Until(phone, () => Items(phone, "Newestlist") == 20);
            // Fellow1 in row 0 follows that star; the server must then hold a follow by this user.
            phone.Run("tap Newestlist 0 Fellow1");
            phone.WaitFor("MessageBox: Followed.");
            Assert.Contains(State.Follows, f => f.Follower == me.Id);

            phone.Run("select StarPanorama 1");
            Until(phone, () => Items(phone, "Popularlist") == 20);
            // The top popular star's text, which should begin with that user's display name.
            var top = Stars(phone, "Popularlist").First().TextThree;
            phone.Run("select StarPanorama 2");
            // A live row whose text starts with "Admirer " shows this user among the active stars.
            Until(phone, () => Stars(phone, "Activestlist").Any(i => i.TextThree.StartsWith("Admirer ")));
            phone.Run("select StarPanorama 1", "select Popularlist 0");
            var open = phone.WaitFor("Navigated: /Person/OtherPersonPage.xaml?id=");
            // The id in the opened page's query names a user whose display name plus a space
            // begins the top row's text.
            Assert.StartsWith(State.Users[open.Substring(open.IndexOf("id=") + 3)].DisplayName + " ", top);
        }
    }
}
