// Stands in for Silverlight's System.Windows.Controls.Primitives.ScrollBar, which the search and list pages look for
// under a list to tell whether it has scrolled to its end. The stand-in lists never scroll, so none holds one.
namespace System.Windows.Controls.Primitives
{
    public class ScrollBar : RangeBase { }
}
