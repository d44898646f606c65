/*
 * Bindable entry for a list of users: three text lines, a visit time, a distance text, add and
 * followed indicators as Visibility, an id, and avatar and gender images. Each setter stores its
 * value and raises PropertyChanged with its own name, whether or not the value changed. No
 * defaults are set, so both visibilities start Visible and the images null.
 */
using System;
using System.Windows.Media.Imaging;
using syvinor.Misc;
using System.Windows;

namespace hello.Misc
{
    public class StarItem : System.ComponentModel.INotifyPropertyChanged
    {
        public StarItem()
        {
        }

        private string _TextOne;
        private string _TextTwo;

        private string _TextThree;

        private string _VisitorTime;

        private string _DistanceText;

        private BitmapImage _Image;
        private BitmapImage _Gender;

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

        public string VisitorTime
        {
            get
            {
                return _VisitorTime;
            }
            set
            {
                _VisitorTime = value;
                NotifyPropertyChanged("VisitorTime");
            }
        }

        public string DistanceText
        {
            get
            {
                return _DistanceText;
            }
            set
            {
                _DistanceText = value;
                NotifyPropertyChanged("DistanceText");
            }
        }

        private Visibility _showAdd;
        private Visibility _showFellowed;
        /// <summary>
        /// The two visibilities are set independently; nothing here keeps them mutually exclusive.
        /// </summary>
        public Visibility showAdd { get { return _showAdd; } set { _showAdd = value; NotifyPropertyChanged("showAdd"); } }
        public Visibility showFellowed { get { return _showFellowed; } set { _showFellowed = value; NotifyPropertyChanged("showFellowed"); } }

        // Data bound 
        public int ImageId { get; set; }
        /// <summary>
        /// Has no default avatar, so the image stays empty until one is assigned.
        /// </summary>
        public BitmapImage Image
        {
            get { return _Image; }
            set
            {
                _Image = value;
                NotifyPropertyChanged("Image");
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
        /// Does nothing while no handler is attached; otherwise it notifies every subscriber with
        /// this item as sender.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
           
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
    }

}
