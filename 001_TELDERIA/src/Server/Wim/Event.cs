/*
 * Serializable event made of a sequence number, an event type and an EventData payload.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class Event
    {
        /// <summary>
        /// Handled like the other enum fields here: the "type" string wrapper is what gets
        /// serialized.
        /// </summary>
        [IgnoreDataMember]
        public EventType Type = default(EventType);
        /// <summary>
        /// Starts as default(EventData), which is null if EventData is a class.
        /// </summary>
        [DataMember(Name = "eventData")]
        public EventData EventData = default(EventData);
        [DataMember(Name = "seqNum")]
        public int SeqNum = 0;
        [DataMember(Name = "type")]
        public string _s_Type { get
                {
                    return EnumProcessor.EnumToString(Type);
                }
            set
                {
                    Type = EnumProcessor.StringToEnum<EventType>(value);
                } }
    }
}
