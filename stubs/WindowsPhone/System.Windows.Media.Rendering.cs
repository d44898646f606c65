// Stand-in for Silverlight's renderer, plain, for WriteableBitmap(element, transform) and WriteableBitmap.Render: the
// pictures of the visible Images inside the element, drawn one over another from its top left through SkiaSharp, with
// each element's RenderTransform (rotate, composite) and Clip (rectangle, ellipse). Layout offsets, text and
// shapes are not drawn.
using System.Windows.Controls;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    static class Renderer
    {
        /// <summary>An element's size: its Width and Height, else what the pictures inside it need.</summary>
        internal static Size SizeOf(UIElement e)
        {
            var fe = e as FrameworkElement;
            double w = fe?.Width ?? double.NaN, h = fe?.Height ?? double.NaN, cw = 0, ch = 0;
            if (!double.IsNaN(w) && !double.IsNaN(h)) return new Size(w, h);
            if (e is Image img && img.Source is BitmapSource b) { cw = b.PixelWidth; ch = b.PixelHeight; }
            foreach (var c in e.VisualChildren)
            {
                var s = SizeOf(c);
                cw = Math.Max(cw, s.Width);
                ch = Math.Max(ch, s.Height);
            }
            return new Size(double.IsNaN(w) ? cw : w, double.IsNaN(h) ? ch : h);
        }

        internal static (double X, double Y) Scale(Transform t)
        {
            if (t is CompositeTransform c) return (c.ScaleX, c.ScaleY);
            return (1, 1);
        }

        /// <summary>Draws the element over the bitmap's pixels.</summary>
        internal static void Draw(WriteableBitmap target, UIElement element, Transform transform)
        {
            using (var bmp = new SKBitmap(target.PixelWidth, target.PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul))
            using (var canvas = new SKCanvas(bmp))
            {
                using (var old = target.ToSkia()) canvas.DrawBitmap(old, 0, 0);
                Apply(canvas, transform);
                Draw(canvas, element);
                canvas.Flush();
                target.FromSkia(bmp);
            }
        }

        static void Draw(SKCanvas canvas, UIElement e)
        {
            // Only CompositeTransform's translate, rotate and scale are applied below; its SkewX
            // and SkewY are ignored, while Silverlight applies them.
            if (e.Visibility == Visibility.Collapsed) return;
            var size = SizeOf(e);
            canvas.Save();
            Apply(canvas, e.RenderTransform);
            // Only rectangle and ellipse clips are honoured, and a RectangleGeometry's corner
            // radii are ignored; any other Geometry leaves the element unclipped, while
            // Silverlight clips with it.
            if (e.Clip is RectangleGeometry r)
                canvas.ClipRect(SKRect.Create((float)r.Rect.X, (float)r.Rect.Y, (float)r.Rect.Width, (float)r.Rect.Height), SKClipOperation.Intersect, true);
            else if (e.Clip is EllipseGeometry g)
                using (var path = new SKPath())
                {
                    path.AddOval(new SKRect((float)(g.Center.X - g.RadiusX), (float)(g.Center.Y - g.RadiusY), (float)(g.Center.X + g.RadiusX), (float)(g.Center.Y + g.RadiusY)));
                    canvas.ClipPath(path, SKClipOperation.Intersect, true);
                }
            if (e is Image img && img.Source is BitmapSource src && src.PixelWidth > 0 && src.pixels.Length == src.PixelWidth * src.PixelHeight)
                using (var pic = src.ToSkia())
                using (var image = SKImage.FromBitmap(pic))
                    canvas.DrawImage(image, Fit(img.Stretch, src.PixelWidth, src.PixelHeight, size), SKRect.Create((float)size.Width, (float)size.Height),
                                     new SKSamplingOptions(SKFilterMode.Linear), null);
            foreach (var c in e.VisualChildren) Draw(canvas, c);
            canvas.Restore();
        }

        /// <summary>The part of the picture that the stretch shows in the element.</summary>
        static SKRect Fit(Stretch stretch, int pw, int ph, Size size)
        {
            if (stretch == Stretch.Fill || size.Width <= 0 || size.Height <= 0) return SKRect.Create(pw, ph);
            double sx = size.Width / pw, sy = size.Height / ph;
            double k = stretch == Stretch.UniformToFill ? Math.Max(sx, sy) : stretch == Stretch.Uniform ? Math.Min(sx, sy) : 1;
            double w = size.Width / k, h = size.Height / k;
            return SKRect.Create((float)((pw - w) / 2), (float)((ph - h) / 2), (float)w, (float)h);
        }

        static void Apply(SKCanvas canvas, Transform t)
        {
            // A ScaleTransform, TranslateTransform, MatrixTransform or TransformGroup is ignored
            // and draws nothing differently, while Silverlight applies each of them.
            if (t is RotateTransform rt)
                canvas.RotateDegrees((float)rt.Angle, (float)rt.CenterX, (float)rt.CenterY);
            else if (t is CompositeTransform c)
            {
                canvas.Translate((float)(c.TranslateX + c.CenterX), (float)(c.TranslateY + c.CenterY));
                canvas.RotateDegrees((float)c.Rotation);
                canvas.Scale((float)c.ScaleX, (float)c.ScaleY);
                canvas.Translate((float)-c.CenterX, (float)-c.CenterY);
            }
        }
    }
}
