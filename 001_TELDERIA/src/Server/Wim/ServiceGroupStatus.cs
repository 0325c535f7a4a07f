/*
 * Pairs a service group and buddy list group with an integer status, which defaults to 0.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class ServiceGroupStatus
    {
        [DataMemberAttribute(Name = "serviceGroupName")] public string ServiceGroupName = "";
        [DataMemberAttribute(Name = "buddylistGroupName")] public string BuddylistGroupName = "";
        [DataMemberAttribute(Name = "status")] public int Status = 0;
    }
}
