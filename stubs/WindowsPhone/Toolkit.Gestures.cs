// Stand-in for the Silverlight Toolkit's gesture service (GestureService.GestureListener): the listener holds the
// handlers the XAML or the code wires; a person's tap on the element, or a drag or pinch (the host's drag and pinch
// commands), raises its events in order.
using System;
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public class GestureEventArgs : EventArgs { }

    public class DragStartedGestureEventArgs : GestureEventArgs { }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; set; }
        public double VerticalChange { get; set; }
    }

    public class DragCompletedGestureEventArgs : DragDeltaGestureEventArgs { }
    public class PinchStartedGestureEventArgs : GestureEventArgs { }

    public class PinchGestureEventArgs : GestureEventArgs
    {
        public double DistanceRatio { get; set; }
    }

    public class FlickGestureEventArgs : GestureEventArgs { }

    public class GestureListener : DependencyObject
    {
        UIElement element;
        EventHandler<GestureEventArgs> tap;

        /// <summary>Raised with the element as sender, as the toolkit does. The handler's name is kept, as for a handler
        /// wired in XAML, so that the host can tap the element by it.</summary>
        public event EventHandler<GestureEventArgs> Tap
        {
            add { tap += value; if (element != null) System.Windows.Xaml.XamlLoader.HandlerNames.GetOrCreateValue(element).Add(value.Method.Name); }
            remove { tap -= value; }
        }

        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event EventHandler<DragStartedGestureEventArgs> DragStarted;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<PinchGestureEventArgs> PinchCompleted;
        public event EventHandler<FlickGestureEventArgs> Flick;

        internal void Attach(UIElement on)
        {
            element = on;
            if (on != null) on.Tap += (s, e) => tap?.Invoke(on, new GestureEventArgs());
        }

        /// <summary>A finger moves over the element by (dx, dy) and lifts.</summary>
        public void RaiseDrag(UIElement element, double dx, double dy)
        {
            DragStarted?.Invoke(element, new DragStartedGestureEventArgs());
            DragDelta?.Invoke(element, new DragDeltaGestureEventArgs { HorizontalChange = dx, VerticalChange = dy });
            DragCompleted?.Invoke(element, new DragCompletedGestureEventArgs { HorizontalChange = dx, VerticalChange = dy });
        }

        /// <summary>Two fingers move apart (ratio above 1) or together, and lift.</summary>
        public void RaisePinch(UIElement element, double ratio)
        {
            PinchStarted?.Invoke(element, new PinchStartedGestureEventArgs());
            PinchDelta?.Invoke(element, new PinchGestureEventArgs { DistanceRatio = ratio });
            PinchCompleted?.Invoke(element, new PinchGestureEventArgs { DistanceRatio = ratio });
        }
    }

    public static class GestureService
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, GestureListener> listeners =
            new System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, GestureListener>();

        /// <summary>The element's listener, made on first use.</summary>
        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            return listeners.GetValue(obj, o => { var l = new GestureListener(); l.Attach(o as UIElement); return l; });
        }

        public static void SetGestureListener(DependencyObject obj, GestureListener listener)
        {
            listener.Attach(obj as UIElement);
            listeners.AddOrUpdate(obj, listener);
        }

        /// <summary>The listener set on the element or the nearest element holding it that has one, or null (for the host).</summary>
        public static GestureListener FindListener(UIElement element, out UIElement holder)
        {
            for (holder = element; holder != null; holder = System.Windows.Media.VisualTreeHelper.GetParent(holder) as UIElement)
                if (listeners.TryGetValue(holder, out var l)) return l;
            return null;
        }
    }
}
