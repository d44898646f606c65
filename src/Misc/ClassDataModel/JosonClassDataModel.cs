/*
 * Plain data shapes for the server's JSON replies, nested through arrays. An EventsItem page holds
 * EventsItemData entries, and each entry can carry its own target_commentlist of comment items.
 * Nearly every value is held as a string, including counts, flags, coordinates and dates, so
 * callers must parse them wherever numbers or booleans are needed.
 */
namespace syvinor.Misc.ClassDataModel
{
    /// <summary>
    /// One page of an event feed. totno and havenextpage stay as text, and data holds the entries
    /// for that page.
    /// </summary>
    public class EventsItem
    {
        public string totno;
        public string from_date;
        public string havenextpage;
        public string update_time;
        public EventsItemData[] data;
    }

    public class EventsItemData
    {
        public string event_id;
        public string user_id;
        public string display_name;
        public string user_thumbnail_url;

        public string is_tortabex_vip;
        public string operation_name;
        public string target_user_id;
        public string target_display_name;
        public string target_creator_thumbnail_url;

        public string target_creator_is_tortabex_vip;
        public string target_name;
        public string target_place_forward_count;
        public string target_place_comment_count;
        public string target_place_good_count;
        public string target_is_recommended;
        public string target_lat;
        public string target_lon;
        public string creation_datetime;
        public string locdesc;
        public string target_id;
        public string target_thumbnail_url;

        public string target_littleModle_thumbnail_url;
        public string target_url;
           
        public string target_platform;
        public string target_description;
        public string target_creation_datetime;
        public string target_tag;
        public string operation;
        public string status;
        public string id;
        public string comment_good;
        public string is_super_star;
        public string is_organization;

        public string play_count;

        public string is_play;

        public string audio;
        public string audio_length;

        /// <summary>
        /// These fields sit beside target_platform and target_tag; target_tag_new is an array,
        /// while target_tag is a single string.
        /// </summary>
        public string target_platform_new;
        public string[] target_tag_new;
        public string target_effect_type_name;

        /// <summary>
        /// Comments attached to the target reuse the PlaceDetailJosnDataCommentsArray shape,
        /// including its audio and audio_length fields.
        /// </summary>
        public PlaceDetailJosnDataCommentsArray[] target_commentlist;
    }

    public class PlaceDetailJosnDataCommentsArray
    {
        public string user_id;

        public string display_name;
        public string thumbnail_url;

        public string creation_datetime;

        public string comment;

        public string is_tortabex_vip;

        public string is_super_star;

        public string is_organization;

        public string id;

        public string audio;

        public string audio_length;
    }

    //Badge
    public class BadgeListJosnDataData
    {
        public string upgrade_desc;

        public string create_date;

        public string thumbnail_url;

        public string badge_level_name;

        public string badge_id;
    }

    /// <summary>
    /// Visitor List
    /// </summary>
    public class VisitorListJosnDataArrayItem
    {
        public string id;

        public string name;

        public string thumbnail_url;

        public string gender;

        public string age;

        public string distance;

        /// <summary>
        /// Two distance fields are kept side by side; both are strings, and neither is derived from
        /// the other here.
        /// </summary>
        public string distance_android;

        public string is_tortabex_vip;

        public string locdesc;

        public string viewedtime;

        public string online;

    }

    /// <summary>
    /// A reply wrapper in which rsp and id are properties while data is a field that holds the
    /// nested connect value.
    /// </summary>
    public class SetConnectJosn
    {
        public string rsp { get; set; }

        public SetConnectJosnData data;

        public string id { get; set; }

    }

    public class SetConnectJosnData
    {
        public string connect { get; set; }
    }

    /// <summary>
    /// The same rsp/data/id wrapper as SetConnectJosn, except that data is a property here and its
    /// payload is a follow value.
    /// </summary>
    public class PeopleFollowJosn
    {
        public string rsp { get; set; }

        public PeopleFollowJosnData data { get; set; }

        public string id { get; set; }
    }

    public class PeopleFollowJosnData
    {
        public string follow { get; set; }
    }
    /// <summary>
    /// Unlike the reply shapes, this class holds a bool and two arrays of Login1JosnConnestList
    /// next to a version string.
    /// </summary>
    public class UserLocationSetting
    {
        public string version;
        public bool isGetLocation;
        public Login1JosnConnestList[] uploadPhotoShare;
        public Login1JosnConnestList[] forwardPhotoShare;

    }
    public class SquareLocationSetting
    {
        /// <summary>
        /// The initializer makes a new SquareLocationSetting start with isLoadBigImage set to false
        /// until a caller sets it.
        /// </summary>
        public bool isLoadBigImage = false;
    }
    
}
