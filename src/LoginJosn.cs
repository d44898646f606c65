/*
 * Data shapes read from the server's JSON replies for login and registration. LoginJosnData also
 * carries settings added by the client, and NetUploadImg reads its sid and USER_ID to build upload
 * requests.
 */
using System.Collections.Generic;
using syvinor.Message;

namespace syvinor
{
    /// <summary>
    /// 登录返回的数据(security_login / security_thirdlogin / security_authlogin)，也是保存在本地的登录信息
    /// </summary>
    public class LoginJosn
    {
        public string rsp;
        public string id;
        public string msg;
        public string vision;
        public int imageNum;
        public LoginJosnData data;
    }

    public class LoginJosnData
    {
        /// <summary>
        /// Sent as the top-level sid of each upload request built in NetUploadImg.
        /// </summary>
        public string sid;
        /// <summary>
        /// Sent as data.uid in the v2_place_uploadmedia request.
        /// </summary>
        public string USER_ID;
        public string DISPLAY_NAME;
        public string THUMBNAIL_URL;
        public string unread_0;
        public string unread_1;
        public Login1JosnConnestList[] connect_list;

        // 以下为客户端保存的信息
        public string username;
        public string userpassword;
        public string userpassword2;
        public string ntype;
        public bool isBigImage;
        public bool isOpenLocation;
        public bool isSaveImage;
        /// <summary>
        /// Holds a PushServerEnum, the type that BelrenorPush.SubscribeToNotifications takes.
        /// </summary>
        public PushServerEnum isToastOpen;
        public List<SearchMyFollowJosnDataItme> nearAtfriend;
    }

    /// <summary>
    /// 绑定的第三方帐号
    /// </summary>
    public class Login1JosnConnestList
    {
        public string en;
        public string is_connected;
    }

    /// <summary>
    /// 注册返回的数据(security_register)
    /// </summary>
    public class RegisterJosn
    {
        public string rsp;
        public string id;
        public RegisterJosnData data;
    }

    public class RegisterJosnData
    {
        public string user_name;
        public string password;
    }
}
