// Stand-in for the Belrenor JSON server that the syvinor app talks to: the home page's commands (the follow feed,
// the square, a person's detail, praise / report / delete / play of a place, the push token, the head-picture upload).
// Reply shapes follow EventListJosn, PlaceSquareJosn, MyDetailJosn and UploadHeadImageJosn; all values are strings.
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace BelrenorServer
{
    public partial class Commands
    {
        // ---- the feed ----

        /// <summary>EventListJosn: data.{totno, from_date, havenextpage, update_time, data[event]}, one "post" event per
        /// place, newest first, paged by offset/num. type "follow": the places of the caller and of whom they follow, and
        /// their comments, replies and forwards (FeedOf); any other type: all places. from_date (echoed, the first page's
        /// time) keeps later pages from shifting.</summary>
        [Cmd("event_list", Sid.Required)]
        void EventList(Request r, JsonObject reply)
        {
            int num = Math.Clamp(r.Int("num", 10), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            string fromDate = string.IsNullOrEmpty(r["from_date"]) ? DateTime.Now.ToString(ServerState.DateFormat) : r["from_date"];
            bool until = DateTime.TryParseExact(fromDate, ServerState.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime last);
            var places = state.Places.Values.Where(p => r["type"] != "follow" || p.UserId == r.User.Id || state.Follows.Contains((r.User.Id, p.UserId)))
                .Where(p => !until || p.Created.ToString(ServerState.DateFormat).CompareTo(fromDate) <= 0)
                .OrderByDescending(p => p.Created).ThenByDescending(p => int.TryParse(p.Id, out int n) ? n : 0).ToList();
            var feed = FeedOf(places, r, until ? fromDate : null);
            var events = new JsonArray();
            foreach (var (p, by) in feed.Skip(offset).Take(num)) events.Add(DoneBy(EventJson(p, r.User), by));
            reply["data"] = new JsonObject
            {
                ["totno"] = feed.Count.ToString(), ["from_date"] = fromDate,
                ["havenextpage"] = offset + num < feed.Count ? "true" : "false",
                ["update_time"] = DateTime.Now.ToString(ServerState.DateFormat), ["data"] = events,
            };
        }

        /// <summary>A place as an EventsItemData "post" event: the author is both the actor and the target's creator;
        /// target_commentlist holds its newest three comments; comment_good and is_play are the viewer's.</summary>
        public JsonObject EventJson(Place p, User viewer)
        {
            state.Users.TryGetValue(p.UserId ?? "", out User owner);
            string name = owner?.DisplayName ?? "", head = owner?.HeadPicture ?? ServerState.PictureUrl(ServerState.DefaultHead);
            string created = p.Created.ToString(ServerState.DateFormat);
            var tags = new JsonArray();
            foreach (string t in p.Tags) tags.Add(t);
            var comments = new JsonArray();
            foreach (var c in Enumerable.Reverse(p.Comments).Take(3)) comments.Add(CommentJson(c));
            return new JsonObject
            {
                ["event_id"] = p.Id, ["id"] = p.Id, ["operation"] = "post", ["operation_name"] = "post", ["status"] = "1",
                ["user_id"] = p.UserId, ["display_name"] = name, ["user_thumbnail_url"] = head, ["is_tortabex_vip"] = Star(owner, "vip"),
                ["is_super_star"] = Star(owner, "super_star"), ["is_organization"] = Star(owner, "organization"),
                ["target_user_id"] = p.UserId, ["target_display_name"] = name, ["target_creator_thumbnail_url"] = head,
                ["target_creator_is_tortabex_vip"] = "false",
                ["target_id"] = p.Id, ["target_name"] = WebUtility.HtmlEncode(p.Title),     // the app HtmlDecodes it
                ["target_thumbnail_url"] = p.Picture, ["target_littleModle_thumbnail_url"] = p.Picture, ["target_url"] = p.Picture,
                ["target_place_forward_count"] = p.Forwards.ToString(), ["target_place_comment_count"] = p.Comments.Count.ToString(),
                ["target_place_good_count"] = p.Praises.Count.ToString(), ["target_is_recommended"] = "false",
                ["target_lat"] = p.Lat, ["target_lon"] = p.Lon, ["locdesc"] = p.LocDesc, ["target_description"] = p.LocDesc,
                ["creation_datetime"] = created, ["target_creation_datetime"] = created,
                ["target_platform"] = p.Platform, ["target_platform_new"] = p.Platform,
                ["target_tag"] = string.Join(";", p.Tags), ["target_tag_new"] = tags, ["target_effect_type_name"] = "",
                ["comment_good"] = viewer != null && p.Praises.Contains(viewer.Id) ? "true" : "false",
                ["play_count"] = p.PlayCount.ToString(), ["is_play"] = viewer != null && p.PlayedBy.Contains(viewer.Id) ? "true" : "false",
                ["audio"] = p.Audio, ["audio_length"] = p.AudioLength.ToString(),
                ["target_commentlist"] = comments,
            };
        }

        // ---- the square ----

        /// <summary>PlaceSquareJosn: data.list[{activity, category, category_ext, type, title, value (the sub_type),
        /// placelist[{id, thumbnail_url}]}], one per reference square_categories entry (the app needs 12). A list holds
        /// three places: those with the entry's tag first, then the others, ordered by its sort (newest, praised, commented).</summary>
        [Cmd("place_customizedsquare", Sid.Optional)]
        void CustomizedSquare(Request r, JsonObject reply)
        {
            var list = new JsonArray();
            foreach (var n in state.Reference["square_categories"]?.AsArray() ?? new JsonArray())
            {
                string tag = (string)n["tag"] ?? "", sort = (string)n["sort"] ?? "newest";
                var places = state.Places.Values
                    .OrderByDescending(p => tag != "" && p.Tags.Contains(tag))
                    .ThenByDescending(p => sort == "praised" ? p.Praises.Count : sort == "commented" ? p.Comments.Count : 0)
                    .ThenByDescending(p => p.Created);
                var placelist = new JsonArray();
                foreach (var p in places.Take(3)) placelist.Add(new JsonObject { ["id"] = p.Id, ["thumbnail_url"] = p.Picture });
                list.Add(new JsonObject
                {
                    ["activity"] = "0", ["category"] = (string)n["category"] ?? "", ["category_ext"] = (string)n["category_ext"] ?? "0",
                    ["type"] = (string)n["type"] ?? "", ["value"] = (string)n["sub_type"] ?? "",
                    ["title"] = r.T((string)n["title"] ?? "", (string)n["title_en"] ?? (string)n["title"] ?? ""),
                    ["placelist"] = placelist,
                });
            }
            reply["data"] = new JsonObject { ["list"] = list };
        }

        // ---- a person ----

        /// <summary>MyDetailJosn: data.{id, name, thumbnail_url, gender, age, about_me, counts, isfollow, isme, ...,
        /// places[{id, thumbnail_url}] (the latest place_num), badge{total, havenextpage, response_code, list}}.
        /// Opening someone else's detail records the caller as their visitor; an unknown id or name gives an empty id.</summary>
        [Cmd("wp_detail", Sid.Required)]
        void PersonDetail(Request r, JsonObject reply)
        {
            User u = !string.IsNullOrEmpty(r["id"]) ? (state.Users.TryGetValue(r["id"], out User byId) ? byId : null)
                   : state.FindByDisplayName(r["display_name"]);
            if (u == null) { reply["data"] = new JsonObject { ["id"] = "" }; return; }   // the app says so and goes back
            bool me = u.Id == r.User.Id;
            if (!me)
            {
                u.Visitors.RemoveAll(v => v.UserId == r.User.Id);
                u.Visitors.Insert(0, new Visit { UserId = r.User.Id });
            }
            var own = state.Places.Values.Where(p => p.UserId == u.Id).OrderByDescending(p => p.Created).ToList();
            int num = Math.Clamp(r.Int("place_num", 3), 0, 100);
            var places = new JsonArray();
            foreach (var p in own.Take(num)) places.Add(new JsonObject { ["id"] = p.Id, ["thumbnail_url"] = p.Picture });
            var latest = own.FirstOrDefault();
            bool follows = state.Follows.Contains((r.User.Id, u.Id)), followed = state.Follows.Contains((u.Id, r.User.Id));
            string age = DateTime.TryParse(u.Birthday, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime birth)
                ? (DateTime.Today.Year - birth.Year - (birth.Date > DateTime.Today.AddYears(birth.Year - DateTime.Today.Year) ? 1 : 0)).ToString() : "";
            reply["data"] = new JsonObject
            {
                ["id"] = u.Id, ["name"] = u.DisplayName ?? "", ["thumbnail_url"] = u.HeadPicture,
                ["datetime"] = (latest?.Created ?? u.Created).ToString(ServerState.DateFormat),
                ["latitude"] = latest?.Lat ?? "0", ["longitude"] = latest?.Lon ?? "0", ["distance"] = "",
                ["gender"] = u.Gender == "MALE" ? r.T("男", "Male") : u.Gender == "FEMALE" ? r.T("女", "Female") : "",
                ["age"] = age, ["birthday"] = u.Birthday, ["description"] = "", ["about_me"] = u.AboutMe ?? "", ["url"] = "",
                ["movies"] = "", ["books"] = "", ["music"] = "", ["hobbies"] = "", ["phone_number"] = me ? u.Phone : "",
                ["relationship"] = u.Relationship, ["country"] = u.Country, ["province"] = u.Province, ["city"] = u.City,
                ["email_address"] = me ? u.Email ?? "" : "", ["member_since"] = u.Created.ToString(ServerState.DateFormat),
                ["isfollow"] = follows ? "true" : "false", ["isfriend"] = follows && followed ? "true" : "false", ["isme"] = me ? "true" : "false",
                ["gpoint"] = "0", ["is_tortabex_vip"] = Star(u, "vip"), ["is_super_star"] = Star(u, "super_star"), ["is_organization"] = Star(u, "organization"),
                ["is_zombie"] = state.IsZombie(u) ? "true" : "false", ["zombie_activity"] = state.ZombieActivity(r.User, u),
                ["block_to"] = state.Blocked(u, r.User) ? "1" : "0", ["block_from"] = state.Blocked(r.User, u) ? "1" : "0", ["advdata"] = "",
                ["locdesc"] = latest?.LocDesc ?? "", ["haveloc"] = string.IsNullOrEmpty(latest?.LocDesc) ? "0" : "1",
                ["placecount"] = own.Count.ToString(),
                ["followscount"] = state.Follows.Count(f => f.Follower == u.Id).ToString(),
                ["fanscount"] = state.Follows.Count(f => f.Followed == u.Id).ToString(),
                ["visitorscount"] = u.Visitors.Count.ToString(), ["badgescount"] = "0",
                ["havenextpage"] = own.Count > num ? "true" : "false", ["places"] = places,
                ["badge"] = new JsonObject { ["total"] = "0", ["havenextpage"] = "false", ["response_code"] = "0", ["list"] = new JsonArray() },
            };
        }

        /// <summary>The head-picture upload (NetUploadImg.UploadHeadImage): a multipart request whose "file" part is the
        /// JPEG. It becomes the caller's head picture; data.thumbnail_url is its URL (UploadHeadImageJosn).</summary>
        [Cmd("people_uploadhead", Sid.Required)]
        void UploadHead(Request r, JsonObject reply)
        {
            if (!r.Files.TryGetValue("file", out byte[] bytes) || bytes.Length == 0)
                throw new Refused(r.T("请选择一张图片", "Please choose a picture"));
            bool png = bytes.Length > 4 && bytes[0] == 0x89 && bytes[1] == (byte)'P';
            string name = "head_" + r.User.Id + "_" + state.NewId("head") + (png ? ".png" : ".jpg");
            r.User.HeadPicture = state.AddPicture(name, png ? "image/png" : "image/jpeg", bytes);
            reply["data"] = new JsonObject { ["thumbnail_url"] = r.User.HeadPicture };
        }

        /// <summary>Log-out: forgets the push token (the caller's, and any other account still holding it).</summary>
        [Cmd("people_deleteiphonetoken", Sid.Optional)]
        void DeletePushToken(Request r, JsonObject reply)
        {
            string token = r["token"];
            foreach (var u in state.Users.Values)
                if (u == r.User || (!string.IsNullOrEmpty(token) && u.PushToken == token)) u.PushToken = null;
        }

        // ---- a place ----

        Place FindPlace(Request r, string key) => state.Places.TryGetValue(r[key] ?? "", out Place p) ? p
            : throw new Refused(r.T("该图片已被删除", "This photo has been deleted"));

        /// <summary>Praise, or with canreduce "1" take back the caller's praise. The app reads only rsp;
        /// data.{good_count, comment_good} tell the new state.</summary>
        [Cmd("place_addgood", Sid.Required)]
        void AddGood(Request r, JsonObject reply)
        {
            var p = FindPlace(r, "placeid");
            if (p.Praises.Add(r.User.Id)) p.PraisedAt[r.User.Id] = DateTime.Now;
            else if (r["canreduce"] == "1") p.Praises.Remove(r.User.Id);
            reply["data"] = new JsonObject
            {
                ["good_count"] = p.Praises.Count.ToString(), ["comment_good"] = p.Praises.Contains(r.User.Id) ? "true" : "false",
            };
        }

        [Cmd("place_inappropriate", Sid.Required)]
        void ReportPlace(Request r, JsonObject reply)
        {
            var p = FindPlace(r, "id");
            state.Reports.Add((r.User.Id, p.Id, DateTime.Now));
        }

        /// <summary>Deletes the caller's places (placeids: comma-separated); nothing is deleted if one is someone else's.</summary>
        [Cmd("place_delplace", Sid.Required)]
        void DeletePlaces(Request r, JsonObject reply)
        {
            var ids = (r["placeids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (ids.Length == 0) throw new Refused(r.T("请选择要删除的图片", "Please choose the photos to delete"));
            foreach (string id in ids)
            {
                if (!state.Places.TryGetValue(id, out Place p)) throw new Refused(r.T("该图片已被删除", "This photo has been deleted"));
                if (p.UserId != r.User.Id) throw new Refused(r.T("只能删除自己的图片", "You can only delete your own photos"));
            }
            foreach (string id in ids) state.Places.Remove(id);
        }

        /// <summary>V2_Place_Play {user_id, place_id}: the caller played the place's audio; each viewer's plays count once.</summary>
        [Cmd("v2_place_play", Sid.Required)]
        void PlacePlay(Request r, JsonObject reply)
        {
            var p = FindPlace(r, "place_id");
            if (p.PlayedBy.Add(r.User.Id)) p.PlayCount++;
        }
    }
}
