// Stand-in for Silverlight's ScrollBar and RangeBase's Value/Maximum dependency properties, which the pages read to
// load more at the end of a list (System.Windows.Controls.Primitives). The stand-in's lists hold no scroll bars.
namespace System.Windows.Controls.Primitives
{
    public partial class RangeBase
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(100.0));
    }

    public class ScrollBar : RangeBase { }
}
