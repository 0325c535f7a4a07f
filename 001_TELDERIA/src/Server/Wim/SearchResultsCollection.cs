/*
 * Wraps a list of search result items so that every change is reported through CollectionChanged
 * and every read by index is reported through GettingItem. Insert, RemoveAt, the indexer setter,
 * Add, Clear and a successful Remove each change the backing list first and then raise one
 * notification carrying the affected item and position. Enumeration goes through
 * SearchResultsEnumerator, which reads items back through this indexer. Because of that, a foreach
 * over the collection raises GettingItem once per item. Nothing here synchronises access.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace TELDERIA.Server.Wim
{
    public class SearchResultsCollection : IList<SearchResultItem>, INotifyCollectionChanged
    {
        /// <summary>
        /// Backing store; all members read or change this list, and only the mutating members raise
        /// CollectionChanged.
        /// </summary>
        private readonly List<SearchResultItem> _items;

        public SearchResultsCollection()
        {
            _items = new List<SearchResultItem>();
        }

        public SearchResultsCollection(IEnumerable<SearchResultItem> data)
        {
            // The incoming sequence is copied into a new list, so later changes to the source do
            // not show up here.
            _items = new List<SearchResultItem>(data);
        }

        /// <summary>
        /// Raised on every indexer read, before the item is returned, including reads made by the
        /// enumerator.
        /// </summary>
        public event System.EventHandler<SearchResultsGettingItemEventArgs> GettingItem;
        protected void OnGettingItem(int index)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = GettingItem;

            if (handler != null)
                handler(this, new SearchResultsGettingItemEventArgs(index));
        }

#region IList Members

        public int IndexOf(SearchResultItem item)
        {
            return _items.IndexOf(item);
        }

        public void Insert(int index, SearchResultItem item)
        {
            _items.Insert(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public void RemoveAt(int index)
        {
            // The item is read before removal so the Remove notification can carry it; an
            // out-of-range index throws here, before anything changes or is announced.
            var removed = _items[index];
            _items.RemoveAt(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, index));
        }

        public SearchResultItem this[int index]
        {
            get
            {
                // The event fires before the bounds check, so listeners also see indexes that then
                // throw.
                OnGettingItem(index);

                return _items[index];
            }
            set
            {
                var old = _items[index];
                _items[index] = value;
                // A Replace notification carries both the new and the old item at the same index.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

#endregion

#region ICollection Members

        public void Add(SearchResultItem item)
        {
            _items.Add(
            item);
            // After the append the new item sits at Count - 1; for example, a list of 3 grows to 4
            // and the reported index is 3.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, _items.Count - 1));
        }

        public void Clear()
        {
            _items.Clear();
            // A Reset notification carries no items, so listeners must reread the whole
            // collection.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(SearchResultItem item)
        {
            return _items.Contains(item);
        }

        public void CopyTo(SearchResultItem[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public int Count
        { get { return _items.Count; } }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(SearchResultItem item)
        {
            // The position is looked up before removal because it cannot be found afterwards; when
            // the item is absent, nothing is raised and false is returned.
            var index = _items.IndexOf(item);
            var isRemoved = _items.Remove(item);
            if (isRemoved)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return isRemoved;
        }

#endregion

#region IEnumerable<SearchResultItem> Members

        public IEnumerator<SearchResultItem> GetEnumerator()
        {
            // The enumerator reads through this collection's indexer, so enumeration raises
            // GettingItem for each item.
            return new SearchResultsEnumerator(this);
        }

#endregion

#region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new SearchResultsEnumerator(this);
        }

#endregion

#region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var h = CollectionChanged;
            if (h != null) h(this, e);
        }

#endregion
    }
}
