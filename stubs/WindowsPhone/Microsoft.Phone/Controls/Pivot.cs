// Stand-in of the Windows Phone 7 platform: Pivot, Panorama and the WebBrowser control.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;

namespace Microsoft.Phone.Controls
{
    /// <summary>Selection over an items control's items; the first item counts as selected by default.</summary>
    internal sealed class ItemSelection
    {
        /// <summary>
        /// Pivot, Panorama and ListPicker keep their selection in ItemSelection, whose Index falls
        /// back to the first item while none is set. With three items and no selection, Index is 0,
        /// so Select(0) finds the same first item before and after and returns null, and no
        /// SelectionChanged is raised. Panorama's SelectedIndex and SelectedItem are read-only;
        /// only DefaultItem moves its selection.
        /// </summary>
        readonly ItemsControl owner;
        int index = -1;

        internal ItemSelection(ItemsControl owner) { this.owner = owner; }

        internal IList<object> Items { get { return owner.Items; } }

        internal int Index
        {
            get { int n = Items.Count; return index >= 0 && index < n ? index : (n > 0 ? 0 : -1); }
        }

        internal object Item
        {
            get { IList<object> items = Items; int i = Index; return i >= 0 ? items[i] : null; }
        }

        /// <summary>Selects; returns the change (removed, added) or null when nothing changed.</summary>
        internal SelectionChangedEventArgs Select(int newIndex)
        {
            IList<object> items = Items;
            if (newIndex < -1 || newIndex >= items.Count) throw new ArgumentOutOfRangeException("newIndex");
            object old = Item;
            index = newIndex;
            object now = Item;
            if (Equals(old, now)) return null;
            return new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, now == null ? new object[0] : new[] { now });
        }
    }

    public class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs(PivotItem item) { Item = item; }
        public PivotItem Item { get; private set; }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Pivot : ItemsControl
    {
        readonly ItemSelection selection;

        public Pivot() { selection = new ItemSelection(this); }

        public object Title { get; set; }
        public DataTemplate HeaderTemplate { get; set; }
        public int SelectedIndex { get { return selection.Index; } set { Select(value); } }
        public object SelectedItem { get { return selection.Item; } set { Select(selection.Items.IndexOf(value)); } }

        /// <summary>A data item gets a PivotItem: its content from ItemTemplate, its header from HeaderTemplate.</summary>
        protected override DependencyObject GetContainerForItemOverride() { return new PivotItem(); }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            PivotItem pi = element as PivotItem;
            if (pi == null || pi == item) return;
            FrameworkElement header = HeaderTemplate != null ? HeaderTemplate.LoadContent() as FrameworkElement : null;
            if (header != null) header.DataContext = item;
            pi.Header = (object)header ?? item;
        }

        public event EventHandler<PivotItemEventArgs> LoadingPivotItem;
        public event SelectionChangedEventHandler SelectionChanged;

        void Select(int index)
        {
            SelectionChangedEventArgs e = selection.Select(index);
            if (e == null) return;
            PivotItem item = ContainerFromItem(selection.Item) as PivotItem;
            if (item != null && LoadingPivotItem != null) LoadingPivotItem(this, new PivotItemEventArgs(item));
            if (SelectionChanged != null) SelectionChanged(this, e);
        }
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Panorama : ItemsControl
    {
        readonly ItemSelection selection;

        public Panorama() { selection = new ItemSelection(this); }

        public object Title { get; set; }
        public int SelectedIndex { get { return selection.Index; } }
        public object SelectedItem { get { return selection.Item; } }

        /// <summary>The item shown first; setting it selects it.</summary>
        public object DefaultItem
        {
            get { return SelectedItem; }
            set
            {
                SelectionChangedEventArgs e = selection.Select(selection.Items.IndexOf(value));
                if (e != null && SelectionChanged != null) SelectionChanged(this, e);
            }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    /// <summary>Loads nothing: shows the address through the launcher log and reports the navigation as done.</summary>
    public class WebBrowser : Control
    {
        public Uri Source { get; set; }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public void Navigate(Uri uri)
        {
            Source = uri;
            TaskLog.Show("[web page] " + uri);
            // Navigated is raised later through the dispatcher with no content. NavigationFailed
            // is never raised here, whereas the phone's browser raises it when a page cannot load.
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() => { if (Navigated != null) Navigated(this, new NavigationEventArgs(null, uri, NavigationMode.New)); }));
        }
    }
}
