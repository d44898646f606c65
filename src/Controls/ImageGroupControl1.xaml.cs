/*
 * Shows up to three images plus an optional caption and plays one of eight storyboard transitions
 * over them, with image4 repeating the first image. Images arrive through SetImage1Src,
 * SetImage2Src and SetImage3Src, or as URLs for the second and third. ShowAnimate calls
 * StopAnimate, which drops the URL-backed images, and then reloads them through app.netImg before
 * starting a storyboard. If the images are not ready, the request waits in isShowAnimate and index
 * until ImageIsOk starts it. All storyboards share one Completed handler, which restarts the same
 * storyboard when looping, or otherwise notifies the IAnimateEnd listener and stops everything.
 */
using System;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using BaiduAd;

namespace syvinor.Controls
{
    public partial class ImageGroupControl1 : UserControl
    {
        /// <summary>
        /// Registered with null metadata, so there is no change callback: setting Image1Src alone
        /// does not update the image elements, which is why the SetImage methods and the Loaded
        /// handler copy values across by hand.
        /// </summary>
        public static readonly DependencyProperty Image1SrcProperty = DependencyProperty.Register(
            "Image1Src",
            typeof(ImageSource),
            typeof(ImageGroupControl1),
            null);

        public static readonly DependencyProperty Image2SrcProperty = DependencyProperty.Register(
            "Image2Src",
            typeof(ImageSource),
            typeof(ImageGroupControl1),
            null);

        public static readonly DependencyProperty Image3SrcProperty = DependencyProperty.Register(
            "Image3Src",
            typeof(ImageSource),
            typeof(ImageGroupControl1),
            null);       
        /// <summary>
        /// The registered name TextValue matches the CLR wrapper property below.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "TextValue",
            typeof(string),
            typeof(ImageGroupControl1),
            null);
        


     

        /// <summary>
        /// Transition position from 0 to 7; the Completed handler reads it to restart the same
        /// storyboard when looping.
        /// </summary>
        int index = 0;
        bool isLoopPlay = false;
        IAnimateEnd animateEnd;
        /// <summary>
        /// True while a transition is requested; if ShowAnimate returned early because the images
        /// were not ready, this flag lets ImageIsOk start the pending transition.
        /// </summary>
        bool isShowAnimate = false;
        private Random random = new Random();
       
        /// <summary>
        /// ShowAnimate reloads images 2 and 3 from these URLs; when one is set, StopAnimate clears
        /// the matching image so that it is fetched again.
        /// </summary>
        string image1Url = null;
        string image2Url = null;
        string image3Url = null;
        /// <summary>
        /// Set only by ImageIsOk and never reset in this class, so after the first call ShowAnimate
        /// starts storyboards immediately.
        /// </summary>
        bool isImageOk;

