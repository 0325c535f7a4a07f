// Replacement of the missing contact-list merge that torvonoGroup.Merge calls (namespace from its using).
using System;
using System.Linq;
using TELDERIA.Server;

namespace TELDERIA.Collections.Generic
{
    static class ContactsCollectionMerge
    {
        /// <summary>
        /// Makes target hold the contacts of source, matched by Id without regard to case: a
        /// contact in both takes the new data through Merge when take(old, new) answers "YES",
        /// new ones are added and missing ones removed. Returns whether anything changed.
        /// </summary>
        public static bool Merge(this ContactsCollection target, ContactsCollection source, Func<ContactBase, ContactBase, string> take)
        {
            bool changed = target.RemoveAll(c => !source.Any(s => string.Equals(s.Id, c.Id, StringComparison.OrdinalIgnoreCase))) > 0;
            foreach (ContactBase update in source)
            {
                ContactBase old = target.FirstOrDefault(c => string.Equals(c.Id, update.Id, StringComparison.OrdinalIgnoreCase));
                if (old == null)
                {
                    target.Add(update);
                    changed = true;
                }
                else if (!ReferenceEquals(old, update) && take(old, update) == "YES")
                {
                    changed |= old.Merge(update);
                }
            }
            return changed;
        }
    }
}
