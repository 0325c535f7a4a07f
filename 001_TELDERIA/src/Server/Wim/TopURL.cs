/*
 * A URL paired with an integer count.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class TopURL
    {
        [DataMemberAttribute(Name = "url")] public string Url = "";
        [DataMemberAttribute(Name = "count")] public int Count = 0;
    }
}
