/*
 * Presents up to three pictures with an optional caption and animates them with one of eight
 * storyboards; a fourth image element shows the first picture again. Callers set pictures through
 * the Set methods, record URLs for the second and third, and ask for playback with ShowAnimate. A
 * request made before ImageIsOk is held in index and isShowAnimate and started once the pictures
 * are ready. All storyboards end in one handler that restarts the chosen storyboard when looping,
 * or else informs the IAnimateEnd listener and stops. StopAnimate releases URL-backed pictures,
 * and ShowAnimate reloads them through the application's netImg before each run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;


namespace syvinor.Controls
{
    public partial class ImageGroupControl298 : UserControl
    {
        /// <summary>
        /// Registered with no metadata and therefore no change callback, so assigning a picture
        /// property leaves the Image elements untouched until the Set methods or the Loaded handler
        /// copy it over.
        /// </summary>
        public static readonly DependencyProperty Image1SrcProperty = DependencyProperty.Register("Image1Src", typeof(ImageSource), typeof(ImageGroupControl298), null);
        public static readonly DependencyProperty Image2SrcProperty = DependencyProperty.Register("Image2Src", typeof(ImageSource), typeof(ImageGroupControl298), null);
        public static readonly DependencyProperty Image3SrcProperty = DependencyProperty.Register("Image3Src", typeof(ImageSource), typeof(ImageGroupControl298), null);
        /// <summary>
        /// The registered name is TextValue, the name of the CLR wrapper, not of this field.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("TextValue", typeof(String), typeof(ImageGroupControl298), null);
        /// <summary>
        /// Chooses the storyboard; ShowAnimate wraps it into 0 to 7, and ImageIsOk and the
        /// completion handler read it back to replay the same one.
        /// </summary>
        private int index;
        private Boolean isLoopPlay;
        private Random random = new Random();
        /// <summary>
        /// Optional listener for the end of a non-looping run; the handler checks it for null.
        /// </summary>
        private IAnimateEnd animateEnd;
        /// <summary>
        /// Marks a requested run that has not yet stopped; ImageIsOk uses it to start playback
        /// requested while the pictures were still loading.
        /// </summary>
        private Boolean isShowAnimate;
        /// <summary>
        /// Holds netImg, which loads the second and third pictures; the `as` cast gives null when
        /// the running application is not App.
        /// </summary>
        private App app = Application.Current as App;

        private String image1Url;
        /// <summary>
        /// When non-empty, the picture counts as reloadable: StopAnimate drops it and ShowAnimate
        /// downloads it again from this URL.
        /// </summary>
        private String image2Url;
        private String image3Url;

        /// <summary>
        /// False until ImageIsOk runs; before that, ShowAnimate stores the request without starting
        /// anything.
        /// </summary>
        private Boolean isImageOk;

        public ImageGroupControl298()
        {
            InitializeComponent();
            Loaded += ImageGroupControl298_Loaded;
            // One handler serves all ten storyboards and acts on index instead of on the sender.
            ImageAnimate1.Completed += ImageAnimate1_Completed;
            ImageAnimate2.Completed += ImageAnimate1_Completed;
            ImageAnimate3.Completed += ImageAnimate1_Completed;
            ImageAnimate4.Completed += ImageAnimate1_Completed;
            ImageAnimate5.Completed += ImageAnimate1_Completed;
            ImageAnimate6.Completed += ImageAnimate1_Completed;
            ImageAnimate7.Completed += ImageAnimate1_Completed;
            ImageAnimate8.Completed += ImageAnimate1_Completed;
            ImageAnimate9.Completed += ImageAnimate1_Completed;
            ImageAnimate10.Completed += ImageAnimate1_Completed;
        }

        public void SetAnimateEnd(IAnimateEnd aAnimateEnd) {
            animateEnd = aAnimateEnd;
        }

        public void ImageIsOk() {
            // Collapses the loading overlay, then starts any request that was put off; for
            // example, ShowAnimate(5) made earlier leaves index 5 pending, and this call begins
            // ImageAnimate10.
            loadingGrid.Visibility = Visibility.Collapsed;
            isImageOk = true;
            
            if (isShowAnimate) {
                ShowAnimate(index);
            }
        }

        private void ImageGroupControl298_Loaded(object sender, RoutedEventArgs e) {
            // Copies the property values into the Image elements because nothing else does, with
            // image4 repeating the first picture. The caption bar appears only for non-empty text
            // and is not hidden here.
            image1.Source = Image1Src;
            image2.Source = Image2Src;
            image3.Source = Image3Src;
            image4.Source = Image1Src;
            imageGroupText.Text = TextValue;
            if (!String.IsNullOrEmpty(TextValue)) {
                TextRect.Visibility = Visibility.Visible;
            }
        }

        public void ResetControl()
        {
            // Each BitmapImage is detached from its URI before it leaves its Image element, and
            // the three picture properties are then cleared. Text, URLs, flags and storyboards are
            // not touched.
            BitmapImage bitmap;
            bitmap = image1.Source as BitmapImage;
            if (bitmap != null)
            {
                bitmap.UriSource = null;
                bitmap = null;
            }
            image1.Source = null;
            bitmap = image2.Source as BitmapImage;
            if (bitmap != null)
            {
                bitmap.UriSource = null;
                bitmap = null;
            }
            image2.Source = null;
            bitmap = image3.Source as BitmapImage;
            if (bitmap != null)
            {
                bitmap.UriSource = null;
                bitmap = null;
            }
            image3.Source = null;

            bitmap = image4.Source as BitmapImage;
            if (bitmap != null)
            {
                bitmap.UriSource = null;
                bitmap = null;
            }
            image4.Source = null;

            Image1Src = null;
            Image2Src = null;
            Image3Src = null;
        }

        //动画完成
        private void ImageAnimate1_Completed(object sender, EventArgs e) {
            //如果是循环播放,则从新播放
             if(isLoopPlay){
                // Looping restarts the storyboard picked by index: 0 to 3 map to ImageAnimate1 to
                // 4, 4 and 5 to ImageAnimate9 and 10, and 6 and 7 to ImageAnimate7 and 8.
                switch (index)
                {
                    case 0:
                        ImageAnimate1.Begin();
                        break;
                    case 1:
                        ImageAnimate2.Begin();
                        break;
                    case 2:
                        ImageAnimate3.Begin();
                        break;
                    case 3:
                        ImageAnimate4.Begin();
                        break;
                    case 6:
                        ImageAnimate7.Begin();
                        break;
                    case 7:
                        ImageAnimate8.Begin();
                        break;
                    case 4:
                        ImageAnimate9.Begin();
                        break;
                    case 5:
                        ImageAnimate10.Begin();
                        break;
                }
             } else {
                // The flag is cleared so that ImageIsOk will not replay a run that has ended; the
                // listener is told before StopAnimate releases the reloadable pictures.
                isShowAnimate = false;
                //没有循环播放,说明所有图片播放完成
                //通知动画播放完成
                if (animateEnd != null) {
                    animateEnd.AnimateEnd(this);
                }
                StopAnimate();
             }
             
        }

        //设置是否循环播放
        public void SetLoopPlay(Boolean aLoop) {
            isLoopPlay = aLoop;
        }

        //随机播放动画
        public void ShowAnimate()
        {
            //随机播放动画
            index = random.Next()%8;
            // random.Next() is non-negative, so the result is 0 to 7 and always matches a case.
            ShowAnimate(index);
        }

        //指定播放动画
        public void ShowAnimate(int aIndex) {
            // Stopping first drops the URL-backed pictures, which is why the checks below find
            // them null and load them again.
            StopAnimate();

            if (Image3Src == null && !String.IsNullOrEmpty(image3Url))
            {
                //开始加载其他两张图片
                BitmapImage bitmap;
                // On a failed load the property stays null and image3 stays as StopAnimate left
                // it, empty.
                Boolean isLoaded = app.netImg.GetPhotoByUrl(image3Url, out bitmap);
                if (isLoaded)
                {
                    Image3Src = bitmap;
                    image3.Source = Image3Src;
                }
            }

            // Put back after StopAnimate emptied it, so the first picture is shown twice during
            // the run.
            image4.Source = Image1Src;

            if (Image2Src == null && !String.IsNullOrEmpty(image2Url))
            {
                //开始加载其他两张图片
                BitmapImage bitmap;
                Boolean isLoaded = app.netImg.GetPhotoByUrl(image2Url, out bitmap);
                if (isLoaded)
                {
                    Image2Src = bitmap;
                    image2.Source = Image2Src;
                }
            }

            // Recorded before the readiness check so that a deferred request survives until
            // ImageIsOk.
            isShowAnimate = true;

            // Keeps the argument in 0 to 7; for example, 9 becomes 1 and begins ImageAnimate2. A
            // negative argument stays negative under %, matches no case and starts nothing.
            index = aIndex % 8;
            if (!isImageOk) {
                //图片正在加载,等图片加载完播放动画
                return;
            }
            // Must use the same mapping as the completion handler's switch.
            switch (index) {
                case 0:
                    ImageAnimate1.Begin();
                    break;
                case 1:
                    ImageAnimate2.Begin();
                    break;
                case 2:
                    ImageAnimate3.Begin();
                    break;
                case 3:
                    ImageAnimate4.Begin();
                    break;
                case 6:
                    ImageAnimate7.Begin();
                    break;
                case 7:
                    ImageAnimate8.Begin();
                    break;
                case 4:
                    ImageAnimate9.Begin();
                    break;
                case 5:
                    ImageAnimate10.Begin();
                    break;
            }
        }

        //停止动画
        public void StopAnimate() {
            // Releases only the pictures that have a URL, since only they can be loaded again; the
            // first picture and URL-less pictures remain.
            BitmapImage bitmap = null;

            if (!String.IsNullOrEmpty(image3Url))
            {
                bitmap = image3.Source as BitmapImage;
                if (bitmap != null)
                {
                    bitmap.UriSource = null;
                    bitmap = null;
                }
                Image3Src = null;
                image3.Source = Image3Src;
            }

            // Cleared on every call; ShowAnimate restores it from Image1Src.
            image4.Source = null;

            if (!String.IsNullOrEmpty(image2Url))
            {
                bitmap = image2.Source as BitmapImage;
                if (bitmap != null)
                {
                    bitmap.UriSource = null;
                    bitmap = null;
                }
                Image2Src = null;
                image2.Source = Image2Src;
            }

            // Stops all ten storyboards rather than only the one index points to.
            isShowAnimate = false;
            ImageAnimate1.Stop();
            ImageAnimate2.Stop();
            ImageAnimate3.Stop();
            ImageAnimate4.Stop();
            ImageAnimate5.Stop();
            ImageAnimate6.Stop();
            ImageAnimate7.Stop();
            ImageAnimate8.Stop();
            ImageAnimate9.Stop();
            ImageAnimate10.Stop();
        }

        //控件事件
        public event EventHandler<RoutedEventArgs> Click;

        /// <summary>
        /// Forwards the tap as Click, with this control as sender and the gesture arguments passed
        /// through.
        /// </summary>
        private void LayoutRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }

        //图片设置
        public ImageSource Image1Src
        {
            get { return (ImageSource)GetValue(Image1SrcProperty); }
            set { SetValue(Image1SrcProperty, value); }
        }

        public void SetImage1Src(ImageSource image) {
            // Updates the property and both Image elements showing the first picture, since the
            // property by itself refreshes nothing.
            Image1Src = image;
            image1.Source = Image1Src;
            image4.Source = Image1Src;
        }

        public void SetImage1Url(String url) {
            image1Url = url;
        }

        //图片设置
        public ImageSource Image2Src
        {
            get { return (ImageSource)GetValue(Image2SrcProperty); }
            set { SetValue(Image2SrcProperty, value); }
        }

        public void SetImage2Src(ImageSource image)
        {
            // image2Url is left as it is, so a picture set here is still released by StopAnimate
            // and replaced by a download when a URL exists.
            Image2Src = image;
            image2.Source = Image2Src;
        }

        public void SetImage2Url(String url)
        {
            // Setting a non-empty URL makes StopAnimate and ShowAnimate manage the second picture.
            image2Url = url;
        }

        //图片设置
        public ImageSource Image3Src
        {
            get { return (ImageSource)GetValue(Image3SrcProperty); }
            set { SetValue(Image3SrcProperty, value); }
        }

        public void SetImage3Src(ImageSource image)
        {
            Image3Src = image;
            image3.Source = Image3Src;
        }

        public void SetImage3Url(String url)
        {
            image3Url = url;
        }

        //设置文本
        public string TextValue
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The caption bar is shown even for null or empty text, unlike in the Loaded handler.
        /// </summary>
        public void SetText(String text) {
            TextValue = text;
            imageGroupText.Text = TextValue;
            TextRect.Visibility = Visibility.Visible;
        }
    }
}
