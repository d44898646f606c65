/*
 * One chat message for binding: its text, its time, which side it shows on, and a head image that
 * notifies bindings when it is set.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace hello.Misc
{
    //私信对话中的一条消息
    public class ConversationItem : System.ComponentModel.INotifyPropertyChanged
    {
        private BitmapImage _Head;

        public string content { get; set; }
        public string msgTime { get; set; }
        /// <summary>
        /// The two visibilities are set independently, and nothing here keeps exactly one of them
        /// Visible.
        /// </summary>
        public Visibility showleft { get; set; }     //对方的消息
        public Visibility showright { get; set; }    //自己的消息
        public int HeadId { get; set; }
        public BitmapImage Head                      //头像下载完后才赋值
        {
            get { return _Head; }
            set
            {
                _Head = value;
                // Only Head raises PropertyChanged, so a later change to content or the other
                // properties does not update a bound view.
                NotifyPropertyChanged("Head");
            }
        }
        #region Property Changed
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
