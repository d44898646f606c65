/*
 * Covers the messages area: reminders about others' comments, likes, replies and forwards, the
 * private-message contacts tab, a conversation page, and replying to a reminder. Each test makes
 * fresh users with unique e-mails and writes places, comments and messages straight into the
 * shared server state under its lock. It then logs one of the users in and reads the list items
 * back. Items waits until a list has realized the expected number of rows before it returns the
 * bound items, which is how paging and polling are checked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelrenorServer;
using hello.Misc;
using Xunit;

namespace syvinor.Tests
{
    public class MessagesTests
    {
        const string Home = "Navigated: /HomePage/HomePage.xaml", Password = "pass123";
        /// <summary>
        /// Writes go under a lock on this object, which is the same state the server answers from.
        /// </summary>
        static ServerState State => PhoneSession.Server.State;

        static User NewUser(string name)
        {
            // The lowered name plus eight hex characters of a new Guid keeps each e-mail unique.
            string email = name.ToLower() + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.org";
            lock (State) return State.AddUser(new User { Email = email, UserName = email, DisplayName = name, Password = Password });
        }

        static PhoneSession LoggedIn(User u)
        {
            var phone = PhoneSession.LoggedIn(u.Email, Password);
            phone.WaitFor(Home);
            return phone;
        }

        static Place PlaceOf(User u)
        {
            lock (State) return State.AddPlace(new Place { UserId = u.Id, Title = u.DisplayName + "'s harbour", Picture = ServerState.PictureUrl("place_1.jpg") });
        }

        static void Write(User from, User to, string body)
        {
            lock (State) State.Messages.Add(new BelrenorServer.Message { Id = State.NewId("message"), FromId = from.Id, ToId = to.Id, Body = body });
        }

        static T[] Items<T>(PhoneSession phone, string list, int count, double seconds = 10)
        {
            var box = (ItemsControl)phone.Host.Find(list);
            // The count is of realized containers, so it reflects what the list shows, and the
            // failure message dumps the screen.
            Assert.True(phone.Host.WaitFor(() => box.RealizedContainers.Count == count, seconds), list + ": " + phone.Show());
            return box.ItemsSource.Cast<T>().ToArray();
        }

        /// <summary>Taps, sees the page open and comes back to the messages.</summary>
        static void Opens(PhoneSession phone, string tap, string uri)
        {
            phone.Run(tap);
            phone.WaitFor("Navigated: " + uri);
            phone.Run("back");
        }

        [Fact]
        public void Reminders_show_what_others_did_newest_first_with_more_at_the_end_and_delete_reply_and_open()
        {
            var me = NewUser("Olga");
            var fan = NewUser("Fred");
            var mine = PlaceOf(me);
            var his = PlaceOf(fan);
            var now = DateTime.Now;
            lock (State)
            {
                // Ten comments from the fan are dated 30 to 21 minutes ago; with the reply at -4,
                // the like at -3 and the forward at -2 minutes, newest first gives forward, like,
                // reply, and then the comments from nice 9 down.
                for (int i = 0; i < 10; i++) mine.Comments.Add(new Comment { Id = State.NewId("comment"), UserId = fan.Id, Text = "nice " + i, Created = now.AddMinutes(i - 30) });
                // The user's own comment must not become a reminder.
                mine.Comments.Add(new Comment { Id = State.NewId("comment"), UserId = me.Id, Text = "my own", Created = now.AddMinutes(-1) });
                his.Comments.Add(new Comment { Id = State.NewId("comment"), UserId = fan.Id, ReplyUserId = me.Id, Text = "thanks Olga & co #1", Created = now.AddMinutes(-4) });
                mine.Praises.Add(fan.Id);
                mine.PraisedAt[fan.Id] = now.AddMinutes(-3);
                mine.ForwardedBy.Add((fan.Id, now.AddMinutes(-2)));      // the forward command is the place page's
            }

            var phone = LoggedIn(me);
            phone.Run("tap RemindBtn");
            phone.WaitFor("Navigated: /Message/MessageDefault.xaml?type=0");
            // The first page holds 10 rows: the three events and the seven newest comments.
            var items = Items<MessageItem>(phone, "lstPictures2", 10);
            Assert.Equal(new[] { "Fred forwarded your photo", "Fred liked your photo", "Fred replied to your comment", "Fred commented on your photo" },
                         items.Take(4).Select(m => m.TextOne));
            Assert.Equal("nice 9", items[3].TextThree);

            phone.Run("scroll lstPictures2");
            // Scrolling loads the rest, 3 + 10 = 13 rows, ending with the oldest comment.
            Assert.Equal("nice 0", Items<MessageItem>(phone, "lstPictures2", 13).Last().TextThree);

            // Deleting the forward reminder records its key in the user's DeletedReminders, and
            // the list again shows 10 rows, led by the like.
            phone.Run("hold lstPictures2 0", "tap delBtn_Click");
            phone.WaitFor("MessageBox: Photo deleted.");
            Assert.Equal("Fred liked your photo", Items<MessageItem>(phone, "lstPictures2", 10)[0].TextOne);
            Assert.Contains("f" + mine.Id + "_0", me.DeletedReminders);

            // Row 1 is now the reply, and btnReply_Click opens ReplyComment with the place, the
            // replier and the old comment in the query.
            phone.Run("tap lstPictures2 1 btnReply_Click");
            phone.WaitFor("Navigated: /Message/ReplyComment.xaml?id=" + his.Id + "&reply_uid=" + fan.Id + "&old_comment=");
            // The comment contains & and #, so the page must get it back whole from the decoded
            // query string.
            Assert.Equal("thanks Olga & co #1", phone.Host.Page.NavigationContext.QueryString["old_comment"]);
            phone.Run("back");
            Opens(phone, "tap lstPictures2 0 btnShare_Click", "/PlaceDetail/PlaceDetailDefault.xaml?id=" + mine.Id);
            Opens(phone, "tap lstPictures2 0 HeadImageBtn_Click1", "/Person/OtherPersonPage.xaml?id=" + fan.Id);
        }

        [Fact]
        public void The_private_messages_tab_lists_the_people_one_writes_with_and_opens_a_conversation()
        {
            var me = NewUser("Mia");
            var bo = NewUser("Bo");
            var cy = NewUser("Cy");
            Write(me, cy, "see you");
            Write(bo, me, "hello Mia");

            var phone = LoggedIn(me);
            // Only one message was written to this user, and the badge reads 1.
            Assert.Equal("1", ((TextBlock)phone.Host.Find("MessageNum")).Text);
            phone.Run("tap MessageBtn");
            var contacts = Items<MessageItem>(phone, "lstPictures1", 2);
            // The contact from the later message comes first, and each row shows its last
            // message's text.
            Assert.Equal(new[] { "Bo: hello Mia", "Cy: see you" }, contacts.Select(c => c.TextOne + ": " + c.TextThree));

            phone.Run("tap lstPictures1 0 btnReplyContacts_Click");
            phone.WaitFor("Navigated: /Message/TakingPage.xaml?id=" + bo.Id);
            Assert.Equal("hello Mia", Items<ConversationItem>(phone, "list", 1)[0].content);
        }

        [Fact]
        public void A_conversation_shows_mine_on_the_right_sends_capped_loads_older_polls_and_is_deleted()
        {
            var me = NewUser("Tia");
            var pal = NewUser("Pal");
            // Even i comes from the pal and odd i from the user, so m11, the last message, is the
            // user's own.
            for (int i = 0; i < 12; i++)
                if (i % 2 == 0) Write(pal, me, "m" + i); else Write(me, pal, "m" + i);

            var phone = LoggedIn(me);
            phone.Run("go /Message/TakingPage.xaml?id=" + pal.Id);
            // The conversation opens on the latest 10 messages, m2 to m11, with the user's own on
            // the right and the pal's on the left.
            var items = Items<ConversationItem>(phone, "list", 10);
            Assert.Equal("m11", items.Last().content);
            Assert.Equal(Visibility.Visible, items.Last().showright);
            Assert.Equal(Visibility.Visible, items[0].showleft);

            phone.Run("tap BtnMore");
            // BtnMore loads the two older messages, making 12 with m0 first.
            Assert.Equal("m0", Items<ConversationItem>(phone, "list", 12)[0].content);

            phone.Run("type txtEditor " + new string('x', 300));
            // The editor keeps 280 of the 300 characters, and exactly those 280 must reach the
            // server.
            Assert.Equal(280, ((TextBox)phone.Host.Find("txtEditor")).Text.Length);
            phone.Run("appbar 0");
            phone.WaitFor("MessageBox: Message sent.");
            lock (State) Assert.Equal(new string('x', 280), State.Messages.Last(m => m.FromId == me.Id).Body);

            phone.Run("go /Settings/Privacy_Statement.xaml", "back", "wait 1");     // away and back: the polling goes on
            // This message is written after the page is back, so it can arrive only by polling;
            // the wait allows 25 seconds, and the list shows the latest 10 again.
            Write(pal, me, "are you there?");
            var polled = Items<ConversationItem>(phone, "list", 10, 25);
            Assert.Equal("are you there?", polled.Last().content);
            Assert.Equal(Visibility.Visible, polled.Last().showleft);

            // App bar button 1 deletes the conversation and goes home; every message between the
            // two users is then marked as deleted by the user rather than removed.
            phone.Run("appbar 1");
            phone.WaitFor("MessageBox: Photo deleted.");
            Assert.True(phone.Host.WaitFor(() => phone.Host.Page is syvinor.HomePage.Homepage));
            lock (State) Assert.All(State.Messages.Where(m => m.FromId == pal.Id || m.ToId == pal.Id), m => Assert.Contains(me.Id, m.DeletedBy));
        }

        [Fact]
        public void Replying_to_a_reminder_writes_a_private_message_that_the_other_user_sees()
        {
            var me = NewUser("Ria");
            var fan = NewUser("Sol");
            var mine = PlaceOf(me);
            // One like gives exactly one reminder row to act on.
            lock (State) mine.Praises.Add(fan.Id);

            var phone = LoggedIn(me);
            phone.Run("tap RemindBtn");
            Items<MessageItem>(phone, "lstPictures2", 1);
            // The context menu's reply opens ReplyMessage to the liker rather than ReplyComment.
            phone.Run("hold lstPictures2 0", "tap MenuItemReply_Click");
            phone.WaitFor("Navigated: /Message/ReplyMessage.xaml?id=" + fan.Id);
            // The text contains &, so it must be sent intact.
            phone.Run("type textBox1 Thanks & welcome, Sol!", "appbar 0");
            phone.WaitFor("MessageBox: Message sent.");
            Assert.True(phone.Host.WaitFor(() => phone.Host.Page is syvinor.Message.MessageDefault));

            var other = LoggedIn(fan);
            other.Run("tap MessageBtn");
            var contacts = Items<MessageItem>(other, "lstPictures1", 1);
            // The other user's contacts tab shows the sender's name and the message text.
            Assert.Equal("Ria: Thanks & welcome, Sol!", contacts[0].TextOne + ": " + contacts[0].TextThree);
        }
    }
}
