// Stand-in for the Belrenor JSON server that the syvinor app talks to: a person's commands (their photos by day,
// whom they follow, their fans and visitors, their places and badges; waving, blocking, shaking an inactive person).
// Reply shapes follow CalendarListJosn, FansListJosn, VisitorListJosn, PeopleWaveJosn, ZombieJson, PlaceListJosn and
// BadgeListJosn; all values are strings.
using System.Globalization;
using System.Text.Json.Nodes;

namespace BelrenorServer
{
    public partial class Commands
    {
        /// <summary>Days of photos in one people_calendar page.</summary>
        public const int CalendarDays = 7;
        const string DayFormat = "yyyy-MM-dd";
        static readonly string[] WeekZh = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };

        User Person(Request r, string key) => state.Users.TryGetValue(r[key] ?? "", out User u) ? u
            : throw new Refused(r.T("用户不存在", "This user does not exist"));

        /// <summary>people_calendar {userid, from_date}: the person's photos grouped by day, newest day first, CalendarDays
        /// days a page. from_date "" starts at the newest day; the reply's from_date is the page's oldest day, and the next
        /// page (the app sends it back) holds the days before it.</summary>
        [Cmd("people_calendar", Sid.Required)]
        void PeopleCalendar(Request r, JsonObject reply)
        {
            var u = Person(r, "userid");
            bool after = DateTime.TryParseExact(r["from_date"], DayFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime from);
            var days = state.PlacesOf(u).GroupBy(p => p.Created.Date).Where(g => !after || g.Key < from).ToList();
            var page = new JsonArray();
            foreach (var day in days.Take(CalendarDays))
            {
                var d = day.Key;
                var pictures = new JsonArray();
                foreach (var p in day) pictures.Add(new JsonObject { ["id"] = p.Id, ["thumbnail_url"] = p.Picture });
                page.Add(new JsonObject
                {
                    ["year"] = d.ToString("yyyy.MM", CultureInfo.InvariantCulture), ["day"] = d.ToString("dd", CultureInfo.InvariantCulture),
                    ["week"] = r.T(WeekZh[(int)d.DayOfWeek], d.DayOfWeek.ToString()), ["time"] = d.ToString(DayFormat, CultureInfo.InvariantCulture),
                    ["last_week_day"] = d.AddDays((7 - (int)d.DayOfWeek) % 7).ToString(DayFormat, CultureInfo.InvariantCulture),
                    ["picture"] = pictures,
                });
            }
            reply["data"] = new JsonObject
            {
                ["from_date"] = days.Count > 0 ? days.Take(CalendarDays).Last().Key.ToString(DayFormat, CultureInfo.InvariantCulture) : r["from_date"] ?? "",
                ["havenextpage"] = days.Count > CalendarDays ? "true" : "false",
                ["data"] = page,
            };
        }

        /// <summary>people_getfollowlist {selfid, num, offset, uid}: whom the person follows, as FansListJosn.</summary>
        [Cmd("people_getfollowlist", Sid.Required)]
        void FollowList(Request r, JsonObject reply)
        {
            var u = Person(r, "uid");
            PeopleList(r, reply, state.Follows.Where(f => f.Follower == u.Id).Select(f => f.Followed));
        }

        /// <summary>people_getfanslist {selfid, num, offset, uid}: who follows the person, as FansListJosn.</summary>
        [Cmd("people_getfanslist", Sid.Required)]
        void FansList(Request r, JsonObject reply)
        {
            var u = Person(r, "uid");
            PeopleList(r, reply, state.Follows.Where(f => f.Followed == u.Id).Select(f => f.Follower));
        }

