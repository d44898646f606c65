/*
 * Holds what one comment row displays: the poster's display and user names, the text, the time, an
 * avatar, and optional audio with its length and a Visibility switch. Each notifying setter stores
 * its value and then raises PropertyChanged with its own name through the private helper. Nothing
 * here derives one value from another, so assigning commentAudio leaves the audio control hidden
 * until a caller sets commentAudioVis. HeadImageId and the three star switches are plain
 * auto-properties that never notify.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using syvinor.Misc;
using System.Windows.Media.Imaging;

namespace hello.Misc
{
    public class PlaceDetailCommentItem : INotifyPropertyChanged
    {
        public PlaceDetailCommentItem()
        { }
        /// <summary>
        /// Comment_Displayname and CommentUserName are two separate strings; neither one is filled
        /// in from the other.
        /// </summary>
        public string Comment_Displayname
        {
            get { return _Comment_Displayname; }
            set
            {
                _Comment_Displayname = value;
                NotifyPropertyChanged("Comment_Displayname");
            }
        }
        public string CommentUserName
        {
            get { return _CommentUserName; }
            set
            {
                _CommentUserName = value;
                NotifyPropertyChanged("CommentUserName");
            }
        }

        public string commentAudio
        {
            get { return _commentAudio; }
            set
            {
                _commentAudio = value;
                NotifyPropertyChanged("commentAudio");
            }
        }

        /// <summary>
        /// The length is stored as text, so no number format or range is checked.
        /// </summary>
        public string commentAudio_Length
        {
            get { return _commentAudio_Length; }
            set
            {
                _commentAudio_Length = value;
                NotifyPropertyChanged("commentAudio_Length");
            }
        }

        public Visibility commentAudioVis
        {
            get { return _commentAudioVis; }
            set
            {
                _commentAudioVis = value;
                NotifyPropertyChanged("commentAudioVis");
            }
        }
        /// <summary>
        /// Starts as Collapsed, so a comment without audio shows no audio control by default.
        /// </summary>
        private Visibility _commentAudioVis = System.Windows.Visibility.Collapsed;

        public string CommentTimes
        {
            get { return _CommentTimes; }
            set
            {
                _CommentTimes = value;
                NotifyPropertyChanged("CommentTimes");
            }
        }

        /// <summary>
        /// The id is kept separately from HeadImage, and assigning it sends no notification.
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

        public string Comment_Comment
        {
            get { return _Comment_Comment; }
            set
            {
                _Comment_Comment = value;
                NotifyPropertyChanged("Comment_Comment");
            }
        }

        /// <summary>
        /// Auto-properties with no initializer start as Visible and never notify, so a change made
        /// after binding does not refresh the view.
        /// </summary>
        public System.Windows.Visibility Star_yellow { get; set; }
        public System.Windows.Visibility Star_blue { get; set; }
        public System.Windows.Visibility Star_red { get; set; }

        #region INotifyPropertyChanged
        private string _Comment_Displayname;
        private string _CommentUserName;
        private string _commentAudio;
        private string _commentAudio_Length;
        private string _CommentTimes;
        private BitmapImage _HeadImage;
        private string _Comment_Comment;
        /// <summary>
        /// Each notification name must equal its property name exactly, or bindings on that
        /// property stop updating.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
