/*
 * Drives the place detail page end to end. Each test logs a fresh user in through the third-party
 * form and seeds places, comments, audio or follows straight into the shared in-process server
 * state. It then taps and types through the session's commands and checks both the printed screen
 * and the state the app's requests changed. Every test in the run shares that server, and tests
 * run one at a time. So seeded names are made unique, writes to the state are taken under lock
 * (State), and a test that blanks a place's picture puts it back. Replies arrive asynchronously,
 * so checks poll the screen or the state rather than reading them once.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using BelrenorServer;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace syvinor.Tests
{
    public class PlaceDetailTests
    {
        /// <summary>
        /// The line printed on each navigation to the home page; LogIn163 waits for it, and the
        /// delete test counts it twice, once for the login and once after the deletion.
        /// </summary>
        const string Home = "Navigated: /HomePage/HomePage.xaml";
        /// <summary>
        /// Goes through PhoneSession.Server, so the first use starts the server and points the web
        /// proxy at it.
        /// </summary>
        static ServerState State => PhoneSession.Server.State;

        /// <summary>
        /// Eight hex digits of a new GUID keep entities apart between tests sharing one server
        /// state, e.g. Unique("pd") gives a name like "pd" plus eight characters.
        /// </summary>
        static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>Logs in through the 163 form (a new name makes a new user with their 163 account linked).</summary>
        static (PhoneSession Phone, User Me) LogIn163(string name = null)
        {
            // With no name a new user is made; passing an earlier user's UserName logs that user
            // in again on a new phone.
            name ??= Unique("pd");
            // A new session clears the isolated store, so no earlier login is remembered.
            var phone = new PhoneSession();
            // Taps the third-party login button, fills both fields and sends the form with the
            // first app bar button.
            phone.Run("tap wangyibigbtn", "type txtThirdUserName " + name, "type txtThirdPassword pw163", "appbar 0");
            phone.WaitFor(Home);
            // the feed's reply sends the next request: a request sent before that one is written would be cut off
            Assert.True(phone.Host.WaitFor(() => phone.Show() is var s && (s.Contains("StackPanel noEventLists\n") || !s.Contains("items=0"))));
            // Extra pumping lets that follow-up request go out and be answered before the test
            // navigates away.
            phone.Host.Pump(0.5);
            // The user is looked up afterwards in the server state by account kind and the name
            // typed.
            return (phone, State.FindThirdParty("163", name));
        }

        /// <summary>
        /// A user unrelated to the logged-in one, used as author of places that are not the
        /// tester's own.
        /// </summary>
        static User Someone() { lock (State) return State.AddUser(new User { DisplayName = Unique("Ola"), Password = "x" }); }

        static Place NewPlace(User owner, int comments = 0, User commenter = null)
        {
            lock (State)
            {
                // The tag, location and coordinates here are what the assertions and the map link
                // below expect; the picture is one of the server's seeded files.
                var p = new Place { UserId = owner.Id, Title = Unique("Pier "), Tags = { "海边" }, LocDesc = "青岛 栈桥", Lat = "36.06", Lon = "120.32",
                                    Picture = ServerState.PictureUrl("place_2.jpg") };
                // Texts run c1, c2 and on, so with comments = 65 they are c1 to c65, all by
                // commenter or, when none is given, by the owner.
                for (int i = 1; i <= comments; i++) p.Comments.Add(new Comment { UserId = (commenter ?? owner).Id, Text = "c" + i });
                return State.AddPlace(p);
            }
        }

        static void Open(PhoneSession phone, Place p)
        {
            // Navigates straight to the page and waits until its button panel is printed, which
            // marks the page as built; the screen is given as the failure message.
            phone.Run("go /PlaceDetail/PlaceDetailDefault.xaml?id=" + p.Id);
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains("StackPanel BtnPanelGroup\n")), phone.Show());
        }

        static void WaitShows(PhoneSession phone, string text) =>
            Assert.True(phone.Host.WaitFor(() => phone.Show().Contains(text)), "No \"" + text + "\" in:\n" + phone.Show());

        [Fact]
        public void A_place_shows_its_picture_author_details_and_first_30_comments_then_more_and_refresh()
        {
            var (phone, me) = LogIn163();
            var p = NewPlace(me, 65);
            Open(phone, p);
            WaitShows(phone, "Image MainPicture Picture=64x64");
            var screen = phone.Show();
            Assert.Contains("TextBlock PersonName Text=\"" + me.DisplayName + "\"", screen);
            Assert.Contains("TextBlock PictureName Text=\"" + p.Title + "\"", screen);
            Assert.Contains("TextBlock pictureTags Text=\"#海边 \"", screen);
            Assert.Contains("TextBlock PicturePlace Text=\"青岛 栈桥\"", screen);
            Assert.Contains("TextBlock Praise Text=\"0 Like\"", screen);

            // The second pivot item holds the comment list.
            phone.Run("select PlaceDetailPrivot 1");
            Assert.Contains("LazyListBox commentList SelectedIndex=-1 items=30", phone.Show());
            phone.Run("tap BtnMore");
            WaitShows(phone, "items=60");
            phone.Run("tap BtnMore");
            WaitShows(phone, "items=65");
            // The text after item [64], the last of 65, holds c1, so the oldest comment is listed
            // last.
            Assert.Contains("TextBlock Text=\"c1\"", phone.Show().Split("[64]")[1]);

            // A comment added on the server only shows after the app bar refresh, which reloads
            // the first 30 with it ahead of item [1].
            lock (State) p.Comments.Add(new Comment { UserId = me.Id, Text = "fresh one" });
            phone.Run("appbar 0");
            WaitShows(phone, "items=30");
            Assert.Contains("TextBlock Text=\"fresh one\"", phone.Show().Split("[1]")[0]);
        }

        [Fact]
        public void Praising_and_taking_it_back_and_playing_the_audio_counts_a_viewers_play_once()
        {
            var (phone, me) = LogIn163();
            var (p, q) = (NewPlace(Someone()), NewPlace(Someone()));
            // Each place gets its own copy of a seeded audio file under a unique name, with a
            // length of 2.
            lock (State) foreach (var x in new[] { p, q }) { x.Audio = State.AddPicture(Unique("tone") + ".wav", "audio/wav", State.Pictures["place_3.wav"].Bytes); x.AudioLength = 2; }
            (p.PlayCount, q.Picture) = (7, null);                 // q is a voice note with no picture
            Open(phone, p);

            // The like count changes on screen right away; the server's Praises set follows once
            // the request is answered.
            phone.Run("tap PraiseBtn");
            Assert.Contains("TextBlock Praise Text=\"1 Like\"", phone.Show());
            Assert.True(phone.Host.WaitFor(() => p.Praises.Contains(me.Id)));
            phone.Run("tap PraiseBtn");
            Assert.Contains("TextBlock Praise Text=\"0 Like\"", phone.Show());
            Assert.True(phone.Host.WaitFor(() => p.Praises.Count == 0));

            phone.Run("tap btnPlay");
            Assert.Contains("TextBlock playCount Text=\"8x\"", phone.Show());
            // Playback goes through the XNA MediaPlayer, whose current song's Uri must be the
            // place's audio address.
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Equal(p.Audio, MediaPlayer.Current.Uri.ToString());
            Assert.True(phone.Host.WaitFor(() => p.PlayCount == 8));

            Open(phone, q);                                       // another audio between: p's is played and sent anew
            phone.Run("tap btnPlay");
            Assert.True(phone.Host.WaitFor(() => q.PlayCount == 1));
            Open(phone, p);
            WaitShows(phone, "TextBlock playCount Text=\"8x\"");
            var log = new StringWriter();
            var server = PhoneSession.Server.Log = TextWriter.Synchronized(log);   // the server's lines, written from its threads
            phone.Run("tap btnPlay");
            // Waiting for the play request in the server's log shows it was sent, although the
            // count below stays 8.
            Assert.True(phone.Host.WaitFor(() => { lock (server) return log.ToString().Contains("v2_place_play"); }));
            // Detached again so later tests don't write into this log.
            PhoneSession.Server.Log = null;
            Assert.Equal(8, p.PlayCount);
            Assert.Contains("TextBlock playCount Text=\"8x\"", phone.Show());
            lock (State) q.Picture = p.Picture;                   // other tests' lists show it
        }

        [Fact]
        public void Commenting_and_replying_to_a_comment_while_an_empty_comment_sends_nothing()
        {
            var (phone, me) = LogIn163();
            var other = State.Users["1"];                         // Demo, a super star
            var p = NewPlace(me, 1, other);
            Open(phone, p);

            phone.Run("tap CommentBtn");
            // With no comment being answered, the reply page gets reply_uid=0 and old_comment=0.
            phone.WaitFor("Navigated: /Message/ReplyComment.xaml?id=" + p.Id + "&reply_uid=0&old_comment=0");
            phone.Run("appbar 0");
            phone.WaitFor("MessageBox: Comment cannot be empty.");
            phone.Run("type textBox1 Nice one", "appbar 0");
            phone.WaitFor("MessageBox: Comment posted.");
            Assert.Equal(new[] { "c1", "Nice one" }, p.Comments.Select(c => c.Text));
            Assert.Equal(me.Id, p.Comments[1].UserId);

            // Posting returns to the detail page, whose first app bar button reloads it before the
            // comment pivot is opened.
            Assert.True(phone.Host.WaitFor(() => phone.Host.Page is syvinor.PlaceDetail.PlaceDetailDefault));
            phone.Run("appbar 0", "select PlaceDetailPrivot 1");
            WaitShows(phone, "LazyListBox commentList SelectedIndex=-1 items=2");   // the pivot too shows items=2
            // Star marks per item: item 0, the tester's new comment, shows none, while item 1, c1
            // by user 1, shows the yellow one.
            var marks = ((System.Windows.Controls.ItemsControl)phone.Host.Find("commentList")).ItemsSource.Cast<hello.Misc.PlaceDetailCommentItem>()
                .Select(c => (c.Star_yellow, c.Star_blue, c.Star_red));
            Assert.Equal(new[] { (Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed), (Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed) }, marks);
            // The reply button on item 1 passes that comment's author as reply_uid and its text as
            // old_comment.
            phone.Run("tap commentList 1 btnReplyContacts");
            phone.WaitFor("Navigated: /Message/ReplyComment.xaml?id=" + p.Id + "&reply_uid=" + other.Id + "&old_comment=c1");
            phone.Run("type textBox1 Thanks!", "appbar 0");
            Assert.True(phone.Host.WaitFor(() => p.Comments.Count == 3));
            Assert.Equal(("Thanks!", other.Id), (p.Comments[2].Text, p.Comments[2].ReplyUserId));
        }

        [Fact]
        public void Forwarding_to_a_linked_account_reaches_the_followers_feed_and_the_authors_reminders_and_an_unlinked_switch_leads_to_linking()
        {
            string myName = Unique("fw");
            var fan = LogIn163().Me;
            var author = LogIn163().Me;
            var (phone, me) = LogIn163(myName);
            var p = NewPlace(author);
            Open(phone, p);

            phone.Run("tap ForwardBtn");
            phone.WaitFor("Navigated: /Message/ForwardPage.xaml?id=" + p.Id);
            // The tester logged in through 163, so that switch starts checked and the forward
            // names it as its only account.
            Assert.Contains("ToggleSwitch l163 IsChecked=True", phone.Show());
            phone.Run("type textBox1 Worth a look", "check checkBox on", "appbar 0");
            phone.WaitFor("MessageBox: Forwarded.");
            Assert.Equal(1, p.Forwards);
            var forward = State.PlaceEvents.Single(e => e.UserId == me.Id);
            Assert.Equal(("forward", p.Id, "Worth a look", "163"), (forward.Operation, forward.PlaceId, forward.Text, forward.Accounts.Single()));
            // The forward's text is also stored as the place's single comment.
            Assert.Equal("Worth a look", p.Comments.Single().Text);

            Assert.True(phone.Host.WaitFor(() => phone.Host.Page is syvinor.PlaceDetail.PlaceDetailDefault));
            // The second account's switch has no linked account, so turning it on leads to its
            // linking login page.
            phone.Run("tap ForwardBtn", "check sina2 on");
            phone.WaitFor("Navigated: /Unlogin/TengxunLoginPage.xaml?index=sinaGuanLian");

            // The follow is added only now, so the fan's new login loads a feed holding the
            // tester's forward.
            lock (State) State.Follows.Add((fan.Id, me.Id));
            var fanPhone = LogIn163(fan.UserName).Phone;
            WaitShows(fanPhone, "TextBlock Text=\"" + me.DisplayName + "\"");
            Assert.Contains("TextBlock Text=\"" + p.Title + "\"", fanPhone.Show());

            var authorPhone = LogIn163(author.UserName).Phone.Run("tap RemindBtn");
            WaitShows(authorPhone, "TextBlock Text=\"" + me.DisplayName + " forwarded your photo\"");
        }

        [Fact]
        public void At_a_friend_finds_the_people_followed_and_remembers_them_for_the_comment_and_the_forward()
        {
            var (phone, me) = LogIn163();
            var friend = Someone();
            lock (State) State.Follows.Add((me.Id, friend.Id));

            // Place 1 is a seeded place; app bar button 1 on the reply page opens the at-friend
            // page.
            phone.Run("go /Message/ReplyComment.xaml?id=1&reply_uid=0&old_comment=0", "appbar 1");
            phone.WaitFor("Navigated: /Message/AtFriendPage.xaml");
            // Six characters are "Ola" plus three hex digits of the friend's unique name, enough
            // to find them among the people followed.
            phone.Run("type searchBox " + friend.DisplayName.Substring(0, 6), "tap searchBox");
            WaitShows(phone, "ListBox SearchAtFriendsList SelectedIndex=-1 items=1");
            phone.Run("select SearchAtFriendsList 0");
            Assert.True(phone.Host.WaitFor(() => phone.Host.Page is syvinor.Message.ReplyComment));
            Assert.Contains("TextBox textBox1 Text=\"@" + friend.DisplayName + " \"", phone.Show());
            phone.Run("appbar 1", "type searchBox " + friend.DisplayName.Substring(0, 6), "tap searchBox");     // found and picked again
            WaitShows(phone, "ListBox SearchAtFriendsList SelectedIndex=-1 items=1");
            phone.Run("select SearchAtFriendsList 0");
            Assert.True(phone.Host.WaitFor(() => phone.Host.Page is syvinor.Message.ReplyComment));

            phone.Run("go /Message/ForwardPage.xaml?id=1", "appbar 1");
            // The forward page's recent list already holds the friend picked on the reply page.
            WaitShows(phone, "ListBox nearlyAtFriendsList SelectedIndex=-1 items=1");
            phone.Run("select nearlyAtFriendsList 0");
            Assert.True(phone.Host.WaitFor(() => phone.Host.Page is syvinor.Message.ForwardPage));
            Assert.Contains("TextBox textBox1 Text=\"@" + friend.DisplayName + " \"", phone.Show());
        }

        [Fact]
        public void An_own_place_is_deleted_and_another_is_reported_or_its_author_sent_a_message()
        {
            var (phone, me) = LogIn163();
            var mine = NewPlace(me);
            var other = Someone();
            var theirs = NewPlace(other);

            Open(phone, mine);
            // The menu depends on ownership: Delete for an own place; for another's, entry 0
            // reports it and entry 1 opens a message to the author.
            Assert.Contains("Menu [0] Delete", phone.Show());
            phone.Run("menu 0");
            // The confirmation and then the result are each printed as a message box.
            phone.WaitFor("MessageBox: Tip | Delete this photo?");
            phone.WaitFor("MessageBox: Photo deleted.");
            // Deleting returns home, so the home page's navigation line appears a second time, the
            // first being the login.
            Assert.True(phone.Host.WaitFor(() => phone.Lines().Count(l => l == Home) == 2));
            Assert.False(State.Places.ContainsKey(mine.Id));
            // Opening the deleted id again shows a message instead of the page.
            phone.Run("go /PlaceDetail/PlaceDetailDefault.xaml?id=" + mine.Id);
            phone.WaitFor("MessageBox: This photo has been deleted");

            Open(phone, theirs);
            Assert.Contains("Menu [1] Message", phone.Show());
            phone.Run("menu 0");
            phone.WaitFor("MessageBox: Photo reported.");
            Assert.Contains((me.Id, theirs.Id), State.Reports.Select(r => (r.UserId, r.PlaceId)));
            phone.Run("menu 1");
            phone.WaitFor("Navigated: /Message/ReplyMessage.xaml?id=" + other.Id);
        }

        [Fact]
        public void The_photo_is_saved_to_the_phone_and_the_map_and_the_authors_page_open()
        {
            var (phone, me) = LogIn163();
            var author = Someone();
            var p = NewPlace(author);
            // Taken a second early so the saved file's write time can't fall before it.
            var since = DateTime.Now.AddSeconds(-1);
            Open(phone, p);
            WaitShows(phone, "Image MainPicture Picture=64x64");

            phone.Run("tap SavePhotoBtn");
            phone.WaitFor("MessageBox: Photo saved.");
            // Saved photos go to the media library folder as belrenor_*.jpg; only a file written
            // since this test began counts.
            Assert.Contains(Directory.GetFiles(MediaLibrary.Folder, "belrenor_*.jpg"), f => File.GetLastWriteTime(f) >= since);

            phone.Run("tap PicturePlace");
            // The location line opens the map page with the place's Lat and Lon.
            phone.WaitFor("Navigated: /Map/BingMap.xaml?lat=36.06&lon=120.32");
            Assert.Contains("Map map Center=36.06,120.32", phone.Show());

            // Back returns to the detail page, whose author picture opens the author's own page.
            phone.Run("back", "tap HeadImg");
            phone.WaitFor("Navigated: /Person/OtherPersonPage.xaml?id=" + author.Id);

            string picture = p.Picture;
            lock (State) p.Picture = null;                        // a place with no picture has none to save
            Open(phone, p);
            phone.Run("tap SavePhotoBtn");
            phone.WaitFor("MessageBox: Failed to save the photo.");
            lock (State) p.Picture = picture;                     // other tests' lists show it
        }
    }
}
