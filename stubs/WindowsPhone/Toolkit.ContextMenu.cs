// Stand-in for the Silverlight Toolkit's context menu: ContextMenuService.ContextMenu attaches a ContextMenu to an
// element; a person's hold on the element opens it in a popup (with the element's DataContext), and tapping one of its
// MenuItems closes it and raises the item's Click.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), null);

        public static ContextMenu GetContextMenu(DependencyObject element) { return (ContextMenu)element.GetValue(ContextMenuProperty); }

        /// <summary>
        /// Only this setter hooks Hold; the Toolkit reacts to the property itself, so SetValue
        /// alone also works there.
        /// </summary>
        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
            value.Owner = element;
            (element as UIElement).Hold += (s, e) => value.IsOpen = true;
        }
    }

    public class ContextMenu : ItemsControl
    {
        readonly Popup popup = new Popup();
        public DependencyObject Owner { get; internal set; }
        public event RoutedEventHandler Opened;
        public event RoutedEventHandler Closed;

        public ContextMenu() { popup.Child = this; }

        public bool IsOpen
        {
            get { return popup.IsOpen; }
            set
            {
                if (value == popup.IsOpen) return;
                if (value) DataContext = (Owner as FrameworkElement)?.DataContext;
                popup.IsOpen = value;
                (value ? Opened : Closed)?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    public class MenuItem : ButtonBase
    {
        public object Header { get { return Content; } set { Content = value; } }

        protected override void OnClick()
        {
            if (Parent is ContextMenu menu) menu.IsOpen = false;
            base.OnClick();
        }
    }
}
