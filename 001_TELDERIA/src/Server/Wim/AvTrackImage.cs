/*
 * Serializable image reference for a track: its source, its width and height held as strings, and
 * a list of content tags.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class AvTrackImage
    {
        /// <summary>
        /// Starts as null rather than an empty list, so readers of a new instance must check before
        /// iterating.
        /// </summary>
        [DataMember(Name = "contentTags")]
        public List<string> ContentTags = default(List<string>);
        [DataMember(Name = "width")]
        public string Width = "";
        [DataMember(Name = "height")]
        public string Height = "";
        [DataMember(Name = "src")]
        public string Src = "";
    }
}
