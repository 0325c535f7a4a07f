/*
 * A stored-IM filter with text to match under "contains" and a sender under "from".
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class StoredIMFilter
    {
        [DataMemberAttribute(Name = "contains")] public string Contains = "";
        [DataMemberAttribute(Name = "from")] public string From = "";
    }
}
