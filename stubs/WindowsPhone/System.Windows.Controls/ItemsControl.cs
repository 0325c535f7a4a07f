// Stand-in of the Silverlight/Windows Phone 7 platform: items controls (items, items source, templates, containers).
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Data;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    public sealed class ItemCollection : ObservableCollection<object>
    {
    }

    [ContentProperty("VisualTree")]
    public sealed class ItemsPanelTemplate : FrameworkTemplate
    {
    }

    /// <summary>Makes one container per item (the item itself when it is an element) and keeps them in the items panel.</summary>
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(null, (d, e) => ((ItemsControl)d).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), new PropertyMetadata(null, (d, e) => ((ItemsControl)d).Regenerate()));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(ItemsControl), new PropertyMetadata(null, (d, e) => ((ItemsControl)d).Regenerate()));
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(ItemsControl), new PropertyMetadata(null, (d, e) => ((ItemsControl)d).ResetHost()));

        readonly List<DependencyObject> containers = new List<DependencyObject>();
        readonly List<object> itemsShown = new List<object>();
        Panel host;

        public ItemsControl()
        {
            Items = new ItemCollection();
            Items.CollectionChanged += ItemsChanged;
        }

        /// <summary>
        /// Items stays open to change while ItemsSource is set, and the next Refill overwrites such
        /// changes; Silverlight throws on a change to Items while ItemsSource is in use.
        /// </summary>
        public ItemCollection Items { get; private set; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public string DisplayMemberPath { get { return (string)GetValue(DisplayMemberPathProperty); } set { SetValue(DisplayMemberPathProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); } set { SetValue(ItemsPanelProperty, value); } }

        /// <summary>The panel holding the containers (from ItemsPanel, else a StackPanel).</summary>
        internal Panel ItemsHost
        {
            get
            {
                if (host == null)
                {
                    host = (ItemsPanel != null ? ItemsPanel.Build(this) as Panel : null) ?? new StackPanel();
                    foreach (DependencyObject c in containers) if (c is UIElement) host.Children.Add((UIElement)c);
                }
                return host;
            }
        }

        /// <summary>The container made for an item (or null).</summary>
        public DependencyObject ContainerFromItem(object item)
        {
            int i = itemsShown.IndexOf(item);
            return i < 0 ? null : containers[i];
        }

        public object ItemFromContainer(DependencyObject container)
        {
            int i = containers.IndexOf(container);
            return i < 0 ? null : itemsShown[i];
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                if (TemplateRoot == null && ItemsHost.VisualParent == null) ItemsHost.VisualParent = this;
                yield return TemplateRoot ?? ItemsHost;
            }
        }

        /// <summary>
        /// A ContentControl here, where Silverlight's ItemsControl makes a ContentPresenter.
        /// </summary>
        protected virtual DependencyObject GetContainerForItemOverride() { return new ContentControl(); }

        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }

        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            ContentControl cc = element as ContentControl;
            if (cc == null || cc == item) return;
            if (ItemTemplate != null) cc.ContentTemplate = ItemTemplate;
            // DisplayMemberPath is read once into Content, so a later change of that member of the
            // item is not shown; Silverlight binds to the path instead.
            cc.Content = DisplayMemberPath != null && ItemTemplate == null ? BindingExpression.Evaluate(item, DisplayMemberPath) : item;
            if (!(item is UIElement)) cc.DataContext = item;
        }

        protected virtual void ClearContainerForItemOverride(DependencyObject element, object item) { }

        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        protected virtual void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            INotifyCollectionChanged old = oldValue as INotifyCollectionChanged, now = newValue as INotifyCollectionChanged;
            if (old != null) old.CollectionChanged -= SourceChanged;
            if (now != null) now.CollectionChanged += SourceChanged;
            Refill();
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender != ItemsSource) return;
            // Only a single added or removed item is mirrored into Items in place. A move, a
            // replace, a reset or a change of several items clears Items and reads the whole
            // source again, which rebuilds every container.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0 && e.NewItems.Count == 1) Items.Insert(e.NewStartingIndex, e.NewItems[0]);
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0 && e.OldItems.Count == 1) Items.RemoveAt(e.OldStartingIndex);
            else Refill();
        }

        void Refill()
        {
            Items.Clear();
            if (ItemsSource != null) foreach (object o in ItemsSource) Items.Add(o);
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1) Insert(e.NewStartingIndex, e.NewItems[0]);
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Count == 1) RemoveAt(e.OldStartingIndex);
            else Regenerate();
            OnItemsChanged(e);
        }

        void Regenerate()
        {
            for (int i = containers.Count - 1; i >= 0; i--) RemoveAt(i);
            for (int i = 0; i < Items.Count; i++) Insert(i, Items[i]);
        }

        void ResetHost()
        {
            if (host == null) return;
            host.Children.Clear();
            if (host.VisualParent == this) host.VisualParent = null;
            host = null;
        }

        void Insert(int index, object item)
        {
            DependencyObject c = IsItemItsOwnContainerOverride(item) ? (DependencyObject)item : GetContainerForItemOverride();
            containers.Insert(index, c);
            itemsShown.Insert(index, item);
            PrepareContainerForItemOverride(c, item);
            UIElement e = c as UIElement;
            if (e != null && host != null) host.Children.Insert(Math.Min(index, host.Children.Count), e);
        }

        void RemoveAt(int index)
        {
            if (index < 0 || index >= containers.Count) return;
            DependencyObject c = containers[index];
            object item = itemsShown[index];
            containers.RemoveAt(index);
            itemsShown.RemoveAt(index);
            UIElement e = c as UIElement;
            if (e != null && host != null) host.Children.Remove(e);
            ClearContainerForItemOverride(c, item);
        }
    }
}
