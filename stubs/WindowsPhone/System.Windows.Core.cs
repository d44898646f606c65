// Stand-in for Silverlight's System.Windows core: dependency properties, elements, resources, application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception inner = null) : base(message, inner) { }
    }
}

namespace System.Windows
{
    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public object DefaultValue { get; set; }
    }

    public sealed class DependencyProperty
    {
        public static readonly object UnsetValue = new object();
        internal static readonly Dictionary<(Type, string), DependencyProperty> All = new Dictionary<(Type, string), DependencyProperty>();
        public Type PropertyType { get; private set; }
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var p = new DependencyProperty { PropertyType = propertyType, Metadata = typeMetadata };
            lock (All) All[(ownerType, name)] = p;
            return p;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        internal object DefaultValue
        {
            get
            {
                if (Metadata != null && Metadata.DefaultValue != null) return Metadata.DefaultValue;
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
        }

        internal static DependencyProperty Find(Type type, string name)
        {
            lock (All)
                for (var t = type; t != null; t = t.BaseType)
                    if (All.TryGetValue((t, name), out var p)) return p;
            return null;
        }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }

        public object GetValue(DependencyProperty dp)
        {
            return values.TryGetValue(dp, out var v) ? v : dp.DefaultValue;
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            return values.TryGetValue(dp, out var v) ? v : DependencyProperty.UnsetValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            var old = GetValue(dp);
            values[dp] = value;
            // No type check: a value of the wrong type is stored as given, where Silverlight's
            // SetValue throws.
            if (!Equals(old, value)) OnValueChanged(dp, old, value);
        }

        internal virtual void OnValueChanged(DependencyProperty dp, object oldValue, object newValue) { }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { Wrap, NoWrap }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum GridUnitType { Auto, Pixel, Star }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel, Yes, No }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniform) { TopLeft = TopRight = BottomRight = BottomLeft = uniform; }
        public double TopLeft, TopRight, BottomRight, BottomLeft;
    }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public Rect(Point point1, Point point2) : this(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y)) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Duration
    {
        public Duration(TimeSpan t) { TimeSpan = t; }
        public TimeSpan TimeSpan { get; }
    }

    public struct FontWeight { internal int Weight; }
    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { Weight = 400 }; } }
        public static FontWeight Bold { get { return new FontWeight { Weight = 700 }; } }
    }

    public struct FontStyle { internal int Style; }
    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle(); } }
        public static FontStyle Italic { get { return new FontStyle { Style = 1 }; } }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception e, bool handled) { ExceptionObject = e; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public bool IsHitTestVisible { get; set; } = true;
        public Transform RenderTransform { get; set; }
        public Geometry Clip { get; set; }

        internal UIElement visualParent;

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;
        public event TextCompositionEventHandler TextInput;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        /// <summary>A person taps the element: the mouse events a finger makes, then Tap, bubbling up the tree until handled.</summary>
        public virtual void RaiseTap()
        {
            var m = new MouseButtonEventArgs { OriginalSource = this };
            MouseEnter?.Invoke(this, m);
            for (var e = this; e != null && !m.Handled; e = e.visualParent) e.MouseLeftButtonDown?.Invoke(e, m);
            m.Handled = false;
            for (var e = this; e != null && !m.Handled; e = e.visualParent) e.MouseLeftButtonUp?.Invoke(e, m);
            OnTapped();
            var g = new GestureEventArgs { OriginalSource = this };
            for (var e = this; e != null && !g.Handled; e = e.visualParent) e.Tap?.Invoke(e, g);
        }

        /// <summary>What the element itself does when tapped (a button clicks), before Tap.</summary>
        protected virtual void OnTapped() { }

        public void RaiseGotFocus() { GotFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }
        public void RaiseLostFocus() { LostFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }
        public void RaiseHold() { Hold?.Invoke(this, new GestureEventArgs { OriginalSource = this }); }
        public void RaiseManipulationCompleted(ManipulationCompletedEventArgs e) { ManipulationCompleted?.Invoke(this, e); }

        /// <summary>
        /// Empty body: no measure or arrange happens, unlike Silverlight, so sizes come only from
        /// the fixed ActualWidth and ActualHeight below.
        /// </summary>
        public void UpdateLayout() { }

        internal virtual IEnumerable<UIElement> VisualChildren { get { yield break; } }

        internal void SetVisualParent(UIElement child)
        {
            if (child == null) return;
            child.visualParent = this;
            (child as FrameworkElement)?.OnAttached();
        }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);

        internal Dictionary<string, object> nameScope;
        readonly List<(DependencyProperty dp, PropertyInfo prop, Binding binding)> bindings = new List<(DependencyProperty, PropertyInfo, Binding)>();
        INotifyPropertyChanged watched;
        ResourceDictionary resources;
        bool loaded;

        public string Name { get; set; }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinHeight { get; set; }
        /// <summary>
        /// 480 by 800 when no Width or Height is set, never a laid-out size; in Silverlight these
        /// come from layout and are 0 before the first pass.
        /// </summary>
        public double ActualWidth { get { return double.IsNaN(Width) ? 480 : Width; } }
        public double ActualHeight { get { return double.IsNaN(Height) ? 800 : Height; } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public Style Style { get; set; }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public DependencyObject Parent { get { return visualParent; } }

        /// <summary>DataContext is inherited from the parent when not set here.</summary>
        public object DataContext
        {
            get
            {
                for (UIElement e = this; e != null; e = e.visualParent)
                {
                    var v = e.ReadLocalValue(DataContextProperty);
                    if (v != DependencyProperty.UnsetValue) return v;
                }
                return null;
            }
            set { SetValue(DataContextProperty, value); }
        }

        public event RoutedEventHandler Loaded;

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp == DataContextProperty) RefreshBindings();
        }

        public object FindName(string name)
        {
            for (UIElement e = this; e != null; e = e.visualParent)
            {
                var fe = e as FrameworkElement;
                if (fe?.nameScope != null && fe.nameScope.TryGetValue(name, out var found)) return found;
            }
            return FindDescendant(this, name);
        }

        static object FindDescendant(UIElement root, string name)
        {
            foreach (var c in root.VisualChildren)
            {
                if (c is FrameworkElement fe && fe.Name == name) return fe;
                var r = FindDescendant(c, name);
                if (r != null) return r;
            }
            return null;
        }

        internal void RegisterName(string name, object element)
        {
            (nameScope ?? (nameScope = new Dictionary<string, object>()))[name] = element;
        }

        internal void AddBinding(DependencyProperty dp, PropertyInfo prop, Binding binding)
        {
            bindings.Add((dp, prop, binding));
            RefreshBindings();
        }

        /// <summary>Re-reads the bound values from the DataContext, here and below.</summary>
        internal void RefreshBindings()
        {
            var context = DataContext;
            if (bindings.Count > 0)
            {
                if (!ReferenceEquals(watched, context))
                {
                    if (watched != null) watched.PropertyChanged -= Source_PropertyChanged;
                    watched = context as INotifyPropertyChanged;
                    if (watched != null) watched.PropertyChanged += Source_PropertyChanged;
                }
                foreach (var b in bindings) Apply(b.dp, b.prop, b.binding, context);
            }
            foreach (var c in VisualChildren) (c as FrameworkElement)?.RefreshBindings();
        }

        void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var b in bindings)
                if (string.IsNullOrEmpty(e.PropertyName) || b.binding.Path?.Path == e.PropertyName)
                    Apply(b.dp, b.prop, b.binding, DataContext);
        }

        void Apply(DependencyProperty dp, PropertyInfo prop, Binding binding, object context)
        {
            object source = binding.Source ?? context;
            if (binding.ElementName != null) source = FindName(binding.ElementName);
            object value = Binding.Evaluate(source, binding.Path?.Path);
            if (binding.Converter != null)
                value = binding.Converter.Convert(value, prop?.PropertyType ?? dp?.PropertyType, binding.ConverterParameter, null);
            var type = prop?.PropertyType ?? dp.PropertyType;
            value = Xaml.XamlLoader.ConvertValue(value, type);
            if (prop != null) prop.SetValue(this, value);
            else SetValue(dp, value);
        }

        internal virtual void OnAttached()
        {
            RefreshBindings();
        }

        /// <summary>Raises Loaded once, here and below, as the phone does when the element enters the visual tree.</summary>
        public void RaiseLoaded()
        {
            if (!loaded)
            {
                loaded = true;
                Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
            foreach (var c in VisualChildren.ToList()) (c as FrameworkElement)?.RaiseLoaded();
        }

        internal void RaiseUnloaded()
        {
            loaded = false;
        }
    }

    public class VisualStateChangedEventArgs : EventArgs { }

    public class DataTemplate : DependencyObject
    {
        internal Func<DependencyObject> Factory;
        public DependencyObject LoadContent() { return Factory?.Invoke(); }
    }

    public class Setter
    {
        public object Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public class Style
    {
        public Type TargetType { get; set; }
        public List<Setter> Setters { get; } = new List<Setter>();
    }

    public class ResourceDictionary : IEnumerable
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>();
        Uri source;

        public List<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

        /// <summary>Loads the dictionary from the app's embedded XAML.</summary>
        public Uri Source
        {
            get { return source; }
            set { source = value; Xaml.XamlLoader.LoadDictionary(this, value); }
        }

        public object this[object key]
        {
            get
            {
                if (items.TryGetValue(key, out var v)) return v;
                foreach (var d in MergedDictionaries)
                {
                    // Merged dictionaries are searched first to last here; Silverlight checks the
                    // last-added one first, so a key defined in two of them can resolve
                    // differently.
                    var m = d[key];
                    if (m != null) return m;
                }
                return null;
            }
            set { items[key] = value; }
        }

        public void Add(object key, object value) { items.Add(key, value); }

        public IEnumerator GetEnumerator()
        {
            foreach (var kv in items) yield return new DictionaryEntry(kv.Key, kv.Value);
        }
    }

    public class Application
    {
        static Application current;
        readonly ResourceDictionary resources = new ResourceDictionary();
        UIElement rootVisual;

        public Application() { current = this; }

        public static Application Current { get { return current; } }

        /// <summary>
        /// The setter ignores its value, so assigning a new dictionary changes nothing;
        /// Silverlight's Application.Resources setter replaces the dictionary.
        /// </summary>
        public ResourceDictionary Resources { get { return resources; } set { } }

        public UIElement RootVisual { get { return rootVisual; } set { rootVisual = value; } }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();

        /// <summary>Raises UnhandledException for an exception that escaped dispatched work; true when the app handled it.</summary>
        public bool RaiseUnhandledException(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(e, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.XamlLoader.LoadComponent(component, resourceLocator);
        }

        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var stream = Xaml.XamlLoader.OpenResource(uriResource);
            return stream == null ? null : new StreamResourceInfo(stream);
        }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class Deployment
    {
        static readonly Deployment current = new Deployment();
        public static Deployment Current { get { return current; } }
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        /// <summary>Prints the text and returns the person's next answer (OK unless the host was told otherwise).</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var answer = WindowsPhone.Phone.Ask(caption, messageBoxText);
            return button == MessageBoxButton.OK ? MessageBoxResult.OK : answer;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream) { Stream = stream; }
        public Stream Stream { get; }
    }
}

namespace System.Windows.Data
{
    public enum BindingMode { OneWay, OneTime, TwoWay }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }

    public class Binding
    {
        public PropertyPath Path { get; set; }
        /// <summary>
        /// Mode is never read: every binding here only updates the target, so TwoWay never writes
        /// back to the source as it does in Silverlight.
        /// </summary>
        public BindingMode Mode { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        /// <summary>Follows a dotted path of properties (and string indexers) from the source.</summary>
        internal static object Evaluate(object source, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".") return source;
            foreach (var part in path.Split('.'))
            {
                if (source == null) return null;
                // Only public properties and fields are followed; a part such as Items[0] finds no
                // member and gives null, whereas Silverlight bindings support indexers and do not
                // bind to fields.
                var p = source.GetType().GetProperty(part);
                if (p != null) { source = p.GetValue(source); continue; }
                var f = source.GetType().GetField(part);
                if (f != null) { source = f.GetValue(source); continue; }
                return null;
            }
            return source;
        }
    }
}
