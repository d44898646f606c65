// Stand-in for the Belrenor JSON server that the syvinor app talks to: the square's and the stars' commands (a square
// category's places as thumbnails or as a feed, the star station, hot and nearby people, the newest / popular / live
// stars). Reply shapes follow CategoryJson, EventListJosn, ResJsonInfo<ResStarDataInfo> and StarJosn; all values are
// strings. The categories are data.json's reference square_categories; the stars are its reference "stars"
// ({user_id, kind: super_star, organization or vip}) that name known users.
using System.Globalization;
using System.Text.Json.Nodes;

namespace BelrenorServer
{
    public partial class Commands
    {
        // ---- a square category ----

        /// <summary>CategoryJson: data.{havenextpage, total, since_id, update_time, list[{id, s_thumbnail_url}]}, num places
        /// after since_id (the last id of the previous page). A location category (category_ext "1") orders the places
        /// with a location by their distance from latitude/longitude and adds mapPoint{mapUrl, locdesc}: a map picture of
        /// that point and the description of the nearest place; without a position its list is empty.</summary>
        [Cmd("v2_place_customizedsquaredetail", Sid.Optional)]
        void CustomizedSquareDetail(Request r, JsonObject reply)
        {
            var category = SquareCategoryOf(r);
            bool located = (string)category["category_ext"] == "1";
            var here = Position(r["latitude"], r["longitude"]);
            var places = located ? (here == null ? new List<Place>() : PlacesByDistance(here.Value)) : CategoryPlaces(category);
            int num = Math.Clamp(r.Int("num", 20), 1, 100);
            int start = places.FindIndex(p => p.Id == r["since_id"]) + 1;
            var page = places.Skip(start).Take(num).ToList();
            var list = new JsonArray();
            foreach (var p in page) list.Add(new JsonObject { ["id"] = p.Id, ["s_thumbnail_url"] = p.Picture });
            var data = new JsonObject
            {
                ["havenextpage"] = start + page.Count < places.Count ? "true" : "false", ["total"] = places.Count.ToString(),
                ["since_id"] = page.Count > 0 ? page[page.Count - 1].Id : r["since_id"] ?? "",
                ["update_time"] = DateTime.Now.ToString(ServerState.DateFormat), ["list"] = list,
            };
            if (located && here != null)
            {
                var (lat, lon) = here.Value;
                string map = string.Format(CultureInfo.InvariantCulture, "map_{0:F3}_{1:F3}.png", lat, lon);
                string mapUrl = state.Pictures.ContainsKey(map) ? ServerState.PictureUrl(map) : state.AddPicture(map, "image/png", Placeholders.Png(240, 160, 0xd8, 0xe4, 0xc8));
                data["mapPoint"] = new JsonObject
                {
                    ["mapUrl"] = mapUrl,
                    ["locdesc"] = places.Count > 0 && places[0].LocDesc != "" ? places[0].LocDesc : string.Format(CultureInfo.InvariantCulture, "{0:F4}, {1:F4}", lat, lon),
                };
            }
            reply["data"] = data;
        }

