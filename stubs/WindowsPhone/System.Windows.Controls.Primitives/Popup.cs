// Stand-in of the Silverlight/Windows Phone 7 platform: popup and scroll bar.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls.Primitives
{
    [ContentProperty("Child")]
    public sealed class Popup : FrameworkElement
    {
        // The popups open now, in the order they were opened (the device stand-in shows them).
        internal static readonly List<Popup> Open = new List<Popup>();

        UIElement child;
        bool isOpen;

        /// <summary>
        /// This stub only stores the value; the platform moves the popup down by this offset.
        /// </summary>
        public double VerticalOffset { get; set; }

        public event EventHandler Opened;
        public event EventHandler Closed;

        public UIElement Child
        {
            get { return child; }
            set
            {
                if (child != null && child.VisualParent == this) child.VisualParent = null;
                child = value;
                if (value != null) value.VisualParent = this;
            }
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                if (isOpen == value) return;
                isOpen = value;
                if (value) Open.Add(this); else Open.Remove(this);
                SetLiveRoot(value);
                EventHandler h = value ? Opened : Closed;
                if (h != null) h(this, EventArgs.Empty);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren { get { if (child != null) yield return child; } }
    }

    public sealed class ScrollBar : Control
    {
    }
}
