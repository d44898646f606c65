// Stand-in for the Belrenor JSON server that the syvinor app talks to: the commands of a place's page (its comments,
// commenting, replying to a comment, forwarding to linked accounts) and the search among the people one follows that
// the @-friend page sends. A comment, reply or forward is one of the place's comments (a forward when it says so) and
// an event in the follow feed of its author and of the author's followers.
using System.Text.Json.Nodes;

namespace BelrenorServer
{
    public partial class Commands
    {
        /// <summary>place_getcomment {id, offset, num}: PlaceCommentJosn data.{havenextpage, total, commentarray},
        /// newest first as in place_detail.</summary>
        [Cmd("place_getcomment", Sid.Optional)]
        void GetComments(Request r, JsonObject reply)
        {
            var p = FindPlace(r, "id");
            int num = Math.Clamp(r.Int("num", 30), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            var page = new JsonArray();
            foreach (var c in Enumerable.Reverse(p.Comments).Skip(offset).Take(num)) page.Add(CommentJson(c));
            reply["data"] = new JsonObject
            {
                ["havenextpage"] = offset + num < p.Comments.Count ? "true" : "false",
                ["total"] = p.Comments.Count.ToString(), ["commentarray"] = page,
            };
        }

        /// <summary>place_addcomment {uid, id, comment}: the caller's comment on the place.</summary>
        [Cmd("place_addcomment", Sid.Required)]
        void AddComment(Request r, JsonObject reply)
        {
            var p = FindPlace(r, "id");
            Comment(r, p, r["comment"], null);
            Happened(r, p, "comment", r["comment"]);
        }

        /// <summary>place_replycomment {uid, id, comment, old_comment, reply_uid}: the caller's answer to reply_uid's comment.</summary>
        [Cmd("place_replycomment", Sid.Required)]
        void ReplyComment(Request r, JsonObject reply)
        {
            var p = FindPlace(r, "id");
            if (!state.Users.ContainsKey(r["reply_uid"] ?? "")) throw new Refused(r.T("用户不存在", "This user does not exist"));
            Comment(r, p, r["comment"], r["reply_uid"]);
            Happened(r, p, "reply", r["comment"]);
        }

        /// <summary>event_addforward {uid, placeid, connect_list:[en], comment, is_comment}: the caller forwards the place
        /// to those of the listed accounts they have linked; with is_comment "true" the words are also a comment.</summary>
        [Cmd("event_addforward", Sid.Required)]
        void AddForward(Request r, JsonObject reply)
        {
            var p = FindPlace(r, "placeid");
            var accounts = (r.Data["connect_list"] as JsonArray)?.Select(n => n?.ToString()).Where(r.User.Connected.Contains).ToList();
            if (accounts == null || accounts.Count == 0)
                throw new Refused(r.T("请选择要分享到的已绑定账号", "Please choose a linked account to share to"));
            string words = r["comment"]?.Trim() ?? "";
            if (r["is_comment"] == "true" && words != "") Comment(r, p, words, null);
            p.Forwards++;
            p.ForwardedBy.Add((r.User.Id, DateTime.Now));
            Happened(r, p, "forward", words).Accounts.AddRange(accounts);
        }

        void Comment(Request r, Place p, string text, string replyTo)
        {
            if (string.IsNullOrWhiteSpace(text)) throw new Refused(r.T("评论不能为空", "The comment is empty"));
            p.Comments.Add(new Comment { Id = state.NewId("comment"), UserId = r.User.Id, Text = text.Trim(), ReplyUserId = replyTo });
        }

        PlaceEvent Happened(Request r, Place p, string operation, string text)
        {
            var e = new PlaceEvent { Id = state.NewId("placeevent"), Operation = operation, UserId = r.User.Id, PlaceId = p.Id, Text = text?.Trim() ?? "" };
            state.PlaceEvents.Add(e);
            return e;
        }

        /// <summary>The follow feed's items: each place as its post and each comment, reply or forward by the caller or by
        /// whom they follow (with its place), up to <paramref name="until"/> (yyyy-MM-dd HH:mm), newest first. Other
        /// feeds: the places only.</summary>
        List<(Place Place, PlaceEvent By)> FeedOf(List<Place> places, Request r, string until)
        {
            var items = places.Select(p => (Place: p, By: (PlaceEvent)null, When: p.Created)).ToList();
            if (r["type"] == "follow")
                foreach (var e in state.PlaceEvents)
                    if ((e.UserId == r.User.Id || state.Follows.Contains((r.User.Id, e.UserId))) && state.Places.TryGetValue(e.PlaceId, out Place p)
                        && (until == null || e.Created.ToString(ServerState.DateFormat).CompareTo(until) <= 0))
                        items.Add((p, e, e.Created));
            return items.OrderByDescending(i => i.When).Select(i => (i.Place, i.By)).ToList();
        }

        /// <summary>A feed event of the place (EventJson) as done by the event's author; unchanged for the place's post.</summary>
        JsonObject DoneBy(JsonObject item, PlaceEvent by)
        {
            if (by == null) return item;
            state.Users.TryGetValue(by.UserId, out User u);
            item["event_id"] = by.Id;
            item["operation"] = by.Operation;
            item["operation_name"] = by.Operation;
            item["user_id"] = by.UserId;
            item["display_name"] = u?.DisplayName ?? "";
            item["user_thumbnail_url"] = u?.HeadPicture ?? ServerState.PictureUrl(ServerState.DefaultHead);
            item["is_tortabex_vip"] = Star(u, "vip");
            item["is_super_star"] = Star(u, "super_star");
            item["is_organization"] = Star(u, "organization");
            item["creation_datetime"] = by.Created.ToString(ServerState.DateFormat);
            return item;
        }

        /// <summary>search_searchmy {userid, type:"follow", searchkey}: SearchMyFollowJosn data.{peoplearray, havenextpage,
        /// total}, the people the caller follows whose name holds the key; username is the name the app puts after "@".</summary>
        [Cmd("search_searchmy", Sid.Required)]
        void SearchMy(Request r, JsonObject reply)
        {
            string key = r["searchkey"]?.Trim() ?? "";
            var people = state.Follows.Where(f => f.Follower == r.User.Id).Select(f => state.Users.GetValueOrDefault(f.Followed))
                .Where(u => u != null && (u.DisplayName ?? "").Contains(key, StringComparison.OrdinalIgnoreCase))
                .OrderBy(u => u.DisplayName, StringComparer.OrdinalIgnoreCase).ToList();
            var array = new JsonArray();
            foreach (var u in people)
                array.Add(new JsonObject
                {
                    ["userid"] = u.Id, ["username"] = u.DisplayName ?? "", ["userlat"] = "0", ["userlon"] = "0",
                    ["userurl"] = u.HeadPicture, ["gender"] = u.Gender, ["birthday"] = u.Birthday, ["locdesc"] = "",
                    ["distance"] = "", ["is_tortabex_vip"] = "false",
                    ["place_count"] = state.Places.Values.Count(p => p.UserId == u.Id).ToString(),
                    ["follows_count"] = state.Follows.Count(f => f.Follower == u.Id).ToString(),
                    ["fans_count"] = state.Follows.Count(f => f.Followed == u.Id).ToString(),
                    ["isfollow"] = "true",
                });
            reply["data"] = new JsonObject { ["peoplearray"] = array, ["havenextpage"] = "false", ["total"] = people.Count.ToString() };
        }
    }
}
