/*
 * Holds the values one bound list entry shows: three strings and an image, each of which raises
 * PropertyChanged with its own name through the private helper below, so a bound view redraws that
 * field after each assignment. BadgeImgId is a plain number that sends no notice.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace hello.Misc
{
    public class BadgeListItem : INotifyPropertyChanged
    {
        public BadgeListItem()
        { }

        public String BageText
        {
            get { return _BageText; }
            set
            {
                _BageText = value;
                // The string must match the property name exactly, or bindings on BageText will
                // not refresh; the setter notifies even when the new value equals the old one.
                NotifyPropertyChanged("BageText");
            }
        }

        public String Bagetime
        {
            get { return _Bagetime; }
            set
            {
                _Bagetime = value;
                NotifyPropertyChanged("Bagetime");
            }
        }

        public String UpgradeDesc
        {
            get { return _UpgradeDesc; }
            set
            {
                _UpgradeDesc = value;
                NotifyPropertyChanged("UpgradeDesc");
            }
        }

        /// <summary>
        /// As an auto-property, assigning BadgeImgId sends no PropertyChanged, so a view bound to
        /// it keeps showing the value it read first.
        /// </summary>
        public int BadgeImgId { get; set; }

        public BitmapImage BadgeImg
        {
            get { return _BadgeImg; }
            set
            {
                _BadgeImg = value;
                NotifyPropertyChanged("BadgeImg");
            }
        }

        #region INotifyPropertyChanged
        private String _BageText;
        private String _Bagetime;
        private String _UpgradeDesc;
        private BitmapImage _BadgeImg;
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // after the null check cannot turn the call into a null invocation.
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
