/*
 * Defines plain data holders for response payloads, most pairing a rsp string with a typed data
 * object, plus FilterDataLog, which gives filter entries a sort order. The NewFiltersJson classes
 * nest three deep: the response holds NewFiltersJsonData, whose filterdata array holds groups,
 * each with a groupfilter array of filter entries. FilterDataList wraps a list of FilterDataLog
 * items that List.Sort can order through CompareTo. Apart from that comparison the classes hold no
 * logic, and every field is public, with counts, flags and dates kept as text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using BaiduAd;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using syvinor;
using Tencent;
using System.Security.Cryptography;

namespace syvinor.Camera
{
    public class LocdescJosn
    {
        public string rsp;
        public LocdescJosnData data;
    }

    public class LocdescJosnData
    {
        public string locdesc;

    }

    public class TagsJosn
    {
        public string rsp;
        public TagsJosnData data;
    }

    public class TagsJosnData
    {
        public string[] tag_list;
    }





    public class  FilterDataList
    {
        public List<FilterDataLog> filterList;
    }

    /// <summary>
    /// Orders by valuer descending, then by key ascending, so a sorted list puts the highest counts
    /// first; for example {a,5} sorts before {b,3}, and with equal valuer 3 the key "a" sorts
    /// before "b".
    /// </summary>
    public class FilterDataLog : IComparable
    {
        public string key;
        public int valuer = 0;

        /// <summary>
        /// Any exception yields 0, which treats the pair as equal: a non-FilterDataLog argument
        /// fails the cast, a null argument fails when valuer is read, and a null key fails only
        /// when the valuer fields tie.
        /// </summary>
        public int CompareTo(object obj)
        {
            int result=0;
            try{
                FilterDataLog checkfilter= (FilterDataLog)obj;
                if (this.valuer > checkfilter.valuer)
                {
                    result=-1;
                }
                else if (this.valuer < checkfilter.valuer)
                {
                    result=1;
                }
                else if (this.valuer == checkfilter.valuer)
                {
                    if (this.key.CompareTo(checkfilter.key) > 0)
                    {
                        result=1;
                    }
                    else if (this.key.CompareTo(checkfilter.key) < 0)
                    {
                        result=-1;
                    }
                }


            }
            catch(Exception)
            {

            }
            return result;
        }
    }

    public class MediaImageJson
    {
        public string rsp;
        public MediaImageJsonData data;
    }


    public class MediaImageJsonData
    {
        public string audio;
        public string file;
    }

    /// <summary>
    /// Every field is a string, including dates, flags and version, so they have to be parsed
    /// before they can be compared or tested as numbers or booleans.
    /// </summary>
    public class FilterInfo
    {
        public string id;
        public string name_zh;
        public string name_en;
        public string is_delete;
        public string is_activity;
        public string activity_pos;

        public string startdate;
        public string enddate;
        public string icon;
        public string render;
        public string photoframe;
        public string hasphotoframe;

        public string photoframe_model;
        public string hasvignette;
        public string vignette_file;
        public string colormatrix;
        public string colormatrixpass;
        public string version;
        public string showdesc;
        public string desc_zh;
        public string desc_en;
  
    }

    public class NewFiltersJson
    {
        public string rsp;
        public NewFiltersJsonData data;
    }

    public class NewFiltersJsonData
    {
        public string version;
        /// <summary>
        /// These totals are text, and nothing here checks them against the lengths of filterdata or
        /// its groupfilter arrays.
        /// </summary>
        public string total_group;
        public string total_filter;
        public NewFiltersJsonDataFilterData[] filterdata;

    }

    public class NewFiltersJsonDataFilterData
    {
        public string groupid;
        public string groupname_zh;
        public string groupname_en;
        public string is_activity;
        public NewFiltersJsonDataFilterDataGroupFilter[] groupfilter;

    }

    public class NewFiltersJsonDataFilterDataGroupFilter
    {
        public string id;
	    public string name_zh;
	    public string name_en;
        public string filters_url;
        public string icon_url;
	    public string startdate;
        public string enddate;
        public string desc_zh;
	    public string desc_en;
	    public string filtercase;
	    public string version;
        public string min_version;
        public string max_version;
        public string is_delete;
        public string activity_pos;
        public string activity_sort;
        public string is_push;

    }


}
