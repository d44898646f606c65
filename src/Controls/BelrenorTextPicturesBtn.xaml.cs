/*
 * A tile that shows a caption, a count and up to four photo slots, each with its own loading
 * placeholder, and raises one Click event for both a button click and a tap on its root. The
 * caller first calls SetBtnNum with the photo count, which clears every image and chooses which
 * slots and placeholders are shown. It then fills the slots one by one with SetBtnImg as images
 * arrive. Loaded copies the caption, count, image and size into the inner elements and sets the
 * placeholder texts, and the background colour goes through one brush the control keeps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace syvinor.Controls
{
    public partial class BelrenorTextPicturesBtn : UserControl
    {
        SolidColorBrush bg = new SolidColorBrush();
        /// <summary>
        /// Count as text, kept here so that a SetBtnNum call made before loading is still shown
        /// once Loaded runs.
        /// </summary>
        string btnNum;
        public BelrenorTextPicturesBtn()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(BelrenorTextPicturesBtn_Loaded);
        }

        void BelrenorTextPicturesBtn_Loaded(object sender, RoutedEventArgs e)
        {

            BtnTextNum.Text = btnNum;
            BtnImageText.Text = TextValue;
            BtnImageName.Source = ImageSrc;
            // The inner panel takes the control's own Height and Width, so a control sized only by
            // its layout gives the panel NaN, which means automatic size.
            BtnPanel.Height = this.Height;
            BtnPanel.Width = this.Width;

            LayoutRoot.Background = bg;
            bg.Color = BackColor;
            ReloadImageTextValue();
        }
        /// <summary>
        /// Sets the placeholder texts from the app's string resources: the first three share one
        /// text and loadingText4 gets a separate one.
        /// </summary>
        public void ReloadImageTextValue()
        {
            loadingText.Text = AppResource.Reloading;
            loadingText1.Text = AppResource.Reloading;
            loadingText2.Text = AppResource.Reloading;
            loadingText4.Text = AppResource.PersonNoPhotos;
        }
        public void SetBtnNum(string num)
        {
            btnNum = num;
            ResetControl();
            BtnTextNum.Text = btnNum;
            // int.Parse throws on null or non-numeric text, so num must parse as an int; a
            // negative value falls to the default case.
            switch (int.Parse(num))
            {
                // No photos: only loadingGrid4 and rectangle6 are shown, and all four image slots
                // are hidden.
                case 0:
                    loadingGrid4.Visibility = Visibility.Visible;
                    rectangle6.Visibility = Visibility.Visible;
                    loadingGrid.Visibility = Visibility.Collapsed;
                    loadingGrid1.Visibility = Visibility.Collapsed;
                    loadingGrid2.Visibility = Visibility.Collapsed;
                    BtnImageArray1.Visibility = Visibility.Collapsed;
                    BtnImageArray2.Visibility = Visibility.Collapsed;
                    BtnImageArray3.Visibility = Visibility.Collapsed;
                    BtnImageArray4.Visibility = Visibility.Collapsed;

                    break;
                // One photo: the first slot is shown and every placeholder is hidden;
                // SetBtnNum("1") leaves slots 2 to 4 collapsed even if an earlier call showed
                // them.
                case 1:
                    rectangle6.Visibility = Visibility.Visible;
                    loadingGrid1.Visibility = Visibility.Collapsed;
                    loadingGrid2.Visibility = Visibility.Collapsed;
                    loadingGrid.Visibility = Visibility.Collapsed;
                    loadingGrid4.Visibility = Visibility.Collapsed;
                    BtnImageArray1.Visibility = Visibility.Visible;
                    BtnImageArray2.Visibility = Visibility.Collapsed;
                    BtnImageArray3.Visibility = Visibility.Collapsed;
                    BtnImageArray4.Visibility = Visibility.Collapsed;

                    break;
                case 2:
                    rectangle6.Visibility = Visibility.Visible;
                    loadingGrid.Visibility = Visibility.Collapsed;
                    loadingGrid1.Visibility = Visibility.Collapsed;
                    loadingGrid2.Visibility = Visibility.Collapsed;
                    loadingGrid4.Visibility = Visibility.Collapsed;
                    BtnImageArray1.Visibility = Visibility.Visible;
                    BtnImageArray2.Visibility = Visibility.Visible;
                    BtnImageArray3.Visibility = Visibility.Collapsed;
                    BtnImageArray4.Visibility = Visibility.Collapsed;

                    break;
                // Three or more: all four slots are shown, still empty after ResetControl until
                // SetBtnImg fills them, and rectangle6 stays as an earlier call left it.
                default:
                    loadingGrid.Visibility = Visibility.Collapsed;
                    loadingGrid1.Visibility = Visibility.Collapsed;
                    loadingGrid2.Visibility = Visibility.Collapsed;
                    loadingGrid4.Visibility = Visibility.Collapsed;
                    BtnImageArray1.Visibility = Visibility.Visible;
                    BtnImageArray2.Visibility = Visibility.Visible;
                    BtnImageArray3.Visibility = Visibility.Visible;
                    BtnImageArray4.Visibility = Visibility.Visible;

                    break;
            }
        }
        /// <summary>
        /// Clears ImageSrc too, so a later Loaded copies a null image into BtnImageName.
        /// </summary>
        public void ResetControl()
        {
            ImageSrc = null;
            BtnImageName.Source = null;
            BtnImageArray1.Source = null;
            BtnImageArray2.Source = null;
            BtnImageArray3.Source = null;
            BtnImageArray4.Source = null;
        }
        /// <summary>
        /// Index 0 to 3 picks slot 1 to 4 and always makes it visible, even if SetBtnNum hid it.
        /// Only indexes 0 and 1 also hide a placeholder (loadingGrid and loadingGrid1), and any
        /// other index is ignored.
        /// </summary>
        public void SetBtnImg(BitmapImage img, int index)
        {
            switch (index)
            {
                case 0:
                    BtnImageArray1.Source = img;
                    BtnImageArray1.Visibility = Visibility.Visible;
                    loadingGrid.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    BtnImageArray2.Source = img;
                    BtnImageArray2.Visibility = Visibility.Visible;
                    loadingGrid1.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    BtnImageArray3.Source = img;
                    BtnImageArray3.Visibility = Visibility.Visible;
                    break;
                case 3:
                    BtnImageArray4.Source = img;
                    BtnImageArray4.Visibility = Visibility.Visible;
                    break;
            }
        }
        /// <summary>
        /// Returns the Image element for a 0-based index; anything outside 0 to 3, such as 5 or -1,
        /// falls back to the first slot instead of failing.
        /// </summary>
        public Image GetBtnImg(int index)
        {
            switch (index)
            {
                case 0:
                    return BtnImageArray1;
                case 1:
                    return BtnImageArray2;
                case 2:
                    return BtnImageArray3;
                case 3:
                    return BtnImageArray4;
            }
            return BtnImageArray1;
        }
        #region 属性
        //背景色属性
        public static readonly DependencyProperty BgColorProperty =
            DependencyProperty.Register("BackColor", typeof(Color), typeof(BelrenorTextPicturesBtn), null);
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
            DependencyProperty.Register("TextValue", typeof(string), typeof(BelrenorTextPicturesBtn), null);
        public string TextValue
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        //图片属性
        public static readonly DependencyProperty ImageSrcProperty =
            DependencyProperty.Register("ImageSrc", typeof(ImageSource), typeof(BelrenorTextPicturesBtn), null);
        public ImageSource ImageSrc
        {
            get { return (ImageSource)GetValue(ImageSrcProperty); }
            set { SetValue(ImageSrcProperty, value); }
        }


        #endregion

        /// <summary>
        /// 单击事件
        /// </summary>
        public event EventHandler<RoutedEventArgs> Click;
        /// <summary>
        /// This handler and LayoutRoot_Tap raise the same Click with this control as sender, taking
        /// a copy of the delegate before the null check.
        /// </summary>
        private void TextPicturesBtn_Click(object sender, RoutedEventArgs e)
        {
            EventHandler<RoutedEventArgs> handler = Click;
            if (handler != null)
                handler(this, e);
        }

        private void LayoutRoot_Tap(object sender, GestureEventArgs e)
        {
            EventHandler<RoutedEventArgs> handler = Click;
            if (handler != null)
                handler(this, e);
        }
    }
}
