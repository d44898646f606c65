/*
 * Shows one image, a caption and a background colour, each held in a dependency property. The
 * Loaded handler copies the three values into the named XAML elements once. SetBgColor and SetText
 * then push later changes straight to the elements, while SetImage1Src only stores the property.
 * The background is one brush whose Color is changed in place.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace syvinor.Controls
{
	public partial class ImageGroupControl3 : UserControl
	{
        public static readonly DependencyProperty Image1SrcProperty = DependencyProperty.Register("Image1Src", typeof(ImageSource), typeof(ImageGroupControl3), null);
        /// <summary>
        /// The registered name "BackColor" matches the CLR property below, not this field's name;
        /// with null metadata there is no default and no change callback.
        /// </summary>
        public static readonly DependencyProperty BgColorProperty = DependencyProperty.Register("BackColor", typeof(Color), typeof(ImageGroupControl3), null);
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("TextValue", typeof(string), typeof(ImageGroupControl3), null);

		public ImageGroupControl3()
		{
			this.InitializeComponent();
            this.Loaded += this.ImageGroupControl3_Loaded;
        }

        /// <summary>
        /// The only brush used for the background; it is attached once on load, so later colour
        /// changes just edit its Color rather than replace it.
        /// </summary>
        SolidColorBrush bg = new SolidColorBrush();
        void ImageGroupControl3_Loaded(object sender, RoutedEventArgs e)
        {
            this.LayoutRoot.Background = bg;
            this.image1.Source = this.Image1Src;
            this.text1.Text = TextValue;
            bg.Color = BackColor;
        }

        /// <summary>
        /// PictureSrc
        /// </summary>
        public ImageSource Image1Src
        {
            get { return (ImageSource)GetValue(Image1SrcProperty); }
            set { SetValue(Image1SrcProperty, value); }
        }

        public void SetImage1Src(ImageSource image)
        {
            this.Image1Src = image;
        }


        public Color BackColor
        {
            get { return (Color)GetValue(BgColorProperty); }
            set { SetValue(BgColorProperty, value); }
        }

        /// <summary>
        /// Both the property and the brush are written because the property has no change callback
        /// to repaint the background on its own.
        /// </summary>
        public void SetBgColor(Color color)
        {
            BackColor = color;
            bg.Color = color;
        }

        /// <summary>
        /// Text
        /// </summary>
        public string TextValue
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public void SetText(string text)
        {
            TextValue = text;
            this.text1.Text = TextValue;
        }


	}
}
