// Stand-in for the Silverlight Toolkit's gesture service (Microsoft.Phone.Controls.GestureService, GestureListener,
// GestureEventArgs): an element's listener raises Tap when a person taps the element. Only Tap is called by the app.
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public static class GestureService
    {
        static readonly ConditionalWeakTable<DependencyObject, GestureListener> listeners = new ConditionalWeakTable<DependencyObject, GestureListener>();

        /// <summary>The element's listener, made on first use.</summary>
        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            return listeners.GetValue(obj, o => new GestureListener((UIElement)o));
        }
    }

    public class GestureListener
    {
        readonly UIElement element;
        EventHandler<GestureEventArgs> tap;

        internal GestureListener(UIElement element)
        {
            this.element = element;
            element.Tap += (s, e) => tap?.Invoke(element, new GestureEventArgs { OriginalSource = e.OriginalSource });
        }

        /// <summary>Raised with the element as sender, as the toolkit does. The handler's name is kept, as for a handler
        /// wired in XAML, so that the host can tap the element by it.</summary>
        public event EventHandler<GestureEventArgs> Tap
        {
            add { tap += value; System.Windows.Xaml.XamlLoader.HandlerNames.GetOrCreateValue(element).Add(value.Method.Name); }
            remove { tap -= value; }
        }
    }

    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}
