/*
 * Serializable email address entry with hide and primary flags.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class Email
    {
        [DataMember(Name = "hide")]
        public bool Hide = false;
        [DataMember(Name = "primary")]
        public bool Primary = false;
        [DataMember(Name = "addr")]
        public string Addr = "";
    }
}
