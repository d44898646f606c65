/*
 * Holds a text label and an image for one bound list entry. Each setter stores its value and then
 * raises PropertyChanged with its own property name, so a bound view refreshes just that field.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace hello.Misc
{
    public class MeListItem : INotifyPropertyChanged
    {
        public MeListItem()
        { }

        public string TextName
        {
            get { return _TextName; }
            set
            {
                _TextName = value;
                NotifyPropertyChanged("TextName");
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
        private string _TextName;
        private BitmapImage _Image;
        /// <summary>
        /// Both setters come here. If no listener has subscribed, nothing is raised, and the value
        /// is stored anyway.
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
