/*
 * Data shapes for a paged place-list reply. PlaceListPage reads a whole PlaceListJosn with
 * DataContractJsonSerializer, which fills the public fields by name. It then merges later pages
 * into the array field and reads havenextpage and total as strings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using System.Runtime.Serialization.Json;
using Microsoft.Phone.Controls;

using syvinor.Misc;
using syvinor.Network;


namespace syvinor.Person
{
    public class PlaceListJosn
    {
        public string rsp;
        public PlaceListJosnData data;
    }

    public class PlaceListJosnData
    {
        /// <summary>
        /// Parsed with int.Parse when paging forward, so a missing or non-numeric value throws
        /// there.
        /// </summary>
        public string total;
        /// <summary>
        /// PlaceListPage compares this to the exact text "true" when deciding whether to ask the
        /// server for another page.
        /// </summary>
        public string havenextpage;
        /// <summary>
        /// Grows as pages arrive, because later pages are appended to the first page's array.
        /// </summary>
        public PlaceListJosnDataArray[] array;
    }

    public class PlaceListJosnDataArray
    {
        public string id;						// 地点id
        public string name;					// 地点名称
        public string lat;					// 纬度
        public string lon;					// 经度
        public string thumbnail_url;			// 缩略图
        public string display_name;			// 显示名称
        public string creator_id;			// 创建者id
        public string creation_datetime;	// 创建时间
        public string distance;				// 当前位置与locaiton的距离米为单位
        public string description;			// 描述

        public string is_tortabex_vip;			// 是否是vip
        public string is_recommended;		// 是否是推荐
    }
}
