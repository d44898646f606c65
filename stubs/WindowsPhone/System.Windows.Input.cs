// Stand-in for Silverlight's and the toolkit's input events: gestures, mouse, keys, text input, manipulation and input scopes.
using System;
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        public Point GetPosition(UIElement relativeTo) { return new Point(); }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        public Point Position { get; set; }
        public Point GetPosition(UIElement relativeTo) { return Position; }
        public StylusPointCollection GetStylusPoints(UIElement relativeTo) { return new StylusPointCollection(); }
    }

    public class StylusPointCollection : List<Point> { }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
        public int ClickCount { get; set; } = 1;
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public enum Key { None, Enter, Back, Space, Unknown }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; set; }
        public int PlatformKeyCode { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class TextCompositionEventArgs : RoutedEventArgs
    {
        public string Text { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void TextCompositionEventHandler(object sender, TextCompositionEventArgs e);

    public class ManipulationStartedEventArgs : RoutedEventArgs { public bool Handled { get; set; } public Point ManipulationOrigin { get; set; } }
    public class ManipulationDelta { public Point Translation { get; set; } public Point Scale { get; set; } }
    public class ManipulationVelocities { public Point LinearVelocity { get; set; } }
    public class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        public ManipulationDelta CumulativeManipulation { get; set; } = new ManipulationDelta();
        public ManipulationDelta DeltaManipulation { get; set; } = new ManipulationDelta();
    }
    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        public ManipulationDelta TotalManipulation { get; set; } = new ManipulationDelta();
        public ManipulationVelocities FinalVelocities { get; set; } = new ManipulationVelocities();
        public bool IsInertial { get; set; }
    }

    public enum InputScopeNameValue { Default, Url, EmailSmtpAddress, Number, TelephoneNumber, Text, Chat, Search, NameOrPhoneNumber, Digits }

    public class InputScopeName
    {
        public InputScopeName() { }
        public InputScopeName(InputScopeNameValue value) { NameValue = value; }
        public InputScopeNameValue NameValue { get; set; }
    }

    [ContentProperty("Names")]
    public class InputScope
    {
        public List<InputScopeName> Names { get; } = new List<InputScopeName>();
    }

    public static class Touch
    {
        public static event TouchFrameEventHandler FrameReported;
    }
    public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);
    public class TouchFrameEventArgs : EventArgs { }
}
