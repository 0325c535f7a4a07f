/*
 * Event saying the user was added to someone's buddy list, with a type string and event data.
 */
using System;
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class UserAddedToBuddyListEvent
    {
        [DataMemberAttribute(Name = "type")] public string Type = "";
        /// <summary>
        /// Initialised so EventData is not null even when the payload lacks eventData.
        /// </summary>
        [DataMemberAttribute(Name = "eventData")] public UserAddedToBuddyListEventData EventData = new UserAddedToBuddyListEventData();
    }
}
