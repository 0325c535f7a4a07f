/*
 * Defines two plain data holders for serializers: WellKnownUrls has public string fields that
 * XmlSerializer fills from XML elements, and WatcherInfo is a data contract whose one member is
 * written and read under the key "name".
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://developer.aim.com/xsd/aim.xsd")]
    public class WellKnownUrls {

        public string webApiBase;

        public string lifestreamApiBase;

        public string lifestreamUser;

        public string lifestreamSettings;

        public string lifestreamClientMe;

        public string lifestreamClientFull;

        public string lifestreamPhotoGetPage;

        public string lifestreamPhotoGet;

        public string lifestreamPhotoUpload;

        public string lifestreamWebBase;

        public string mpnsTileImageUrl;

    }

    [DataContract]
    public class WatcherInfo
    {
        /// <summary>
        /// The empty default applies to objects made with new; the data contract serializer skips
        /// field initializers when it reads an object.
        /// </summary>
        [DataMember(Name="name")]
        public string Name = "";
    }
}
