using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TELDERIA.Server
{
    /// <summary>
    /// The groups of a profile's contact list, in server order.
    /// </summary>
    [CollectionDataContract]
    public class GroupsCollection : List<GroupBase>
    {
        public GroupsCollection()
        {
        }

        public GroupsCollection(int capacity)
            : base(capacity)
        {
        }
    }
}