        /// <summary>EventListJosn: the category's places as feed events (EventJson), num from offset, newest first within
        /// the category's order.</summary>
        [Cmd("place_squaredetail", Sid.Optional)]
        void SquareDetail(Request r, JsonObject reply)
        {
            var places = CategoryPlaces(SquareCategoryOf(r));
            int num = Math.Clamp(r.Int("num", 20), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            var events = new JsonArray();
            foreach (var p in places.Skip(offset).Take(num)) events.Add(EventJson(p, r.User));
            reply["data"] = new JsonObject
            {
                ["totno"] = places.Count.ToString(), ["from_date"] = "",
                ["havenextpage"] = offset + num < places.Count ? "true" : "false",
                ["update_time"] = DateTime.Now.ToString(ServerState.DateFormat), ["data"] = events,
            };
        }

        JsonObject SquareCategoryOf(Request r) =>
            (state.Reference["square_categories"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .FirstOrDefault(c => (string)c["type"] == r["type"] && ((string)c["sub_type"] ?? "") == (r["sub_type"] ?? ""))
            ?? throw new Refused(r.T("该分类不存在", "There is no such category"));

        /// <summary>A tag category: the places with its tag, newest first. Any other: all places by its sort.</summary>
        List<Place> CategoryPlaces(JsonObject category)
        {
            string tag = (string)category["tag"] ?? "", sort = (string)category["sort"] ?? "newest";
            return state.Places.Values.Where(p => tag == "" || p.Tags.Contains(tag))
                .OrderByDescending(p => sort == "praised" ? p.Praises.Count : sort == "commented" ? p.Comments.Count : 0)
                .ThenByDescending(p => p.Created).ThenByDescending(p => int.TryParse(p.Id, out int n) ? n : 0).ToList();
        }

        List<Place> PlacesByDistance((double Lat, double Lon) here) =>
            state.Places.Values.Where(p => Position(p.Lat, p.Lon) != null)
                .OrderBy(p => Km(here, Position(p.Lat, p.Lon).Value)).ToList();

        /// <summary>A point from text; null when missing or 0,0 (the app sends 0,0 when it has no position).</summary>
        static (double Lat, double Lon)? Position(string lat, string lon) =>
            double.TryParse(lat, NumberStyles.Float, CultureInfo.InvariantCulture, out double a)
            && double.TryParse(lon, NumberStyles.Float, CultureInfo.InvariantCulture, out double b) && (a != 0 || b != 0)
                ? (a, b) : null;

        /// <summary>The great-circle distance in km.</summary>
        static double Km((double Lat, double Lon) x, (double Lat, double Lon) y)
        {
            double d2r = Math.PI / 180, dLat = (y.Lat - x.Lat) * d2r, dLon = (y.Lon - x.Lon) * d2r;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(x.Lat * d2r) * Math.Cos(y.Lat * d2r) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(a));
        }

        // ---- people ----

        /// <summary>ResStarDataInfo: the star users in the data file's order, num from offset.</summary>
        [Cmd("star_station", Sid.Optional)]
        void StarStation(Request r, JsonObject reply) => reply["data"] = PeoplePage(r, Stars().Select(s => s.User).ToList());

        /// <summary>ResStarDataInfo: everyone, the most praised first (then the most followed).</summary>
        [Cmd("people_hotuser", Sid.Optional)]
        void HotUsers(Request r, JsonObject reply) =>
            reply["data"] = PeoplePage(r, state.Users.Values.OrderByDescending(Praised).ThenByDescending(Fans)
                .ThenBy(u => int.TryParse(u.Id, out int n) ? n : 0).ToList());

        /// <summary>ResStarDataInfo: the others whose latest located photo is within distance km of latitude/longitude,
        /// the nearest first.</summary>
        [Cmd("people_nearbyuser", Sid.Optional)]
        void NearbyUsers(Request r, JsonObject reply)
        {
            var here = Position(r["latitude"], r["longitude"]);
            double radius = double.TryParse(r["distance"], NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 5;
            var near = new List<(User User, double Km)>();
            if (here != null)
                foreach (var u in state.Users.Values.Where(u => u.Id != (r.User?.Id ?? r["user_id"])))
                {
                    var at = state.Places.Values.Where(p => p.UserId == u.Id && Position(p.Lat, p.Lon) != null)
                        .OrderByDescending(p => p.Created).Select(p => Position(p.Lat, p.Lon)).FirstOrDefault();
                    if (at != null && Km(here.Value, at.Value) <= radius) near.Add((u, Km(here.Value, at.Value)));
                }
            reply["data"] = PeoplePage(r, near.OrderBy(n => n.Km).Select(n => n.User).ToList());
        }

        /// <summary>ResStarDataInfo {total, has_next, list[StarList]}: num people from offset; hot_place holds a person's
        /// three most praised photos.</summary>
        JsonObject PeoplePage(Request r, List<User> people)
        {
            int num = Math.Clamp(r.Int("num", 10), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            var list = new JsonArray();
            foreach (var u in people.Skip(offset).Take(num))
            {
                var own = state.Places.Values.Where(p => p.UserId == u.Id).ToList();
                var hot = new JsonArray();
                foreach (var p in own.OrderByDescending(p => p.Praises.Count).ThenByDescending(p => p.Created).Take(3))
                    hot.Add(new JsonObject { ["id"] = p.Id, ["thumbnail_url"] = p.Picture, ["title"] = p.Title, ["tag"] = string.Join(";", p.Tags) });
                string kind = StarKind(u);
                list.Add(new JsonObject
                {
                    ["thumbnail_url"] = u.HeadPicture, ["user_id"] = u.Id, ["display_name"] = u.DisplayName ?? "",
                    ["place_count"] = own.Count.ToString(), ["follows_count"] = state.Follows.Count(f => f.Follower == u.Id).ToString(),
                    ["followee_count"] = state.Follows.Count(f => f.Follower == u.Id).ToString(), ["fan_count"] = Fans(u).ToString(),
                    ["is_online"] = Online(u) == "1" ? "true" : "false", ["age"] = Age(u),
                    ["gender"] = u.Gender == "MALE" ? "m" : u.Gender == "FEMALE" ? "f" : "",
                    ["is_follow"] = r.User != null && state.Follows.Contains((r.User.Id, u.Id)) ? "true" : "false",
                    ["good_count"] = Praised(u).ToString(), ["about_me"] = u.AboutMe ?? "",
                    ["is_vip"] = kind == "vip" ? "true" : "false", ["is_super_star"] = kind == "super_star" ? "true" : "false",
                    ["is_organization"] = kind == "organization" ? "true" : "false", ["hot_place"] = hot,
                });
            }
            return new JsonObject { ["total"] = people.Count.ToString(), ["has_next"] = offset + num < people.Count ? "true" : "false", ["list"] = list };
        }

        // ---- the stars' square ----

        /// <summary>StarJosn: the stars whose latest photo is newest first.</summary>
        [Cmd("star_news", Sid.Required)]
        void StarNews(Request r, JsonObject reply) =>
            reply["data"] = StarPage(r, Stars().Select(s => s.User).OrderByDescending(LatestPhoto).ToList());

        /// <summary>StarJosn: the stars with the most fans first.</summary>
        [Cmd("star_popular", Sid.Required)]
        void StarPopular(Request r, JsonObject reply) =>
            reply["data"] = StarPage(r, Stars().Select(s => s.User).OrderByDescending(Fans).ToList());

        /// <summary>StarJosn: the stars online now, the latest photo first.</summary>
        [Cmd("star_live", Sid.Required)]
        void StarLive(Request r, JsonObject reply) =>
            reply["data"] = StarPage(r, Stars().Select(s => s.User).Where(u => Online(u) == "1").OrderByDescending(LatestPhoto).ToList());

        /// <summary>StarJosn data {data[StarJosnDataData], havenextpage, total}: num stars from offset.</summary>
        JsonObject StarPage(Request r, List<User> stars)
        {
            int num = Math.Clamp(r.Int("num", 20), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            var list = new JsonArray();
            foreach (var u in stars.Skip(offset).Take(num))
                list.Add(new JsonObject
                {
                    ["thumbnail_url"] = u.HeadPicture, ["user_id"] = u.Id, ["display_name"] = u.DisplayName ?? "",
                    ["gender"] = u.Gender == "MALE" ? r.T("男", "Male") : u.Gender == "FEMALE" ? r.T("女", "Female") : "",
                    ["status"] = "1", ["online"] = Online(u) == "1" ? "true" : "false", ["age"] = Age(u),
                    ["is_tortabex_vip"] = StarKind(u) == "vip" ? "true" : "false",
                    ["place_count"] = state.Places.Values.Count(p => p.UserId == u.Id).ToString(),
                    ["follows_count"] = state.Follows.Count(f => f.Follower == u.Id).ToString(), ["fans_count"] = Fans(u).ToString(),
                    ["isfollow"] = state.Follows.Contains((r.User.Id, u.Id)) ? "true" : "false",
                });
            return new JsonObject { ["data"] = list, ["havenextpage"] = offset + num < stars.Count ? "true" : "false", ["total"] = stars.Count.ToString() };
        }

        IEnumerable<(User User, string Kind)> Stars() =>
            (state.Reference["stars"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .Where(s => state.Users.ContainsKey((string)s["user_id"] ?? ""))
                .Select(s => (state.Users[(string)s["user_id"]], (string)s["kind"] ?? ""));

        string StarKind(User u) => Stars().FirstOrDefault(s => s.User == u).Kind ?? "";
        /// <summary>A star mark (is_tortabex_vip: "vip", is_super_star, is_organization) of the user (null: none).</summary>
        string Star(User u, string kind) => StarKind(u) == kind ? "true" : "false";
        int Fans(User u) => state.Follows.Count(f => f.Followed == u.Id);
        int Praised(User u) => state.Places.Values.Where(p => p.UserId == u.Id).Sum(p => p.Praises.Count);
        DateTime LatestPhoto(User u) => state.Places.Values.Where(p => p.UserId == u.Id).Select(p => p.Created).DefaultIfEmpty(DateTime.MinValue).Max();
    }
}
