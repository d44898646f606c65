// Stand-in for the Belrenor JSON server that the syvinor app talks to: the search commands (photos by a key, people by
// a key) and the newest places. Reply shapes follow SearchPlaceListJosn, UserJson and PopularListJosn; all values are strings.
using System.Text.Json.Nodes;

namespace BelrenorServer
{
    public partial class Commands
    {
        /// <summary>place_news {num, offset}: PopularListJosn data.data[{id, thumbnail_url, url}], the newest places first.</summary>
        [Cmd("place_news", Sid.Optional)]
        void PlaceNews(Request r, JsonObject reply)
        {
            var (page, _, _) = PageOf(r, NewestFirst(state.Places.Values), 24);
            var list = new JsonArray();
            foreach (var p in page) list.Add(new JsonObject { ["id"] = p.Id, ["thumbnail_url"] = p.Picture, ["url"] = p.Picture });
            reply["data"] = new JsonObject { ["data"] = list };
        }

        /// <summary>search_place {searchkey, num, offset}: SearchPlaceListJosn data.{total, havenextpage, data[{id,
        /// thumbnail_url}]}, the places whose title or a tag holds the key, newest first.</summary>
        [Cmd("search_place", Sid.Optional)]
        void SearchPlace(Request r, JsonObject reply)
        {
            string key = SearchKey(r);
            var found = NewestFirst(state.Places.Values.Where(p => HoldsKey(p.Title, key) || p.Tags.Any(t => HoldsKey(t, key))));
            var (page, total, more) = PageOf(r, found, 24);
            var list = new JsonArray();
            foreach (var p in page) list.Add(new JsonObject { ["id"] = p.Id, ["thumbnail_url"] = p.Picture });
            reply["data"] = new JsonObject { ["total"] = total, ["havenextpage"] = more, ["data"] = list };
        }

        /// <summary>search_searchuser {searchkey, num, offset}: UserJson data.{total, havenextpage, peoplearray[...]}, the users
        /// whose name holds the key, with where and what they posted last.</summary>
        [Cmd("search_searchuser", Sid.Optional)]
        void SearchUser(Request r, JsonObject reply)
        {
            string key = SearchKey(r);
            var found = state.Users.Values.Where(u => HoldsKey(u.DisplayName, key)).OrderBy(u => int.TryParse(u.Id, out int n) ? n : 0);
            var (page, total, more) = PageOf(r, found, 10);
            var people = new JsonArray();
            foreach (var u in page)
            {
                var last = NewestFirst(state.Places.Values.Where(p => p.UserId == u.Id)).FirstOrDefault();
                people.Add(new JsonObject
                {
                    ["userid"] = u.Id, ["username"] = u.DisplayName ?? "", ["userurl"] = u.HeadPicture, ["online"] = "0",
                    ["gender"] = u.Gender == "MALE" ? r.T("男", "Male") : u.Gender == "FEMALE" ? r.T("女", "Female") : "",
                    ["birthday"] = u.Birthday, ["userlat"] = last?.Lat ?? "0", ["userlon"] = last?.Lon ?? "0",
                    ["locdesc"] = last?.LocDesc ?? "", ["userlastplacename"] = last?.Title ?? "", ["userlastplaceid"] = last?.Id ?? "",
                    ["userlastplacetime"] = last?.Created.ToString(ServerState.DateFormat) ?? "",
                });
            }
            reply["data"] = new JsonObject { ["total"] = total, ["havenextpage"] = more, ["peoplearray"] = people };
        }

        static string SearchKey(Request r) => r["searchkey"]?.Trim() is string k && k != "" ? k
            : throw new Refused(r.T("请输入要搜索的内容", "Please enter what to search for"));

        static bool HoldsKey(string text, string key) => text != null && text.Contains(key, StringComparison.OrdinalIgnoreCase);

        static IEnumerable<Place> NewestFirst(IEnumerable<Place> places) =>
            places.OrderByDescending(p => p.Created).ThenByDescending(p => int.TryParse(p.Id, out int n) ? n : 0);

        /// <summary>The num items from offset, the total as text and whether more follow ("true"/"false").</summary>
        static (List<T> Page, string Total, string More) PageOf<T>(Request r, IEnumerable<T> all, int num)
        {
            var list = all.ToList();
            int n = Math.Clamp(r.Int("num", num), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            return (list.Skip(offset).Take(n).ToList(), list.Count.ToString(), offset + n < list.Count ? "true" : "false");
        }
    }
}
