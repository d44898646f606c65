// Stand-in for the Belrenor JSON server that the syvinor app talks to: the camera's commands (the place name of a
// position, the filter market with each filter's zip, the upload of a photo and its voice note, posting the new place).
// Reply shapes follow LocdescJosn, NewFiltersJson and MediaImageJson; all values are strings.
using System.Globalization;
using System.IO.Compression;
using System.Text.Json.Nodes;

namespace BelrenorServer
{
    public partial class Commands
    {
        /// <summary>location_locdesc {latitude, longitude}: data.locdesc, the place name of the nearest place within
        /// 20 km that has one, else the position itself.</summary>
        [Cmd("location_locdesc", Sid.Optional)]
        void LocDesc(Request r, JsonObject reply)
        {
            double lat = Num(r["latitude"]), lon = Num(r["longitude"]);
            var near = state.Places.Values.Where(p => p.LocDesc != "")
                .Select(p => (Place: p, Km: 111.2 * Math.Sqrt(Math.Pow(Num(p.Lat) - lat, 2) + Math.Pow((Num(p.Lon) - lon) * Math.Cos(lat * Math.PI / 180), 2))))
                .Where(x => x.Km < 20).OrderBy(x => x.Km).FirstOrDefault().Place;
            reply["data"] = new JsonObject
            {
                ["locdesc"] = near?.LocDesc ?? string.Format(CultureInfo.InvariantCulture, "{0:0.####}, {1:0.####}", lat, lon),
            };
        }

