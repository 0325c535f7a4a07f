// Stand-in of the Silverlight/Windows Phone 7 platform: input events, keys and input scopes.
using System.Collections.Generic;

namespace System.Windows.Input
{
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public enum Key
    {
        None = 0, Back = 1, Tab = 2, Enter = 3, Space = 9, Unknown = 255
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs() { }
        public KeyEventArgs(Key key, int platformKeyCode) { Key = key; PlatformKeyCode = platformKeyCode; }

        public bool Handled { get; set; }
        public Key Key { get; private set; }
        public int PlatformKeyCode { get; private set; }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        internal Point Position;

        public Point GetPosition(UIElement relativeTo) { return Position; }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
    }

    public class GestureEventArgs : RoutedEventArgs
    {
        internal Point Position;

        public bool Handled { get; set; }

        public Point GetPosition(UIElement relativeTo) { return Position; }
    }

    public sealed class InputScope : DependencyObject
    {
        public List<InputScopeName> Names { get; private set; } = new List<InputScopeName>();
    }

    public sealed class InputScopeName : DependencyObject
    {
        public InputScopeName() { }
        public InputScopeName(InputScopeNameValue nameValue) { NameValue = nameValue; }

        public InputScopeNameValue NameValue { get; set; }
    }

    public enum InputScopeNameValue
    {
        Default = 0, Url = 1, PersonalGivenName = 9, PersonalSurname = 11, Digits = 28, Number = 29, Password = 31,
        TelephoneNumber = 32, Text = 49, Chat = 50, Search = 51, NameOrPhoneNumber = 52, EmailNameOrAddress = 53
    }
}
