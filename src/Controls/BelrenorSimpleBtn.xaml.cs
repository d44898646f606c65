/*
 * A tappable tile that shows a number, a caption, an image and a background colour, and raises one
 * Click event for both a button click and a tap on its root. The four values live in dependency
 * properties that are copied into the named elements once, when Loaded fires. After that only the
 * Set methods refresh the visuals, because the properties register no change callback. The
 * background goes through one brush the control keeps, so a colour change only needs to recolour
 * that brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace syvinor.Controls
{
    public partial class BelrenorSimpleBtn : UserControl
    {
        App app = Application.Current as App;
        /// <summary>
        /// Brush owned by the control: once Loaded attaches it to LayoutRoot, SetBgColor just
        /// changes its Color and the background follows without being reassigned.
        /// </summary>
        SolidColorBrush bg = new SolidColorBrush();
        public BelrenorSimpleBtn()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(BelrenorSimpleBtn_Loaded);
        }

        void BelrenorSimpleBtn_Loaded(object sender, RoutedEventArgs e)
        {
            BtnNum.Text = NumValue;
            BtnImageText.Text = TextValue;
            BtnImageName.Source = ImageSrc;
            // A colour given through SetBgColor before loading is not lost, because BackColor
            // holds it and is copied into the brush here.
            LayoutRoot.Background = bg;
            bg.Color = BackColor;
        }
        public void SetNumValue(string num)
        {
            BtnNum.Text = num;
            NumValue = num;
        }
        public void SetTextValue(string text)
        {
            TextValue = text;
            BtnImageText.Text = TextValue;
        }
        #region 属性
        //背景色属性
        public static readonly DependencyProperty BgColorProperty =
            DependencyProperty.Register("BackColor", typeof(Color), typeof(BelrenorSimpleBtn), null);
        public Color BackColor
        {
            get { return (Color)GetValue(BgColorProperty); }
            set { SetValue(BgColorProperty, value); }
        }
        public void SetBgColor(Color color)
        {
            BackColor = color;
            bg.Color = color;
        }


        //文字属性
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("TextValue", typeof(string), typeof(BelrenorSimpleBtn), null);
        public string TextValue
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        //图片属性
        public static readonly DependencyProperty ImageSrcProperty =
            DependencyProperty.Register("ImageSrc", typeof(ImageSource), typeof(BelrenorSimpleBtn), null);
        public ImageSource ImageSrc
        {
            get { return (ImageSource)GetValue(ImageSrcProperty); }
            set { SetValue(ImageSrcProperty, value); }
        }
        //数字属性
        public static readonly DependencyProperty NumProperty =
           DependencyProperty.Register("NumValue", typeof(string), typeof(BelrenorSimpleBtn), null);
        public string NumValue
        {
            get { return (string)GetValue(NumProperty); }
            set { SetValue(NumProperty, value); }
        }
        #endregion

        /// <summary>
        /// 单击事件
        /// </summary>
        public event EventHandler<RoutedEventArgs> Click;
        /// <summary>
        /// Copying Click to a local first means a subscriber removed between the null check and the
        /// call cannot leave a null delegate to invoke.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            EventHandler<RoutedEventArgs> handler = Click;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// A tap on the root raises the same Click, passing the gesture arguments on as the
        /// RoutedEventArgs with this control as sender.
        /// </summary>
        private void LayoutRoot_Tap(object sender, GestureEventArgs e)
        {
            EventHandler<RoutedEventArgs> handler = Click;
            if (handler != null)
                handler(this, e);
        }
    }
}
