/*
 * Plain property bags that a DataContractJsonSerializer fills from a conversation response: an
 * envelope with rsp, id and data, a page object holding the message array, counters and a
 * havenextpage flag, and one object per message. The serializer binds each JSON key to the
 * property of the same name, so a renamed property is left null rather than raising an error.
 * Every value is typed string, so callers compare text, for example havenextpage against "true".
 */
namespace syvinor.Message
{
    /// <summary>
    /// Root of the response; TakingPage reads data.data for the messages and data.havenextpage for
    /// paging.
    /// </summary>
    public class ConversationJosn
    {
        public string rsp
        {
            get;
            set;
        }

        public ConversationJosnData data
        {
            get;
            set;
        }

        public string id
        {
            get;
            set;
        }
    }
    /// <summary>
    /// One page of messages. When older pages arrive, TakingPage replaces data with a merged array,
    /// so this array grows with every page loaded.
    /// </summary>
    public class ConversationJosnData
    {
        public ConversationJosnDataData[] data
        {
            get;
            set;
        }

        public string totnum
        {
            get;
            set;
        }

        public string unread_0
        {
            get;
            set;
        }

        public string unread_1
        {
            get;
            set;
        }

        public string havenextpage
        {
            get;
            set;
        }

        public string advdata
        {
            get;
            set;
        }
    }
    /// <summary>
    /// One message. TakingPage treats index 0 of the array as the latest when polling, comparing
    /// its body and from_userid. It draws the bubble on the right only when pos is "right", and
    /// requests from_account_image as the avatar.
    /// </summary>
    public class ConversationJosnDataData
    {
        public string id
        {
            get;
            set;
        }

        public string from_userid
        {
            get;
            set;
        }

        public string from_display_name
        {
            get;
            set;
        }

        public string from_account_image
        {
            get;
            set;
        }

        public string from_is_vip
        {
            get;
            set;
        }

        public string from_is_tortabex_vip
        {
            get;
            set;
        }

        public string to_userid
        {
            get;
            set;
        }

        public string to_display_name
        {
            get;
            set;
        }

        public string to_account_image
        {
            get;
            set;
        }

        public string to_is_vip
        {
            get;
            set;
        }

        public string to_is_tortabex_vip
        {
            get;
            set;
        }

        public string mime_type
        {
            get;
            set;
        }

        public string subject
        {
            get;
            set;
        }

        public string body
        {
            get;
            set;
        }

        public string received_date
        {
            get;
            set;
        }

        public string sub_type
        {
            get;
            set;
        }

        public string ext_data
        {
            get;
            set;
        }

        public string target_id
        {
            get;
            set;
        }

        public string target_name
        {
            get;
            set;
        }

        public string target_type
        {
            get;
            set;
        }

        public string tmp_subject
        {
            get;
            set;
        }

        public string pos
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Reply, flag, read, forward and attachment markers of a message, each held as a string like
    /// every other field here.
    /// </summary>
    public class ConversationJosnDataDataFlags
    {
        public string is_replied
        {
            get;
            set;
        }

        public string is_flagged
        {
            get;
            set;
        }

        public string is_read
        {
            get;
            set;
        }

        public string is_forwarded
        {
            get;
            set;
        }

        public string has_attachments
        {
            get;
            set;
        }
    }
}
