/*
 * A sub-error and sub-text pair, both kept as plain strings with no enum conversion.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class SubData
    {
        [DataMemberAttribute(Name = "subError")] public string SubError = "";
        [DataMemberAttribute(Name = "subText")] public string SubText = "";
    }
}
