/*
 * Describes an available upgrade: the serial, version string, build number, recommended flag, info
 * text and download URL.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class UpgradeData
    {
        [DataMemberAttribute(Name = "serial")] public string Serial = "";
        [DataMemberAttribute(Name = "versionString")] public string VersionString = "";
        [DataMemberAttribute(Name = "build")] public int Build = 0;
        [DataMemberAttribute(Name = "recommended")] public bool Recommended = false;
        [DataMemberAttribute(Name = "info")] public string Info = "";
        [DataMemberAttribute(Name = "url")] public string Url = "";
    }
}
