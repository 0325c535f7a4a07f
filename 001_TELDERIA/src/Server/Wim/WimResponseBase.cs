// Base of every WIM response: the status members of the "response" object and the tag of the request.
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class WimResponseBase
    {
        [DataMember(Name = "statusCode")]
        public int statusCode;

        [DataMember(Name = "statusText")]
        public string statusText;

        /// <summary>
        /// The tag given to InvokeGet/InvokePost; not read from the server.
        /// </summary>
        public object Tag { get; set; }
    }
}
