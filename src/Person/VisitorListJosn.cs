/*
 * Holds several JSON reply shapes: a visitor list, a calendar list, a wave, a new-message status
 * with tags, and a zombie status. Each is a plain class with public members, so a serializer that
 * maps member names to JSON keys can fill them. Several share the rsp, data and id envelope. Every
 * numeric or flag value is kept as a string, so callers must parse it themselves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using Microsoft.Phone;
using Microsoft.Phone.Controls;


using System.Runtime.Serialization.Json;

using syvinor.Misc;
using syvinor.Person;

namespace syvinor.Person
{
    //------------------------------------------------VisitorListJosn.cs---------------------------------------------------
    public class VisitorListJosn
    {
        public string id;
        public VisitorListJosnData data;
    }

    public class VisitorListJosnData
    {
        /// <summary>
        /// Flag text for whether more visitor pages exist, paired with totno as a count in string
        /// form.
        /// </summary>
        public string havenextpage;
        public string totno;
        /// <summary>
        /// Left null if the reply has no visitorarr key, since unmatched members keep their
        /// defaults.
        /// </summary>
        public Misc.ClassDataModel.VisitorListJosnDataArrayItem[] visitorarr;
    }

    //------------------------------------------------CalendarListJosn.cs-----------------------------------------------------
    public class CalendarListJosn
    {
        public string rsp { get; set; }
        public CalendarListJosnData data { get; set; }
        public string id { get; set; }
    }

    public class CalendarListJosnData
    {
        public string from_date { get; set; }
        /// <summary>
        /// One entry per day, each with its date parts as text and its own array of pictures.
        /// </summary>
        public CalendarListJosnDataData[] data { get; set; }
        public string havenextpage { get; set; }
    }

    public class CalendarListJosnDataData
    {
        public string year { get; set; }
        /// <summary>
        /// Matched against the JSON key picture. Only the member name matters for matching, not the
        /// element type's name.
        /// </summary>
        public CalendarListJosnDataDataPictrue[] picture { get; set; }
        public string day { get; set; }
        public string week { get; set; }
        public string time { get; set; }
        public string last_week_day { get; set; }
    }

    public class CalendarListJosnDataDataPictrue
    {
        public string id { get; set; }
        public string thumbnail_url { get; set; }
    }

    //------------------------------------------------PeopleWaveJosn.cs-----------------------------------------------------
    public class PeopleWaveJosn
    {
        public string rsp { get; set; }
        public PeopleWaveJosnData data { get; set; }
        public string id { get; set; }
    }

    public class PeopleWaveJosnData
    {
        /// <summary>
        /// The wave payload is a single string rather than a nested object.
        /// </summary>
        public string data { get; set; }
    }

    //------------------------------------------------HaveNewMessageJson.cs-----------------------------------------------------
    public class HaveNewMessageJson
    {
        public string rsp { get; set; }
        public HaveNewMessageJsonData data { get; set; }
        public string id { get; set; }
    }

    public class HaveNewMessageJsonData
    {
        /// <summary>
        /// These flags are "1"/"0" text per the member comments, unlike havenextpage elsewhere,
        /// which is compared to "true".
        /// </summary>
        public string is_new_event;					// 是否有新的event，1表示有, 0表示无
        public string unread_0;						// 未读的状态数
        public string unread_1;						// 未读的相片数
        public string unread_good;					// 未读的赞数量
        public string unread_at;						// 未读的@数量
        public string unread_comment;				// 未读的评论数量
        public string unread_notice;					// 未读的提醒数量
        public string msgtype;						// 最新post类型：photo/audio/status/video
        public string is_connection_changed;			// 是否有新的朋友，1表示有,0表示无
        public string filter_expired;				// 过滤器是否过期，1表示有, 0表示无
        public string zombie_activity;				// 最新的未激活状态，1表示是，0表示不是(合作网站用户会出现这种状态)
        public string photo_audio_length;			// 照片和声音长度
        public string comment_audio_length;			// 评论的声音长度
        public string new_visitors_num;				// 说明自从上一次访问后，有多少不同的visitor访问了该profile
        public string new_filter;					// 是否有新的过滤器（与订阅相关）
        public string new_flash_adv_version;			//新的开屏广告的版本号
        /// <summary>
        /// Null when the reply carries no tags key.
        /// </summary>
        public TagsData[] tags;					// 用户被添加到了哪些tag上
    }

    //------------------------------------------------TagsData.cs-----------------------------------------------------
    public class TagsData
    {
        /// <summary>
        /// Both tag fields stay as text. Nothing here parses order into a number.
        /// </summary>
        public string tag_type;
        public string order;
    }
    //------------------------------------------------ZombeJson.cs-----------------------------------------------------
    public class ZombieJson
    {
        public string rsp { get; set; }
        public ZombieJsonData data { get; set; }
        public string id { get; set; }
    }

    public class ZombieJsonData
    {
        /// <summary>
        /// Carries only a message and a status as text, with no nested data.
        /// </summary>
        public string msg { get; set; }
        public string status { get; set; }
    }
}
