// Stand-in for the phone's camera (Microsoft.Devices), its choosers and launchers (Microsoft.Phone.Tasks):
// a capture or a chosen photo is the picture file named by PHONE_PICTURE, or a generated plain picture when unset;
// the web browser task only prints where it was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using SkiaSharp;

namespace WindowsPhone
{
    public static class PhonePicture
    {
        /// <summary>The picture the camera sees: PHONE_PICTURE, or a generated 640x480 gradient.</summary>
        public static Stream Open()
        {
            var file = Phone.Setting("PHONE_PICTURE");
            if (!string.IsNullOrEmpty(file)) return new MemoryStream(File.ReadAllBytes(file));
            using (var bmp = new SKBitmap(640, 480))
            {
                bmp.Pixels = Enumerable.Range(0, 640 * 480).Select(i => new SKColor((byte)(i % 640 * 255 / 640), (byte)(i / 640 * 255 / 480), 128)).ToArray();
                using (var img = SKImage.FromBitmap(bmp))
                using (var data = img.Encode(SKEncodedImageFormat.Jpeg, 90))
                    return new MemoryStream(data.ToArray());
            }
        }
    }
}

namespace Microsoft.Devices
{
    public enum CameraType { Primary, FrontFacing }
    public enum FlashMode { On = 1, Off = 2, Auto = 3, RedEyeReduction = 4 }

    public class CameraOperationCompletedEventArgs : EventArgs
    {
        public CameraOperationCompletedEventArgs(bool succeeded) { Succeeded = succeeded; }
        public bool Succeeded { get; }
    }

    public class ContentReadyEventArgs : EventArgs
    {
        public Stream ImageStream { get; internal set; }
    }

    public abstract class Camera : IDisposable
    {
        public CameraType CameraType { get; protected set; }
        public double Orientation { get { return 90; } }
        public Size Resolution { get; set; } = new Size(640, 480);
        public IEnumerable<Size> AvailableResolutions { get { return new[] { new Size(640, 480) }; } }
        public event EventHandler<CameraOperationCompletedEventArgs> Initialized;
        /// <summary>
        /// Always true here; the phone answers false for a camera type the device lacks.
        /// </summary>
        public static bool IsCameraTypeSupported(CameraType type) { return true; }

        /// <summary>The camera that has the device: a camera started while another one not yet disposed has it fails to
        /// start (Initialized reports no success), as on the phone.</summary>
        static Camera held;

        internal void RaiseInitialized()
        {
            var holder = System.Threading.Interlocked.CompareExchange(ref held, this, null);
            Initialized?.Invoke(this, new CameraOperationCompletedEventArgs(holder == null || holder == this));
        }

        public void Dispose() { System.Threading.Interlocked.CompareExchange(ref held, null, this); }

        /// <summary>For the host: an app that starts anew finds the device free.</summary>
        public static void Reset() { held = null; }
    }

    /// <summary>A camera whose capture is PHONE_PICTURE; events arrive on pool threads, as the phone's do. It starts
    /// (Initialized) once a VideoBrush shows it.</summary>
    public sealed class PhotoCamera : Camera
    {
        public PhotoCamera() : this(CameraType.Primary) { }
        public PhotoCamera(CameraType type) { CameraType = type; }

        public FlashMode FlashMode { get; set; } = FlashMode.Off;
        /// <summary>
        /// Always true here; on the phone these are false for a camera without autofocus.
        /// </summary>
        public bool IsFocusSupported { get { return true; } }
        public bool IsFocusAtPointSupported { get { return true; } }
        public event EventHandler<ContentReadyEventArgs> CaptureImageAvailable;
        public event EventHandler<CameraOperationCompletedEventArgs> CaptureCompleted;
        public event EventHandler<CameraOperationCompletedEventArgs> AutoFocusCompleted;

        public bool IsFlashModeSupported(FlashMode mode) { return CameraType == CameraType.Primary; }

        /// <summary>
        /// Nothing checks that the camera has started or is not already capturing; the phone's
        /// PhotoCamera throws in those cases.
        /// </summary>
        public void CaptureImage()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                CaptureImageAvailable?.Invoke(this, new ContentReadyEventArgs { ImageStream = WindowsPhone.PhonePicture.Open() });
                CaptureCompleted?.Invoke(this, new CameraOperationCompletedEventArgs(true));
            });
        }

        public void Focus() { System.Threading.ThreadPool.QueueUserWorkItem(_ => AutoFocusCompleted?.Invoke(this, new CameraOperationCompletedEventArgs(true))); }
        public void FocusAtPoint(double x, double y) { Focus(); }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; set; }
    }

    public abstract class ChooserBase<T> where T : TaskEventArgs
    {
        public event EventHandler<T> Completed;
        protected void RaiseCompleted(T e) { Deployment.Current.Dispatcher.BeginInvoke(() => Completed?.Invoke(this, e)); }
        public abstract void Show();
    }

    /// <summary>Hands back PHONE_PICTURE (or a generated plain picture) as the photo chosen.</summary>
    public sealed class PhotoChooserTask : ChooserBase<PhotoResult>
    {
        public bool ShowCamera { get; set; }
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }

        /// <summary>
        /// Never cancels, and ignores ShowCamera, PixelWidth and PixelHeight; the phone's chooser
        /// lets the person cancel and crops to the given size.
        /// </summary>
        public override void Show()
        {
            RaiseCompleted(new PhotoResult { TaskResult = TaskResult.OK, ChosenPhoto = WindowsPhone.PhonePicture.Open() });
        }
    }

    /// <summary>Prints the address it was sent to; no browser opens.</summary>
    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }
        public void Show() { WindowsPhone.Phone.Show("Browser: " + Uri); }
    }
}

namespace Microsoft.Phone.Controls.Maps
{
    using System.Device.Location;
    using System.Windows.Controls;

    /// <summary>The Bing map control: holds its centre and zoom; no map is drawn.</summary>
    public class Map : Control
    {
        public GeoCoordinate Center { get; set; } = new GeoCoordinate(0, 0);
        public double ZoomLevel { get; set; } = 1;
        public void SetView(GeoCoordinate center, double zoomLevel) { Center = center; ZoomLevel = zoomLevel; }
    }
}

namespace Microsoft.Phone.Controls.Maps.Platform
{
    /// <summary>The app imports this namespace and uses nothing in it.</summary>
    public class Location { }
}

namespace System.Windows.Ink
{
    public class Stroke { }
}

namespace System.Windows.Documents
{
    public class Inline : DependencyObject { }
    public class Run : Inline { public string Text { get; set; } }

    public class Hyperlink : Inline
    {
        public List<Inline> Inlines { get; } = new List<Inline>();
    }
}

namespace System.Windows.Automation.Peers
{
    public class AutomationPeer { }
}

namespace System.Windows.Automation.Provider
{
    public interface IInvokeProvider { }
}

namespace Tencent
{
    /// <summary>The Tencent SDK's namespace; the app imports it and calls nothing in it.</summary>
    public static class TencentSdk { }
}
