/*
 * Property bags for two more JSON responses that share the rsp, data and id envelope used by
 * ConversationJosn: a message list whose page adds unread_2 and since_id, and a contacts list.
 * When these are read with DataContractJsonSerializer, as TakingPage reads its sibling type, each
 * JSON key binds to the property with the same name, so renaming a property changes the mapping.
 * All values stay strings, so numeric or boolean fields such as unread_count or havenextpage must
 * be parsed or compared as text.
 */
namespace syvinor.Message
{
    public class MessageJosn
    {
        public string rsp
        {
            get;
            set;
        }

        public MessageJosnData data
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
    /// Envelope of the contacts response. It has the same shape as MessageJosn except that data is
    /// a ContactsJosnData.
    /// </summary>
    public class ContactsJosn
    {
        public string rsp
        {
            get;
            set;
        }

        public ContactsJosnData data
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
    /// One page of contacts. The count property is named total here but totnum in MessageJosnData
    /// and ConversationJosnData, and each name must match the key its own response uses.
    /// </summary>
    public class ContactsJosnData
    {
        public ContactsJosnDataData[] data
        {
            get;
            set;
        }

        public string total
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
    /// One page of messages. Besides the counters it shares with ConversationJosnData, it carries
    /// unread_2 and since_id, both as text.
    /// </summary>
    public class MessageJosnData
    {
        public MessageJosnDataData[] data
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

        public string unread_2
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

        public string since_id
        {
            get;
            set;
        }
    }
    /// <summary>
    /// One contact row holding the latest content, counters, online state and last contact time.
    /// Because total_count and unread_count are strings, they must be parsed before they can be
    /// summed or sorted.
    /// </summary>
    public class ContactsJosnDataData
    {
        public string user_id
        {
            get;
            set;
        }

        public string display_name
        {
            get;
            set;
        }

        public string thumbnail_url
        {
            get;
            set;
        }

        public string is_tortabex_vip
        {
            get;
            set;
        }

        public string is_receive
        {
            get;
            set;
        }

        public string total_count
        {
            get;
            set;
        }

        public string unread_count
        {
            get;
            set;
        }

        public string content
        {
            get;
            set;
        }

        public string last_contact_time
        {
            get;
            set;
        }

        public string online
        {
            get;
            set;
        }
    }
    /// <summary>
    /// One message. It has every field of ConversationJosnDataData except pos, and adds flags,
    /// message_type, thumbnail_url, audio and audio_length.
    /// </summary>
    public class MessageJosnDataData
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

        /// <summary>
        /// Typed as a single string, not as the separate ConversationJosnDataDataFlags type.
        /// </summary>
        public string flags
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

        public string message_type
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

        public string thumbnail_url
        {
            get;
            set;
        }

        public string audio
        {
            get;
            set;
        }

        public string audio_length
        {
            get;
            set;
        }
    }
}
