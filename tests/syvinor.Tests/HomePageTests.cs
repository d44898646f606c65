using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelrenorServer;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace syvinor.Tests
{
    public class HomePageTests
    {
        const string Home = "Navigated: /HomePage/HomePage.xaml";

        /// <summary>A new user on the server, with as many places as asked (the newest last), optionally following someone.</summary>
        static User NewUser(int places = 0, string follows = null, string audio = "")
        {
            var state = PhoneSession.Server.State;
            // The server answers from other threads, so changes to its state are made under this
            // lock.
            lock (state)
            {
                var u = state.AddUser(new User { Password = "pw1234" });
                // The id keeps every test user's email and name unique.
                u.UserName = u.Email = "home" + u.Id + "@example.org";
                u.DisplayName = "Home" + u.Id;
                for (int i = 0; i < places; i++)
                    state.AddPlace(new Place { UserId = u.Id, Title = u.DisplayName + " place " + i, Picture = ServerState.PictureUrl("place_1.jpg"),
                                               Audio = audio, AudioLength = audio == "" ? 0 : 2, Created = DateTime.Now.AddMinutes(i - places) });
                if (follows != null) state.Follows.Add((u.Id, follows));
                return u;
            }
        }

        static PhoneSession LogIn(User u)
        {
            var phone = PhoneSession.LoggedIn(u.Email, u.Password);
            phone.WaitFor(Home);
            return phone;
        }

        static int Exit(PhoneSession phone)
        {
            // The Exit item is found by its text because the menu changes when "Pin to Start" is
            // taken off; -1 if absent.
            return phone.Host.Page.ApplicationBar.MenuItems.Cast<Microsoft.Phone.Shell.IApplicationBarMenuItem>().ToList().FindIndex(m => m.Text == "Exit");
        }

        static ItemsControl Feed(PhoneSession phone) { return (ItemsControl)phone.Host.Find("fellowEventstlist"); }

        [Fact]
        public void The_feed_shows_followed_places_newest_first_loads_more_at_the_end_and_tells_when_empty()
        {
            var author = NewUser(places: 22);
            var phone = LogIn(NewUser(follows: author.Id));
            // The feed loads ten places at first, BtnMore on the tenth loads ten more, and the
            // flick loads the last two of 22.
            Assert.True(phone.Host.WaitFor(() => Feed(phone).RealizedContainers.Count == 10));
            // The first of the author's lines must be place 21, the newest.
            Assert.Contains("place 21", phone.Show().Split('\n').First(l => l.Contains(author.DisplayName + " place")));
            phone.Run("tap fellowEventstlist 9 BtnMore");
            Assert.True(phone.Host.WaitFor(() => Feed(phone).RealizedContainers.Count == 20));
            phone.Run("scroll fellowEventstlist");        // a flick to the end
            Assert.True(phone.Host.WaitFor(() => Feed(phone).RealizedContainers.Count == 22));

            phone = LogIn(NewUser());
            Assert.True(phone.Host.WaitFor(() => phone.Host.Find("noEventLists").Visibility == Visibility.Visible));
        }

        [Fact]
        public void Praise_report_delete_save_and_play_from_the_feed()
        {
            var other = NewUser(places: 1, audio: ServerState.PictureUrl("place_3.wav"));
            var me = NewUser(places: 1, follows: other.Id);
            var state = PhoneSession.Server.State;
            var theirs = state.Places.Values.Single(p => p.UserId == other.Id);
            var mine = state.Places.Values.Single(p => p.UserId == me.Id);
            // Mine is made an hour old so theirs sorts first at index 0.
            mine.Created = DateTime.Now.AddHours(-1);
            // A media folder for this user only, so the saved photo is found among this run's
            // files.
            Environment.SetEnvironmentVariable("PHONE_MEDIA_DIR", Path.Combine(Path.GetTempPath(), "syvinor-test-media-" + me.Id));
            var phone = LogIn(me);
            Assert.True(phone.Host.WaitFor(() => Feed(phone).RealizedContainers.Count == 2));

            phone.Run("tap fellowEventstlist 0 PraiseBtn");          // theirs is newer
            Assert.True(phone.Host.WaitFor(() => theirs.Praises.Contains(me.Id)));
            // A second tap takes the praise back.
            phone.Run("tap fellowEventstlist 0 PraiseBtn");
            Assert.True(phone.Host.WaitFor(() => !theirs.Praises.Contains(me.Id)));

            phone.Run("tap fellowEventstlist 0 playbtn");
            Assert.True(phone.Host.WaitFor(() => theirs.PlayCount >= 1));
            Assert.Equal(MediaState.Playing, MediaPlayer.State);

            phone.Run("tap fellowEventstlist 0 MoreBtn", "tap savePhoto");
            phone.WaitFor("MessageBox: Photo saved.");
            Assert.NotEmpty(Directory.GetFiles(Environment.GetEnvironmentVariable("PHONE_MEDIA_DIR")));
            phone.Run("tap fellowEventstlist 0 MoreBtn", "tap report");
            phone.WaitFor("MessageBox: Photo reported.");
            Assert.Contains(state.Reports, r => r.UserId == me.Id && r.PlaceId == theirs.Id);

            phone.Run("tap fellowEventstlist 1 MoreBtn", "tap delete");
            phone.WaitFor("MessageBox: Photo deleted.");
            Assert.False(state.Places.ContainsKey(mine.Id));
            Environment.SetEnvironmentVariable("PHONE_MEDIA_DIR", null);
        }

        [Fact]
        public void A_feed_item_leads_to_its_comment_forward_author_and_photo_pages()
        {
            var other = NewUser(places: 1);
            var phone = LogIn(NewUser(follows: other.Id));
            Assert.True(phone.Host.WaitFor(() => Feed(phone).RealizedContainers.Count == 1));
            string place = PhoneSession.Server.State.Places.Values.Single(p => p.UserId == other.Id).Id;
            foreach (var (button, page) in new[] { ("CommentBtn", "/Message/ReplyComment.xaml?id=" + place), ("ForwardBtn", "/Message/ForwardPage.xaml?id=" + place),
                                                  ("HeadImageBtn", "/Person/OtherPersonPage.xaml?id=" + other.Id), ("AllComments", "/PlaceDetail/PlaceDetailDefault.xaml?id=" + place) })
            {
                phone.Run("tap fellowEventstlist 0 " + button);
                phone.WaitFor("Navigated: " + page);
                phone.Run("back");
                phone.WaitFor(Home);
            }
        }

        [Fact]
        public void My_page_shows_my_detail_and_changes_the_head_picture()
        {
            var me = NewUser(places: 2);
            var phone = LogIn(me);
            Assert.True(phone.Host.WaitFor(() => Feed(phone).RealizedContainers.Count == 2));
            phone.Run("select HomePanorama 2");
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("TextBlock PersonName Text=\"" + me.DisplayName + "\"")));
            string before = me.HeadPicture;
            phone.Run("tap PersonBtn");
            phone.WaitFor("MessageBox: Profile photo updated.");
            Assert.NotEqual(before, me.HeadPicture);
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("Image PersonHead Picture=")));
        }

        [Fact]
        public void The_minute_poll_and_a_push_show_the_unread_messages_in_the_title()
        {
            var me = NewUser();
            var phone = LogIn(me);
            Assert.True(phone.Host.WaitFor(() => phone.Host.Find("noEventLists").Visibility == Visibility.Visible));
            phone.Run("wait 1");   // the feed's answer may have just sent a poll, whose timer starts on the next round
            phone.Answered();   // no request under way, whose 30 s timeout the minute would end
            lock (PhoneSession.Server.State)
                PhoneSession.Server.State.Messages.Add(new BelrenorServer.Message { Id = "poll" + me.Id, FromId = "2", ToId = me.Id, Body = "hello" });
            // Runs the dispatcher's timers a minute ahead, which fires the minute poll.
            System.Windows.Deployment.Current.Dispatcher.Elapse(TimeSpan.FromSeconds(60));
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("TextBlock MessageNum Text=\"1\"")));

            // The push sets the counts directly: message_0 to MessageNum, message_1 to RemindNum.
            phone.Run("push <BelrenorUpdate><message_0>3</message_0><message_1>5</message_1></BelrenorUpdate>");
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("TextBlock MessageNum Text=\"3\"") && phone.Show().Contains("TextBlock RemindNum Text=\"5\"")));
        }

        [Fact]
        public void The_app_bar_and_menu_lead_to_their_pages_and_log_out_clears_the_saved_log_in_and_the_push_token()
        {
            var me = NewUser();
            var phone = LogIn(me);
            phone.Run("appbar 1");
            phone.WaitFor("Navigated: /Camera/CameraDefault.xaml?id=1");
            Assert.True(phone.Host.WaitFor(() => !((System.Windows.Controls.Primitives.Popup)phone.Host.Find("ProgressPopupCamera")).IsOpen));   // back is refused while the camera opens
            phone.Run("back");
            phone.Run("menu 0");
            phone.WaitFor("Tile: /Camera/CameraDefault.xaml?id=0");
            phone.Run("menu 1");
            phone.WaitFor("Navigated: /HomePage/SearchPage.xaml");
            phone.Run("back");
            phone.Run("menu " + Exit(phone));
            phone.WaitFor("Navigated: /MainPage.xaml?index=");
            Assert.Null(IsolatedStorageHelper.GetObject<LoginJosn>("LoginInfo"));
            phone.Run("tap tudingbigbtn", "type txtUserName " + me.Email, "type txtPassword " + me.Password, "appbar 0");   // the first log-in opened the push channel
            Assert.True(phone.Host.WaitFor(() => me.PushToken != null && phone.Host.Page is HomePage.Homepage));
            Assert.StartsWith("http://localhost/push/", me.PushToken);
            phone.Run("menu " + Exit(phone));   // the tile pinned before takes "Pin to Start" off the menu
            Assert.True(phone.Host.WaitFor(() => me.PushToken == null));
        }

        [Fact]
        public void The_back_key_leaves_a_deep_linked_place_closes_an_open_popup_then_asks_before_quitting()
        {
            var other = NewUser(places: 1);
            var phone = LogIn(NewUser(follows: other.Id));
            string place = PhoneSession.Server.State.Places.Values.Single(p => p.UserId == other.Id).Id;
            Assert.True(phone.Host.WaitFor(() => Feed(phone).RealizedContainers.Count == 1));   // the feed is kept for the next home page, whose own request the place's page ends
            phone.Run("go /HomePage/HomePage.xaml?jump=place/detail/" + place);
            phone.WaitFor("Navigated: /PlaceDetail/PlaceDetailDefault.xaml?id=" + place);
            phone.Run("back", "wait 1");
            Assert.IsType<HomePage.Homepage>(phone.Host.Page);
            // Back from the place must not open the place page a second time.
            Assert.Single(phone.Lines(), l => l.StartsWith("Navigated: /PlaceDetail/"));
            Assert.True(phone.Host.WaitFor(() => Feed(phone).RealizedContainers.Count == 1));
            phone.Run("tap fellowEventstlist 0 MoreBtn");
            Assert.True(((System.Windows.Controls.Primitives.Popup)phone.Host.Find("ProgressPopupOther")).IsOpen);
            phone.Run("back");
            Assert.False(((System.Windows.Controls.Primitives.Popup)phone.Host.Find("ProgressPopupOther")).IsOpen);
            // Cancelling the exit prompt must keep the app open.
            phone.Run("answer cancel", "back");
            phone.WaitFor("MessageBox: Exit | Do you want to exit Belrenor?");
            Assert.False(phone.Host.Closed);
            phone.Run("back");
            phone.WaitFor("Closed");
        }
    }
}
