/*
 * A page header that shows a title and the message and reminder counts. Its two buttons pass their
 * clicks on as MessageClick and RemindClick, with the control as sender.
 */
using System.Windows;
using System.Windows.Controls;

namespace syvinor.Controls
{
    /// <summary>
    /// 页面顶部的标题栏：标题，私信数和提醒数
    /// </summary>
    public partial class TitlePictureControl : UserControl
    {
        public event RoutedEventHandler MessageClick;
        public event RoutedEventHandler RemindClick;

        public TitlePictureControl()
        {
            InitializeComponent();
        }

        public void SetTitleName(string name)
        {
            TitleName.Text = name;
        }

        public void SetMessageNum(string num)
        {
            MessageNum.Text = num;
            // The count text is shown as given. The button hides only for null, empty or exactly
            // "0", so "00" or " 0" still shows it.
            MessageBtn.Visibility = string.IsNullOrEmpty(num) || num == "0" ? Visibility.Collapsed : Visibility.Visible;
        }

        public void SetRemindNum(string num)
        {
            RemindNum.Text = num;
            RemindBtn.Visibility = string.IsNullOrEmpty(num) || num == "0" ? Visibility.Collapsed : Visibility.Visible;
        }

        private void MessageBtn_Click(object sender, RoutedEventArgs e)
        {
            if (MessageClick != null)
            {
                // The button's own RoutedEventArgs is passed on unchanged.
                MessageClick(this, e);
            }
        }

        private void RemindBtn_Click(object sender, RoutedEventArgs e)
        {
            if (RemindClick != null)
            {
                RemindClick(this, e);
            }
        }
    }
}
