/*
 * Data contract classes that DataContractJsonSerializer fills from a star list response. StarJosn
 * wraps an id, rsp and one StarJosnData page, which holds the rows plus havenextpage and total.
 * Every row field, counts and flags included, is kept as a string.
 */
using System.Runtime.Serialization.Json;

namespace syvinor.Settings
{
    public class StarJosn
    {
        public string rsp { get; set; }
        public StarJosnData data { get; set; }
        public string id { get; set; }
    }
    public class StarJosnData
    {
        public StarJosnDataData[] data { get; set; }
        /// <summary>
        /// The list page stops asking for more rows only when this is exactly "false".
        /// </summary>
        public string havenextpage { get;set;}
        public string total { get; set; }
    }
    public class StarJosnDataData
    {
        public string thumbnail_url { get;set;}
        public string user_id { get;set;}
        public string display_name { get;set;}
        public string gender {get;set;}
        public string status { get; set; }
        public string online { get; set; }
        public string age { get; set; }
        public string is_tortabex_vip { get; set; }
        public string place_count { get; set; }
        public string follows_count { get; set; }
        public string fans_count { get; set; }
        public string isfollow { get; set; }
    }
}
