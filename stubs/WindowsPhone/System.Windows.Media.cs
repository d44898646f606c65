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

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color LightGray { get { return Color.FromArgb(255, 211, 211, 211); } }
        public static Color DarkGray { get { return Color.FromArgb(255, 169, 169, 169); } }
        public static Color Orange { get { return Color.FromArgb(255, 255, 165, 0); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
        public static Color Brown { get { return Color.FromArgb(255, 165, 42, 42); } }
        public static Color Purple { get { return Color.FromArgb(255, 128, 0, 128); } }
        public static Color Magenta { get { return Color.FromArgb(255, 255, 0, 255); } }
        public static Color Cyan { get { return Color.FromArgb(255, 0, 255, 255); } }
    }

    public class Brush : DependencyObject
    {
        public double Opacity { get; set; } = 1;
        public Transform Transform { get; set; }
        public Transform RelativeTransform { get; set; }
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }
    public enum AlignmentX { Left, Center, Right }
    public enum AlignmentY { Top, Center, Bottom }

    public class TileBrush : Brush
    {
        public Stretch Stretch { get; set; } = Stretch.Fill;
        public AlignmentX AlignmentX { get; set; }
        public AlignmentY AlignmentY { get; set; }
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

    public class GradientStop : DependencyObject { public Color Color { get; set; } public double Offset { get; set; } }

    [ContentProperty("GradientStops")]
    public class LinearGradientBrush : Brush
    {
        public List<GradientStop> GradientStops { get; } = new List<GradientStop>();
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
    }

    public class ImageSource : DependencyObject { }

    public class FontFamily
    {
        public FontFamily(string source) { Source = source; }
        public string Source { get; }
    }

    public abstract class GeneralTransform : DependencyObject
    {
        public Point Transform(Point point) { return point; }
    }

    public class Transform : GeneralTransform { }
    public class TranslateTransform : Transform { public double X { get; set; } public double Y { get; set; } }
    public class ScaleTransform : Transform { public double ScaleX { get; set; } = 1; public double ScaleY { get; set; } = 1; public double CenterX { get; set; } public double CenterY { get; set; } }
    public class RotateTransform : Transform { public double Angle { get; set; } public double CenterX { get; set; } public double CenterY { get; set; } }
    public class SkewTransform : Transform { public double AngleX { get; set; } public double AngleY { get; set; } }
    public class MatrixTransform : Transform { }
    public class CompositeTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double Rotation { get; set; }
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double SkewX { get; set; }
        public double SkewY { get; set; }
    }

    [ContentProperty("Children")]
    public class TransformGroup : Transform { public List<Transform> Children { get; } = new List<Transform>(); }

    public class Projection : DependencyObject { }
    public class PlaneProjection : Projection { public double RotationX { get; set; } public double RotationY { get; set; } public double RotationZ { get; set; } }
    public class Geometry : DependencyObject { }
    public class RectangleGeometry : Geometry { public Rect Rect { get; set; } public double RadiusX { get; set; } public double RadiusY { get; set; } }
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

        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point p, UIElement subtree) { return Enumerable.Empty<UIElement>(); }
    }
}

namespace System.Windows.Media.Animation
{
    using System.Windows.Threading;

    public enum FillBehavior { HoldEnd, Stop }
    public enum EasingMode { EaseOut, EaseIn, EaseInOut }

    public struct RepeatBehavior
    {
        public static RepeatBehavior Forever { get { return new RepeatBehavior(); } }
    }

    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public TimeSpan? BeginTime { get; set; }
        public bool AutoReverse { get; set; }
        public RepeatBehavior RepeatBehavior { get; set; }
        public FillBehavior FillBehavior { get; set; }
        public event EventHandler Completed;
        internal void RaiseCompleted() { Completed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>Begin raises Completed at the dispatcher's next timer turn (so a storyboard that begins itself again
    /// on Completed loops as on the phone instead of holding the dispatcher); nothing is animated.</summary>
    [ContentProperty("Children")]
    public class Storyboard : Timeline
    {
        bool running;
        public List<Timeline> Children { get; } = new List<Timeline>();

        DispatcherTimer clock;

        /// <summary>Completed follows after the storyboard's duration (a frame when it has none); nothing is animated.</summary>
        public void Begin()
        {
            Stop();
            running = true;
            clock = new DispatcherTimer { Interval = Duration.TimeSpan > TimeSpan.FromMilliseconds(16) ? Duration.TimeSpan : TimeSpan.FromMilliseconds(16) };
            clock.Tick += (s, e) =>
            {
                Stop();
                RaiseCompleted();
            };
            clock.Start();
        }

        public void Stop()
        {
            running = false;
            clock?.Stop();
        }
        public void Pause() { }
        public void Resume() { }
        public void Seek(TimeSpan offset) { }
        public ClockState GetCurrentState() { return running ? ClockState.Active : ClockState.Stopped; }

        public static void SetTarget(Timeline timeline, DependencyObject target) { }
        public static void SetTargetName(Timeline timeline, string name) { }
        public static void SetTargetProperty(Timeline timeline, PropertyPath path) { }
    }

    public enum ClockState { Active, Filling, Stopped }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }
    }

    public interface IEasingFunction { }
    public class EasingFunctionBase : DependencyObject, IEasingFunction { public EasingMode EasingMode { get; set; } }
    public class CubicEase : EasingFunctionBase { }
    public class ExponentialEase : EasingFunctionBase { public double Exponent { get; set; } }
    public class QuadraticEase : EasingFunctionBase { }
    public class SineEase : EasingFunctionBase { }
}

namespace System.Windows
{
    public class PropertyPath
    {
        public PropertyPath(object parameter) { Path = Convert.ToString(parameter); }
        public PropertyPath(string path, params object[] pathParameters) { Path = path; }
        public string Path { get; set; }
    }
}
