// Stand-in for Silverlight's System.Windows.Controls: panels, content controls, text, images and lists, without rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement owner;
        internal UIElementCollection(UIElement owner) { this.owner = owner; }
        /// <summary>
        /// Silverlight throws when the element already has a parent; this stub just re-parents it,
        /// and the element stays listed in its old collection too.
        /// </summary>
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); owner.SetVisualParent(item); }
        protected override void SetItem(int index, UIElement item) { base.SetItem(index, item); owner.SetVisualParent(item); }
        protected override void RemoveItem(int index) { this[index].visualParent = null; base.RemoveItem(index); }
        protected override void ClearItems() { foreach (var e in this) e.visualParent = null; base.ClearItems(); }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }

    public class RowDefinition { public GridLength Height { get; set; } public double MinHeight { get; set; } }
    public class ColumnDefinition { public GridLength Width { get; set; } }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public static void SetRow(UIElement e, int v) { e.SetValue(RowProperty, v); }
        public static int GetRow(UIElement e) { return (int)e.GetValue(RowProperty); }
        public static void SetColumn(UIElement e, int v) { e.SetValue(ColumnProperty, v); }
        public static int GetColumn(UIElement e) { return (int)e.GetValue(ColumnProperty); }
        public static void SetRowSpan(UIElement e, int v) { e.SetValue(RowSpanProperty, v); }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Canvas : Panel { }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        UIElement child;
        public UIElement Child { get { return child; } set { if (child != null) child.visualParent = null; child = value; SetVisualParent(value); } }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
        internal override IEnumerable<UIElement> VisualChildren { get { if (child != null) yield return child; } }
    }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public Brush Background { get; set; }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
        public double FontSize { get; set; } = 20;
        public FontFamily FontFamily { get; set; }
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }

        internal static Control focused;

        /// <summary>The element that has the keyboard focus.</summary>
        public static Control Focused { get { return focused; } }

        /// <summary>Moves the focus here: the old element loses it, this one gets it.</summary>
        public bool Focus()
        {
            if (focused == this) return true;
            var old = focused;
            focused = this;
            old?.RaiseLostFocus();
            RaiseGotFocus();
            // Always true here, even for a disabled control or one outside the tree, where
            // Silverlight's Focus returns false and leaves the focus where it was.
            return true;
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), null);
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp == ContentProperty)
            {
                if (oldValue is UIElement o) o.visualParent = null;
                SetVisualParent(newValue as UIElement);
                OnContentChanged(oldValue, newValue);
            }
            base.OnValueChanged(dp, oldValue, newValue);
        }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }

        internal override IEnumerable<UIElement> VisualChildren { get { if (Content is UIElement e) yield return e; } }
    }

    [ContentProperty("Content")]
    public class ContentPresenter : FrameworkElement
    {
        object content;
        public object Content { get { return content; } set { if (content is UIElement o) o.visualParent = null; content = value; SetVisualParent(value as UIElement); } }
        internal override IEnumerable<UIElement> VisualChildren { get { if (content is UIElement e) yield return e; } }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        UIElement content;
        public UIElement Content { get { return content; } set { if (content != null) content.visualParent = null; content = value; SetVisualParent(value); } }
        internal override IEnumerable<UIElement> VisualChildren { get { if (content != null) yield return content; } }
    }

    public class ScrollViewer : ContentControl
    {
        public double VerticalOffset { get; private set; }
        /// <summary>
        /// Fixed at zero here; in Silverlight it is the extent height minus the viewport height, so
        /// scrolling code that reads it sees nothing to scroll.
        /// </summary>
        public double ScrollableHeight { get { return 0; } }
        /// <summary>
        /// A fixed 800 rather than the measured content height; only code inside this assembly can
        /// change it.
        /// </summary>
        public double ExtentHeight { get; internal set; } = 800;
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        /// <summary>
        /// The offset is stored as given, with no clamping to 0..ScrollableHeight and no layout
        /// pass, unlike Silverlight's ScrollViewer.
        /// </summary>
        public void ScrollToVerticalOffset(double offset) { VerticalOffset = offset; }
    }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; } = 20;
        public FontFamily FontFamily { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public Thickness Padding { get; set; }
    }

    public enum TextTrimming { None, WordEllipsis }

    public class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(""));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public bool AcceptsReturn { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public InputScope InputScope { get; set; }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public event TextChangedEventHandler TextChanged;
        /// <summary>
        /// Never raised here, and setting SelectionStart or SelectionLength selects nothing;
        /// Silverlight raises it when the selection changes.
        /// </summary>
        public event RoutedEventHandler SelectionChanged;

        /// <summary>A finger on the box gives it the focus.</summary>
        protected override void OnTapped() { Focus(); }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp == TextProperty) TextChanged?.Invoke(this, new TextChangedEventArgs { OriginalSource = this });
            base.OnValueChanged(dp, oldValue, newValue);
        }
    }

    public class PasswordBox : Control
    {
        string password = "";
        public string Password { get { return password; } set { password = value ?? ""; } }
    }

    public class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);
        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
        /// <summary>
        /// Never raised in this stub; Silverlight raises it once the image source has been
        /// downloaded and decoded.
        /// </summary>
        public event EventHandler<RoutedEventArgs> ImageOpened;
    }

    public class Button : ButtonBase { }

    public class CheckBox : ToggleButton { }

    public class ProgressBar : RangeBase
    {
        public bool IsIndeterminate { get; set; }
    }

    public class ItemCollection : ObservableCollection<object> { }

    public class ItemContainerGenerator
    {
        readonly ItemsControl owner;
        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }
        public int IndexFromContainer(DependencyObject container) { return owner.containers.IndexOf(container as UIElement); }
    }

    public class ItemsPanelTemplate : DataTemplate { }

    /// <summary>Items or ItemsSource; each item realised in a container (ListBoxItem > Border > ContentControl > ContentPresenter > template root).</summary>
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        internal readonly List<UIElement> containers = new List<UIElement>();
        IEnumerable itemsSource;

        public ItemsControl()
        {
            Items = new ItemCollection();
            Items.CollectionChanged += (s, e) => { if (itemsSource == null) Realize(); };
            ItemContainerGenerator = new ItemContainerGenerator(this);
        }

        public ItemCollection Items { get; }
        public ItemContainerGenerator ItemContainerGenerator { get; }
        DataTemplate itemTemplate;
        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                foreach (var c in containers) c.visualParent = null;
                containers.Clear();
                itemOf.Clear();
                Realize();
            }
        }
        public ItemsPanelTemplate ItemsPanel { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource is INotifyCollectionChanged o) o.CollectionChanged -= Source_CollectionChanged;
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged n) n.CollectionChanged += Source_CollectionChanged;
                Realize();
            }
        }

        void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { Realize(); }

        internal IList<object> CurrentItems { get { return itemsSource != null ? itemsSource.Cast<object>().ToList() : Items.ToList(); } }
        internal int IndexOfItem(object item) { return CurrentItems.IndexOf(item); }
        internal object ItemAt(int i) { var l = CurrentItems; return i >= 0 && i < l.Count ? l[i] : null; }

        /// <summary>Rebuilds the containers, keeping those whose item is still there.</summary>
        internal void Realize()
        {
            var items = CurrentItems;
            var next = new List<UIElement>();
            foreach (var item in items)
            {
                var reuse = containers.FirstOrDefault(c => !next.Contains(c) && Same(c, item));
                next.Add(reuse ?? CreateContainer(item));
            }
            foreach (var c in containers) if (!next.Contains(c)) { c.visualParent = null; itemOf.Remove(c); }
            containers.Clear();
            containers.AddRange(next);
            foreach (var c in containers) SetVisualParent(c);
            OnItemsRealized();
        }

        readonly Dictionary<UIElement, object> itemOf = new Dictionary<UIElement, object>();

        bool Same(UIElement container, object item)
        {
            return itemOf.TryGetValue(container, out var i) && ReferenceEquals(i, item);
        }

        internal virtual void OnItemsRealized() { }

        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }

        protected virtual DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }

        UIElement CreateContainer(object item)
        {
            UIElement container;
            if (IsItemItsOwnContainerOverride(item)) container = (UIElement)item;
            else
            {
                var c = (ContentControl)GetContainerForItemOverride();
                if (item is UIElement ui) c.Content = ui;
                else
                {
                    c.DataContext = item;
                    var root = ItemTemplate?.LoadContent() as UIElement ?? new TextBlock { Text = Convert.ToString(item) };
                    c.Content = new Border { Child = new ContentControl { Content = new ContentPresenter { Content = root } } };
                }
                container = c;
            }
            itemOf[container] = item;
            return container;
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return containers; } }
        public IList<UIElement> RealizedContainers { get { return containers; } }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Only the added items are carried; Silverlight's arguments also carry RemovedItems, which
        /// handlers here cannot read.
        /// </summary>
        public SelectionChangedEventArgs(IList addedItems) { AddedItems = addedItems; }
        public IList AddedItems { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class Selector : ItemsControl
    {
        int selectedIndex = -1;
        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex) return;
                selectedIndex = value;
                var now = SelectedItem;
                OnSelectionChanged(new SelectionChangedEventArgs(now == null ? new object[0] : new[] { now }));
            }
        }

        public object SelectedItem
        {
            get { return ItemAt(selectedIndex); }
            set { SelectedIndex = IndexOfItem(value); }
        }

        /// <summary>The first item a pivot shows when it is built: selected without a SelectionChanged.</summary>
        internal void SelectInitially() { if (selectedIndex < 0 && CurrentItems.Count > 0) selectedIndex = 0; }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        internal override void OnItemsRealized()
        {
            if (selectedIndex >= CurrentItems.Count) selectedIndex = -1;
        }
    }

    public class ListBox : Selector
    {
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }
        /// <summary>
        /// Empty body: nothing scrolls here, whereas Silverlight's ListBox brings the item's
        /// container into view.
        /// </summary>
        public void ScrollIntoView(object item) { }
    }

    public class ListBoxItem : ContentControl { }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>A person taps the button: Click, as on the phone.</summary>
        protected override void OnTapped()
        {
            if (IsEnabled) OnClick();
        }

        protected virtual void OnClick() { Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false));
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp == IsCheckedProperty)
            {
                // A null value raises Unchecked here; Silverlight raises Indeterminate for null.
                if ((bool?)newValue == true) Checked?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                else Unchecked?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
            base.OnValueChanged(dp, oldValue, newValue);
        }

        protected override void OnClick()
        {
            // With no IsThreeState, a click only flips between true and false; null counts as
            // unchecked, so it becomes true.
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class RangeBase : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), null);
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(100.0));
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        /// <summary>
        /// Setting Maximum below Value leaves Value unchanged here; Silverlight coerces Value into
        /// Minimum..Maximum, and this stub has no Minimum at all.
        /// </summary>
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        /// <summary>
        /// Never raised in this stub; Silverlight raises it whenever Value changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
    }

    [ContentProperty("Child")]
    public class Popup : FrameworkElement
    {
        UIElement child;
        bool isOpen;
        public UIElement Child { get { return child; } set { if (child != null) child.visualParent = null; child = value; SetVisualParent(value); } }
        public event EventHandler Opened;
        public event EventHandler Closed;

        /// <summary>The popups open now, for the host to show.</summary>
        public static readonly List<Popup> OpenPopups = new List<Popup>();

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                if (isOpen == value) return;
                isOpen = value;
                if (value) { OpenPopups.Add(this); (child as FrameworkElement)?.RaiseLoaded(); Opened?.Invoke(this, EventArgs.Empty); }
                else { OpenPopups.Remove(this); Closed?.Invoke(this, EventArgs.Empty); }
            }
        }

        internal override IEnumerable<UIElement> VisualChildren { get { if (child != null) yield return child; } }
    }
}

namespace System.Windows
{
    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs { }
    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);
}
