// Stand-in for the Belrenor JSON server that the syvinor app talks to: the commands that several pages send
// (following and unfollowing a person, writing a private message, the hot tags).
using System.Text.Json.Nodes;

namespace BelrenorServer
{
    public partial class Commands
    {
        /// <summary>people_addfollow {uid, followid}: the caller follows the person.</summary>
        [Cmd("people_addfollow", Sid.Required)]
        void AddFollow(Request r, JsonObject reply)
        {
            var followed = FollowTarget(r);
            state.Follows.Add((r.User.Id, followed.Id));
            reply["data"] = new JsonObject { ["follow"] = "SUCCESS" };      // PeopleFollowJosn
        }

        /// <summary>people_delfollow {uid, followid}: the caller stops following the person.</summary>
        [Cmd("people_delfollow", Sid.Required)]
        void DelFollow(Request r, JsonObject reply)
        {
            var followed = FollowTarget(r);
            state.Follows.Remove((r.User.Id, followed.Id));
            reply["data"] = new JsonObject { ["follow"] = "SUCCESS" };
        }

        User FollowTarget(Request r)
        {
            if (!state.Users.TryGetValue(r["followid"] ?? "", out User followed))
                throw new Refused(r.T("用户不存在", "This user does not exist"));
            if (followed.Id == r.User.Id) throw new Refused(r.T("不能关注自己", "You cannot follow yourself"));
            return followed;
        }

        /// <summary>message_write {userid, subject, body, list:[to]}: a private message from the caller to each listed user.</summary>
        [Cmd("message_write", Sid.Required)]
        void MessageWrite(Request r, JsonObject reply)
        {
            string body = r["body"];
            if (string.IsNullOrWhiteSpace(body)) throw new Refused(r.T("消息不能为空", "The message is empty"));
            var to = (r.Data["list"] as JsonArray)?.Select(n => n?.ToString()).Where(id => !string.IsNullOrEmpty(id)).ToList() ?? new List<string>();
            if (to.Count == 0 || to.Any(id => !state.Users.ContainsKey(id))) throw new Refused(r.T("用户不存在", "This user does not exist"));
            foreach (var id in to)
                state.Messages.Add(new Message { Id = state.NewId("message"), FromId = r.User.Id, ToId = id, Body = body });
        }

        /// <summary>people_gettags: PeopleTagsJosn, the tags of the places, those that most places carry first.</summary>
        [Cmd("people_gettags", Sid.Optional)]
        void GetTags(Request r, JsonObject reply)
        {
            var hot = state.Places.Values.SelectMany(p => p.Tags.Distinct()).GroupBy(t => t).OrderByDescending(g => g.Count()).Select(g => g.Key).ToList();
            reply["data"] = new JsonObject
            {
                ["hot_tag_list"] = new JsonArray(hot.Select(t => (JsonNode)t).ToArray()),
                ["tag_list"] = new JsonArray(hot.Select(t => (JsonNode)t).ToArray()),
                ["user_tag_list"] = new JsonArray(),
                ["activity_tag_list"] = new JsonArray(),
            };
        }
    }
}