        App app = Application.Current as App;
        public ImageGroupControl1()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ImageGroupControl1_Loaded);
            // All ten storyboards report to this one handler, which uses index rather than the
            // sender to decide what to restart.
            ImageAnimate1.Completed += ImageAnimate1_Completed;
          
            ImageAnimate2.Completed += ImageAnimate1_Completed;
            ImageAnimate3.Completed +=ImageAnimate1_Completed;
            ImageAnimate4.Completed +=ImageAnimate1_Completed;
            ImageAnimate5.Completed +=ImageAnimate1_Completed;
            ImageAnimate6.Completed += ImageAnimate1_Completed;
            ImageAnimate7.Completed += ImageAnimate1_Completed;
            ImageAnimate8.Completed += ImageAnimate1_Completed;
            ImageAnimate9.Completed += ImageAnimate1_Completed;
            ImageAnimate10.Completed += ImageAnimate1_Completed;
        }
        public void SetAnimateEnd(IAnimateEnd aAnimateEnd)
        {
            animateEnd = aAnimateEnd;
        }
        /// <summary>
        /// Hides the loading overlay and, if ShowAnimate was called earlier and returned early,
        /// replays it with the stored index, which reloads the URL images again.
        /// </summary>
        public void ImageIsOk()
        {
            this.loadingGrid.Visibility = System.Windows.Visibility.Collapsed;
            isImageOk = true;
            if(isShowAnimate)
            {
                ShowAnimate(index);
            }
        }

        /// <summary>
        /// image4 repeats the first image; the caption rectangle is shown only for non-empty text,
        /// whereas SetText shows it unconditionally.
        /// </summary>
        void ImageGroupControl1_Loaded(object sender, RoutedEventArgs e)
        {
            this.image1.Source = Image1Src;
            this.image2.Source = Image2Src;
            this.image3.Source = Image3Src;
            this.image4.Source = Image1Src;
            this.imageGroupText.Text = TextValue;
            if(!string.IsNullOrEmpty(TextValue))
            {
                this.TextRect.Visibility = System.Windows.Visibility.Visible;
            }
           
        }
        /// <summary>
        /// Detaches each BitmapImage from its URI before dropping it, then clears the three image
        /// properties; the caption, stored URLs, isImageOk and any running storyboard are left as
        /// they are.
        /// </summary>
        public void ResetControl()
        {
            BitmapImage bitmap = null;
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
            this.Image1Src = null;
            this.Image2Src = null;
            this.Image3Src = null;

        }
        /// <summary>
        /// When looping, restarts the storyboard for the current index using the same mapping as
        /// ShowAnimate; otherwise tells the listener that the transition ended, and StopAnimate
        /// then clears the URL-backed images and image4.
        /// </summary>
        void ImageAnimate1_Completed(object sender, EventArgs e)
        {
            if (this.isLoopPlay)
            {
                switch(index)
                {
                    case 0:
                        this.ImageAnimate1.Begin();
                        break;
                    case 1:
                        this.ImageAnimate2.Begin();
                        break;
                    case 2:
                        this.ImageAnimate3.Begin();
                        break;
                    case 3:
                        this.ImageAnimate4.Begin();
                        break;
                    case 6:
                        this.ImageAnimate7.Begin();
                        break;
                    case 7:
                        this.ImageAnimate8.Begin();
                        break;
                    case 4:
                        this.ImageAnimate9.Begin();
                        break;
                    case 5:
                        this.ImageAnimate10.Begin();
                        break;
                }
                
            }
            else
            {
                isShowAnimate = false;
                if (animateEnd != null)
                {
                    animateEnd.AnimateEnd(this);
                }
                StopAnimate();
            }
        }

        public void SetLoopPlay(bool aLoop)
        {
            this.isLoopPlay = aLoop;
        }
        public void ShowAnimate()
        {
            // Random.Next returns a non-negative value, so the remainder picks a transition from 0
            // to 7, and every position is possible.
            index = random.Next() % 8;
            ShowAnimate(index);
        }
        public void ShowAnimate(int aIndex)
        {
            // StopAnimate runs first, so a URL-backed Image2Src or Image3Src is null here and the
            // checks below reload it; images set directly without a URL keep their source.
            StopAnimate();
            if(Image3Src==null&&!string.IsNullOrEmpty(image3Url))
            {
                BitmapImage bitmap = null;
                bool isLoaded = app.netImg.GetPhotoByUrl(image3Url,out bitmap);
                if (isLoaded)
                {
                    Image3Src = bitmap;
                    this.image3.Source = Image3Src;
                }
            }
            image4.Source = this.Image1Src;
            if (Image2Src == null && !string.IsNullOrEmpty(image2Url))
            {
                BitmapImage bitmap = null;
                bool isLoaded=app.netImg.GetPhotoByUrl(image2Url, out bitmap);
                if (isLoaded)
                {
                    Image2Src = bitmap;
                    this.image2.Source = Image2Src;
                }
            }
            isShowAnimate = true;
            // Stored before the readiness check so that ImageIsOk can replay it; a negative aIndex
            // keeps a negative remainder that matches no case, so no storyboard starts.
            index = aIndex % 8;
            if(!isImageOk)
            {
                return;
            }
            // Positions 0 to 3 use storyboards 1 to 4, positions 4 and 5 use 9 and 10, and
            // positions 6 and 7 use 7 and 8; for example ShowAnimate(13) gives 13 % 8 = 5 and
            // begins ImageAnimate10.
            switch (index)
            {
                case 0:
                    this.ImageAnimate1.Begin();
                    break;
                case 1:
                    this.ImageAnimate2.Begin();
                    break;
                case 2:
                    this.ImageAnimate3.Begin();
                    break;
                case 3:
                    this.ImageAnimate4.Begin();
                    break;
                case 6:
                    this.ImageAnimate7.Begin();
                    break;
                case 7:
                    this.ImageAnimate8.Begin();
                    break;
                case 4:
                    this.ImageAnimate9.Begin();
                    break;
                case 5:
                    this.ImageAnimate10.Begin();
                    break;
            }
        }


        /// <summary>
        /// Only images that have a URL are cleared, since ShowAnimate can fetch them again; image4
        /// is always cleared, and every storyboard is stopped, not just the one running.
        /// </summary>
        public void StopAnimate()
        {
            BitmapImage bitmap = null;
            if (!string.IsNullOrEmpty(image3Url))
            {
                bitmap = image3.Source as BitmapImage;
                if (bitmap != null)
                {
                    bitmap.UriSource = null;
                    bitmap = null;
                }
                Image3Src = null;
                this.image3.Source = Image3Src;
            }
            image4.Source = null;
            if (!string.IsNullOrEmpty(image2Url))
            {
                bitmap = image2.Source as BitmapImage;
                if (bitmap != null)
                {
                    bitmap.UriSource = null;
                    bitmap = null;
                }
                Image2Src = null;
                this.image2.Source = Image2Src;
            }
            isShowAnimate = false;
            this.ImageAnimate1.Stop();
            this.ImageAnimate2.Stop();
            this.ImageAnimate3.Stop();
            this.ImageAnimate4.Stop();
            this.ImageAnimate5.Stop();
            this.ImageAnimate6.Stop();
            this.ImageAnimate7.Stop();
            this.ImageAnimate8.Stop();
            this.ImageAnimate9.Stop();
            this.ImageAnimate10.Stop();
        }
        
     

        public event EventHandler<RoutedEventArgs> Click;
        /// <summary>
        /// A tap on the root raises Click and passes the gesture arguments on as the
        /// RoutedEventArgs.
        /// </summary>
        private void LayoutRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (this.Click != null)
            {
                this.Click(this, e);
            }
        }

        public ImageSource Image1Src
        {
            get { return (ImageSource)GetValue(Image1SrcProperty); }
            set { SetValue(Image1SrcProperty, value); }
        }
        /// <summary>
        /// Sets the property and both image1 and image4 at once, because the property has no change
        /// callback that would do it.
        /// </summary>
        public void SetImage1Src(ImageSource image)
        {
            this.Image1Src = image;
            this.image1.Source = Image1Src;
            this.image4.Source = Image1Src;
        }
        public void SetImage1Url(string url)
        {
            this.image1Url = url;

        }
        public ImageSource Image2Src
        {
            get { return (ImageSource)GetValue(Image2SrcProperty); }
            set { SetValue(Image2SrcProperty, value); }
        }

        public void SetImage2Src(ImageSource image)
        {
            this.Image2Src = image;
            this.image2.Source = Image2Src;
        }
        public void SetImage2Url(string url)
        {
            this.image2Url = url;

        }


        public ImageSource Image3Src
        {
            get { return (ImageSource)GetValue(Image3SrcProperty); }
            set { SetValue(Image3SrcProperty, value); }
        }

        public void SetImage3Src(ImageSource image)
        {
            this.Image3Src = image;
            this.image3.Source = Image3Src;
        }
        public void SetImage3Url(string url)
        {
            this.image3Url = url;

        }
        public string TextValue
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Unlike the Loaded handler, shows the caption rectangle even for null or empty text.
        /// </summary>
        public void SetText(string text)
        {
            TextValue = text;
            this.imageGroupText.Text = TextValue;
            this.TextRect.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
