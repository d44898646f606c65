/*
 * Holds one image for a bound list entry. Assigning Image raises PropertyChanged so the view
 * redraws it.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace hello.Misc
{
    public class PopularListItem : INotifyPropertyChanged
    {
        public PopularListItem()
        { }
        /// <summary>
        /// A plain number with no link to Image, and assigning it notifies no binding.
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

        #region INotifyPropertyChanged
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
}
