// Stand-ins for the phone libraries that no registry serves: the Silverlight Toolkit's controls, Coding4Fun's prompts,
// LazyListBox and the Baidu ad control. Plain: they hold their properties and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Phone.Controls
{
    public class WrapPanel : Panel
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
    }
}

namespace Coding4Fun.Phone.Controls
{
    public enum PopUpResult { Ok, Cancelled, UserDismissed, NoResponse }

    /// <summary>A prompt shows itself through the phone's output; Show and Hide as in Coding4Fun.</summary>
    public abstract class PopUp<T, TPopUpResult> : ContentControl
    {
        public virtual void Show() { }
        public virtual void Hide() { }
    }

    public class ToastPrompt : PopUp<string, PopUpResult>
    {
        public string Message { get; set; }
        public bool IsTimerEnabled { get; set; } = true;

        public override void Show()
        {
            WindowsPhone.Phone.Show("Toast: " + Message);
        }
    }

    public class MessagePrompt : PopUp<string, PopUpResult>
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public List<Button> ActionPopUpButtons { get; } = new List<Button>();

        /// <summary>Prints the prompt, then presses the button of the person's next answer (OK unless told otherwise).</summary>
        public override void Show()
        {
            var answer = WindowsPhone.Phone.Ask(Title, Message);
            Dispatcher.BeginInvoke(() =>
            {
                int index = answer == MessageBoxResult.OK ? 0 : 1;
                if (index < ActionPopUpButtons.Count) ActionPopUpButtons[index].RaiseTap();
            });
        }
    }
}

namespace LazyListBox
{
    /// <summary>A list box that realises its items lazily while scrolling. A person's flick to the end (ScrollToEnd)
    /// starts scrolling, moves its scroll viewer and scroll bar to the end (one unit an item) and stops, raising
    /// ScrollingStateChanged each time.</summary>
    public class LazyListBox : ListBox
    {
        readonly System.Windows.Controls.Primitives.ScrollBar verticalBar = new System.Windows.Controls.Primitives.ScrollBar();
        readonly ScrollViewer viewer = new ScrollViewer();
        public bool IsScrolling { get; private set; }
        public event EventHandler<ScrollingStateChangedEventArgs> ScrollingStateChanged;

        internal override IEnumerable<UIElement> VisualChildren { get { foreach (var c in base.VisualChildren) yield return c; yield return viewer; yield return verticalBar; } }

        public void ScrollToEnd()
        {
            verticalBar.Maximum = viewer.ExtentHeight = Math.Max(1, RealizedContainers.Count);
            SetScrolling(true);
            verticalBar.Value = verticalBar.Maximum;
            viewer.ScrollToVerticalOffset(viewer.ExtentHeight);
            SetScrolling(false);
        }

        void SetScrolling(bool scrolling)
        {
            IsScrolling = scrolling;
            ScrollingStateChanged?.Invoke(this, new ScrollingStateChangedEventArgs());
        }
    }

    public class ScrollingStateChangedEventArgs : EventArgs { }
}

namespace BaiduAd
{
    /// <summary>An ad control: shows no ad (the app imports its namespace and places none).</summary>
    public class AdView : Control { }
}

namespace Microsoft.Phone.Controls
{
    /// <summary>The toolkit's text box with a hint and an action icon; a person's tap on it taps the action icon.</summary>
    public class PhoneTextBox : TextBox
    {
        public ImageSource ActionIcon { get; set; }
        public event EventHandler ActionIconTapped;

        protected override void OnTapped()
        {
            ActionIconTapped?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Phone.Controls
{
    /// <summary>The toolkit's on/off switch: a header, content, and IsChecked with Checked/Unchecked as a toggle button has.</summary>
    public class ToggleSwitch : System.Windows.Controls.Primitives.ToggleButton
    {
        public object Header { get; set; }
    }
}
