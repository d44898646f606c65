/*
 * Bindable entry for a message list: three text lines, a tag, an optional audio comment with its
 * length and visibility, a picture with its description and margin, visibility of the entry and of
 * its reply and share buttons, a navigation string, ids, and avatar, picture and gender images.
 * Each notifying setter stores the value and raises PropertyChanged with the property's own name,
 * even when the value is unchanged, so bound views refresh on every assignment.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using syvinor.Misc;

namespace hello.Misc
{
    public class MessageItem : System.ComponentModel.INotifyPropertyChanged
    {
        public MessageItem()
        {
        }

        private string _TextOne;
        private string _Tag;

        private string _TextTwo;
        private string _TextThree;

        private string _commentAudio;
        private string _commentAudio_Length;
        /// <summary>
        /// Starts collapsed, so the audio comment stays hidden until a caller makes it visible.
        /// </summary>
        private Visibility _commentAudioVis = Visibility.Collapsed;

        private string _PictureDiscr;
        private Thickness _PictureDiscrThickness;


        /// <summary>
        /// Without an initializer these visibilities start as Visible, the enum's zero value.
        /// </summary>
        private Visibility _IsVisible;
        private Visibility _btnReplyVisibility;
        private Visibility _btnShareVisibility;
        private string _Navigation;
        private string _UserId;

        private string _PictureId;
        /// <summary>
        /// The avatar shows ConstData.headPictrue until a downloaded image is assigned.
        /// </summary>
        private BitmapImage _Image = ConstData.headPictrue;
        private BitmapImage _PictrueImg;
        private BitmapImage _Gender;

        /// <summary>
        /// The name passed to NotifyPropertyChanged must match the property name exactly, or
        /// bindings miss the change.
        /// </summary>
        public string TextOne
        {
            get
            {
                return _TextOne;
            }
            set
            {
                _TextOne = value;
                NotifyPropertyChanged("TextOne");
            }
        }

        public string Tag
        {
            get
            {
                return _Tag;
            }
            set
            {
                _Tag = value;
                NotifyPropertyChanged("Tag");
            }
        }

        public string TextTwo
        {
            get
            {
                return _TextTwo;
            }
            set
            {
                _TextTwo = value;
                NotifyPropertyChanged("TextTwo");
            }
        }

        public string TextThree
        {
            get
            {
                return _TextThree;
            }
            set
            {
                _TextThree = value;
                NotifyPropertyChanged("TextThree");
            }
        }

        public string commentAudio
        {
            get
            {
                return _commentAudio;
            }
            set
            {
                _commentAudio = value;
                NotifyPropertyChanged("commentAudio");
            }
        }

        public string commentAudio_Length
        {
            get
            {
                return _commentAudio_Length;
            }
            set
            {
                _commentAudio_Length = value;
                NotifyPropertyChanged("commentAudio_Length");
            }
        }

        public Visibility commentAudioVis
        {
            get
            {
                return _commentAudioVis;
            }
            set
            {
                _commentAudioVis = value;
                NotifyPropertyChanged("commentAudioVis");
            }
        }

        public string PictureDiscr
        {
            get
            {
                return _PictureDiscr;
            }
            set
            {
                _PictureDiscr = value;
                NotifyPropertyChanged("PictureDiscr");
            }
        }

        public Thickness PictureDiscrThickness
        {
            get
            {
                return _PictureDiscrThickness;
            }
            set
            {
                _PictureDiscrThickness = value;
                NotifyPropertyChanged("PictureDiscrThickness");
            }
        }

        /// <summary>
        /// Backed by _IsVisible but notified as "Isbisible"; XAML bindings have to use this
        /// spelling.
        /// </summary>
        public Visibility Isbisible
        {
            get { return _IsVisible; }
            set
            {
                _IsVisible = value;
                NotifyPropertyChanged("Isbisible");
            }
        }
        public Visibility btnReplyVisibility
        {
            get { return _btnReplyVisibility; }
            set
            {
                _btnReplyVisibility = value;
                NotifyPropertyChanged("btnReplyVisibility");
            }
        }
        public Visibility btnShareVisibility
        {
            get { return _btnShareVisibility; }
            set
            {
                _btnShareVisibility = value;
                NotifyPropertyChanged("btnShareVisibility");
            }
        }
        public string Navigation
        {
            get { return _Navigation; }
            set
            {
                _Navigation = value;
                NotifyPropertyChanged("Navigation");
            }
        }
        // Data bound 
     
        public string UserId
        {
            get { return _UserId; }
            set
            {
                _UserId = value;
                NotifyPropertyChanged("UserId");
            }
        }

        public string PictureId
        {
            get
            {
                return _PictureId;
            }
            set
            {
                _PictureId = value;
                NotifyPropertyChanged("PictureId");
            }
        }

        /// <summary>
        /// Plain auto-property with no notification, so bindings are not updated when it changes.
        /// </summary>
        public int ImageId { get; set; }
        public BitmapImage Image
        {
            get { return _Image; }
            set
            {
                _Image = value;
                NotifyPropertyChanged("Image");
            }
        }
        /// <summary>
        /// Like ImageId, raises no change notification.
        /// </summary>
        public int PictrueImgId { get; set; }
        public BitmapImage PictrueImg
        {
            get { return _PictrueImg; }
            set
            {
                _PictrueImg = value;
                NotifyPropertyChanged("PictrueImg");
            }
        }
        public BitmapImage Gender
        {
            get { return _Gender; }
            set
            {
                _Gender = value;
                NotifyPropertyChanged("Gender");
            }
        }
        #region Property Changed
        /// <summary>
        /// Raises nothing while no handler is attached; otherwise every subscriber receives this
        /// item as sender with the property name.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Raised by each notifying setter; data binding subscribes to it.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
