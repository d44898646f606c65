/*
 * Defines the data shapes of the square feed reply. A generic envelope pairs a status string with
 * a typed payload. The payload is split into latest reviews, categories, recommendations, hot
 * spots, a single effect category and events, each made of SquarePhoto entries. The setters of a
 * SquarePhoto raise PropertyChanged only when a value actually changes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Runtime.Serialization.Json;
using System.Net.NetworkInformation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

using syvinor.Network;
using syvinor.Misc;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;
using Microsoft.Devices;

namespace syvinor.Ground
{
    /// <summary>
    /// Generic reply envelope; T is the payload type, for example
    /// ResJsonInfo&lt;ResSquareDataInfo&gt; for the square feed.
    /// </summary>
    public class ResJsonInfo<T>
    {
        public string rsp { get; set; }
        public T data { get; set; }
    }
    public class ResSquareDataInfo
    {
        public SquarePhoto[] latest { get; set; }           //最新点评
        public CategoryInfo[] category { get; set; }        //生活分类（二维码的子分类也在此节点）
        public SquarePhoto[] recommend { get; set; }        //推荐地点
        public SquarePhoto[] hot { get; set; }              //热门热点
        /// <summary>
        /// A single category rather than an array, unlike the category list above.
        /// </summary>
        public CategoryInfo effect { get; set; }            //得分分类
        public SquarePhoto[] events { get; set; }           //活动
    }

    public class CategoryInfo
    {
        public string id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// Places belonging to this category, in the same SquarePhoto shape as the other lists.
        /// </summary>
        public SquarePhoto[] place { get; set; }
    }

    public class SquarePhoto : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, unlike the one in PhotoItem, so code outside the class can raise a notification
        /// as well.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _id;
        public string id
        {
            get
            {
                return _id;
            }
            set
            {
                // Assigning the same string again raises no notification; the same check guards
                // the other two setters.
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("id");
                }
            }
        }

        private string _thumbnail_url;
        public string thumbnail_url
        {
            get
            {
                return _thumbnail_url;
            }
            set
            {
                if (_thumbnail_url != value)
                {
                    _thumbnail_url = value;
                    OnPropertyChanged("thumbnail_url");
                }
            }
        }

        private string _thumbnailimg;
        /// <summary>
        /// Holds the image as a string, unlike PhotoItem, which holds an Image control.
        /// </summary>
        public string thumbnailimg
        {
            get { return _thumbnailimg; }
            set
            {
                if (_thumbnailimg != value)
                {
                    _thumbnailimg = value;
                    OnPropertyChanged("thumbnailimg");
                }
            }
        }
    }

}
