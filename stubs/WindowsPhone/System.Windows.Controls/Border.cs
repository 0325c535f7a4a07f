// Stand-in of the Silverlight/Windows Phone 7 platform: border element (holds one child, nothing is drawn).
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    [ContentProperty("Child")]
    public sealed class Border : FrameworkElement
    {
        UIElement child;

        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Thickness Padding { get; set; }

        public UIElement Child
        {
            get { return child; }
            set
            {
                if (child != null && child.VisualParent == this) child.VisualParent = null;
                child = value;
                // A child that already has another parent is taken over here; Silverlight throws
                // for an element that is already another element's child.
                if (value != null) value.VisualParent = this;
            }
        }

        internal override IEnumerable<UIElement> VisualChildren { get { if (child != null) yield return child; } }
    }
}
