/*
 * A tag label that can be tapped: the owner sets its text with SetText and its highlight with
 * SetFocus, and the tap handler raises Click with the button as sender and a new RoutedEventArgs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace syvinor.Controls
{
    /// <summary>
    /// 标签按钮：显示一个标签，点击时触发Click，选中的标签高亮
    /// </summary>
    public partial class TagsButton : UserControl
    {
        public event EventHandler<RoutedEventArgs> Click;

        public TagsButton()
        {
            InitializeComponent();
        }

        public void SetText(string text)
        {
            TagText.Text = text;
        }

        public void SetFocus(bool isFocus)
        {
            // Focused gives a blue fill with white text, and unfocused gives no fill (null
            // background) with blue text. Each call makes new brushes.
            LayoutRoot.Background = isFocus ? new SolidColorBrush(Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2)) : null;
            TagText.Foreground = new SolidColorBrush(isFocus ? Colors.White : Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2));
        }

        private void LayoutRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs());
            }
        }
    }
}
