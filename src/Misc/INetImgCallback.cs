/*
 * Callback contract that delivers a downloaded BitmapImage together with the string id of its
 * request.
 */
using System.Windows.Media.Imaging;
using System.Device.Location;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;

namespace syvinor.Misc
{
    public interface INetImgCallback
    {
        void ProgressImgCallback(BitmapImage bmp, string id);
    }
}
