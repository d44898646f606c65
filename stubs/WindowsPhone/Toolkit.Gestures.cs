// Stand-in for the Silverlight Toolkit's gesture service (Microsoft.Phone.Controls.Toolkit): GestureService hands out
// the GestureListener of an element, whose Tap is raised with the toolkit's own GestureEventArgs when a person taps it.
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public class GestureEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class GestureListener
    {
        public event EventHandler<GestureEventArgs> Tap;

        internal void RaiseTap(object element, System.Windows.Input.GestureEventArgs e)
        {
            Tap?.Invoke(element, new GestureEventArgs { OriginalSource = e.OriginalSource });
        }
    }

    public static class GestureService
    {
        static readonly ConditionalWeakTable<DependencyObject, GestureListener> listeners = new ConditionalWeakTable<DependencyObject, GestureListener>();

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            return listeners.GetValue(obj, o =>
            {
                var listener = new GestureListener();
                if (o is UIElement e) e.Tap += (s, args) => listener.RaiseTap(e, args);
                return listener;
            });
        }
    }
}