        static double Num(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;

        /// <summary>v2_place_getnewfilter: the market of the reference "filters", in one group (version: how many), with each
        /// entry's startdate/enddate (Unix seconds, "" for none) and is_push ("1": the app fetches it by itself). Each
        /// filter's zip (filter.txt, render.png: the 256 outputs of each channel from its black to its white colour,
        /// icon_filter.png), icon and sample photo are made from its entry and served.</summary>
        [Cmd("v2_place_getnewfilter", Sid.Optional)]
        void NewFilters(Request r, JsonObject reply)
        {
            var entries = state.Reference["filters"]?.AsArray() ?? new JsonArray();
            var group = new JsonArray();
            foreach (var n in entries)
            {
                string id = (string)n["id"], zh = (string)n["name"], en = (string)n["name_en"] ?? zh;
                string descZh = (string)n["desc"] ?? "", descEn = (string)n["desc_en"] ?? descZh;
                string start = (string)n["startdate"] ?? "", end = (string)n["enddate"] ?? "", push = (string)n["is_push"] ?? "0";
                byte[] black = Rgb((string)n["black"] ?? "#000000"), white = Rgb((string)n["white"] ?? "#FFFFFF");
                byte[] icon = Placeholders.Png(64, 64, white[0], white[1], white[2]);
                byte[] render = Placeholders.Png(256, 1, (x, y) => (Level(black[0], white[0], x), Level(black[1], white[1], x), Level(black[2], white[2], x)));
                var info = new JsonObject
                {
                    ["id"] = id, ["name_zh"] = zh, ["name_en"] = en, ["is_delete"] = "0", ["activity_pos"] = "1",
                    ["startdate"] = start, ["enddate"] = end, ["icon"] = "icon_filter.png", ["render"] = "render.png",
                    ["hasphotoframe"] = "0", ["photoframe_model"] = "0", ["version"] = "1", ["showdesc"] = "0",
                    ["desc_zh"] = descZh, ["desc_en"] = descEn,
                };
                var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                    foreach (var (name, bytes) in new[] { ("filter.txt", System.Text.Encoding.UTF8.GetBytes(info.ToJsonString(Out))), ("render.png", render), ("icon_filter.png", icon) })
                        using (var s = archive.CreateEntry(id + "/" + name).Open()) s.Write(bytes);
                group.Add(new JsonObject
                {
                    ["id"] = id, ["name_zh"] = zh, ["name_en"] = en, ["desc_zh"] = descZh, ["desc_en"] = descEn,
                    ["filters_url"] = state.AddPicture("filter_" + id + ".zip", "application/zip", zip.ToArray()),
                    ["icon_url"] = state.AddPicture("filter_" + id + "_icon.png", "image/png", icon),
                    ["filtercase"] = state.AddPicture("filter_" + id + "_case.jpg", "image/jpeg", Placeholders.Jpeg(64, 64, white[0], white[1], white[2])),
                    ["startdate"] = start, ["enddate"] = end, ["version"] = "1", ["min_version"] = "", ["max_version"] = "",
                    ["is_delete"] = "0", ["activity_pos"] = "1", ["activity_sort"] = group.Count.ToString(), ["is_push"] = push,
                });
            }
            reply["data"] = new JsonObject
            {
                ["version"] = entries.Count.ToString(), ["total_group"] = "1", ["total_filter"] = entries.Count.ToString(),
                ["filterdata"] = new JsonArray(new JsonObject
                {
                    ["groupid"] = "1", ["groupname_zh"] = "滤镜", ["groupname_en"] = "Filters", ["is_activity"] = "0", ["groupfilter"] = group,
                }),
            };
        }

        static byte[] Rgb(string hex) => new[] { 1, 3, 5 }.Select(i => Convert.ToByte(hex.Substring(i, 2), 16)).ToArray();

        static byte Level(byte black, byte white, int x) => (byte)Math.Round(black + (white - black) * x / 255.0);

        /// <summary>v2_place_uploadmedia: a multipart request with the photo ("file") and the voice note ("audio", left out
        /// by a photo alone); both are kept and served. MediaImageJson data.{file, audio}: their URLs ("" for none).</summary>
        [Cmd("v2_place_uploadmedia", Sid.Required)]
        void UploadMedia(Request r, JsonObject reply)
        {
            if (!r.Files.TryGetValue("file", out byte[] photo) || photo.Length == 0)
                throw new Refused(r.T("请选择一张图片", "Please choose a picture"));
            string n = r.User.Id + "_" + state.NewId("upload");
            string audio = r.Files.TryGetValue("audio", out byte[] wav) && wav.Length > 0 ? state.AddPicture("audio_" + n + ".wav", "audio/wav", wav) : "";
            reply["data"] = new JsonObject { ["file"] = state.AddPicture("place_" + n + ".jpg", "image/jpeg", photo), ["audio"] = audio };
        }

        /// <summary>v2_place_addpicdetail {file, audio (URLs of v2_place_uploadmedia), audio_length, title, tags ("a; b;"),
        /// connect_list [en], setlocation, lat, long, loc_desc, effect, is_blur, is_rotate, is_album, is_frame}: the
        /// caller's new place, in their places and their followers' feeds; it is shared to the listed accounts that the
        /// caller has linked. The app reads only rsp; data.id is the place's.</summary>
        [Cmd("v2_place_addpicdetail", Sid.Required)]
        void AddPicDetail(Request r, JsonObject reply)
        {
            string file = Uploaded(r["file"]) ?? throw new Refused(r.T("请先上传图片", "Please upload the picture first"));
            string audio = Uploaded(r["audio"]);
            var shared = (r.Data["connect_list"] as JsonArray)?.Select(n => n?.ToString()).Where(r.User.Connected.Contains).ToList();
            bool located = r["setlocation"] == "TRUE";
            var p = state.AddPlace(new Place
            {
                UserId = r.User.Id, Title = r["title"] ?? "", Picture = file, Audio = audio ?? "",
                AudioLength = audio == null ? 0 : r.Int("audio_length", 0),
                LocDesc = located ? r["loc_desc"] ?? "" : "", Lat = located ? r["lat"] ?? "0" : "0", Lon = located ? r["long"] ?? "0" : "0",
                SharedTo = shared ?? new List<string>(), Effect = r["effect"] ?? "100",
                Blurred = r["is_blur"] == "1", Rotated = r["is_rotate"] == "1", Framed = r["is_frame"] == "1", FromAlbum = r["is_album"] == "1",
            });
            p.Tags.AddRange((r["tags"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct());
            reply["data"] = new JsonObject { ["id"] = p.Id };
        }

        /// <summary>The URL of a file uploaded to this server, or null.</summary>
        string Uploaded(string url)
        {
            string prefix = ServerState.PublicBase + ServerState.PicturePath;
            return url != null && url.StartsWith(prefix) && state.Pictures.ContainsKey(Uri.UnescapeDataString(url.Substring(prefix.Length))) ? url : null;
        }
    }
}
