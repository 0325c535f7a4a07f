/*
 * Describes a service group and the buddy list group it maps to, with a hide flag and counts of
 * friends and of those online.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class ServiceGroup
    {
        [DataMemberAttribute(Name = "serviceGroupName")] public string ServiceGroupName = "";
        [DataMemberAttribute(Name = "buddyListGroupName")] public string BuddyListGroupName = "";
        [DataMemberAttribute(Name = "hide")] public bool Hide = false;
        [DataMemberAttribute(Name = "numFriends")] public int NumFriends = 0;
        /// <summary>
        /// This count is a separate field and is not derived here from NumFriends or any list.
        /// </summary>
        [DataMemberAttribute(Name = "numOnline")] public int NumOnline = 0;
    }
}