        /// <summary>FansListJosn data.{array, havenextpage, total}: the newest accounts first, paged by num/offset;
        /// isfollow is whether the caller follows each one.</summary>
        void PeopleList(Request r, JsonObject reply, IEnumerable<string> ids)
        {
            var people = ids.Where(state.Users.ContainsKey).Select(id => state.Users[id])
                .OrderByDescending(p => int.TryParse(p.Id, out int n) ? n : 0).ToList();
            int num = Math.Clamp(r.Int("num", 10), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            var array = new JsonArray();
            foreach (var p in people.Skip(offset).Take(num))
                array.Add(new JsonObject
                {
                    ["user_id"] = p.Id, ["display_name"] = p.DisplayName ?? "", ["thumbnail_url"] = p.HeadPicture,
                    ["member_since"] = p.Created.ToString(ServerState.DateFormat), ["is_tortabex_vip"] = "false", ["online"] = Online(p),
                    ["place_count"] = state.PlacesOf(p).Count.ToString(),
                    ["follows_count"] = state.Follows.Count(f => f.Follower == p.Id).ToString(),
                    ["fans_count"] = state.Follows.Count(f => f.Followed == p.Id).ToString(),
                    ["distance"] = "", ["locdesc"] = state.PlacesOf(p).FirstOrDefault()?.LocDesc ?? "",
                    ["gender"] = Gender(r, p), ["age"] = Age(p),
                    ["isfollow"] = state.Follows.Contains((r.User.Id, p.Id)) ? "true" : "false",
                });
            reply["data"] = new JsonObject
            {
                ["array"] = array, ["havenextpage"] = offset + num < people.Count ? "true" : "false", ["total"] = people.Count.ToString(),
            };
        }

        /// <summary>people_visitorlist {selfid, id, num, offset}: who opened the person's page, latest first. distance_android
        /// is from the visitor's latest place to the person's, "-1" (hidden) when one of them has none.</summary>
        [Cmd("people_visitorlist", Sid.Required)]
        void VisitorList(Request r, JsonObject reply)
        {
            var u = Person(r, "id");
            int num = Math.Clamp(r.Int("num", 10), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            var visits = u.Visitors.Where(v => state.Users.ContainsKey(v.UserId)).ToList();
            var here = state.PlacesOf(u).FirstOrDefault();
            var array = new JsonArray();
            foreach (var v in visits.Skip(offset).Take(num))
            {
                var p = state.Users[v.UserId];
                var there = state.PlacesOf(p).FirstOrDefault();
                string km = here == null || there == null ? "-1" : Distance(here, there).ToString("0.0", CultureInfo.InvariantCulture) + "km";
                array.Add(new JsonObject
                {
                    ["id"] = p.Id, ["name"] = p.DisplayName ?? "", ["thumbnail_url"] = p.HeadPicture, ["gender"] = Gender(r, p), ["age"] = Age(p),
                    ["distance"] = km, ["distance_android"] = km, ["is_tortabex_vip"] = "false", ["locdesc"] = there?.LocDesc ?? "",
                    ["viewedtime"] = v.When.ToString(ServerState.DateFormat), ["online"] = Online(p),
                });
            }
            reply["data"] = new JsonObject
            {
                ["havenextpage"] = offset + num < visits.Count ? "true" : "false", ["totno"] = visits.Count.ToString(), ["visitorarr"] = array,
            };
        }

        /// <summary>people_wave {userid, selfid}: the caller waves at the person; not while either has blocked the other.</summary>
        [Cmd("people_wave", Sid.Required)]
        void Wave(Request r, JsonObject reply)
        {
            var u = Person(r, "userid");
            if (u.Id == r.User.Id) throw new Refused(r.T("不能和自己打招呼", "You cannot wave at yourself"));
            if (state.Blocked(r.User, u)) throw new Refused(r.T("你已将TA加入黑名单", "You have blocked this user"));
            if (state.Blocked(u, r.User)) throw new Refused(r.T("对方已将你加入黑名单", "This user has blocked you"));
            state.Waves.Add((r.User.Id, u.Id, DateTime.Now));
            reply["data"] = new JsonObject { ["data"] = "SUCCESS" };
        }

        /// <summary>people_block {selfid, userid, action: block|unblock}. The app reads only rsp.</summary>
        [Cmd("people_block", Sid.Required)]
        void Block(Request r, JsonObject reply)
        {
            var u = Person(r, "userid");
            if (u.Id == r.User.Id) throw new Refused(r.T("不能把自己加入黑名单", "You cannot block yourself"));
            if (r["action"] == "block") state.Blocks.Add((r.User.Id, u.Id));
            else if (r["action"] == "unblock") state.Blocks.Remove((r.User.Id, u.Id));
            else throw new Refused(r.T("未知的操作", "Unknown action"));
        }

        /// <summary>zombie_shake {user_id}: the caller shakes an inactive person (one with no photo) to bring them back.</summary>
        [Cmd("zombie_shake", Sid.Required)]
        void ShakeZombie(Request r, JsonObject reply)
        {
            var u = Person(r, "user_id");
            if (!state.IsZombie(u)) throw new Refused(r.T("TA 最近很活跃", "This user is active"));
            bool again = !state.ZombieShakes.Add((r.User.Id, u.Id));
            reply["data"] = new JsonObject
            {
                ["msg"] = again ? r.T("你已经摇过 " + u.DisplayName + " 了", "You have already shaken " + u.DisplayName + ".")
                                : r.T("你摇了摇 " + u.DisplayName + "，TA 会收到提醒", "You shook " + u.DisplayName + ". They will be reminded to come back."),
                ["status"] = again ? "0" : "1",
            };
        }

        /// <summary>people_placelist {uid, num, offset}: the person's places, newest first, as PlaceListJosn.</summary>
        [Cmd("people_placelist", Sid.Required)]
        void PlaceList(Request r, JsonObject reply)
        {
            var u = Person(r, "uid");
            var places = state.PlacesOf(u);
            int num = Math.Clamp(r.Int("num", 20), 1, 100), offset = Math.Max(0, r.Int("offset", 0));
            var array = new JsonArray();
            foreach (var p in places.Skip(offset).Take(num))
                array.Add(new JsonObject
                {
                    ["id"] = p.Id, ["name"] = p.Title, ["lat"] = p.Lat, ["lon"] = p.Lon, ["thumbnail_url"] = p.Picture,
                    ["display_name"] = u.DisplayName ?? "", ["creator_id"] = u.Id, ["creation_datetime"] = p.Created.ToString(ServerState.DateFormat),
                    ["distance"] = "", ["description"] = "", ["is_tortabex_vip"] = "false", ["is_recommended"] = "false",
                });
            reply["data"] = new JsonObject
            {
                ["total"] = places.Count.ToString(), ["havenextpage"] = offset + num < places.Count ? "true" : "false", ["array"] = array,
            };
        }

        /// <summary>A badge earned step by step: photos posted, praises and comments that others gave the person's photos.
        /// Its level is the highest step reached; create_date is when that step was reached.</summary>
        static readonly (string Id, string Zh, string En, string Colour, int[] Steps)[] Badges =
        {
            ("1", "摄影师", "Photographer", "#e07a5f", new[] { 1, 5, 20 }),
            ("2", "人气王", "Popular", "#f2cc8f", new[] { 1, 10, 50 }),
            ("3", "话题人物", "Talked about", "#81b29a", new[] { 1, 10, 50 }),
        };

        /// <summary>badge_list {selfid, uid}: the person's badges, as BadgeListJosn data.{total, data}.</summary>
        [Cmd("badge_list", Sid.Required)]
        void BadgeList(Request r, JsonObject reply)
        {
            var u = Person(r, "uid");
            var places = state.PlacesOf(u);
            places.Reverse();
            var done = new[]
            {
                places.Select(p => p.Created).ToList(),
                places.SelectMany(p => Enumerable.Repeat(p.Created, p.Praises.Count(id => id != u.Id))).ToList(),
                places.SelectMany(p => p.Comments.Where(c => c.UserId != u.Id).Select(c => c.Created)).OrderBy(d => d).ToList(),
            };
            var list = new JsonArray();
            for (int i = 0; i < Badges.Length; i++)
            {
                var b = Badges[i];
                int level = b.Steps.Count(s => done[i].Count >= s);
                if (level == 0) continue;
                string picture = "badge_" + b.Id + ".png";
                if (!state.Pictures.ContainsKey(picture))
                    state.AddPicture(picture, "image/png", Placeholders.Png(64, 64, Convert.ToByte(b.Colour.Substring(1, 2), 16),
                        Convert.ToByte(b.Colour.Substring(3, 2), 16), Convert.ToByte(b.Colour.Substring(5, 2), 16)));
                int left = level < b.Steps.Length ? b.Steps[level] - done[i].Count : 0;
                list.Add(new JsonObject
                {
                    ["badge_id"] = b.Id, ["badge_level_name"] = r.T(b.Zh + " " + level + "级", b.En + " level " + level),
                    ["create_date"] = done[i][b.Steps[level - 1] - 1].ToString(ServerState.DateFormat),
                    ["thumbnail_url"] = ServerState.PictureUrl(picture),
                    ["upgrade_desc"] = left == 0 ? r.T("已是最高级", "Top level")
                                     : r.T("再得 " + left + " 个即升到 " + (level + 1) + " 级", left + " more to reach level " + (level + 1)),
                });
            }
            reply["data"] = new JsonObject { ["total"] = list.Count.ToString(), ["data"] = list };
        }

        // ---- about a person ----

        /// <summary>The gender as the app compares it with its own words for male and female.</summary>
        static string Gender(Request r, User u) => u.Gender == "MALE" ? r.T("男", "Male") : u.Gender == "FEMALE" ? r.T("女", "Female") : "";

        static string Age(User u)
        {
            if (!DateTime.TryParse(u.Birthday, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime birth)) return "";
            int age = DateTime.Today.Year - birth.Year;
            return (birth.Date > DateTime.Today.AddYears(-age) ? age - 1 : age).ToString();
        }

        /// <summary>"1" while the person holds a session (is logged in somewhere), else "0".</summary>
        string Online(User u) => state.Sessions.ContainsValue(u.Id) ? "1" : "0";

        /// <summary>Kilometres between two places (haversine).</summary>
        static double Distance(Place a, Place b)
        {
            double Rad(string deg) => (double.TryParse(deg, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0) * Math.PI / 180;
            double dLat = Rad(b.Lat) - Rad(a.Lat), dLon = Rad(b.Lon) - Rad(a.Lon);
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Rad(a.Lat)) * Math.Cos(Rad(b.Lat)) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }
}
