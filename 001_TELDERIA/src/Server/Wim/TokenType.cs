/*
 * Holds a long-term and a short-term token string.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class TokenType
    {
        [DataMemberAttribute(Name = "longterm")] public string Longterm = "";
        [DataMemberAttribute(Name = "shortterm")] public string Shortterm = "";
    }
}
