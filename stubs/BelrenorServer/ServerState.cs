// Stand-in for the Belrenor JSON server that the syvinor app talks to: everything the server knows, in memory
// (users, sessions, places with comments/praises, follows, pictures, reference data), seeded from data.json.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BelrenorServer
{
    public partial class User
    {
        public string Id;
        public string UserName;        // what the person logs in with: the e-mail, or the third-party account name
        public string Email;
        public string DisplayName;
        public string Password;        // plain text
        public string Gender = "";     // "MALE", "FEMALE" or ""
        public string HeadPicture;     // URL
        public string Birthday = "", Country = "", Province = "", City = "";
        public string Relationship = "", Phone = "", AboutMe = "";
        public string ThirdType;       // ntype (163, sohu, qq2, sina2...) for accounts made by a third-party log-in
        public string PushToken;       // wptoken of the last log-in
        public HashSet<string> Connected = new HashSet<string>();   // linked share accounts: connect_list "en" values
        public DateTime Created = DateTime.Now;
        public List<Visit> Visitors = new List<Visit>();            // who opened this user's detail: newest first, one per visitor
    }

    /// <summary>A private message (message_write), kept until one side deletes it.</summary>
    public partial class Message
    {
        public string Id;
        public string FromId, ToId;
        public string Body;
        public DateTime Created = DateTime.Now;
        public bool Read;
        public HashSet<string> DeletedBy = new HashSet<string>();   // user ids that deleted it from their side
    }

    public class Visit
    {
        public string UserId;
        public DateTime When = DateTime.Now;
    }

    public partial class Comment
    {
        public string Id;
        public string UserId;
        public string Text;
        public string ReplyUserId;
        public DateTime Created = DateTime.Now;
    }

    public partial class Place
    {
        public string Id;
        public string UserId;
        public string Title = "";
        public List<string> Tags = new List<string>();
        public string LocDesc = "";
        public string Lat = "0", Lon = "0";
        public string Picture;         // URL
        public string Audio = "";      // URL, "" when none
        public int AudioLength;
        public string Platform = "Windows Phone";
        public DateTime Created = DateTime.Now;
        public List<Comment> Comments = new List<Comment>();    // oldest first
        public HashSet<string> Praises = new HashSet<string>(); // user ids
        public int Forwards;
        public int PlayCount;
        public HashSet<string> PlayedBy = new HashSet<string>(); // user ids that played its audio (v2_place_play)
    }

    public class Picture
    {
        public string ContentType;
        public byte[] Bytes;
    }

    public partial class ServerState
    {
        /// <summary>Host and path under which pictures and audio are served (through the proxy, any host works).</summary>
        public const string PublicBase = "http://api.belrenor.example";
        public const string PicturePath = "/belrenor/pic/";
        public const string DefaultHead = "head_default.jpg";
        public const string DateFormat = "yyyy-MM-dd HH:mm";

        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();   // sid -> user id
        public readonly Dictionary<string, Place> Places = new Dictionary<string, Place>();
        public readonly HashSet<(string Follower, string Followed)> Follows = new HashSet<(string, string)>();
        public readonly HashSet<string> Devices = new HashSet<string>();                  // v2_device_active
        public readonly List<string> PasswordReminders = new List<string>();              // e-mails reminded
        public readonly List<string> ErrorLogs = new List<string>();                      // message_havenewmsg logs
        public readonly List<Message> Messages = new List<Message>();                       // message_write, oldest first
        public readonly List<(string UserId, string PlaceId, DateTime When)> Reports = new List<(string, string, DateTime)>(); // place_inappropriate
        public readonly Dictionary<string, Picture> Pictures = new Dictionary<string, Picture>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Read-only reference data from data.json: countries, provinces, cities, square_categories, filters.</summary>
        public JsonObject Reference = new JsonObject();

        readonly Dictionary<string, int> lastIds = new Dictionary<string, int>();

        /// <summary>A new numeric id for a kind of thing ("user", "place", "comment"...), above every seeded one.</summary>
        public string NewId(string kind)
        {
            lastIds.TryGetValue(kind, out int last);
            lastIds[kind] = ++last;
            return last.ToString(CultureInfo.InvariantCulture);
        }

        void SawId(string kind, string id)
        {
            if (int.TryParse(id, out int n) && (!lastIds.TryGetValue(kind, out int last) || n > last))
                lastIds[kind] = n;
        }

        public User FindByLogin(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return Users.Values.FirstOrDefault(u => u.ThirdType == null && (Same(u.UserName, name) || Same(u.Email, name)))
                ?? Users.Values.FirstOrDefault(u => u.ThirdType == null && Same(u.DisplayName, name));
        }

        public User FindByEmail(string email) => Users.Values.FirstOrDefault(u => Same(u.Email, email));
        public User FindByDisplayName(string name) => Users.Values.FirstOrDefault(u => Same(u.DisplayName, name));
        public User FindThirdParty(string ntype, string name) =>
            Users.Values.FirstOrDefault(u => u.ThirdType == ntype && u.UserName == name);

        static bool Same(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        public User AddUser(User u)
        {
            if (u.Id == null) u.Id = NewId("user"); else SawId("user", u.Id);
            if (u.HeadPicture == null) u.HeadPicture = PictureUrl(DefaultHead);
            Users[u.Id] = u;
            return u;
        }

        public Place AddPlace(Place p)
        {
            if (p.Id == null) p.Id = NewId("place"); else SawId("place", p.Id);
            foreach (var c in p.Comments)
                if (c.Id == null) c.Id = NewId("comment"); else SawId("comment", c.Id);
            Places[p.Id] = p;
            return p;
        }

        public string NewSession(User u)
        {
            string sid = Guid.NewGuid().ToString("N");   // hex only: survives the app's UrlEncode and the form decoding
            Sessions[sid] = u.Id;
            return sid;
        }

        public User UserOfSid(string sid) =>
            sid != null && Sessions.TryGetValue(sid, out string id) && Users.TryGetValue(id, out User u) ? u : null;

        /// <summary>Unread counts shown by the app: (unread_0 messages, unread_1 notices); see ServerState.Messages.cs.</summary>
        public (int Messages, int Notices) Unread(User u) => (UnreadMessages(u), UnreadReminders(u));

        public static string PictureUrl(string name) => PublicBase + PicturePath + Uri.EscapeDataString(name);

        public string AddPicture(string name, string contentType, byte[] bytes)
        {
            Pictures[name] = new Picture { ContentType = contentType, Bytes = bytes };
            return PictureUrl(name);
        }

        public static ServerState Load(string dataFile)
        {
            var state = new ServerState();
            state.AddPlaceholder(DefaultHead, "#9e9e9e");
            if (dataFile == null || !File.Exists(dataFile)) return state;

            var opts = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            var root = JsonNode.Parse(File.ReadAllText(dataFile), null, opts).AsObject();
            if (root["reference"] is JsonObject reference) state.Reference = reference;
            if (root["pictures"] is JsonObject pics)
                foreach (var kv in pics) state.AddPlaceholder(kv.Key, (string)kv.Value);

            foreach (var n in root["users"]?.AsArray() ?? new JsonArray())
            {
                string email = Str(n, "email");
                state.AddUser(new User
                {
                    Id = Str(n, "id"), Email = email, UserName = Str(n, "user_name") ?? email,
                    DisplayName = Str(n, "display_name"), Password = Str(n, "password"),
                    Gender = Str(n, "gender") ?? "", AboutMe = Str(n, "about_me") ?? "",
                    HeadPicture = Str(n, "head") is string h ? PictureUrl(h) : null,
                });
            }
            foreach (var n in root["follows"]?.AsArray() ?? new JsonArray())
                state.Follows.Add((Str(n, "follower"), Str(n, "followed")));

            foreach (var n in root["places"]?.AsArray() ?? new JsonArray())
            {
                var p = new Place
                {
                    Id = Str(n, "id"), UserId = Str(n, "user_id"), Title = Str(n, "title") ?? "",
                    LocDesc = Str(n, "locdesc") ?? "", Lat = Str(n, "lat") ?? "0", Lon = Str(n, "lon") ?? "0",
                    Picture = PictureUrl(Str(n, "picture")), Created = Date(Str(n, "created")),
                    Forwards = int.Parse(Str(n, "forwards") ?? "0"), PlayCount = int.Parse(Str(n, "play_count") ?? "0"),
                    AudioLength = int.Parse(Str(n, "audio_length") ?? "0"),
                };
                if (Str(n, "audio") is string audio)       // a generated tone of audio_length seconds
                    p.Audio = state.Pictures.ContainsKey(audio) ? PictureUrl(audio)
                            : state.AddPicture(audio, "audio/wav", Placeholders.Wav(Math.Max(1, p.AudioLength)));
                foreach (var t in n["tags"]?.AsArray() ?? new JsonArray()) p.Tags.Add((string)t);
                foreach (var u in n["praises"]?.AsArray() ?? new JsonArray()) p.Praises.Add((string)u);
                foreach (var c in n["comments"]?.AsArray() ?? new JsonArray())
                    p.Comments.Add(new Comment { Id = Str(c, "id"), UserId = Str(c, "user_id"), Text = Str(c, "comment"), Created = Date(Str(c, "created")) });
                state.AddPlace(p);
            }
            return state;
        }

        static string Str(JsonNode n, string key) => n?[key] is JsonValue v ? v.ToString() : null;

        static DateTime Date(string s) =>
            s == null ? DateTime.Now : DateTime.ParseExact(s, DateFormat, CultureInfo.InvariantCulture);

        void AddPlaceholder(string name, string color)
        {
            byte r = Convert.ToByte(color.Substring(1, 2), 16), g = Convert.ToByte(color.Substring(3, 2), 16), b = Convert.ToByte(color.Substring(5, 2), 16);
            if (name.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                AddPicture(name, "image/png", Placeholders.Png(64, 64, r, g, b));
            else
                AddPicture(name, "image/jpeg", Placeholders.Jpeg(64, 64, r, g, b));
        }
    }
}
