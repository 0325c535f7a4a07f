/*
 * Holds the requester, the message and whether authorization was requested for a buddy-list
 * addition.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class UserAddedToBuddyListEventData
    {
        [DataMemberAttribute(Name = "requester")] public string Requester = "";
        [DataMemberAttribute(Name = "msg")] public string Msg = "";
        [DataMemberAttribute(Name = "authRequested")] public bool AuthRequested = false;
    }
}
