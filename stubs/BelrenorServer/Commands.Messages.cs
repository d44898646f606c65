// Stand-in for the Belrenor JSON server that the syvinor app talks to: the messages commands (the reminders and the
// private messages received, the people one writes with, a conversation, deleting a reminder or message, deleting a
// conversation). Reply shapes follow MessageJosn, ContactsJosn, ConversationJosn and DeleteWarnJson; all values are strings.
using System.Text.Json.Nodes;

namespace BelrenorServer
{
    public partial class Commands
    {
        /// <summary>message_list {uid, message_type, folder_type, offset, num, since_id}: MessageJosn. message_type "1": the
        /// caller's reminders, else the private messages they received; newest first, paged by offset/num. since_id (echoed:
        /// the first page's time) keeps later pages from shifting. Listing the newest reminders marks them seen.</summary>
        [Cmd("message_list", Sid.Required)]
        void MessageList(Request r, JsonObject reply)
        {
            int num = Math.Clamp(r.Int("num", 10), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            long since = long.TryParse(r["since_id"], out long s) && s > 0 ? s : DateTime.Now.Ticks;
            var items = new List<JsonObject>();
            if (r["message_type"] == "1")
            {
                if (offset == 0) r.User.RemindersSeen = DateTime.Now;
                foreach (var x in state.Reminders(r.User).Where(x => x.When.Ticks <= since))
                    items.Add(MessageItem(x.Id, x.FromId, r.User, Subject(r, x.Type, x.FromId), x.Body, x.When, "1", x.Type, x.Place));
            }
            else
                foreach (var m in state.MessagesOf(r.User).Where(m => m.ToId == r.User.Id && m.Created.Ticks <= since))
                    items.Add(MessageItem(m.Id, m.FromId, r.User, Subject(r, "", m.FromId), m.Body, m.Created, "0", "", null));
            var (messages, notices) = state.Unread(r.User);
            reply["data"] = new JsonObject
            {
                ["data"] = new JsonArray(items.Skip(offset).Take(num).ToArray<JsonNode>()), ["totnum"] = items.Count.ToString(),
                ["unread_0"] = messages.ToString(), ["unread_1"] = notices.ToString(), ["unread_2"] = "0",
                ["havenextpage"] = offset + num < items.Count ? "true" : "false", ["advdata"] = "", ["since_id"] = since.ToString(),
            };
        }

        string Subject(Request r, string type, string fromId)
        {
            string name = Person(fromId)?.DisplayName ?? "";
            return type switch
            {
                "addcomment" => r.T(name + " 评论了你的图片", name + " commented on your photo"),
                "replycomment" => r.T(name + " 回复了你的评论", name + " replied to your comment"),
                "addgood" => r.T(name + " 赞了你的图片", name + " liked your photo"),
                "addforward" => r.T(name + " 转发了你的图片", name + " forwarded your photo"),
                _ => r.T(name + " 给你发了私信", name + " sent you a message"),
            };
        }

        User Person(string id) => state.Users.TryGetValue(id ?? "", out User u) ? u : null;

        /// <summary>A reminder or a private message as MessageJosnDataData.</summary>
        JsonObject MessageItem(string id, string fromId, User to, string subject, string body, DateTime when, string messageType, string targetType, Place p)
        {
            var from = Person(fromId);
            return new JsonObject
            {
                ["id"] = id, ["from_userid"] = fromId, ["from_display_name"] = from?.DisplayName ?? "",
                ["from_account_image"] = from?.HeadPicture ?? ServerState.PictureUrl(ServerState.DefaultHead),
                ["from_is_vip"] = "false", ["from_is_tortabex_vip"] = "false",
                ["to_userid"] = to.Id, ["to_display_name"] = to.DisplayName ?? "", ["to_account_image"] = to.HeadPicture,
                ["to_is_vip"] = "false", ["to_is_tortabex_vip"] = "false", ["flags"] = "", ["mime_type"] = "",
                ["subject"] = subject, ["body"] = body, ["received_date"] = when.ToString(ServerState.DateFormat),
                ["sub_type"] = "", ["ext_data"] = "", ["message_type"] = messageType, ["target_type"] = targetType,
                ["target_id"] = p?.Id ?? "", ["target_name"] = p?.Title ?? "", ["thumbnail_url"] = p?.Picture ?? "", ["tmp_subject"] = "",
                ["audio"] = "", ["audio_length"] = "0",
            };
        }

        /// <summary>message_contacts {userid, offset, num}: ContactsJosn, the people the caller has messages with, the latest
        /// conversation first, each with its last message and the caller's unread count.</summary>
        [Cmd("message_contacts", Sid.Required)]
        void MessageContacts(Request r, JsonObject reply)
        {
            int num = Math.Clamp(r.Int("num", 10), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            var contacts = state.MessagesOf(r.User).GroupBy(m => m.FromId == r.User.Id ? m.ToId : m.FromId).ToList();  // newest first
            var list = new JsonArray();
            foreach (var c in contacts.Skip(offset).Take(num))
            {
                var u = Person(c.Key);
                var last = c.First();
                list.Add(new JsonObject
                {
                    ["user_id"] = c.Key, ["display_name"] = u?.DisplayName ?? "",
                    ["thumbnail_url"] = u?.HeadPicture ?? ServerState.PictureUrl(ServerState.DefaultHead), ["is_tortabex_vip"] = "false",
                    ["is_receive"] = last.ToId == r.User.Id ? "1" : "0", ["total_count"] = c.Count().ToString(),
                    ["unread_count"] = c.Count(m => m.ToId == r.User.Id && !m.Read).ToString(),
                    ["content"] = last.Body, ["last_contact_time"] = last.Created.ToString(ServerState.DateFormat), ["online"] = "0",
                });
            }
            var (messages, notices) = state.Unread(r.User);
            reply["data"] = new JsonObject
            {
                ["data"] = list, ["total"] = contacts.Count.ToString(), ["unread_0"] = messages.ToString(), ["unread_1"] = notices.ToString(),
                ["havenextpage"] = offset + num < contacts.Count ? "true" : "false", ["advdata"] = "",
            };
        }

        User OtherSide(Request r) => Person(r["userid"]) ?? throw new Refused(r.T("用户不存在", "This user does not exist"));

        /// <summary>message_conversation {selfid, userid, offset, num}: ConversationJosn, the messages between the caller and
        /// the user, newest first (pos "right": the caller's own); the caller has now read those they received.</summary>
        [Cmd("message_conversation", Sid.Required)]
        void MessageConversation(Request r, JsonObject reply)
        {
            int num = Math.Clamp(r.Int("num", 10), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            var other = OtherSide(r);
            var talk = state.MessagesOf(r.User).Where(m => m.FromId == other.Id || m.ToId == other.Id).ToList();
            var list = new JsonArray();
            foreach (var m in talk.Skip(offset).Take(num))
            {
                User from = m.FromId == r.User.Id ? r.User : other, to = from == other ? r.User : other;
                list.Add(new JsonObject
                {
                    ["id"] = m.Id, ["from_userid"] = from.Id, ["from_display_name"] = from.DisplayName ?? "",
                    ["from_account_image"] = from.HeadPicture, ["from_is_vip"] = "false", ["from_is_tortabex_vip"] = "false",
                    ["to_userid"] = to.Id, ["to_display_name"] = to.DisplayName ?? "", ["to_account_image"] = to.HeadPicture,
                    ["to_is_vip"] = "false", ["to_is_tortabex_vip"] = "false", ["mime_type"] = "", ["subject"] = "", ["body"] = m.Body,
                    ["received_date"] = m.Created.ToString(ServerState.DateFormat), ["sub_type"] = "", ["ext_data"] = "",
                    ["target_id"] = "", ["target_name"] = "", ["target_type"] = "", ["tmp_subject"] = "",
                    ["pos"] = from == r.User ? "right" : "left",
                });
            }
            foreach (var m in talk.Where(m => m.ToId == r.User.Id)) m.Read = true;
            var (messages, notices) = state.Unread(r.User);
            reply["data"] = new JsonObject
            {
                ["data"] = list, ["totnum"] = talk.Count.ToString(), ["unread_0"] = messages.ToString(), ["unread_1"] = notices.ToString(),
                ["havenextpage"] = offset + num < talk.Count ? "true" : "false", ["advdata"] = "",
            };
        }

        /// <summary>message_delete {userid, list:[id]}: removes the caller's reminders or private messages (from their side
        /// only); nothing is removed if one id is not theirs. DeleteWarnJson: data.data "success".</summary>
        [Cmd("message_delete", Sid.Required)]
        void MessageDelete(Request r, JsonObject reply)
        {
            var ids = (r.Data["list"] as JsonArray)?.Select(n => n?.ToString()).ToList() ?? new List<string>();
            var reminders = state.Reminders(r.User).Select(x => x.Id).ToHashSet();
            var messages = state.MessagesOf(r.User).ToDictionary(m => m.Id);
            if (ids.Count == 0 || ids.Any(id => !reminders.Contains(id) && !messages.ContainsKey(id)))
                throw new Refused(r.T("该消息已被删除", "This message has been deleted"));
            foreach (string id in ids)
                if (reminders.Contains(id)) r.User.DeletedReminders.Add(id);
                else messages[id].DeletedBy.Add(r.User.Id);
            reply["data"] = new JsonObject { ["data"] = "success" };
        }

        /// <summary>message_deleteall {selfid, userid}: the caller's side of the whole conversation with the user goes.</summary>
        [Cmd("message_deleteall", Sid.Required)]
        void MessageDeleteAll(Request r, JsonObject reply)
        {
            var other = OtherSide(r);
            foreach (var m in state.MessagesOf(r.User).Where(m => m.FromId == other.Id || m.ToId == other.Id)) m.DeletedBy.Add(r.User.Id);
        }
    }
}
