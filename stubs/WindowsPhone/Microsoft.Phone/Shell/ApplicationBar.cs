// Stand-in of the Windows Phone 7 platform: the application bar.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace Microsoft.Phone.Shell
{
    /// <summary>
    /// Nothing is drawn, and StateChanged is never raised, unlike the phone, whose bar raises it
    /// when its menu opens or closes.
    /// </summary>
    public enum ApplicationBarMode { Default, Minimized }

    public class ApplicationBarStateChangedEventArgs : EventArgs
    {
        public ApplicationBarStateChangedEventArgs(bool isMenuVisible) { IsMenuVisible = isMenuVisible; }
        public bool IsMenuVisible { get; private set; }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        Color BackgroundColor { get; set; }
        Color ForegroundColor { get; set; }
        ApplicationBarMode Mode { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
        event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }

    public class ApplicationBar : IApplicationBar
    {
        readonly List<object> buttons = new List<object>();
        readonly List<object> menuItems = new List<object>();

        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
        public ApplicationBarMode Mode { get; set; }
        public IList Buttons { get { return buttons; } }
        public IList MenuItems { get { return menuItems; } }
        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;

        /// <summary>For the host: a tap on the item.</summary>
        public void RaiseClick() { if (IsEnabled && Click != null) Click(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }
}
