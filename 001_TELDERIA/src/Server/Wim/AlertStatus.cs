/*
 * Serializable alert status carrying a numeric code under "ucode", a name, and a text under
 * "utext".
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class AlertStatus
    {
        [DataMember(Name = "ucode")]
        public int Ucode = 0;
        [DataMember(Name = "name")]
        public string Name = "";
        [DataMember(Name = "utext")]
        public string Utext = "";
    }
}
