using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Devices;
using System.Windows.Resources;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;


namespace syvinor.Settings
{
    //取得某人的详情
    public class GetSettingJson
    {
        public string rsp { get; set; }
        /// <summary>
        /// Stays null when the response has no "data" key, so check it before reading fields.
        /// </summary>
        public GetSettingJsonData data { get; set; }
    }

    /// <summary>
    /// Property names are used as the JSON keys exactly as written, since no member attributes
    /// rename them, so renaming a property stops its value from being filled. Every field is held
    /// as a string.
    /// </summary>
    public class GetSettingJsonData
    {
        /// <summary>
        /// 国家
        /// </summary>
        public string country { get; set; }

        /// <summary>
        /// 省份
        /// </summary>
        public string province { get; set; }

        /// <summary>
        /// 城市
        /// </summary>
        public string city { get; set; }


        /// <summary>
        /// 姓名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public string birthday { get; set; }

        public string relationship { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public string gender { get; set; }

        /// <summary>
        /// 移动电话
        /// </summary>
        public string phone_number { get; set; }

        /// <summary>
        /// 关于我
        /// </summary>
        public string about_me { get; set; }

        /// <summary>
        /// 可被搜索
        /// </summary>
        public string searchable { get; set; }

        /// <summary>
        /// 隐私设置
        /// </summary>
        public string permissions { get; set; }

        /// <summary>
        /// 分享位置
        /// </summary>
        public string locpermissions { get; set; }

        public string message_0 { get; set; }
        
        public string message_1 { get; set; }
    }
}
