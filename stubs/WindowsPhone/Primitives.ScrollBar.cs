// Stand-in for Silverlight's System.Windows.Controls.Primitives.ScrollBar: a range (Value up to Maximum) that a
// scrolling list moves; nothing is drawn.
using System.Windows.Controls;

namespace System.Windows.Controls.Primitives
{
    public class ScrollBar : RangeBase { }
}
