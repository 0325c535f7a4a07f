// Stand-in of the Silverlight/Windows Phone 7 platform: the selecting items control base.
using System.Collections;
using System.Collections.Specialized;

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        object selectedItem;

        public event SelectionChangedEventHandler SelectionChanged;

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (value != null && !Items.Contains(value)) value = null;
                if (Equals(value, selectedItem)) return;
                object old = selectedItem;
                selectedItem = value;
                OnSelectionChanged(new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, value == null ? new object[0] : new[] { value }));
            }
        }

        public int SelectedIndex
        {
            get { return selectedItem == null ? -1 : Items.IndexOf(selectedItem); }
            set { SelectedItem = value >= 0 && value < Items.Count ? Items[value] : null; }
        }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null) SelectionChanged(this, e);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (selectedItem != null && !Items.Contains(selectedItem)) SelectedItem = null;
        }
    }
}

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }
}
