/*
 * Holds one user entry as a bindable object, plus three plain data shapes made of string fields
 * and nested arrays. StarItem keeps each value in a private field and raises PropertyChanged from
 * its setters so bound views refresh, though a few members are auto-properties or setters that
 * raise nothing. Its set-only string indexer lets callers assign place ids by name, converting the
 * incoming object to int or string. ResStarDataInfo, StarList and HotPlace carry no logic, and
 * nothing in this file copies their values into a StarItem.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace syvinor.Ground
{
    /// <summary>
    /// Most setters compare with the stored value first and raise PropertyChanged only on a real
    /// change, so assigning the same value twice notifies once. The event carries the property's
    /// own name, which bindings match by string.
    /// </summary>
    public class StarItem : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Holds the combined subscriber list and starts null. Delegates are immutable, so the
        /// accessors below publish a new combined delegate with an atomic exchange instead of
        /// changing this one.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged = null;
        /// <summary>
        /// Setters call this after updating their field, so handlers that read the property see the
        /// new value. With no subscribers it does nothing.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (null != propertyChanged)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Custom accessors let handlers be added and removed from any thread without a lock.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    // CompareExchange publishes the combined delegate only if the field still
                    // holds the snapshot, and it returns what the field actually held. A mismatch
                    // means another thread changed the list, so the loop repeats with that newer
                    // value. Example: two threads add at once, one exchange fails, and its retry
                    // combines onto the winner's list so neither handler is lost.
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, updated, previous);
                } while (previous != current);
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    // Delegate.Remove drops the last matching occurrence of the handler. If the
                    // handler is absent, the list comes back unchanged and the exchange still
                    // succeeds. Removing the only handler leaves null.
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, updated, previous);
                } while (previous != current);
            }
        }

        #endregion

        #region UserId
        private string _UserId;
        public string UserId
        {
            get { return _UserId; }
            set
            {
                // String != compares contents, so assigning an equal string, or null over null,
                // raises nothing.
                if (_UserId != value)
                {
                    _UserId = value;
                    this.OnPropertyChanged("UserId");
                }
            }

        }
        #endregion

        #region Star
        /// <summary>
        /// These three Visibility auto-properties raise no PropertyChanged, so changes made after a
        /// binding has read them are not announced.
        /// </summary>
        public Visibility Star_yellow { get; set; }
        public Visibility Star_blue { get; set; }
        public Visibility Star_red { get; set; }
        #endregion

        #region HeadImage
        private BitmapImage _HeadImage;
        public BitmapImage HeadImage
        {
            get { return _HeadImage; }
            set
            {
                if (_HeadImage != value)
                {
                    _HeadImage = value;
                    this.OnPropertyChanged("HeadImage");
                }
            }
        }
        #endregion

        #region HeadImageId
        private int _HeadImageId;
        public int HeadImageId
        {
            get { return _HeadImageId; }
            // Unlike the other setters, this one stores the value without raising PropertyChanged,
            // so bindings are not told of changes. Its equality test has no other effect.
            set
            {
                if (_HeadImageId != value)
                {
                    _HeadImageId = value;
                }
            }
        }
        #endregion

        #region Nickname
        private string _Nickname;
        public string Nickname
        {
            get { return _Nickname; }
            set
            {
                if (_Nickname != value)
                {
                    _Nickname = value;
                    this.OnPropertyChanged("Nickname");
                }
            }
        }
        #endregion

        #region SexImage
        private BitmapImage _SexImage;
        public BitmapImage SexImage
        {
            get { return _SexImage; }
            set
            {
                if (_SexImage != value)
                {
                    _SexImage = value;
                    this.OnPropertyChanged("SexImage");
                }
            }
        }
        #endregion

        #region FansNum
        private string _FansNum;
        public string FansNum
        {
            get { return _FansNum; }
            set
            {
                if (_FansNum != value)
                {
                    _FansNum = value;
                    this.OnPropertyChanged("FansNum");
                }
            }
        }
        #endregion

        #region PhotosNum
        private string _PhotosNum;
        public string PhotosNum
        {
            get { return _PhotosNum; }
            set
            {
                if (_PhotosNum != value)
                {
                    _PhotosNum = value;
                    this.OnPropertyChanged("PhotosNum");
                }
            }
        }
        #endregion

        #region IsFollowed
        private bool _IsFollowed;
        public bool IsFollowed
        {
            get { return _IsFollowed; }
            set
            {
                if (_IsFollowed != value)
                {
                    _IsFollowed = value;
                    this.OnPropertyChanged("IsFollowed");
                }
            }
        }
        #endregion

        #region Followed
        private string _FollowedStr;
        public string FollowedStr
        {
            get { return _FollowedStr; }
            set
            {
                if (_FollowedStr != value)
                {
                    _FollowedStr = value;
                    this.OnPropertyChanged("FollowedStr");
                }
            }
        }
        #endregion

        #region PlaceId1
        /// <summary>
        /// PlaceId1 to PlaceId3 are plain auto-properties that raise no change notice. The indexer
        /// fills them through value.ToString().
        /// </summary>
        public string PlaceId1 { get; set; }
        #endregion

        #region PlaceId2
        public string PlaceId2 { get; set; }
        #endregion

        #region PlaceId3
        public string PlaceId3 { get; set; }
        #endregion

        #region unFollowVisibility
        private Visibility _UnFollowVisibility;
        public Visibility UnFollowVisibility
        {
            get { return _UnFollowVisibility; }
            set
            {
                if (_UnFollowVisibility != value)
                {
                    _UnFollowVisibility = value;
                    this.OnPropertyChanged("UnFollowVisibility");
                }
            }
        }
        #endregion

        #region FollowVisibility
        private Visibility _FollowVisibility;
        public Visibility FollowVisibility
        {
            get { return _FollowVisibility; }
            set
            {
                if (_FollowVisibility != value)
                {
                    _FollowVisibility = value;
                    this.OnPropertyChanged("FollowVisibility");
                }
            }
        }
        #endregion

        #region IsHasNextPage

        private Visibility _IsHasNextPage;
        public Visibility IsHasNextPage
        {
            get
            {
                return _IsHasNextPage;

            }
            // This setter has no equality test, so every assignment raises PropertyChanged, even
            // when the value is unchanged.
            set
            {
                _IsHasNextPage = value;
                this.OnPropertyChanged("IsHasNextPage");
            }

        }
        #endregion

        #region HotPlaceId1
        /// <summary>
        /// HotPlaceId1 to HotPlaceId3 can be set directly or through the indexer, which converts
        /// the value with Convert.ToInt32 before reaching this setter.
        /// </summary>
        private int _HotPlaceId1;
        public int HotPlaceId1
        {
            get { return _HotPlaceId1; }
            set
            {
                if (_HotPlaceId1 != value)
                {
                    _HotPlaceId1 = value;
                    this.OnPropertyChanged("HotPlaceId1");
                }
            }
        }
        #endregion

        #region HotPlaceImg1
        private BitmapImage _HotPlaceImg1;
        public BitmapImage HotPlaceImg1
        {
            get { return _HotPlaceImg1; }
            set
            {
                if (_HotPlaceImg1 != value)
                {
                    _HotPlaceImg1 = value;
                    this.OnPropertyChanged("HotPlaceImg1");
                }
            }
        }
        #endregion

        #region HotPlaceId2
        private int _HotPlaceId2;
        public int HotPlaceId2
        {
            get { return _HotPlaceId2; }
            set
            {
                if (_HotPlaceId2 != value)
                {
                    _HotPlaceId2 = value;
                    this.OnPropertyChanged("HotPlaceId2");
                }
            }
        }
        #endregion

        #region HotPlaceImg2
        private BitmapImage _HotPlaceImg2;
        public BitmapImage HotPlaceImg2
        {
            get { return _HotPlaceImg2; }
            set
            {
                if (_HotPlaceImg2 != value)
                {
                    _HotPlaceImg2 = value;
                    this.OnPropertyChanged("HotPlaceImg2");
                }
            }
        }
        #endregion

        #region HotPlaceId3
        private int _HotPlaceId3;
        public int HotPlaceId3
        {
            get { return _HotPlaceId3; }
            set
            {
                if (_HotPlaceId3 != value)
                {
                    _HotPlaceId3 = value;
                    this.OnPropertyChanged("HotPlaceId3");
                }
            }
        }
        #endregion

        #region HotPlaceImg3
        private BitmapImage _HotPlaceImg3;
        public BitmapImage HotPlaceImg3
        {
            get { return _HotPlaceImg3; }
            set
            {
                if (_HotPlaceImg3 != value)
                {
                    _HotPlaceImg3 = value;
                    this.OnPropertyChanged("HotPlaceImg3");
                }
            }
        }
        #endregion

        #region HotPlaceId4
        /// <summary>
        /// The indexer has no case for HotPlaceId4, so this property is the only way to set it.
        /// </summary>
        private int _HotPlaceId4;
        public int HotPlaceId4
        {
            get { return _HotPlaceId4; }
            set
            {
                if (_HotPlaceId4 != value)
                {
                    _HotPlaceId4 = value;
                    this.OnPropertyChanged("HotPlaceId4");
                }
            }
        }
        #endregion

        #region HotPlaceImg4
        /// <summary>
        /// Holds a Visibility value, not an image, and so does HotPlaceImg5 below.
        /// </summary>
        private Visibility _HotPlaceImg4;
        public Visibility HotPlaceImg4
        {
            get { return _HotPlaceImg4; }
            set
            {
                if (_HotPlaceImg4 != value)
                {
                    _HotPlaceImg4 = value;
                    this.OnPropertyChanged("HotPlaceImg4");
                }
            }
        }
        #endregion

        #region HotPlaceImg5

        private Visibility _HotPlaceImg5;
        public Visibility HotPlaceImg5
        {
            get { return _HotPlaceImg5; }
            set
            {
                if (_HotPlaceImg5 != value)
                {
                    _HotPlaceImg5 = value;
                    this.OnPropertyChanged("HotPlaceImg5");
                }
            }
        }
        #endregion
        
        #region StarItem

        /// <summary>
        /// The indexer is set-only with no getter, so reading a value by name does not compile.
        /// </summary>
        public object this[string name]
        {
            set
            {
                // The name is lowercased first, so "PlaceId1" and "PLACEID1" reach the same case,
                // and a null name throws NullReferenceException here. Example: this["HotPlaceId2"]
                // = "57" matches "hotplaceid2", Convert.ToInt32 yields 57, and the setter raises
                // PropertyChanged only if 57 differs from the stored id.
                switch (name.ToLower())
                {
                    case "hotplaceid1":
                        // Convert.ToInt32 accepts a numeric string or a boxed number. A null value
                        // becomes 0, and text such as "abc" throws FormatException.
                        this.HotPlaceId1 = Convert.ToInt32(value);
                        break;
                    case "hotplaceid2":
                        this.HotPlaceId2 = Convert.ToInt32(value);
                        break;
                    case "hotplaceid3":
                        this.HotPlaceId3 = Convert.ToInt32(value);
                        break;
                    case "placeid1":
                        // value.ToString() throws NullReferenceException when value is null,
                        // unlike the int cases above, where null becomes 0.
                        this.PlaceId1 = value.ToString();
                        break;
                    case "placeid2":
                        this.PlaceId2 = value.ToString();
                        break;
                    case "placeid3":
                        this.PlaceId3 = value.ToString();
                        break;
                    // Unknown names are ignored without error, including hotplaceid4 and every
                    // width or image property name.
                    default:
                        break;
                }
            }
        }

        #endregion

        #region hotPlace1Width
        /// <summary>
        /// The backing field is public, so writing it directly bypasses the setter and raises no
        /// PropertyChanged. The same holds for the other two width fields below.
        /// </summary>
        public int _hotPlace1Width;
        public int hotPlace1Width
        {
            get { return _hotPlace1Width; }
            set
            {
                if (_hotPlace1Width != value)
                {
                    _hotPlace1Width = value;
                    this.OnPropertyChanged("hotPlace1Width");
                }
            }
        }
        #endregion

        #region hotPlace2Width
        public int _hotPlace2Width;
        public int hotPlace2Width
        {
            get { return _hotPlace2Width; }
            set
            {
                if (_hotPlace2Width != value)
                {
                    _hotPlace2Width = value;
                    this.OnPropertyChanged("hotPlace2Width");
                }
            }
        }
        #endregion

        #region hotPlace3Width
        public int _hotPlace3Width;
        public int hotPlace3Width
        {
            get { return _hotPlace3Width; }
            set
            {
                if (_hotPlace3Width != value)
                {
                    _hotPlace3Width = value;
                    this.OnPropertyChanged("hotPlace3Width");
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// total and has_next are strings, so callers must parse them before doing arithmetic or tests.
    /// list stays null unless assigned.
    /// </summary>
    public class ResStarDataInfo
    {
        public string total { get; set; }
        public string has_next { get; set; }
        public StarList[] list { get; set; }
    }

    /// <summary>
    /// Every scalar member is a string, including the count-named ones, so callers must parse any
    /// numbers. hot_place stays null unless assigned.
    /// </summary>
    public class StarList
    {
        public string thumbnail_url { get; set; }
        public string user_id { get; set; }
        public string display_name { get; set; }
        public string place_count { get; set; }
        public string follows_count { get; set; }
        public string fan_count { get; set; }
        public string is_online { get; set; }
        public string age { get; set; }
        public string gender { get; set; }
        public string is_follow { get; set; }
        public string good_count { get; set; }
        public string followee_count { get; set; }
        public string about_me { get; set; }
        public string is_vip { get; set; }
        public string is_super_star { get; set; }
        public string is_organization { get; set; }
        public HotPlace[] hot_place { get; set; }
    }

    /// <summary>
    /// id is a string here, while StarItem's HotPlaceIdN properties are ints. The indexer's
    /// Convert.ToInt32 accepts such a numeric string and throws on anything else.
    /// </summary>
    public class HotPlace
    {
        public string id { get; set; }
        public string thumbnail_url { get; set; }
        public string title { get; set; }
        public string tag { get; set; }
    }
}
