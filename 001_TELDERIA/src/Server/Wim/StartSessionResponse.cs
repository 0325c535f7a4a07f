/*
 * Response to starting a session, carrying the session data in data.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace TELDERIA.Server.Wim
{
    /// <summary>
    /// These attributes set the XML namespace used by XmlSerializer, and DebuggerStepThrough makes
    /// the debugger step over this type's code.
    /// </summary>
    [XmlType(Namespace = "http://developer.aim.com/xsd/aim.xsd", AnonymousType = true)]
    [DebuggerStepThrough]
    [XmlRoot(Namespace = "http://developer.aim.com/xsd/aim.xsd", IsNullable = false)]
    public class StartSessionResponse : WimResponseBase
    {
        public StartSessionResponseData data;
    }
}
