/*
 * Holds app-wide constants and small helper methods. Most page constants are navigation URIs
 * ending in a query key, and the caller appends the value. For example, ReplyMessagePage + "42"
 * gives "/Message/ReplyMessage.xaml?id=42", which ReplyMessage reads back as id. The numeric
 * constants set list page sizes, timeouts and image sizes. The static methods search the visual
 * tree, strip or encode text, and split query strings into pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using System.Runtime.Serialization.Json;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Text.RegularExpressions;
using System.Device.Location;
using syvinor.Misc.ClassDataModel;


namespace syvinor.Misc
{
    /// <summary>
    /// Gives XAML a bindable object whose Localizedresources property returns a single static
    /// AppResource, shared by every LocalizedStrings instance.
    /// </summary>
    public class LocalizedStrings
    {
        public LocalizedStrings()
        {
        }

        private static AppResource _localizedResources = new AppResource();

        public AppResource Localizedresources { get { return _localizedResources; } }
    }

    public class ConstData
    {
        public const string tmpChooseImgName = "tmpChooseImg.jpg";
        public const string tmpAudioName = "tmpAudio.wav";
        public const string Version = "2.2.3";

        //error
        public const int noNetError = 2;

        /// <summary>
        /// For constants ending in "=", the value is appended directly; constants without a query
        /// string are used as they are.
        /// </summary>
        public const string MessageDefaultPage = "/Message/MessageDefault.xaml?type=";
        public const string OtherPersonPage = "/Person/OtherPersonPage.xaml?id=";
        public const string OtherPersonPage2 = "/Person/OtherPersonPage.xaml?username=";
        public const string MyBadgesPage = "/Person/MybadgesPage.xaml";
        public const string PlaceListPage = "/Person/PlaceListPage.xaml?id=";

        public const string Homepage = "/HomePage/HomePage.xaml";
        public const string NewUserLoadPage = "/Unlogin/NewUserLoadPage.xaml";
        public const string NewPlaceListPage = "/HomePage/NewPlaceList.xaml";
        public const string SearchPage = "/HomePage/SearchPage.xaml";
        public const string SearchPlaceResultPage = "/HomePage/SearchPlaceResultPage.xaml?searchKey=";

        public const string PlaceDetailDefaultPage = "/PlaceDetail/PlaceDetailDefault.xaml?id=";
        public const string ReplyCommentPage = "/Message/ReplyComment.xaml?id=";
        public const string ForwardPage = "/Message/ForwardPage.xaml?id=";
        public const string ReplyMessagePage = "/Message/ReplyMessage.xaml?id=";
        public const string AtFriendPage = "/Message/AtFriendPage.xaml";
        public const string CameraDefaultPage = "/Camera/CameraDefault.xaml?id=";
        public const string TagsPage = "/Camera/TagsPage.xaml";
        public const string BingMapPage = "/Map/BingMap.xaml?lat=";

        public const string SharingSettingsDefaultPage = "/Settings/SharingSettingsDefaultPage.xaml";
        public const string AboutBelrenorPage = "/Settings/AboutBelrenorPage.xaml";
        public const string FeedbackPage = "/Settings/FeedbackPage.xaml";
        public const string SetSharePage = "/Settings/SetSharePage.xaml?en=";
        public const string UploadHeadImagePage = "/Settings/UploadHeadImagePage.xaml";
        public const string StarSquarePage = "/Settings/StarSquarePage.xaml";
        public const string FansPage = "/Person/FansPage.xaml?id=";
        public const string FollowListPage = "/Person/FollowListPage.xaml?id=";
        public const string TakingPage = "/Message/TakingPage.xaml?id=";
        public const string MainPage = "/MainPage.xaml?index=";
        public const string SettingPage = "/Settings/SettingPage.xaml?index=";
        public const string ApplyStarPage = "/Settings/ApplyStar.xaml";
        public const string PrivacyStatementPage = "/Settings/Privacy_Statement.xaml";
        public const string FindPeoplePage = "/Person/FindPeopleInnerPage.xaml?searchKey=";
        public const string SelectAddress = "/Settings/SelectAddress.xaml";

        public const string UnloginDefaultPage = "/Unlogin/UnloginDefaultPage.xaml";
        public const string UnloginPlacePage = "/Unlogin/UnloginPlacePage.xaml?id=";
        public const string TengxunLoginPage = "/Unlogin/TengxunLoginPage.xaml?index=";

        public const string StarStationPage = "/Ground/StarStation.xaml?Type=star";
        public const string HotUserPage = "/Ground/StarStation.xaml?Type=hotuser";
        public const string NearByUserPage = "/Ground/NearByUser.xaml";
        /// <summary>
        /// A composite format string with four placeholders. string.Format fills them as Type,
        /// sub_type, title and category_ext, in that order.
        /// </summary>
        public const string PhotoWallAndListPage = "/Ground/SquareCategoryDetail.xaml?Type={0}&sub_type={1}&title={2}&category_ext={3}";

        //constitem
        //最新上传尺寸
        public const int UpLoadPhotoSize = 600 + 16;

        /// <summary>
        /// Holds the same 616 as UpLoadPhotoSize, but as a double. Change both together so the two
        /// values stay equal.
        /// </summary>
        public const double UpLoadPhotoSizeDouble = 600 + 16;

        public const int UploadHeadImageSize = 200;

        //size
        public const int NewPlaceListNum = 24;

        public const int UnloginListNum = 28;
        public const int NEARLYATFRIENDNUM = 30;

        //time
        public const int NETWORKTIMER = 30;      //联网超时时间
        public const int TAGSLIMITNUM = 3;          //临时允许设置的常用标签数量
        public const int NETDOWNIMAGETIMER = 60;      //查看大图未能及时下载，允许的超时时间
        public const int TEMPIMAGENUM = 300;          //临时大图的数量

        //list
        public const int MESSAGELISTNUM = 10;
        public const int TALKINGLISTNUM = 10;
        public const int FANSLISTNUM = 10;
        public const int USERNUM = 10;
        public const int FELLOWEVENTLISTNUM = 10;
        public const int ALLEVENTLISTNUM = 10;

        //read from web
        public const int ADD_COMMENT_NUM = 10;
        public const int VISITOR_LIST_NUM = 10;

        public const int PLACEDETAIL_COMMENT_LIST_NUM = 30;
        public const int PLACE_HOT_LIST_NUM = 32;
        public const int PLACE_LIST_NUM = 20;
        public const int STAR_LIST_NUM = 20;

        /// <summary>
        /// A single static BitmapImage loaded from a relative path. It is created with the other
        /// static fields of ConstData and shared by every caller that uses headPictrue.
        /// </summary>
        public static BitmapImage headPictrue = new BitmapImage(new Uri("../Images/headPicture75.png", UriKind.Relative));


        public const int STARTSTATION_NUM = 10;
        public const int SQUAREDETAIL_NUM = 20;

        public const int HOTUSER_NUM = 20;

        //////////////////////////////////////
        //////////////////////////////////////
        //附带函数/////////////////////////////
        //////////////////////////////////////
        //////////////////////////////////////
        //utilities
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            // Collects descendants of type T in depth-first order. For example, a Grid holding a
            // Border that holds a TextBox returns one TextBox when T is TextBox.
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A match is added and its own children are not searched, so a T nested inside
                // another T is not returned.
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        public static string StringTrimSpecial(string str)
        {
            // Removes the full-width quotation mark, backslashes and line breaks, so "a", CR, LF,
            // "b" becomes "ab". The ASCII double quote is kept.
            str = str.Replace("＂", "");
            str = str.Replace("\\", "");
            str = str.Replace("\n", "");
            str = str.Replace("\r", "");
            return str;
        }


        //get url para
        public static Dictionary<string, string> GetUrlParams(string url)
        {
            //最后返回用的dic
            Dictionary<string, string> dic = new Dictionary<string, string>();

            //判断是否带参数
            if (url.Split('?').Length > 1)
            {
                //判断key value对象是否存在，如果不存在则跳出
                Regex regex = new Regex(@"(?<key>[\w-./%]*)=(?<value>[\w-./%]*)");
                // Only the text after the first '?' and before any second '?' is searched. Keys
                // and values must be made of word characters and the punctuation listed in the
                // pattern, so "p.xaml?id=5&type=2" yields id to 5 and type to 2.
                System.Text.RegularExpressions.MatchCollection mc = regex.Matches(url.Split('?')[1]);

                if (mc.Count > 0)
                {
                    try
                    {
                        // A repeated key makes Add throw, and the empty catch stops the loop at
                        // that point. So "?a=1&a=2&b=3" returns only a=1.
                        for (int i = 0; i < mc.Count; i++)
                        {
                            dic.Add(mc[i].Groups["key"].Value, mc[i].Groups["value"].Value);
                        }
                    }
                    catch//直接忽略
                    {
                    }

                }
            }
            // A url with no '?' or no matching pairs returns an empty dictionary, never null.
            return dic;
        }

        public static string GetEncodeString(string str)
        {
            // Backslashes are doubled before quotes are escaped. In the other order, the backslash
            // added in front of each quote would be doubled as well.
            string s = str.Replace("\\", "\\\\");

            s = s.Replace("\"", "\\\"");

            // UrlEncode turns spaces into '+' and a literal '+' into a percent escape, so the next
            // Replace turns only the original spaces back into spaces.
            s = System.Net.HttpUtility.UrlEncode(s);

            s = s.Replace("+", " ");

            // Example: "a+b c" encodes the '+' as a percent escape and the space as '+', and the
            // space is then restored. A null input throws on the first Replace.
            return s;
        }
    }
}
