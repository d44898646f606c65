// Stand-in for the Belrenor JSON server that the syvinor app talks to: the state behind the messages page. Reminders
// are computed from what others did to a user's places and comments (comments, replies, praises, forwards); a user's
// deleted reminders and the time they last looked at them are kept with the user.
namespace BelrenorServer
{
    public partial class Place
    {
        public Dictionary<string, DateTime> PraisedAt = new Dictionary<string, DateTime>();      // user id -> when (place_addgood); seeded praises date from the place
        public List<(string UserId, DateTime When)> ForwardedBy = new List<(string, DateTime)>();  // who forwarded it (event_addforward adds one)
    }

    public partial class User
    {
        public HashSet<string> DeletedReminders = new HashSet<string>();   // reminder ids removed by message_delete
        public DateTime RemindersSeen = DateTime.MinValue;                 // when the newest reminders were last listed
    }

    /// <summary>Something another user did to this user's place or comment.</summary>
    public class Reminder
    {
        public string Id;              // "c<comment id>", "g<place id>_<user id>", "f<place id>_<n>"
        public string Type;            // addcomment, replycomment, addgood, addforward (the app's target_type)
        public string FromId;
        public Place Place;
        public string Body = "";
        public DateTime When;
    }

    public partial class ServerState
    {
        /// <summary>The user's reminders, newest first, without those they deleted.</summary>
        public List<Reminder> Reminders(User u)
        {
            var list = new List<Reminder>();
            foreach (var p in Places.Values)
            {
                bool mine = p.UserId == u.Id;
                foreach (var c in p.Comments)
                    if (c.UserId != u.Id && (mine || c.ReplyUserId == u.Id))
                        list.Add(new Reminder { Id = "c" + c.Id, Type = c.ReplyUserId == u.Id ? "replycomment" : "addcomment", FromId = c.UserId, Place = p, Body = c.Text ?? "", When = c.Created });
                if (!mine) continue;
                foreach (string who in p.Praises.Where(id => id != u.Id))
                    list.Add(new Reminder { Id = "g" + p.Id + "_" + who, Type = "addgood", FromId = who, Place = p, When = p.PraisedAt.TryGetValue(who, out DateTime t) ? t : p.Created });
                for (int i = 0; i < p.ForwardedBy.Count; i++)
                    if (p.ForwardedBy[i].UserId != u.Id)
                        list.Add(new Reminder { Id = "f" + p.Id + "_" + i, Type = "addforward", FromId = p.ForwardedBy[i].UserId, Place = p, When = p.ForwardedBy[i].When });
            }
            return list.Where(r => !u.DeletedReminders.Contains(r.Id)).OrderByDescending(r => r.When).ToList();
        }

        /// <summary>The private messages the user still has (sent or received), newest first.</summary>
        public List<Message> MessagesOf(User u) =>
            Messages.Where(m => (m.FromId == u.Id || m.ToId == u.Id) && !m.DeletedBy.Contains(u.Id)).Reverse().ToList();

        int UnreadMessages(User u) => MessagesOf(u).Count(m => m.ToId == u.Id && !m.Read);
        int UnreadReminders(User u) => Reminders(u).Count(r => r.When > u.RemindersSeen);
    }
}
