/*
 * Lets the user take or pick a photo for their head image, stores it as a square JPEG in isolated
 * storage, and uploads it through NetUploadImg when the button is pressed. The first navigation to
 * the page opens the photo chooser at once, and cancelling it navigates back. Pressing the button
 * records the upload's request id, shows the progress bar and blocks input. The network object
 * then calls ProgressCallBack or ProgressCallBackFail, which hide the bar, unblock input and
 * report the outcome.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using syvinor.Controls;
using Microsoft.Phone.Tasks;
using syvinor.Misc;
using syvinor.Network;

namespace syvinor.Settings
{
    public partial class UploadHeadImagePage : PhoneApplicationPage, INetCallBack
    {
        /// <summary>
        /// One chooser instance is reused; its Completed handler is attached once, in the
        /// constructor.
        /// </summary>
        PhotoChooserTask photoChooserTask = new PhotoChooserTask();

        private ProgressBar bar;
        /// <summary>
        /// Stays false only until the first OnNavigatedTo, so every later arrival at the page skips
        /// the chooser.
        /// </summary>
        private bool isBack = false;
        private NetUploadImg uploadImg;
        /// <summary>
        /// Holds the id returned by UploadHeadImage, so that ProgressCallBack reacts only to this
        /// upload's response.
        /// </summary>
        private int uploadImageRequestId;
        App app = Application.Current as App;

        public UploadHeadImagePage()
        {
            InitializeComponent();
            // The page passes itself as the callback target, so results come back through
            // ProgressCallBack and ProgressCallBackFail.
            uploadImg = new NetUploadImg(this, app);
            //注册拍摄完成事件
            photoChooserTask.Completed += photoChooserTask_Completed;

            //进度条
            var barStyle = Application.Current.Resources["PerformanceProgressBar"]
        as Style;

            // A missing style resource makes the constructor throw, so the page is never built
            // with an unstyled bar.
            if (null == barStyle)
            {
                throw new InvalidOperationException("The style was not found.");
            }

            bar =
                new ProgressBar { IsIndeterminate = true, Style = barStyle };
            bar.Margin = new Thickness(0, 20, 0, -20);
            LayoutRoot.Children.Add(bar);

            // The bar is made visible only while an upload is running in button1_Click.
            bar.Visibility = System.Windows.Visibility.Collapsed;//隐藏进度条
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Returning from the chooser also raises OnNavigatedTo, so without this flag the
            // chooser would open again each time.
            if (!isBack) //如果是从别的页面跳转不进行拍照
            {
                photoChooserTask.ShowCamera = true;
                // The chooser is asked for 128 by 128 pixels, while the saved JPEG uses
                // ConstData.UploadHeadImageSize.
                photoChooserTask.PixelWidth = 128;
                photoChooserTask.PixelHeight = 128;
                photoChooserTask.Show();//打开拍照页面
            }
            isBack = true;
        }

        /// <summary>
        /// 重设应用程序底部按钮栏
        /// </summary>
        public void BulidApplicationBar()
        {
            // Any exception, such as an empty button list, is caught and ignored, leaving the
            // button text unchanged.
            try
            {
                ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = AppResource.Sure;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 图片拍摄完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void photoChooserTask_Completed(object sender, PhotoResult e)
        {
            // Any result other than OK, such as a cancel, takes the else branch.
            if (e.TaskResult == TaskResult.OK)
            {//用户选择图片
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.SetSource(e.ChosenPhoto);
                image1.Source = bitmapImage;
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // A file left from an earlier choice is deleted so the new photo replaces it.
                    if (isoStore.FileExists("tmpChooseImg.jpg"))
                        isoStore.DeleteFile("tmpChooseImg.jpg");
                    IsolatedStorageFileStream _tmpFileStream = isoStore.CreateFile("tmpChooseImg.jpg");
                    WriteableBitmap bmp = new WriteableBitmap(bitmapImage);
                    // Scales to a square of UploadHeadImageSize on each side, orientation 0,
                    // quality 100.
                    bmp.SaveJpeg(_tmpFileStream, ConstData.UploadHeadImageSize, ConstData.UploadHeadImageSize, 0, 100);
                    _tmpFileStream.Close();
                }
                Dispatcher.BeginInvoke(() =>
                {
                });
            }
            else
            {
                // Going back is queued on the dispatcher rather than run inside the Completed
                // handler.
                Dispatcher.BeginInvoke(() =>
                {
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                });
            }
        }

        public void ProgressCallBack(Stream stream, int id)
        {
            try
            {
                // The progress bar and input are restored for any response, before the id is
                // checked.
                IsHitTestVisible = true;
                bar.Visibility = System.Windows.Visibility.Collapsed;//隐藏进度条
                // Only the response whose id matches the stored upload shows success and leaves
                // the page.
                if (uploadImageRequestId == id)
                {
                    IsHitTestVisible = true;
                    MessageBox.Show(AppResource.UploadImageSuccess);
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }
            }
            catch (Exception ex)
            {//有可能请求已经关闭了
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(AppResource.DataError);
                });
            }

        }

        public bool ProgressCallBackFail(JosnCallBackData data, int id)
        {
            bar.Visibility = System.Windows.Visibility.Collapsed;//隐藏进度条
            IsHitTestVisible = true;
            // No message is shown when the id equals ConstData.noNetError; otherwise the server's
            // msg is preferred over the generic network text.
            if (id != ConstData.noNetError)
            {
                if (data != null && data.msg != null)
                {
                    MessageBox.Show(data.msg);
                }
                else
                {
                    MessageBox.Show(AppResource.NetworkError);
                }
            }
            // Always returns true.
            return true;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            bar.Visibility = System.Windows.Visibility.Visible;//显示进度条
            try
            {
                // If starting the upload throws, the bar is hidden, an error is shown and input
                // stays enabled.
                uploadImageRequestId = uploadImg.UploadHeadImage();
            }
            catch(Exception ex)
            {
                bar.Visibility = System.Windows.Visibility.Collapsed;//隐藏进度条
                MessageBox.Show(AppResource.DataError);
                return;
            }
            // Input is blocked only once the request has started; either callback unblocks it.
            IsHitTestVisible = false;
        }

        private void ApplicationBarSendImg_Click(object sender, EventArgs e)
        {

        }
    }
}
