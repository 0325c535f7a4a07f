/*
 * Holds a promotion for a service: whether it is enabled, a URL, a height, an image and alt text.
 * Every member is initialised, so strings default to empty, the flag to false and the height to 0.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class ServicePromoData
    {
        [DataMemberAttribute(Name = "service")] public string Service = "";
        [DataMemberAttribute(Name = "enabled")] public bool Enabled = false;
        [DataMemberAttribute(Name = "url")] public string Url = "";
        [DataMemberAttribute(Name = "height")] public int Height = 0;
        [DataMemberAttribute(Name = "image")] public string Image = "";
        [DataMemberAttribute(Name = "altText")] public string AltText = "";
    }
}
