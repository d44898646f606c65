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
        internal GestureListener(UIElement element)
        {
            element.Tap += (s, e) => Tap?.Invoke(element, new GestureEventArgs { OriginalSource = e.OriginalSource });
        }

        /// <summary>Raised with the element as sender, as the toolkit does.</summary>
        public event EventHandler<GestureEventArgs> Tap;
    }

    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}
