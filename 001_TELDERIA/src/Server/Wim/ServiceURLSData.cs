/*
 * Associates a service name with its set of URLs.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class ServiceURLSData
    {
        /// <summary>
        /// The field is called Service but is serialized under the key "name".
        /// </summary>
        [DataMemberAttribute(Name = "name")] public string Service = "";
        [DataMemberAttribute(Name = "urls")] public ServiceURLs Urls = new ServiceURLs();
    }
}
