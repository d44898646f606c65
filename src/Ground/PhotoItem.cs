/*
 * Holds one thumbnail tile of the category detail page: the place id, the number of its pending
 * image download and the Image control shown in the wrap panel. Each property raises
 * PropertyChanged so that bound views update.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace syvinor.Ground
{
    public class PhotoItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the event to a local first, so a handler removed between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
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
            get { return _id; }
            set
            {
                // Unlike the other two setters, this one raises the notification on every
                // assignment, even when the value is unchanged.
                _id = value;
                OnPropertyChanged("id");
            }
        }

        private int _thumbnailId;
        public int thumbnailId
        {
            get { return _thumbnailId; }
            set
            {
                if (_thumbnailId != value)
                {
                    _thumbnailId = value;
                    OnPropertyChanged("thumbnailId");
                }
            }
        }

        private Image _thumbnailImg;
        public Image thumbnailImg
        {
            get
            {
                return _thumbnailImg;
            }
            set
            {
                if (_thumbnailImg != value)
                { 
                    _thumbnailImg = value;
                    OnPropertyChanged("thumbnailImg");
                }
            }
        }
    }

}
