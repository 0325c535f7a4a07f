// Stand-in of the Silverlight/Windows Phone 7 platform: the panel base class and its children collection.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>Children of a panel: adding sets the child's visual parent, removing clears it.</summary>
    public sealed class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement owner;

        internal UIElementCollection(UIElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (item.VisualParent != null && item.VisualParent != owner) throw new InvalidOperationException("Element is already the child of another element.");
            base.InsertItem(index, item);
            item.VisualParent = owner;
        }

        protected override void SetItem(int index, UIElement item)
        {
            this[index].VisualParent = null;
            base.SetItem(index, item);
            item.VisualParent = owner;
        }

        protected override void RemoveItem(int index)
        {
            UIElement e = this[index];
            base.RemoveItem(index);
            e.VisualParent = null;
        }

        protected override void ClearItems()
        {
            List<UIElement> old = new List<UIElement>(this);
            base.ClearItems();
            foreach (UIElement e in old) e.VisualParent = null;
        }
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);

        protected Panel() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }
}
