/*
 * Orders contacts by a list of reflected properties, each with its own comparer, trying them in
 * turn until one differs; by default that is DisplayName with the default string comparer.
 * FindIndexToInsert uses the same order to find where a contact goes in an already sorted
 * collection.
 */
using System.Collections.Generic;
using TELDERIA.Server;
using System.Reflection;

namespace TELDERIA.UI
{
    public class UiContactComparer : IComparer<ContactBase>
    {
        public UiContactComparer() : this(new ComparableProperty[] { new ComparableProperty(typeof(ContactBase).GetProperty("DisplayName"), Comparer<string>.Default) })
        {
        }

        public UiContactComparer(IEnumerable<ComparableProperty> properties)
        {
            this.Properties = new List<ComparableProperty>(properties);
        }

        public List<ComparableProperty> Properties { get; private set; }

        #region IComparer<ContactBase> Members

        /// <summary>
        /// Properties earlier in the list take priority; with an empty list every pair compares
        /// equal and 0 is returned.
        /// </summary>
        public int Compare(ContactBase x, ContactBase y)
        {
            foreach (ComparableProperty p in this.Properties)
            {
                int res = p.Comparer.Compare(p.Property.GetValue(x,null),p.Property.GetValue(y,null));
                if (res != 0)
                    return res;
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Walks the collection and stops at the first item that sorts after the contact,
        /// returning its index; with no such item it returns the count.
        /// </summary>
        public int FindIndexToInsert(System.Collections.Generic.ICollection<ContactBase> collection, ContactBase contact)
        {
            int i = 0;
            foreach (var item in collection)
            {
                // Only a strictly greater item stops the walk, so the new contact goes after its
                // equals: for names A, B, B, C, a new B gets index 3.
                if (Compare(item, contact) > 0)
                {
                    break;
                }
                i++;
            }
            return i;
        }
    }
}
