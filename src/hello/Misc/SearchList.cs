/*
 * Defines two small bindable list entry types: one pairs a friend's name with an image, and the
 * other holds a single text value. In both, each setter stores its value and then raises
 * PropertyChanged with its own property name through a private helper, which notifies on every
 * assignment, even when the value is unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace hello.Misc
{
    public class SearchMyFellowListItem : INotifyPropertyChanged
    {
        public SearchMyFellowListItem()
        { }

        public string FriendName
        {
            get { return _FriendName; }
            set
            {
                _FriendName = value;
                NotifyPropertyChanged("FriendName");
            }
        }

        public BitmapImage Image
        {
            get { return _Image; }
            set
            {
                _Image = value;
                NotifyPropertyChanged("Image");
            }
        }

        #region INotifyPropertyChanged
        private string _FriendName;
        private BitmapImage _Image;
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

    /// <summary>
    /// Wraps a single string in the same notifying pattern so a bound view can show it and refresh
    /// when it changes.
    /// </summary>
    public class TagListItem : INotifyPropertyChanged
    {
        public TagListItem()
        { }

        public string One
        {
            get { return _One; }
            set
            {
                _One = value;
                NotifyPropertyChanged("One");
            }
        }

        #region INotifyPropertyChanged
        private string _One;
        /// <summary>
        /// Copying the handler to a local before the null check means a listener removed in between
        /// cannot cause a null invocation; with no listener attached, nothing is raised.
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
