// Stand-in for the Belrenor JSON server that the syvinor app talks to: reads the "json" form field, dispatches on
// "cmd" and answers {"rsp":"1","id":<echoed>,...} or, for a refused request, {"rsp":"0","id":..,"msg":..}.
// Reply shapes follow what the app's *Josn classes read; all values are strings, as the app's fields are.
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace BelrenorServer
{
    /// <summary>One API request: the envelope {"id","cmd","headers":{"ua","lang"},"sid","data":{...}}.</summary>
    public class Request
    {
        public string Id, Cmd, Sid, Lang;
        public JsonObject Data = new JsonObject();
        public User User;                      // whose known sid came with the request, else null
        /// <summary>The file parts of a multipart/form-data request, by part name (empty for a form body).</summary>
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        /// <summary>A data value as text: strings as they are, numbers/arrays/objects as JSON; null when absent.</summary>
        public string this[string key] => Data[key] switch
        {
            null => null,
            JsonValue v when v.TryGetValue(out string s) => s,
            JsonNode n => n.ToJsonString(),
        };

        public int Int(string key, int fallback) => int.TryParse(this[key], out int n) ? n : fallback;

        /// <summary>The message in the app's language (headers.lang "en-us" or "zh-chs").</summary>
        public string T(string zh, string en) => Lang != null && Lang.StartsWith("en", StringComparison.OrdinalIgnoreCase) ? en : zh;
    }

    /// <summary>Thrown by a handler to refuse the request: rsp "0" with this msg (the app shows it).</summary>
    public class Refused : Exception
    {
        public Refused(string msg) : base(msg) { }
    }

    public enum Sid { Ignored, Optional, Required }

    /// <summary>Marks a handler of Commands (in any of its files) as the one for this cmd.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CmdAttribute : Attribute
    {
        public CmdAttribute(string name, Sid sid) { Name = name; Sid = sid; }
        public string Name { get; }
        public Sid Sid { get; }
    }

    public partial class Commands
    {
        delegate void Handler(Request r, JsonObject reply);

        static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonDocumentOptions In = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        /// <summary>The share accounts that the app knows, in connect_list order.</summary>
        public static readonly string[] ShareAccounts = { "sina2", "qq2", "qqzone", "renren2", "kaixin2", "douban", "163", "sohu", "facebook", "twitter" };

        readonly ServerState state;
        readonly Dictionary<string, (Handler Run, Sid Sid)> table;

        public Commands(ServerState state)
        {
            this.state = state;
            table = new Dictionary<string, (Handler, Sid)>();
            foreach (var m in typeof(Commands).GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                foreach (var cmd in m.GetCustomAttributes(typeof(CmdAttribute), false).Cast<CmdAttribute>())
                    table[cmd.Name] = ((Handler)Delegate.CreateDelegate(typeof(Handler), this, m), cmd.Sid);
        }

        /// <summary>Answers one POST body; returns the reply JSON and the command name (for logging). With
        /// <paramref name="files"/> (a multipart request), <paramref name="body"/> is the "json" part itself.</summary>
        public (string Json, string Cmd) Handle(string body, Dictionary<string, byte[]> files = null)
        {
            string rest = null;
            string json = files != null ? body : FormField(body, "json", out rest);
            Request r = Parse(json) ?? Parse(rest);
            if (r == null) return (Broken(json ?? body), "?");
            if (files != null) r.Files = files;

            var reply = new JsonObject { ["rsp"] = "1" };
            if (!string.IsNullOrEmpty(r.Id)) reply["id"] = r.Id;
            try
            {
                lock (state)
                {
                    if (!table.TryGetValue(r.Cmd ?? "", out var cmd))
                        throw new Refused(r.T("未知的请求：", "Unknown command: ") + r.Cmd);
                    if (cmd.Sid != Sid.Ignored)
                    {
                        r.User = state.UserOfSid(r.Sid);
                        if (!string.IsNullOrEmpty(r.Sid) && r.User == null)
                            throw new Refused(r.T("登录已过期，请重新登录", "Your session has expired, please log in again"));
                        if (cmd.Sid == Sid.Required && r.User == null)
                            throw new Refused(r.T("请先登录", "Please log in first"));
                    }
                    cmd.Run(r, reply);
                }
            }
            catch (Refused e)
            {
                reply = new JsonObject { ["rsp"] = "0" };
                if (!string.IsNullOrEmpty(r.Id)) reply["id"] = r.Id;
                reply["msg"] = e.Message;
            }
            return (reply.ToJsonString(Out), r.Cmd);
        }

        // ---- envelope ----

        /// <summary>A form field decoded as PHP's $_POST does ('+' is a space, %XX a byte). The app does not encode its
        /// JSON, so an '&amp;' inside a value splits it: <paramref name="rest"/> is everything after "name=" instead.</summary>
        static string FormField(string body, string name, out string rest)
        {
            body = body.TrimStart('\uFEFF');
            int at = body.StartsWith(name + "=") ? 0 : body.IndexOf("&" + name + "=") + 1;
            rest = at > 0 || body.StartsWith(name + "=") ? WebUtility.UrlDecode(body.Substring(at + name.Length + 1)) : null;
            foreach (var pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
                    return WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return null;
        }

        static Request Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            JsonObject root;
            try { root = JsonNode.Parse(json.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' '), null, In) as JsonObject; }
            catch (JsonException) { return null; }
            if (root == null) return null;
            var r = new Request
            {
                Id = Text(root["id"]), Cmd = Text(root["cmd"]), Sid = Text(root["sid"]),
                Lang = Text(root["headers"]?["lang"]),
            };
            if (root["data"] is JsonObject data) r.Data = data;
            return r;
        }

        static string Text(JsonNode n) => n is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : null;

        /// <summary>A body whose JSON does not parse. Error logs (message_havenewmsg carrying a raw log) are kept and
        /// accepted; anything else is refused.</summary>
        string Broken(string json)
        {
            string id = Regex.Match(json, "\"id\"\\s*:\\s*\"?(\\d+)").Groups[1].Value;
            string cmd = Regex.Match(json, "\"cmd\"\\s*:\\s*\"(\\w+)\"").Groups[1].Value;
            var reply = new JsonObject { ["rsp"] = cmd == "message_havenewmsg" ? "1" : "0" };
            if (id != "") reply["id"] = id;
            if (cmd == "message_havenewmsg")
            {
                lock (state) state.ErrorLogs.Add(json);
                reply["data"] = NewMessageData(0, 0);
            }
            else
                reply["msg"] = "请求格式错误 / Bad request";
            return reply.ToJsonString(Out);
        }

        // ---- accounts ----

        [Cmd("security_register", Sid.Ignored)]
        void Register(Request r, JsonObject reply)
        {
            string email = r["email"]?.Trim(), pwd = r["pwd"], name = r["dispname"]?.Trim();
            if (string.IsNullOrEmpty(email) || !email.Contains('@'))
                throw new Refused(r.T("请输入正确的邮箱地址", "Please enter a valid e-mail address"));
            if (string.IsNullOrEmpty(pwd)) throw new Refused(r.T("请输入密码", "Please enter a password"));
            if (string.IsNullOrEmpty(name)) throw new Refused(r.T("请输入昵称", "Please enter a nickname"));
            if (state.FindByEmail(email) != null)
                throw new Refused(r.T("该邮箱已被注册", "This e-mail address is already registered"));
            if (state.FindByDisplayName(name) != null)
                throw new Refused(r.T("该昵称已被使用", "This nickname is already taken"));

            var u = state.AddUser(new User { Email = email, UserName = email, DisplayName = name, Password = pwd });
            reply["data"] = new JsonObject
            {
                ["user_id"] = u.Id, ["user_name"] = u.UserName, ["password"] = u.Password, ["display_name"] = u.DisplayName,
            };
        }

        [Cmd("security_login", Sid.Ignored)]
        void Login(Request r, JsonObject reply)
        {
            string name = r["username"]?.Trim(), pwd = r["encrypt"] == "1" ? Crypto.Decrypt(r["password"]) : r["password"];
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(r["password"]))
                throw new Refused(r.T("用户名或密码不能为空", "User name and password must not be empty"));
            var u = state.FindByLogin(name) ?? throw new Refused(r.T("用户不存在", "This user does not exist"));
            if (pwd != u.Password) throw new Refused(r.T("密码错误", "Wrong password"));
            LoggedIn(r, u, reply);
        }

        /// <summary>security_thirdlogin (163, sohu: that site's account name and password) and security_authlogin
        /// (qq2, sina2, facebook...: name and token from the OAuth page). The first log-in makes the linked account.</summary>
        [Cmd("security_thirdlogin", Sid.Ignored)]
        [Cmd("security_authlogin", Sid.Ignored)]
        void ThirdLogin(Request r, JsonObject reply)
        {
            string ntype = r["ntype"], name = r["username"]?.Trim();
            string pwd = r["encrypt"] == "1" ? Crypto.Decrypt(r["password"]) : r["password"];
            if (string.IsNullOrEmpty(ntype) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(pwd))
                throw new Refused(r.T("用户名或密码不能为空", "User name and password must not be empty"));
            var u = state.FindThirdParty(ntype, name);
            if (u == null)
            {
                string nick = name.Split('@')[0], unique = nick;
                for (int i = 2; state.FindByDisplayName(unique) != null; i++) unique = nick + i;
                u = state.AddUser(new User { UserName = name, ThirdType = ntype, DisplayName = unique, Password = pwd,
                                             Email = name.Contains('@') ? name : null });
                u.Connected.Add(ntype);
            }
            else if (r.Cmd == "security_thirdlogin" && u.Password != pwd)
                throw new Refused(r.T("密码错误", "Wrong password"));
            else
                u.Password = pwd;                                   // OAuth: a new token each time
            LoggedIn(r, u, reply);
        }

        /// <summary>The LoginJosn reply: data.{sid, USER_ID, DISPLAY_NAME, THUMBNAIL_URL, unread_0, unread_1, connect_list}.</summary>
        void LoggedIn(Request r, User u, JsonObject reply)
        {
            if (!string.IsNullOrEmpty(r["wptoken"])) u.PushToken = r["wptoken"];
            var unread = state.Unread(u);
            var connect = new JsonArray();
            foreach (string en in ShareAccounts)
                connect.Add(new JsonObject { ["en"] = en, ["is_connected"] = u.Connected.Contains(en) ? "1" : "0" });
            reply["data"] = new JsonObject
            {
                ["sid"] = state.NewSession(u),
                ["USER_ID"] = u.Id,
                ["DISPLAY_NAME"] = u.DisplayName,
                ["THUMBNAIL_URL"] = u.HeadPicture,
                ["unread_0"] = unread.Messages.ToString(),
                ["unread_1"] = unread.Notices.ToString(),
                ["connect_list"] = connect,
            };
        }

        [Cmd("email_remind", Sid.Ignored)]
        void EmailRemind(Request r, JsonObject reply)
        {
            var u = state.FindByEmail(r["email"]?.Trim())
                ?? throw new Refused(r.T("该邮箱尚未注册", "This e-mail address is not registered"));
            state.PasswordReminders.Add(u.Email);    // the app shows its own "sent" text on rsp 1
        }

        [Cmd("v2_device_active", Sid.Optional)]
        void DeviceActive(Request r, JsonObject reply)
        {
            if (!string.IsNullOrEmpty(r["device_identity"])) state.Devices.Add(r["device_identity"]);
        }

        // ---- messages ----

        /// <summary>GetHaveNewMessage / UpLoadAction_Chain / SendErrorLog: HaveNewMessageJson data.</summary>
        [Cmd("message_havenewmsg", Sid.Optional)]
        void HaveNewMessage(Request r, JsonObject reply)
        {
            if (r["log"] != null) state.ErrorLogs.Add("type " + r["type"] + ": " + r["log"]);
            var (messages, notices) = r.User == null ? (0, 0) : state.Unread(r.User);
            reply["data"] = NewMessageData(messages, notices);
        }

        static JsonObject NewMessageData(int messages, int notices) => new JsonObject
        {
            ["is_new_event"] = "0", ["unread_0"] = messages.ToString(), ["unread_1"] = notices.ToString(),
            ["unread_good"] = "0", ["unread_at"] = "0", ["unread_comment"] = "0", ["unread_notice"] = "0",
            ["msgtype"] = "", ["is_connection_changed"] = "0", ["filter_expired"] = "0", ["zombie_activity"] = "0",
            ["photo_audio_length"] = "0", ["comment_audio_length"] = "0", ["new_visitors_num"] = "0",
            ["new_filter"] = "0", ["new_flash_adv_version"] = "0",
            ["tags"] = new JsonArray(
                new JsonObject { ["tag_type"] = "activity_tag_list", ["order"] = "1" },
                new JsonObject { ["tag_type"] = "system_tag_list", ["order"] = "2" }),
        };

        // ---- places ----

        /// <summary>PlaceDetailJosn: data.{havenextpage, tag, placedata, comments{picid,total,havenextpage,commentarray}};
        /// comments newest first, paged by num/offset.</summary>
        [Cmd("place_detail", Sid.Optional)]
        void PlaceDetail(Request r, JsonObject reply)
        {
            if (!state.Places.TryGetValue(r["id"] ?? "", out Place p))
                throw new Refused(r.T("该图片已被删除", "This photo has been deleted"));
            int num = Math.Clamp(r.Int("num", 30), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            var page = new JsonArray();
            foreach (var c in Enumerable.Reverse(p.Comments).Skip(offset).Take(num)) page.Add(CommentJson(c));
            string more = offset + num < p.Comments.Count ? "true" : "false";
            reply["is_fav"] = "0";
            reply["data"] = new JsonObject
            {
                ["havenextpage"] = more,
                ["tag"] = string.Join(" ", p.Tags),
                ["placedata"] = PlaceJson(p, r.User),
                ["comments"] = new JsonObject
                {
                    ["picid"] = p.Id, ["total"] = p.Comments.Count.ToString(), ["havenextpage"] = more, ["commentarray"] = page,
                },
            };
        }

        /// <summary>A place as PlaceDetailJosnDataPlaceData; comment_good/is_play are the viewer's (null: not logged in); a place with
        /// no picture has an empty picarray.</summary>
        public JsonObject PlaceJson(Place p, User viewer)
        {
            state.Users.TryGetValue(p.UserId ?? "", out User owner);
            var tags = new JsonArray();
            foreach (string t in p.Tags) tags.Add(t);
            return new JsonObject
            {
                ["id"] = p.Id, ["name"] = p.Title, ["latitude"] = p.Lat, ["longitude"] = p.Lon,
                ["user_id"] = p.UserId, ["display_name"] = owner?.DisplayName ?? "",
                ["creator_thumbnail_url"] = owner?.HeadPicture ?? ServerState.PictureUrl(ServerState.DefaultHead),
                ["distance"] = "", ["description"] = "", ["folder"] = "", ["category"] = "", ["permissions"] = "",
                ["address"] = p.LocDesc, ["locdesc"] = p.LocDesc,
                ["creation_datetime"] = p.Created.ToString(ServerState.DateFormat),
                ["forward_count"] = p.Forwards.ToString(), ["comment_count"] = p.Comments.Count.ToString(),
                ["good_count"] = p.Praises.Count.ToString(),
                ["comment_good"] = viewer != null && p.Praises.Contains(viewer.Id) ? "true" : "false",
                ["platform"] = p.Platform, ["target_platform_new"] = p.Platform,
                ["is_tortabex_vip"] = Star(owner, "vip"), ["is_recommended"] = "false", ["share_msg"] = "",
                ["is_organization"] = Star(owner, "organization"), ["is_super_star"] = Star(owner, "super_star"),
                ["is_play"] = viewer != null && p.PlayedBy.Contains(viewer.Id) ? "true" : "false",
                ["tags"] = string.Join(";", p.Tags), ["target_tag_new"] = tags, ["target_effect_type_name"] = "",
                ["play_count"] = p.PlayCount.ToString(), ["audio"] = p.Audio, ["audio_length"] = p.AudioLength.ToString(),
                ["picarray"] = string.IsNullOrEmpty(p.Picture) ? new JsonArray() : new JsonArray(new JsonObject
                {
                    ["picid"] = p.Id, ["thumbnail_url"] = p.Picture, ["picurl"] = p.Picture, ["delurl"] = p.Picture,
                    ["tags"] = string.Join(";", p.Tags), ["rating"] = "0",
                }),
            };
        }

        /// <summary>A comment as PlaceDetailJosnDataCommentsArray.</summary>
        public JsonObject CommentJson(Comment c)
        {
            state.Users.TryGetValue(c.UserId ?? "", out User u);
            return new JsonObject
            {
                ["id"] = c.Id, ["user_id"] = c.UserId, ["display_name"] = u?.DisplayName ?? "",
                ["thumbnail_url"] = u?.HeadPicture ?? ServerState.PictureUrl(ServerState.DefaultHead),
                ["creation_datetime"] = c.Created.ToString(ServerState.DateFormat), ["comment"] = c.Text,
                ["is_tortabex_vip"] = Star(u, "vip"), ["is_super_star"] = Star(u, "super_star"), ["is_organization"] = Star(u, "organization"),
                ["audio"] = "", ["audio_length"] = "0",
            };
        }
    }
}
