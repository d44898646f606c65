/*
 * Bundles everything one entry of a bound event list displays: who posted it, picture details,
 * counters, audio fields, up to five comment slots and many Visibility switches. Most properties
 * store a backing field and raise PropertyChanged with their own name through the private helper
 * near the end, so the view refreshes that one field. Nothing in the class derives one value from
 * another. Setting a comment's audio does not show its audio control, and setting totalNum does
 * not show its counter, so callers set each Visibility themselves. A few members are plain
 * auto-properties and never notify.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using syvinor.Misc;

namespace hello.Misc
{
    /// <summary>
    /// Only the parameterless constructor exists, so every field starts at its default: null
    /// strings and images, zero numbers, and Visible for Visibility fields unless an initializer
    /// says otherwise.
    /// </summary>
    public class EventListItem : INotifyPropertyChanged
    {
        public EventListItem()
        { }

        /// <summary>
        /// Like the other text values here, the id is kept as a string and is not checked or parsed
        /// when it is assigned.
        /// </summary>
        public string id
        {
            get { return _id; }
            set
            {
                _id = value;
                // Each name passed to NotifyPropertyChanged must equal the property name character
                // for character, or bindings on that property stop updating.
                NotifyPropertyChanged("id");
            }
        }

        public string userId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                NotifyPropertyChanged("userId");
            }
        }

        /// <summary>
        /// Slot one of five fixed comment slots; each slot has a name, text, audio, audio length
        /// and audio Visibility, all set on their own with no checks.
        /// </summary>
        public string commentOneName
        {
            get { return _commentOneName; }
            set
            {
                _commentOneName = value;
                NotifyPropertyChanged("commentOneName");
            }
        }

        public string commentOne
        {
            get { return _commentOne; }
            set
            {
                _commentOne = value;
                NotifyPropertyChanged("commentOne");
            }
        }

        public string commentOneAudio
        {
            get { return _commentOneAudio; }
            set
            {
                _commentOneAudio = value;
                NotifyPropertyChanged("commentOneAudio");
            }
        }

        /// <summary>
        /// The audio length is held as text, so no number format or range is enforced here.
        /// </summary>
        public string commentOneAudio_Length
        {
            get { return _commentOneAudio_Length; }
            set
            {
                _commentOneAudio_Length = value;
                NotifyPropertyChanged("commentOneAudio_Length");
            }
        }

        /// <summary>
        /// Setting commentOneAudio does not change this value, so the audio control stays hidden
        /// until a caller sets it to Visible.
        /// </summary>
        public Visibility commentOneAudioVis
        {
            get { return _commentOneAudioVis; }
            set
            {
                _commentOneAudioVis = value;
                NotifyPropertyChanged("commentOneAudioVis");
            }
        }
        /// <summary>
        /// Starts as Collapsed, unlike most Visibility fields here, which start as Visible by
        /// default.
        /// </summary>
        private Visibility _commentOneAudioVis = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Slot two follows the same pattern as slot one.
        /// </summary>
        public string commentTwoName
        {
            get { return _commentTwoName; }
            set
            {
                _commentTwoName = value;
                NotifyPropertyChanged("commentTwoName");
            }
        }

        public string commentTwo
        {
            get { return _commentTwo; }
            set
            {
                _commentTwo = value;
                NotifyPropertyChanged("commentTwo");
            }
        }

        public string commentTwoAudio
        {
            get { return _commentTwoAudio; }
            set
            {
                _commentTwoAudio = value;
                NotifyPropertyChanged("commentTwoAudio");
            }
        }

        public string commentTwoAudio_Length
        {
            get { return _commentTwoAudio_Length; }
            set
            {
                _commentTwoAudio_Length = value;
                NotifyPropertyChanged("commentTwoAudio_Length");
            }
        }

        public Visibility commentTwoAudioVis
        {
            get { return _commentTwoAudioVis; }
            set
            {
                _commentTwoAudioVis = value;
                NotifyPropertyChanged("commentTwoAudioVis");
            }
        }
        /// <summary>
        /// Starts as Collapsed, like the other comment audio switches.
        /// </summary>
        private Visibility _commentTwoAudioVis = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Slot three follows the same pattern as slot one.
        /// </summary>
        public string commentThreeName
        {
            get { return _commentThreeName; }
            set
            {
                _commentThreeName = value;
                NotifyPropertyChanged("commentThreeName");
            }
        }

        public string commentThree
        {
            get { return _commentThree; }
            set
            {
                _commentThree = value;
                NotifyPropertyChanged("commentThree");
            }
        }

        public string commentThreeAudio
        {
            get { return _commentThreeAudio; }
            set
            {
                _commentThreeAudio = value;
                NotifyPropertyChanged("commentThreeAudio");
            }
        }

        public string commentThreeAudio_Length
        {
            get { return _commentThreeAudio_Length; }
            set
            {
                _commentThreeAudio_Length = value;
                NotifyPropertyChanged("commentThreeAudio_Length");
            }
        }

        public Visibility commentThreeAudioVis
        {
            get { return _commentThreeAudioVis; }
            set
            {
                _commentThreeAudioVis = value;
                NotifyPropertyChanged("commentThreeAudioVis");
            }
        }
        private Visibility _commentThreeAudioVis = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Slot four follows the same pattern as slot one.
        /// </summary>
        public string commentFourName
        {
            get { return _commentFourName; }
            set
            {
                _commentFourName = value;
                NotifyPropertyChanged("commentFourName");
            }
        }

        public string commentFour
        {
            get { return _commentFour; }
            set
            {
                _commentFour = value;
                NotifyPropertyChanged("commentFour");
            }
        }

        public string commentFourAudio
        {
            get { return _commentFourAudio; }
            set
            {
                _commentFourAudio = value;
                NotifyPropertyChanged("commentFourAudio");
            }
        }

        public string commentFourAudio_Length
        {
            get { return _commentFourAudio_Length; }
            set
            {
                _commentFourAudio_Length = value;
                NotifyPropertyChanged("commentFourAudio_Length");
            }
        }

        public Visibility commentFourAudioVis
        {
            get { return _commentFourAudioVis; }
            set
            {
                _commentFourAudioVis = value;
                NotifyPropertyChanged("commentFourAudioVis");
            }
        }
        private Visibility _commentFourAudioVis = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Slot five is the last; the class has no room for a sixth comment.
        /// </summary>
        public string commentFiveName
        {
            get { return _commentFiveName; }
            set
            {
                _commentFiveName = value;
                NotifyPropertyChanged("commentFiveName");
            }
        }

        public string commentFive
        {
            get { return _commentFive; }
            set
            {
                _commentFive = value;
                NotifyPropertyChanged("commentFive");
            }
        }

        public string commentFiveAudio
        {
            get { return _commentFiveAudio; }
            set
            {
                _commentFiveAudio = value;
                NotifyPropertyChanged("commentFiveAudio");
            }
        }

        public string commentFiveAudio_Length
        {
            get { return _commentFiveAudio_Length; }
            set
            {
                _commentFiveAudio_Length = value;
                NotifyPropertyChanged("commentFiveAudio_Length");
            }
        }

        public Visibility commentFiveAudioVis
        {
            get { return _commentFiveAudioVis; }
            set
            {
                _commentFiveAudioVis = value;
                NotifyPropertyChanged("commentFiveAudioVis");
            }
        }
        /// <summary>
        /// Starts as Collapsed, so slot five's audio control stays hidden until a caller assigns
        /// Visible.
        /// </summary>
        private Visibility _commentFiveAudioVis = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// The count is stored as text, and showing it depends on totalNumVisibility, which is set
        /// separately.
        /// </summary>
        public string totalNum
        {
            get { return _totalNum; }
            set
            {
                _totalNum = value;
                NotifyPropertyChanged("totalNum");
            }
        }

        public string PersonName
        {
            get { return _PersonName; }
            set
            {
                _PersonName = value;
                NotifyPropertyChanged("PersonName");
            }
        }

        public string PictureTime
        {
            get { return _PictureTime; }
            set
            {
                _PictureTime = value;
                NotifyPropertyChanged("PictureTime");
            }
        }

        public string PicturePlace
        {
            get { return _PicturePlace; }
            set
            {
                _PicturePlace = value;
                NotifyPropertyChanged("PicturePlace");
            }
        }

        public string PictureName
        {
            get { return _PictureName; }
            set
            {
                _PictureName = value;
                NotifyPropertyChanged("PictureName");
            }
        }

        public string PictureTag
        {
            get { return _PictureTag; }
            set
            {
                _PictureTag = value;
                NotifyPropertyChanged("PictureTag");
            }
        }

        /// <summary>
        /// A string, not a flag; the class gives it no fixed meaning or values.
        /// </summary>
        public string LoadingMore
        {
            get { return _LoadingMore; }
            set
            {
                _LoadingMore = value;
                NotifyPropertyChanged("LoadingMore");
            }
        }

        public string FromPhone
        {
            get { return _FromPhone; }
            set
            {
                _FromPhone = value;
                NotifyPropertyChanged("FromPhone");
            }
        }
        public string Tags
        {
            get { return _Tags; }
            set
            {
                _Tags = value;
                NotifyPropertyChanged("Tags");
            }
        }

        public string Comment
        {
            get { return _Comment; }
            set
            {
                _Comment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        public string Forward
        {
            get { return _Forward; }
            set
            {
                _Forward = value;
                NotifyPropertyChanged("Forward");
            }
        }

        public string Praise
        {
            get { return _Praise; }
            set
            {
                _Praise = value;
                NotifyPropertyChanged("Praise");
            }
        }

        /// <summary>
        /// The id and HeadImage below are independent, and assigning the id sends no notification.
        /// </summary>
        public int HeadImageId { get; set; }

        public BitmapImage HeadImage
        {
            get { return _HeadImage; }
            set
            {
                _HeadImage = value;
                NotifyPropertyChanged("HeadImage");
            }
        }

        /// <summary>
        /// These three are plain auto-properties. They start as Visible and never notify, so a
        /// change after binding is not shown until the view reads them again.
        /// </summary>
        public System.Windows.Visibility Star_yellow { get; set; }
        public System.Windows.Visibility Star_blue { get; set; }
        public System.Windows.Visibility Star_red { get; set; }
        /// <summary>
        /// Plain number with no notification, kept apart from the MainPicture image it sits next
        /// to.
        /// </summary>
        public int MainPictureId { get; set; }

        public BitmapImage MainPicture
        {
            get { return _MainPicture; }
            set
            {
                _MainPicture = value;
                NotifyPropertyChanged("MainPicture");
            }
        }

        /// <summary>
        /// A private auto-property serves as the backing store here, so the public property reads
        /// and writes go through a getter and setter rather than a field.
        /// </summary>
        private int _MainPictureHeight { get; set; }

        /// <summary>
        /// The notification uses this exact spelling, MainPictreHeight, so any binding must use
        /// that name; renaming the property means changing the string too.
        /// </summary>
        public int MainPictreHeight
        {
            get { return _MainPictureHeight; }
            set
            {
                _MainPictureHeight = value;
                NotifyPropertyChanged("MainPictreHeight");
            }
        }


        /// <summary>
        /// Private auto-properties act as backing stores for the public properties that follow, the
        /// same way as _MainPictureHeight.
        /// </summary>
        private string _Play_Count{get;set;}
        public string Play_Count 
        {
            get { return _Play_Count; }
            set
            {
                _Play_Count = value;
                NotifyPropertyChanged("Play_Count");
            }
        }
        /// <summary>
        /// Starts as Visible, the default Visibility value, because it has no initializer.
        /// </summary>
        private System.Windows.Visibility  _Play_CountVis  { get; set; }
        public System.Windows.Visibility Play_CountVis
        {
            get { return _Play_CountVis; }
            set
            {
                _Play_CountVis = value;
                NotifyPropertyChanged("Play_CountVis");
            }
        }


        /// <summary>
        /// Audio and its length are plain strings that are stored as given.
        /// </summary>
        private string _Audio{get;set;}
        public string Audio 
        {
            get { return _Audio; }
            set
            {
                _Audio = value;
                NotifyPropertyChanged("Audio");
            }
        }


        private string _Audio_Length{get;set;}
        public string Audio_Length 
        {
            get { return _Audio_Length; }
            set
            {
                _Audio_Length = value;
                NotifyPropertyChanged("Audio_Length");
            }
        }

        /// <summary>
        /// Held as text, not a bool, so callers agree on its values among themselves.
        /// </summary>
        private string _Is_Play { get; set; }
        public string Is_Play
        {
            get { return _Is_Play; }
            set
            {
                _Is_Play = value;
                NotifyPropertyChanged("Is_Play");
            }
        }

        /// <summary>
        /// Starts as Visible unless a caller assigns Collapsed.
        /// </summary>
        private System.Windows.Visibility _Is_MediaImage { get; set; }
        public System.Windows.Visibility Is_MediaImage
        {
            get { return _Is_MediaImage; }
            set
            {
                _Is_MediaImage = value;
                NotifyPropertyChanged("Is_MediaImage");
            }
        }

        public BitmapImage PicturePlaceImage
        {
            get { return _PicturePlaceImage; }
            set
            {
                _PicturePlaceImage = value;
                NotifyPropertyChanged("PicturePlaceImage");
            }
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// The five numbered Visibility switches and the others in this region have no
        /// initializers, so each starts as Visible until assigned.
        /// </summary>
        private Visibility _oneVisibility;
        public System.Windows.Visibility oneVisibility
        {
            get { return _oneVisibility; }
            set
            {
                _oneVisibility = value;
                NotifyPropertyChanged("oneVisibility");
            }
        }
        /// <summary>
        /// Nothing in the class ties this switch to LoadingMore or to any count; it changes only
        /// when assigned.
        /// </summary>
        private Visibility _IsHasNextPage;
        public System.Windows.Visibility IsHasNextPage
        {
            get { return _IsHasNextPage; }
            set
            {
                _IsHasNextPage = value;
                NotifyPropertyChanged("IsHasNextPage");
            }
        }

        private Visibility _twoVisibility;
        public System.Windows.Visibility twoVisibility
        {
            get { return _twoVisibility; }
            set
            {
                _twoVisibility = value;
                NotifyPropertyChanged("twoVisibility");
            }
        }
        private Visibility _threeVisibility;
        public System.Windows.Visibility threeVisibility
        {
            get { return _threeVisibility; }
            set
            {
                _threeVisibility = value;
                NotifyPropertyChanged("threeVisibility");
            }
        }
        private Visibility _fourVisibility;
        public System.Windows.Visibility fourVisibility
        {
            get { return _fourVisibility; }
            set
            {
                _fourVisibility = value;
                NotifyPropertyChanged("fourVisibility");
            }
        }
        private Visibility _fiveVisibility;
        public System.Windows.Visibility fiveVisibility
        {
            get { return _fiveVisibility; }
            set
            {
                _fiveVisibility = value;
                NotifyPropertyChanged("fiveVisibility");
            }
        }
        /// <summary>
        /// Independent of totalNum, so an empty or zero count is still shown unless this is set to
        /// Collapsed.
        /// </summary>
        private Visibility _totalNumVisibility;
        public System.Windows.Visibility totalNumVisibility
        {
            get { return _totalNumVisibility; }
            set
            {
                _totalNumVisibility = value;
                NotifyPropertyChanged("totalNumVisibility");
            }
        }
        /// <summary>
        /// Weizan and Yizan are separate and both start as Visible. Nothing here keeps them
        /// related, so each changes only when a caller assigns it.
        /// </summary>
        private Visibility _Weizan;
        public Visibility Weizan
        {
            get { return _Weizan; }
            set
            {
                _Weizan = value;
                NotifyPropertyChanged("Weizan");
            }
        }
        private Visibility _Yizan;
        public Visibility Yizan
        {
            get { return _Yizan; }
            set
            {
                _Yizan = value;
                NotifyPropertyChanged("Yizan");
            }
        }
        private Visibility _TagVisibility;
        public Visibility TagVisibility
        {
            get { return _TagVisibility; }
            set
            {
                _TagVisibility = value;
                NotifyPropertyChanged("TagVisibility");
            }
        }
        /// <summary>
        /// An auto-property array from the syvinor.Misc data model. Neither replacing the array nor
        /// changing its elements raises PropertyChanged, and nothing copies it into the numbered
        /// comment slots.
        /// </summary>
        public syvinor.Misc.ClassDataModel.PlaceDetailJosnDataCommentsArray[] target_commentlist
        {
            get;
            set;
        }

        /// <summary>
        /// Backing fields for the notifying properties above; all start as null.
        /// </summary>
        private string _commentOneName;
        private string _id;
        private string _userId;
        private string _commentOne;
        private string _commentOneAudio;
        private string _commentOneAudio_Length;
        private string _commentTwoName;
        private string _commentTwo;
        private string _commentTwoAudio;
        private string _commentTwoAudio_Length;
        private string _commentThreeName;
        private string _commentThree;
        private string _commentThreeAudio;
        private string _commentThreeAudio_Length;
        private string _commentFourName;
        private string _commentFour;
        private string _commentFourAudio;
        private string _commentFourAudio_Length;
        private string _commentFiveName;
        private string _commentFive;
        private string _commentFiveAudio;
        private string _commentFiveAudio_Length;
        private string _totalNum;
        private string _PersonName;
        private string _PictureTime;
        private string _PicturePlace;
        private string _PictureName;
        private string _PictureTag;
        private string _LoadingMore;
        private string _FromPhone;
        private string _Tags;
        private string _Comment;
        private string _Forward;
        private string _Praise;
        private BitmapImage _HeadImage;
        private BitmapImage _MainPicture;
        private BitmapImage _PicturePlaceImage;
        /// <summary>
        /// Every notifying setter in the class calls this helper after storing its value.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            // Reading the event into a local first means a handler removed on another thread
            // between the check and the call cannot lead to a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Binding engines subscribe here; when no listener is attached, the setters still store
        /// their values but raise nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion


        /// <summary>
        /// Sits outside the region but uses the same helper; the notification name is FowardIcon,
        /// spelled as the property is.
        /// </summary>
        public BitmapImage FowardIcon
        {
            get { return _FowardIcon; }
            set
            {
                _FowardIcon = value;
                NotifyPropertyChanged("FowardIcon");
            }
        }
        private BitmapImage _FowardIcon;



    }
}
