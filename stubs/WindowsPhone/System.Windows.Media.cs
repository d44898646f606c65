// Stand-in for Silverlight's System.Windows.Media: colours, brushes, transforms, animations and the visual tree helper (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }

        /// <summary>#RGB, #ARGB, #RRGGBB, #AARRGGBB or a colour's name.</summary>
        public static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#"))
            {
                var h = s.Substring(1);
                if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
                if (h.Length == 6) h = "FF" + h;
                uint v = uint.Parse(h, NumberStyles.HexNumber);
                return FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            var p = typeof(Colors).GetProperty(s, Reflection.BindingFlags.Public | Reflection.BindingFlags.Static | Reflection.BindingFlags.IgnoreCase);
            return p != null ? (Color)p.GetValue(null) : FromArgb(255, 0, 0, 0);
        }
    }

    /// <summary>
    /// Only four colours are defined here, while Silverlight's Colors also has Blue, Green, Gray
    /// and other named colours, so Parse gives opaque black for those names.
    /// </summary>
    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
    }

    public class Brush : DependencyObject
    {
        public Transform RelativeTransform { get; set; }
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class TileBrush : Brush
    {
        public Stretch Stretch { get; set; } = Stretch.Fill;
    }

    public class ImageBrush : TileBrush
    {
        public ImageSource ImageSource { get; set; }
    }

    /// <summary>Shows what a camera sees; the stand-in keeps its source, and a camera it takes starts (Initialized,
    /// on a pool thread) as on the phone.</summary>
    public class VideoBrush : TileBrush
    {
        public object Source { get; private set; }

        public void SetSource(object source)
        {
            Source = source;
            if (source is Microsoft.Devices.Camera camera) System.Threading.ThreadPool.QueueUserWorkItem(_ => camera.RaiseInitialized());
        }
    }

    public class ImageSource : DependencyObject { }

    public class FontFamily
    {
        public FontFamily(string source) { Source = source; }
        public string Source { get; }
    }

    public abstract class GeneralTransform : DependencyObject { }

    public class Transform : GeneralTransform { }
    public class RotateTransform : Transform { public double Angle { get; set; } public double CenterX { get; set; } public double CenterY { get; set; } }
    public class CompositeTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double Rotation { get; set; }
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    public class Geometry : DependencyObject { }
    public class RectangleGeometry : Geometry { public Rect Rect { get; set; } }
    public class EllipseGeometry : Geometry { public Point Center { get; set; } public double RadiusX { get; set; } public double RadiusY { get; set; } }
    public class CacheMode : DependencyObject { }
    public class BitmapCache : CacheMode { }

    /// <summary>The visual tree as the stand-in holds it: each element's parent and children.</summary>
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference) { return (reference as UIElement)?.visualParent; }

        public static int GetChildrenCount(DependencyObject reference)
        {
            return (reference as UIElement)?.VisualChildren.Count() ?? 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren.ElementAt(childIndex);
        }
    }
}

namespace System.Windows.Media.Animation
{
    using System.Windows.Threading;

    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public event EventHandler Completed;
        internal void RaiseCompleted() { Completed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Begin raises Completed at the dispatcher's next timer turn (so a storyboard that begins itself again
    /// on Completed loops as on the phone instead of holding the dispatcher); nothing is animated.</summary>
    [ContentProperty("Children")]
    public class Storyboard : Timeline
    {
        public List<Timeline> Children { get; } = new List<Timeline>();

        DispatcherTimer clock;

        /// <summary>Completed follows after the storyboard's duration (a frame when it has none); nothing is animated.</summary>
        public void Begin()
        {
            Stop();
            clock = new DispatcherTimer { Interval = Duration.TimeSpan > TimeSpan.FromMilliseconds(16) ? Duration.TimeSpan : TimeSpan.FromMilliseconds(16) };
            clock.Tick += (s, e) =>
            {
                Stop();
                RaiseCompleted();
            };
            clock.Start();
        }

        public void Stop() { clock?.Stop(); }
    }
}

namespace System.Windows
{
    public class PropertyPath
    {
        /// <summary>
        /// pathParameters are dropped in this stub, so a path such as "(0).(1)" keeps its index
        /// placeholders, whereas Silverlight replaces them with the properties passed in.
        /// </summary>
        public PropertyPath(string path, params object[] pathParameters) { Path = path; }
        public string Path { get; set; }
    }
}
