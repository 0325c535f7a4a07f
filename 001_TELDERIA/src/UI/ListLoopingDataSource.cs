/*
 * Supplies items to a looping selector in the order they were given, wrapping around at both ends.
 * SetItems stores the items in a linked list for neighbour lookup, plus a list of its nodes sorted
 * by a comparer. GetNext and GetPrevious binary-search that sorted list for the current value,
 * then step along the linked list. Comparer must be set before Items, because SetItems reads it
 * when it builds the sorted index.
 */
namespace TELDERIA.UI
{
    using System.Collections.Generic;

    public class ListLoopingDataSource<T> : LoopingDataSourceBase
    {
        private LinkedList<T> _items;
        private List<LinkedListNode<T>> _sorted;
        private IComparer<T> _comparer;
        private LinkedListNodeComparer _nodeComparer;

        public IEnumerable<T> Items
        {
            get
            {
                return this._items;
            }
            set
            {
                this.SetItems(value);
            }
        }

        private void SetItems(IEnumerable<T> newValue)
        {
            this._items = new LinkedList<T>(newValue);
            this._sorted = new List<LinkedListNode<T>>(this._items.Count);
            LinkedListNode<T> current = this._items.First;
            while (current != null)
            {
                this._sorted.Add(current);
                current = current.Next;
            }

            // With no Comparer set, the type's own IComparable<T> ordering is used; if T has none,
            // setting Items throws.
            IComparer<T> comparer = this._comparer;
            if (comparer == null)
            {
                if (typeof(System.IComparable<T>).IsAssignableFrom(typeof(T)))
                {
                    comparer = Comparer<T>.Default;
                }
                else
                {
                    throw new System.InvalidOperationException("There is no default comparer for this type of item. You must set one.");
                }
            }
            this._nodeComparer = new LinkedListNodeComparer(comparer);

            this._sorted.Sort(this._nodeComparer);
        }

        public IComparer<T> Comparer
        {
            get { return this._comparer; }
            set { this._comparer = value; }
        }

        public override object GetNext(object relativeTo)
        {
            // The value is wrapped in a detached node so the node comparer can compare it; a value
            // that is not found gives default(T). The neighbour comes from the linked list, so it
            // follows the original order, not the sorted one: for items [3,1,2], GetNext(1)
            // returns 2 and GetNext(2) wraps to 3.
            var index = this._sorted.BinarySearch(new LinkedListNode<T>((T)relativeTo), this._nodeComparer);

            if (index < 0)
            {
                return default(T);
            }

            var next = this._sorted[index].Next;
            return (next != null) ? next.Value : this._items.First.Value;
        }

        public override object GetPrevious(object relativeTo)
        {
            var index = this._sorted.BinarySearch(new LinkedListNode<T>((T)relativeTo), this._nodeComparer);

            if (index < 0)
            {
                return default(T);
            }

            var previous = this._sorted[index].Previous;
            // The first item's previous wraps around to the last item.
            return (previous != null) ? previous.Value : this._items.Last.Value;
        }

        /// <summary>
        /// Lets the node list be sorted and searched by comparing the nodes' values with the item
        /// comparer.
        /// </summary>
        private class LinkedListNodeComparer : IComparer<LinkedListNode<T>>
        {
            private readonly IComparer<T> comparer;

            public LinkedListNodeComparer(IComparer<T> comparer)
            {
                this.comparer = comparer;
            }

            public int Compare(LinkedListNode<T> x, LinkedListNode<T> y)
            {
                return this.comparer.Compare(x.Value, y.Value);
            }
        }
    }
}
