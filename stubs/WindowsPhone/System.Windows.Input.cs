// Stand-in for Silverlight's and the toolkit's input events: gestures, mouse, text input, manipulation and input scopes.
using System;
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
        /// <summary>
        /// Always gives (0,0) and ignores relativeTo in this stub, unlike Silverlight, where it
        /// gives the tap's position relative to that element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return new Point(); }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        public Point Position { get; set; }
        public Point GetPosition(UIElement relativeTo) { return Position; }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class TextCompositionEventArgs : RoutedEventArgs { }
    public delegate void TextCompositionEventHandler(object sender, TextCompositionEventArgs e);

    public class ManipulationDelta { public Point Translation { get; set; } }
    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public ManipulationDelta TotalManipulation { get; set; } = new ManipulationDelta();
    }

    public enum InputScopeNameValue { Default, Url, EmailSmtpAddress, Number, TelephoneNumber, Text, Chat, Search, NameOrPhoneNumber, Digits }

    public class InputScopeName
    {
        public InputScopeName(InputScopeNameValue value) { NameValue = value; }
        public InputScopeNameValue NameValue { get; set; }
    }

    [ContentProperty("Names")]
    public class InputScope
    {
        public List<InputScopeName> Names { get; } = new List<InputScopeName>();
    }
}
