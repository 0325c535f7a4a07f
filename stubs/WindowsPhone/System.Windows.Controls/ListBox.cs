// Stand-in of the Silverlight/Windows Phone 7 platform: list box and its items (the template is a ScrollViewer around the items panel).
using System.Collections.Generic;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class ListBoxItem : ContentControl
    {
        public ListBoxItem()
        {
            MouseLeftButtonDown += (s, e) =>
            {
                ListBox owner = Owner;
                if (owner == null || !IsEnabled) return;
                e.Handled = true;
                owner.SelectedItem = owner.ItemFromContainer(this);
            };
        }

        ListBox Owner
        {
            get
            {
                for (UIElement e = VisualParent; e != null; e = e.VisualParent)
                {
                    ListBox l = e as ListBox;
                    if (l != null) return l;
                }
                return null;
            }
        }
    }

    public class ListBox : Selector
    {
        readonly ScrollViewer scrollViewer = new ScrollViewer();

        public ListBox() { scrollViewer.VisualParent = this; }

        public void ScrollIntoView(object item) { }

        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }

        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                Panel host = ItemsHost;
                if (scrollViewer.Content != host) scrollViewer.Content = host;
                yield return scrollViewer;
            }
        }
    }
}
