/*
 * Serializable description of a beta build: a numeric build, a serial, info text, a URL and a
 * version string.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class BetaData
    {
        /// <summary>
        /// The build is numeric while VersionString holds its text form, so the two are separate
        /// fields.
        /// </summary>
        [DataMember(Name = "build")]
        public int Build = 0;
        [DataMember(Name = "serial")]
        public string Serial = "";
        [DataMember(Name = "info")]
        public string Info = "";
        [DataMember(Name = "url")]
        public string Url = "";
        [DataMember(Name = "versionString")]
        public string VersionString = "";
    }
}
