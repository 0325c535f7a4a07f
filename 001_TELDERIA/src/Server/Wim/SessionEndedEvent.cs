/*
 * Event payload for a session ending, carrying only its type string.
 */
using System;
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class SessionEndedEvent
    {
        [DataMemberAttribute(Name = "type")] public string Type = "";
    }
}
