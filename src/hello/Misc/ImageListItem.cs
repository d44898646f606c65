/*
 * A bindable item for the filter list. Every property keeps its value in a backing field and
 * raises PropertyChanged with its own name, so a bound view refreshes when any of them changes.
 * The string properties hold text as given, with no parsing here. Both visibilities start
 * Collapsed, so a new item shows neither the selection frame nor the delete icon until the owner
 * sets them.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace hello.Misc
{
    /// <summary>
    /// 滤镜列表的一项：图标、名字、滤镜信息，选中框和删除图标的显示
    /// </summary>
    public class ImageListItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves the image and every string null.
        /// </summary>
        public ImageListItem()
        { }

        public BitmapImage SourceImage
        {
            get { return _SourceImage; }
            set
            {
                _SourceImage = value;
                // The event is raised on every set, even when the new value equals the old one.
                NotifyPropertyChanged("SourceImage");
            }
        }

        public string SourceText
        {
            get { return _SourceText; }
            set
            {
                _SourceText = value;
                NotifyPropertyChanged("SourceText");
            }
        }

        public string Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                NotifyPropertyChanged("Id");
            }
        }

        public string HasPhotoFrame
        {
            get { return _HasPhotoFrame; }
            set
            {
                _HasPhotoFrame = value;
                NotifyPropertyChanged("HasPhotoFrame");
            }
        }

        public string PhotoFrame_Model
        {
            get { return _PhotoFrame_Model; }
            set
            {
                _PhotoFrame_Model = value;
                NotifyPropertyChanged("PhotoFrame_Model");
            }
        }

        public string Colormatrix
        {
            get { return _Colormatrix; }
            set
            {
                _Colormatrix = value;
                NotifyPropertyChanged("Colormatrix");
            }
        }

        public string Version
        {
            get { return _Version; }
            set
            {
                _Version = value;
                NotifyPropertyChanged("Version");
            }
        }

        public string Showdesc
        {
            get { return _Showdesc; }
            set
            {
                _Showdesc = value;
                NotifyPropertyChanged("Showdesc");
            }
        }

        /// <summary>
        /// Stays Collapsed until set, through the initializer on _IsFouseVisibility.
        /// </summary>
        public Visibility IsFouseVisibility
        {
            get { return _IsFouseVisibility; }
            set
            {
                _IsFouseVisibility = value;
                NotifyPropertyChanged("IsFouseVisibility");
            }
        }

        public Visibility DelVis
        {
            get { return _DelVis; }
            set
            {
                _DelVis = value;
                NotifyPropertyChanged("DelVis");
            }
        }

        #region INotifyPropertyChanged
        private BitmapImage _SourceImage;
        private string _SourceText;
        private string _Id;
        private string _HasPhotoFrame;
        private string _PhotoFrame_Model;
        private string _Colormatrix;
        private string _Version;
        private string _Showdesc;
        /// <summary>
        /// Visibility's default value is Visible, so without these two initializers a new item
        /// would show both elements.
        /// </summary>
        private Visibility _IsFouseVisibility = Visibility.Collapsed;
        private Visibility _DelVis = Visibility.Collapsed;
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local first means that a handler removed on another thread
            // between the null check and the call cannot make the call throw.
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
