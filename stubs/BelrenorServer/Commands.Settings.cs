// Stand-in for the Belrenor JSON server that the syvinor app talks to: the settings commands (profile, password,
// privacy permissions, linked share accounts, the country / province / city lists of the data file, feedback).
// Reply shapes follow GetSettingJson, SetConnectJosn, CountryJson / ProvinceJson / CityJson and backJson.
using System.Text.Json.Nodes;

namespace BelrenorServer
{
    public partial class Commands
    {
        /// <summary>security_getsetting {uid}: GetSettingJson data, the caller's profile and permissions.</summary>
        [Cmd("security_getsetting", Sid.Required)]
        void GetSetting(Request r, JsonObject reply)
        {
            var u = r.User;
            reply["data"] = new JsonObject
            {
                ["country"] = u.Country, ["province"] = u.Province, ["city"] = u.City, ["name"] = u.DisplayName ?? "",
                ["birthday"] = u.Birthday, ["relationship"] = u.Relationship, ["gender"] = u.Gender,
                ["phone_number"] = u.Phone, ["about_me"] = u.AboutMe ?? "",
                ["searchable"] = u.Searchable, ["permissions"] = u.Permissions, ["locpermissions"] = u.LocPermissions,
                ["message_0"] = u.Message0, ["message_1"] = u.Message1,
            };
        }

        /// <summary>security_setting {country, province, city, displayname, gender, birthday, relationship, phone_number,
        /// about_me}: the caller's profile. The nickname must be someone else's no more.</summary>
        [Cmd("security_setting", Sid.Required)]
        void SetSetting(Request r, JsonObject reply)
        {
            var u = r.User;
            string name = r["displayname"]?.Trim();
            if (string.IsNullOrEmpty(name)) throw new Refused(r.T("请输入昵称", "Please enter a nickname"));
            var other = state.FindByDisplayName(name);
            if (other != null && other != u) throw new Refused(r.T("该昵称已被使用", "This nickname is already taken"));
            u.DisplayName = name;
            u.Country = r["country"] ?? ""; u.Province = r["province"] ?? ""; u.City = r["city"] ?? "";
            u.Gender = r["gender"] ?? ""; u.Birthday = r["birthday"] ?? ""; u.Relationship = r["relationship"] ?? "";
            u.Phone = r["phone_number"] ?? ""; u.AboutMe = r["about_me"] ?? "";
        }

        /// <summary>security_password {uid, password}: the caller's new password.</summary>
        [Cmd("security_password", Sid.Required)]
        void SetPassword(Request r, JsonObject reply)
        {
            if (string.IsNullOrEmpty(r["password"])) throw new Refused(r.T("请输入密码", "Please enter a password"));
            r.User.Password = r["password"];
        }

        /// <summary>security_setpermissions {user_id, searchable, permissions, locpermissions, message_0, message_1} and
        /// security_allpermissions {id, searchable, permissions, locpermissions}: the caller's privacy settings.</summary>
        [Cmd("security_setpermissions", Sid.Required)]
        [Cmd("security_allpermissions", Sid.Required)]
        void SetPermissions(Request r, JsonObject reply)
        {
            var u = r.User;
            u.Searchable = r["searchable"] ?? u.Searchable;
            u.Permissions = r["permissions"] ?? u.Permissions;
            u.LocPermissions = r["locpermissions"] ?? u.LocPermissions;
            u.Message0 = r["message_0"] ?? u.Message0;
            u.Message1 = r["message_1"] ?? u.Message1;
        }

        /// <summary>people_setconnectsns {uid, en, cmd "connect" (username, password) or "disconnect"}: links or unlinks a
        /// share account of the caller; data.connect "SUCCESS", or "FAIL" for a share account the server does not know.</summary>
        [Cmd("people_setconnectsns", Sid.Required)]
        void SetConnectSns(Request r, JsonObject reply)
        {
            string en = r["en"] ?? "";
            bool known = ShareAccounts.Contains(en);
            if (known && r["cmd"] == "disconnect")
            {
                r.User.Connected.Remove(en);
                r.User.ConnectedAs.Remove(en);
            }
            else if (known)
            {
                if (string.IsNullOrEmpty(r["username"]) || string.IsNullOrEmpty(r["password"]))
                    throw new Refused(r.T("用户名或密码不能为空", "User name and password must not be empty"));
                r.User.Connected.Add(en);
                r.User.ConnectedAs[en] = r["username"];
            }
            reply["data"] = new JsonObject { ["connect"] = known ? "SUCCESS" : "FAIL" };
        }

        /// <summary>search_getcountry / search_getprovince {country} / search_getcity {country, province}: the lists of the
        /// data file, as data.data[{country}] / [{province}] / [{city}] (empty for a name it does not list).</summary>
        [Cmd("search_getcountry", Sid.Optional)]
        [Cmd("search_getprovince", Sid.Optional)]
        [Cmd("search_getcity", Sid.Optional)]
        void GetPlaces(Request r, JsonObject reply)
        {
            var (list, key) = r.Cmd == "search_getcountry" ? (state.Reference["countries"], "country")
                : r.Cmd == "search_getprovince" ? (state.Reference["provinces"]?[r["country"] ?? ""], "province")
                : (state.Reference["cities"]?[r["province"] ?? ""], "city");
            var data = new JsonArray();
            foreach (var n in list as JsonArray ?? new JsonArray()) data.Add(new JsonObject { [key] = n.ToString() });
            reply["data"] = new JsonObject { ["data"] = data };
        }

        /// <summary>support_feedback {uid, backinfo}: keeps the caller's feedback; data.back "SUCCESS".</summary>
        [Cmd("support_feedback", Sid.Required)]
        void SupportFeedback(Request r, JsonObject reply)
        {
            if (string.IsNullOrWhiteSpace(r["backinfo"])) throw new Refused(r.T("请填写反馈内容", "Please write your feedback"));
            state.Feedbacks.Add(new Feedback { UserId = r.User.Id, Text = r["backinfo"] });
            reply["data"] = new JsonObject { ["back"] = "SUCCESS" };
        }
    }
}
