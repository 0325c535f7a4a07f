/*
 * Groups the URLs for one service: profile, comment, two icons, settings, association and compose.
 * Every member starts as an empty string, so a missing key in the input leaves "" rather than
 * null.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class ServiceURLs
    {
        [DataMemberAttribute(Name = "profile")] public string Profile = "";
        [DataMemberAttribute(Name = "comment")] public string Comment = "";
        [DataMemberAttribute(Name = "icon")] public string Icon = "";
        [DataMemberAttribute(Name = "icon10")] public string Icon10 = "";
        [DataMemberAttribute(Name = "settings")] public string Settings = "";
        [DataMemberAttribute(Name = "association")] public string Association = "";
        [DataMemberAttribute(Name = "compose")] public string Compose = "";
    }
}
