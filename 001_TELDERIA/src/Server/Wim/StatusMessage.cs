/*
 * Holds a presence state, its time and a message, with the state kept as a PresenceStatus enum and
 * serialized as a string.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class StatusMessage
    {
        [IgnoreDataMemberAttribute]
        public PresenceStatus State;

        /// <summary>
        /// Converts State to and from its string form through the TELDERIA.Tools extensions, so
        /// State is set whenever "state" is deserialized.
        /// </summary>
        [DataMemberAttribute(Name = "state")]
        public string _s_State
        {
            get { return State.EnumToString(); }
            set { State = value.StringToEnum<PresenceStatus>(); }
        }

        [DataMemberAttribute(Name = "statusTime")] public int StatusTime;
        [DataMemberAttribute(Name = "message")] public string Message = "";
    }
}
