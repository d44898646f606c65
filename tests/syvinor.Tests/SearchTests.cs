/*
 * Drives the search pages while seeding the shared server state directly: hot tags and tag search,
 * photo search paged by 24 with previous, next and refresh, people search loading 10 and then
 * more, and the newest places list. Seeded places all belong to one "Searcher" user, made on first
 * use, and search keys are made unique so data from other tests can't match. Each test logs Demo
 * in first and checks the printed screen, the server state and, where a request must not be sent,
 * the server's log.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using BelrenorServer;
using hello.Misc;
using Xunit;

namespace syvinor.Tests
{
    public class SearchTests
    {
        static ServerState State { get { return PhoneSession.Server.State; } }

        /// <summary>Demo logged in, on the home page once its first requests are answered.</summary>
        static PhoneSession LoggedIn()
        {
            // Logs in with the default demo account, then waits 2 seconds for the home page's
            // first requests.
            var phone = PhoneSession.LoggedIn();
            phone.WaitFor("Navigated: /HomePage/HomePage.xaml");
            return phone.Run("wait 2");
        }

        static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        /// <summary>Places of a new user that nobody follows, older than the seeded ones unless <paramref name="created"/> says.</summary>
        static Place AddPlace(string title, DateTime? created = null)
        {
            lock (State)
            {
                // Owners are reused by display name so every test's places share one user; the
                // unique email only matters when it is created.
                var owner = State.Users.Values.FirstOrDefault(u => u.DisplayName == "Searcher")
                    ?? State.AddUser(new User { DisplayName = "Searcher", Email = Unique("s") + "@example.org" });
                return State.AddPlace(new Place { UserId = owner.Id, Title = title, Picture = ServerState.PictureUrl("place_1.jpg"),
                                                  Created = created ?? new DateTime(2000, 1, 1) });
            }
        }

        static void WaitForScreen(PhoneSession phone, string text)
        {
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains(text)), "Not on screen: " + text + "\n" + phone.Show());
        }

        [Fact]
        public void The_search_page_shows_the_hot_tags_and_a_tag_searches_its_photos()
        {
            string tag = Unique("shell");
            // The new tag is on a single place, yet the test expects it to appear in the hot tags
            // list.
            lock (State) AddPlace("Shells").Tags.Add(tag);
            var phone = LoggedIn().Run("menu 1");
            phone.WaitFor("Navigated: /HomePage/SearchPage.xaml");
            var hot = (ItemsControl)phone.Host.Find("hotTagsList");
            Assert.True(phone.Host.WaitFor(() => hot.ItemsSource?.Cast<MessageItem>().Any(t => t.TextOne == tag) == true));

            // The first hot tag must be carried by the most places, counting a tag once per place;
            // that count is the result count, capped at the 24 a page shows.
            string first = hot.ItemsSource.Cast<MessageItem>().First().TextOne;        // a tag that most places carry
            int found = State.Places.Values.Count(p => p.Tags.Contains(first));
            Assert.Equal(State.Places.Values.SelectMany(p => p.Tags.Distinct()).GroupBy(t => t).Max(g => g.Count()), found);
            phone.Run("select hotTagsList 0");
            // Picking a hot tag opens the result page with an empty searchKey, and the tag shows
            // as the page title.
            phone.WaitFor("Navigated: /HomePage/SearchPlaceResultPage.xaml?searchKey=");
            WaitForScreen(phone, "ListBox polularlist SelectedIndex=-1 items=" + Math.Min(found, 24));
            Assert.Contains("TextBlock PageTitle Text=\"" + first + "\"", phone.Show());
        }

        [Fact]
        public void Searching_photos_pages_by_24_refreshes_and_opens_one()
        {
            string key = Unique("lake");
            // 30 places whose titles hold the key, each a minute older than the one before: page
            // one shows 24, page two the other 6.
            for (int i = 0; i < 30; i++) AddPlace(key + " " + i, new DateTime(2000, 1, 1).AddMinutes(-i));
            var phone = LoggedIn().Run("menu 1", "wait 1", "type searchImageBox " + key, "tap searchImageBox");
            phone.WaitFor("Navigated: /HomePage/SearchPlaceResultPage.xaml?searchKey=" + key);
            WaitForScreen(phone, "items=24");
            // Previous is off on the first page; app bar 2 moves on, app bar 0 goes back and app
            // bar 1 refreshes.
            Assert.Contains("AppBar [0] Previous (disabled)", phone.Show());

            phone.Run("appbar 2");
            WaitForScreen(phone, "ListBox polularlist SelectedIndex=-1 items=6");
            Assert.Contains("AppBar [2] Next (disabled)", phone.Show());
            phone.Run("appbar 0");
            Assert.Contains("items=24", phone.Show());
            Assert.DoesNotContain("Next (disabled)", phone.Show());

            // Dated a day after the others, the new place comes first after the refresh, so item 0
            // opens it.
            var newest = AddPlace("new " + key, new DateTime(2000, 1, 2));
            phone.Run("appbar 1").Answered().Run("select polularlist 0");     // the refresh is answered
            phone.WaitFor("Navigated: /PlaceDetail/PlaceDetailDefault.xaml?id=" + newest.Id);

            phone.Run("go /HomePage/SearchPlaceResultPage.xaml", "appbar 1");     // no key: the search is refused
            phone.WaitFor("MessageBox: Please enter what to search for");
            phone.Run("appbar 2", "wait 1");
            // Next with no key must not throw; any exception would print a line starting
            // "Unhandled:".
            Assert.DoesNotContain(phone.Lines(), l => l.StartsWith("Unhandled:"));
        }

        [Fact]
        public void Searching_people_lists_them_loads_more_refreshes_opens_one_and_a_miss_goes_back()
        {
            string key = Unique("Finder");
            User[] users;
            // Twelve users share the key, so the first page shows 10 and More adds the last 2.
            lock (State) users = Enumerable.Range(0, 12).Select(i => State.AddUser(new User { DisplayName = key + i })).ToArray();
            var phone = LoggedIn().Run("menu 1", "wait 1", "select SearchPagePrivot 1", "type searchPersonBox " + key, "tap searchPersonBox");
            phone.WaitFor("Navigated: /Person/FindPeopleInnerPage.xaml?searchKey=" + key);
            WaitForScreen(phone, "LazyListBox listUser SelectedIndex=-1 items=10");

            phone.Run("tap BtnMore_Click");
            WaitForScreen(phone, "listUser SelectedIndex=-1 items=12");
            var log = new StringWriter();
            PhoneSession.Server.Log = log;                  // all are shown: no next page to ask for
            phone.Run("tap BtnMore_Click", "wait 1");
            PhoneSession.Server.Log = null;
            // No people-search request name in the log means the third tap sent nothing.
            Assert.DoesNotContain("search_searchuser", log.ToString());

            // The refresh reloads the first page of 10, now showing the renamed user.
            lock (State) users[0].DisplayName = key + "renamed";
            phone.Run("appbar 0");
            WaitForScreen(phone, "TextBlock Text=\"" + key + "renamed\"");
            Assert.Contains("items=10", phone.Show());
            phone.Run("select listUser 0");
            phone.WaitFor("Navigated: /Person/OtherPersonPage.xaml?id=" + users[0].Id);
            phone.Run("back", "wait 1");

            // A key matching no one shows a message and returns to the search page, whose
            // navigation line then appears a second time.
            phone.Run("type searchBox " + Unique("nobody"), "tap searchBox");
            phone.WaitFor("MessageBox: No users found.");
            Assert.True(phone.Host.WaitFor(() => phone.Lines().Count(l => l == "Navigated: /HomePage/SearchPage.xaml") == 2));

            phone.Run("go /Person/FindPeopleInnerPage.xaml", "appbar 0");          // no key: the refresh is refused
            phone.WaitFor("MessageBox: Please enter what to search for");
            // The page's search box still works after the refused refresh.
            phone.Run("type searchBox " + key, "tap searchBox");
            WaitForScreen(phone, "listUser SelectedIndex=-1 items=10");
        }

        [Fact]
        public void The_newest_places_list_refreshes_and_opens_one()
        {
            var phone = LoggedIn().Run("go /HomePage/NewPlaceList.xaml");
            // The newest list shows at most 24 places.
            WaitForScreen(phone, "ListBox polularlist SelectedIndex=-1 items=" + Math.Min(24, State.Places.Count));

            // Dated a day ahead, the new place is the newest, so item 0 after the refresh is it.
            var newest = AddPlace(Unique("fresh"), DateTime.Now.AddDays(1));
            newest.Picture = null;                          // the reply gives it no thumbnail
            // Removed in finally because its future date would put it first in other tests' newest
            // lists.
            try
            {
                phone.Run("appbar 0").Answered().Run("select polularlist 0");     // the refresh is answered
                phone.WaitFor("Navigated: /PlaceDetail/PlaceDetailDefault.xaml?id=" + newest.Id);
            }
            finally { lock (State) State.Places.Remove(newest.Id); }
        }
    }
}
