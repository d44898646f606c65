/*
 * Plays the recording whose URI is stored in a button's Tag through the XNA MediaPlayer. Static
 * fields let it tell a second tap on the same recording from a tap on another one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;

namespace syvinor.Misc
{
    /// <summary>
    /// 播放图片的录音
    /// </summary>
    public static class PlayMedia
    {
        public static string previousUri = string.Empty;
        public static bool notIsPlaying = true;
        public static bool isPrevious = false;

        /// <summary>
        /// 播放按钮Tag中的录音；再点正在播放的录音则停止。imageName是按钮里显示播放状态的图片
        /// </summary>
        public static void PlayMediaAudio(string imageName, object sender)
        {
            App app = Application.Current as App;
            Button button = sender as Button;
            if (button == null || button.Tag == null || string.IsNullOrEmpty(button.Tag.ToString()))
            {
                return;
            }
            string uri = button.Tag.ToString();
            isPrevious = uri == previousUri;
            // A tap on the URI that is already playing stops it and returns, so tapping the same
            // button twice plays the recording and then stops it.
            if (isPrevious && !notIsPlaying && MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Stop();
                return;
            }
            // Any other recording is stopped before the new one starts.
            MediaPlayer.Stop();
            // The image is kept on App so that code outside this call can still reach it once
            // playback changes.
            app.imgMedia = button.FindName(imageName) as Image;
            if (app.imgMedia != null)
            {
                app.imgMedia.Source = new BitmapImage(new Uri("/syvinor;component/Images/media_stop.png", UriKind.Relative));
            }
            // The Song is named imageName, and its URI is the button's Tag.
            MediaPlayer.Play(Song.FromUri(imageName, new Uri(uri, UriKind.RelativeOrAbsolute)));
            previousUri = uri;
            notIsPlaying = false;
        }
    }
}
