// Stand-in for scrolling a list: the ScrollBar of a list's template (Value, Maximum), and a person's flick of a
// LazyListBox to its end (ScrollingStateChanged when it starts moving, and again when it stops there).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls.Primitives
{
    public class ScrollBar : RangeBase
    {
        public Orientation Orientation { get; set; }
    }
}

namespace LazyListBox
{
    public partial class LazyListBox
    {
        readonly ScrollBar scrollBar = new ScrollBar { Maximum = 0 };

        public LazyListBox() { SetVisualParent(scrollBar); }

        internal override IEnumerable<UIElement> VisualChildren { get { return base.VisualChildren.Concat(new[] { scrollBar }); } }

        /// <summary>A person flicks the list to its end: it scrolls, and stops with its scroll bar at the maximum.</summary>
        public void ScrollToEnd()
        {
            scrollBar.Maximum = RealizedContainers.Count * 100;
            SetScrolling(true);
            scrollBar.Value = scrollBar.Maximum;
            SetScrolling(false);
        }

        void SetScrolling(bool now)
        {
            bool was = IsScrolling;
            IsScrolling = now;
            ScrollingStateChanged?.Invoke(this, new ScrollingStateChangedEventArgs(was, now));
        }
    }
}
