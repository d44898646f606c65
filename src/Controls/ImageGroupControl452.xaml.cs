/*
 * An image tile showing up to three images and a caption, which animates between them by playing
 * one of eight storyboards chosen by an index; image4 mirrors image1. For images 2 and 3, a URL
 * set through SetImage2Url or SetImage3Url makes ShowAnimate fetch the bitmap from app.netImg and
 * StopAnimate release it again, so those images are held only while an animation runs. No
 * storyboard starts until ImageIsOk has been called; a ShowAnimate request made earlier is
 * remembered and replayed then. When a storyboard completes it either restarts the same one (loop
 * mode) or tells the IAnimateEnd listener and stops everything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO.IsolatedStorage;

namespace syvinor.Controls
{
	public partial class ImageGroupControl452 : UserControl
	{
        public static readonly DependencyProperty Image1SrcProperty = DependencyProperty.Register("Image1Src", typeof(ImageSource), typeof(ImageGroupControl452), null);
        public static readonly DependencyProperty Image2SrcProperty = DependencyProperty.Register("Image2Src", typeof(ImageSource), typeof(ImageGroupControl452), null);
        public static readonly DependencyProperty Image3SrcProperty = DependencyProperty.Register("Image3Src", typeof(ImageSource), typeof(ImageGroupControl452), null);
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("TextValue", typeof(string), typeof(ImageGroupControl452), null);

        /// <summary>
        /// Source of the random storyboard index used by the parameterless ShowAnimate.
        /// </summary>
        Random random = new Random();


		public ImageGroupControl452()
		{
			this.InitializeComponent();
            this.Loaded += this.ImageGroupControl452_Loaded;

            // All ten storyboards share one completion handler, which decides from the index and
            // loop flag what happens next.
            ImageAnimate1.Completed += this.ImageAnimate1_Completed;
            ImageAnimate2.Completed += this.ImageAnimate1_Completed;
            ImageAnimate3.Completed += this.ImageAnimate1_Completed;
            ImageAnimate4.Completed += this.ImageAnimate1_Completed;
            ImageAnimate5.Completed += this.ImageAnimate1_Completed;
            ImageAnimate6.Completed += this.ImageAnimate1_Completed;
            ImageAnimate7.Completed += this.ImageAnimate1_Completed;
            ImageAnimate8.Completed += this.ImageAnimate1_Completed;
            ImageAnimate9.Completed += this.ImageAnimate1_Completed;
            ImageAnimate10.Completed += this.ImageAnimate1_Completed;
        }

        /// <summary>
        /// Current storyboard index, kept so the completion handler can restart the same storyboard
        /// when looping and ImageIsOk can start a pending one.
        /// </summary>
        int index = 0;

        App app = Application.Current as App;
        bool isLoopPlay = false;
        IAnimateEnd animateEnd = null;

        /// <summary>
        /// True from ShowAnimate until StopAnimate or a non-looping completion; ImageIsOk reads it
        /// to start a request made before the images were ready.
        /// </summary>
        bool isShowAnimate = false;

        /// <summary>
        /// When image2Url or image3Url is non-empty, that image is fetched on demand in ShowAnimate
        /// and cleared in StopAnimate.
        /// </summary>
        string image1Url;
        string image2Url;
        string image3Url;

        /// <summary>
        /// Gate for starting storyboards; it is only ever set to true, by ImageIsOk.
        /// </summary>
        bool isImageOk = false;

        public void SetAnimateEnd(IAnimateEnd aAnimateEnd)
        {
            animateEnd = aAnimateEnd;
        }

        /// <summary>
        /// Hides the loading overlay, opens the gate and, if ShowAnimate was already requested,
        /// starts the storyboard for the stored index.
        /// </summary>
        public void ImageIsOk()
        {
            this.loadingGrid.Visibility = Visibility.Collapsed;

            isImageOk = true;

            if (isShowAnimate)
            {
                ShowAnimate(index);
            }
        }

        /// <summary>
        /// Copies the bound properties into the elements once; image4 gets the same source as
        /// image1. The caption rectangle is made visible only for non-empty text and is never
        /// collapsed here.
        /// </summary>
        void ImageGroupControl452_Loaded(object sender, RoutedEventArgs e)
        {
            this.image1.Source = this.Image1Src;
            this.image2.Source = this.Image2Src;
            this.image3.Source = this.Image3Src;

            this.image4.Source = this.Image1Src;

            imageGroupText.Text = TextValue;

            if (!string.IsNullOrEmpty(TextValue))
            {
                TextRect.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Clears UriSource on every BitmapImage before detaching it from its element, then nulls
        /// the three image properties; caption, URLs and flags are left untouched.
        /// </summary>
        public void ResetControl()
        {
            BitmapImage bitmap = this.image1.Source as BitmapImage;
            if (bitmap != null)
            {
                bitmap.UriSource = null;
                bitmap = null;
            }
            this.image1.Source = null;
            bitmap = this.image2.Source as BitmapImage;
            if (bitmap != null)
            {
                bitmap.UriSource = null;
                bitmap = null;
            }
            this.image2.Source = null;
            bitmap = this.image3.Source as BitmapImage;
            if (bitmap != null)
            {
                bitmap.UriSource = null;
                bitmap = null;
            }
            this.image3.Source = null;

            bitmap = this.image4.Source as BitmapImage;
            if (bitmap != null)
            {
                bitmap.UriSource = null;
                bitmap = null;
            }
            this.image4.Source = null;

            this.Image1Src = null;
            this.Image2Src = null;
            this.Image3Src = null;
        }

        void ImageAnimate1_Completed(object sender, EventArgs e)
        {
            // In loop mode the storyboard for the stored index is begun again; an index outside
            // 0–7 matches no case and nothing restarts.
            if (isLoopPlay)
            {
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
            else
            {
                // The listener is notified before StopAnimate, so it runs while the URL-loaded
                // images and image4 are still shown.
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
            isLoopPlay = aLoop;
        }

        public void ShowAnimate()
        {
            // Random.Next() is never negative, so the result is 0–7; for example 13 % 8 = 5, which
            // starts ImageAnimate10.
            index = random.Next() % 8;

            ShowAnimate(index);
        }

        public void ShowAnimate(int aIndex)
        {
            // StopAnimate runs first, so every storyboard is stopped and URL-backed images are
            // nulled; with a URL set, the null checks below therefore always pass and the bitmaps
            // are fetched again.
            StopAnimate();
            
            if (this.Image3Src == null && !string.IsNullOrEmpty(image3Url))
            {
                BitmapImage bitmap;
                // If the fetch reports failure the image stays null and the animation still goes
                // ahead.
                bool isLoaded = app.netImg.GetPhotoByUrl(image3Url, out bitmap);
                if (isLoaded)
                {
                    this.Image3Src = bitmap;
                    this.image3.Source = this.Image3Src;
                }
            }

            // Restored here because StopAnimate cleared image4.
            this.image4.Source = Image1Src;

            if (this.Image2Src == null && !string.IsNullOrEmpty(image2Url))
            {
                BitmapImage bitmap;
                bool isLoaded = app.netImg.GetPhotoByUrl(image2Url, out bitmap);
                if (isLoaded)
                {
                    this.Image2Src = bitmap;
                    this.image2.Source = this.Image2Src;
                }
            }

            // Set before the gate check so that ImageIsOk can start this request later.
            isShowAnimate = true;

            // A negative aIndex keeps its sign, e.g. -3 % 8 = -3, which matches no case and starts
            // nothing.
            index = aIndex % 8;

            if (!isImageOk)
                return;

            // Index 0–3 start ImageAnimate1–4, 4 and 5 start ImageAnimate9 and 10, and 6 and 7
            // start ImageAnimate7 and 8.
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
        /// Releases only the images that have a URL, so images set directly without a URL survive;
        /// image4 is always blanked. Clearing isShowAnimate also cancels a start still waiting for
        /// ImageIsOk.
        /// </summary>
        public void StopAnimate()
        {
            BitmapImage bitmap = null;


            if (!string.IsNullOrEmpty(image3Url))
            {
                bitmap = this.image3.Source as BitmapImage;
                if (bitmap != null)
                {
                    bitmap.UriSource = null;
                    bitmap = null;
                }
                this.Image3Src = null;
                this.image3.Source = this.Image3Src;
            }


            this.image4.Source = null;

            if (!string.IsNullOrEmpty(image2Url))
            {
                bitmap = this.image2.Source as BitmapImage;
                if (bitmap != null)
                {
                    bitmap.UriSource = null;
                    bitmap = null;
                }
                this.Image2Src = null;
                this.image2.Source = this.Image2Src;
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

        public event EventHandler<System.Windows.RoutedEventArgs> Click;

        /// <summary>
        /// The handler is copied to a local so an unsubscribe between the null check and the call
        /// cannot make it null; the tap's event args are forwarded unchanged.
        /// </summary>
        private void LayoutRoot_Tap(object sender, GestureEventArgs e)
        {
            EventHandler<RoutedEventArgs> handler = Click;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// PictureUserControl
        /// </summary>
        public ImageSource Image1Src
        {
            get { return (ImageSource)GetValue(Image1SrcProperty); }
            set { SetValue(Image1SrcProperty, value); }
        }

        /// <summary>
        /// image4 is updated too, keeping the mirror in step with image1.
        /// </summary>
        public void SetImage1Src(ImageSource image)
        {
            this.Image1Src = image;
            this.image1.Source = this.Image1Src;

            this.image4.Source = this.Image1Src;
        }

        public void SetImage1Url(string url)
        {
            image1Url = url;
        }


        public ImageSource Image2Src
        {
            get { return (ImageSource)GetValue(Image2SrcProperty); }
            set { SetValue(Image2SrcProperty, value); }
        }

        public void SetImage2Src(ImageSource image)
        {
            this.Image2Src = image;
            this.image2.Source = this.Image2Src;
        }

        /// <summary>
        /// Only stores the URL; the bitmap is fetched at the next ShowAnimate.
        /// </summary>
        public void SetImage2Url(string url)
        {
            image2Url = url;
        }


        public ImageSource Image3Src
        {
            get { return (ImageSource)GetValue(Image3SrcProperty); }
            set { SetValue(Image3SrcProperty, value); }
        }

        public void SetImage3Src(ImageSource image)
        {
            this.Image3Src = image;
            this.image3.Source = this.Image3Src;
        }

        public void SetImage3Url(string url)
        {
            image3Url = url;
        }



        /// <summary>
        /// Text
        /// </summary>
        public string TextValue
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Unlike the Loaded handler, this shows the caption rectangle even when the text is null
        /// or empty.
        /// </summary>
        public void SetText(string text)
        {
            TextValue = text;
            imageGroupText.Text = TextValue;

            TextRect.Visibility = Visibility.Visible;
        }

        public void SetNewImageShow(bool isShow)
        {
            if (isShow)
            {
                NewImage.Visibility = Visibility.Visible;
            }
            else
            {
                NewImage.Visibility = Visibility.Collapsed;
            }
            // Forces a layout pass now so the changed badge visibility is measured immediately.
            this.UpdateLayout();
        }



	}
}
