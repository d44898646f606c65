// Stand-in for the Belrenor JSON server that the syvinor app talks to: what people do on a place's page besides
// praising it (comments, replies to comments and forwards), kept as events for the feeds of their authors' followers.

namespace BelrenorServer
{
    /// <summary>A comment, a reply to a comment or a forward of a place, by one user.</summary>
    public class PlaceEvent
    {
        public string Id;
        public string Operation;       // "comment", "reply" or "forward"
        public string UserId;          // who did it
        public string PlaceId;
        public string Text = "";       // the comment; for a forward, the words that went with it
        public List<string> Accounts = new List<string>();   // a forward's linked accounts (connect_list "en") it was shared to
        public DateTime Created = DateTime.Now;
    }

    public partial class ServerState
    {
        public readonly List<PlaceEvent> PlaceEvents = new List<PlaceEvent>();   // oldest first
    }
}
