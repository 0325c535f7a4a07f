/*
 * Serializable alert parameter with four string fields. Each starts as an empty string on a newly
 * constructed instance.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class AlertParameter
    {
        [DataMember(Name = "field1")]
        public string Field1 = "";
        [DataMember(Name = "name")]
        public string Name = "";
        [DataMember(Name = "field2")]
        public string Field2 = "";
        [DataMember(Name = "value")]
        public string Value = "";
    }
}
