/*
 * Contract for notifying that a user control's animation has ended.
 */
using System.Windows.Controls;


namespace syvinor.Controls
{
    public interface IAnimateEnd
    {
        void AnimateEnd(UserControl control);
    }
}
