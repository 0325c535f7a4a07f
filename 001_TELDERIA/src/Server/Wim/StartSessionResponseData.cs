/*
 * Session start payload: a ts integer, the aimsid session string, the fetch base URL, the user's
 * own contact info and well-known URLs. Its fields are public and have no initializers.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace TELDERIA.Server.Wim
{
    [XmlType(Namespace = "http://developer.aim.com/xsd/aim.xsd", AnonymousType = true)]
    [DebuggerStepThrough]
    public class StartSessionResponseData
    {
        public int ts;
        public string aimsid;
        public string fetchBaseURL;
        public WimContact myInfo;
        public WellKnownUrls wellKnownUrls;
    }
}
