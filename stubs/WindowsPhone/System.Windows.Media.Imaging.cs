// Stand-in for Silverlight's bitmaps: real pixels through SkiaSharp (decode on SetSource, encode on SaveJpeg); rendering in Renderer.
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
        internal int[] pixels = new int[0];

        /// <summary>Decodes the picture in the stream into ARGB pixels.</summary>
        public virtual void SetSource(Stream streamSource)
        {
            using (var ms = new MemoryStream())
            {
                streamSource.CopyTo(ms);
                using (var bmp = SKBitmap.Decode(ms.ToArray()))
                {
                    if (bmp == null) throw new Exception("The picture could not be decoded.");
                    FromSkia(bmp);
                }
            }
        }

        internal void FromSkia(SKBitmap bmp)
        {
            PixelWidth = bmp.Width;
            PixelHeight = bmp.Height;
            pixels = bmp.Pixels.Select(c => (int)((uint)c.Alpha << 24 | (uint)c.Red << 16 | (uint)c.Green << 8 | c.Blue)).ToArray();
        }

        internal SKBitmap ToSkia()
        {
            var bmp = new SKBitmap(Math.Max(1, PixelWidth), Math.Max(1, PixelHeight), SKColorType.Bgra8888, SKAlphaType.Unpremul);
            if (pixels.Length == PixelWidth * PixelHeight && pixels.Length > 0)
                bmp.Pixels = pixels.Select(p => new SKColor((uint)p)).ToArray();
            return bmp;
        }
    }

    public class BitmapImage : BitmapSource
    {
        Uri uriSource;
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        /// <summary>A picture of the app's own (an embedded file) is decoded; a web address is only kept, as nothing is shown.</summary>
        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                var s = System.Windows.Xaml.XamlLoader.OpenResource(value);
                if (s == null) return;
                using (s)
                {
                    // A picture that fails to decode is skipped silently, and any earlier size and
                    // pixels stay as they were, unlike Silverlight, whose BitmapImage raises
                    // ImageFailed.
                    try { SetSource(s); } catch (Exception) { }
                }
            }
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            pixels = new int[pixelWidth * pixelHeight];
        }

        public WriteableBitmap(BitmapSource source)
        {
            PixelWidth = source.PixelWidth;
            PixelHeight = source.PixelHeight;
            pixels = (int[])source.pixels.Clone();
        }

        /// <summary>The renderer's part (Renderer): the element's size under the transform, with what it shows.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            var size = Renderer.SizeOf(element);
            var scale = Renderer.Scale(transform);
            PixelWidth = Math.Max(1, (int)(size.Width * scale.X));
            PixelHeight = Math.Max(1, (int)(size.Height * scale.Y));
            pixels = new int[PixelWidth * PixelHeight];
            Render(element, transform);
        }

        /// <summary>
        /// Holds unpremultiplied ARGB here, which ToSkia marks as Unpremul, while Silverlight's
        /// Pixels array holds premultiplied ARGB32 values.
        /// </summary>
        public int[] Pixels { get { return pixels; } }

        /// <summary>Draws the element over this bitmap (Renderer).</summary>
        public void Render(UIElement element, Transform transform)
        {
            Renderer.Draw(this, element, transform);
        }

        /// <summary>
        /// Does nothing in this stub; in Silverlight it asks for the changed pixels to be drawn
        /// again on screen.
        /// </summary>
        public void Invalidate() { }

        internal void SaveJpeg(Stream target, int width, int height, int quality)
        {
            using (var bmp = ToSkia())
            using (var scaled = width == PixelWidth && height == PixelHeight ? null : bmp.Resize(new SKImageInfo(width, height), new SKSamplingOptions(SKFilterMode.Linear)))
            using (var image = SKImage.FromBitmap(scaled ?? bmp))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
                data.SaveTo(target);
        }
    }

    /// <summary>The phone's picture helpers for WriteableBitmap and jpeg streams.</summary>
    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            bitmap.SaveJpeg(targetStream, targetWidth, targetHeight, quality);
        }
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class Rectangle : Shape { }
    public class Ellipse : Shape { }
}
