/*
 * Represents one entry of a buddy feed as a data contract. Its string fields follow feed item
 * conventions (title, link, description, pubDate, guid), and it nests media content, thumbnail and
 * title objects.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class BuddyFeedItem
    {
        /// <summary>
        /// Timestamp is an int, while PubDate below is kept as a raw string and is not parsed here.
        /// </summary>
        [DataMember(Name = "timestamp")]
        public int Timestamp = 0;
        [DataMember(Name = "aimId")]
        public string AimId = "";
        [DataMember(Name = "title")]
        public string Title = "";
        [DataMember(Name = "link")]
        public string Link = "";
        [DataMember(Name = "domain")]
        public string Domain = "";
        [DataMember(Name = "description")]
        public string Description = "";
        [DataMember(Name = "category")]
        public string Category = "";
        [DataMember(Name = "pubDate")]
        public string PubDate = "";
        [DataMember(Name = "author")]
        public string Author = "";
        [DataMember(Name = "guid")]
        public string Guid = "";
        /// <summary>
        /// These keys contain hyphens, which is why each member maps an explicit Name. The nested
        /// objects are created up front, so they are not null on a newly constructed item, unlike
        /// the list fields of other contracts here.
        /// </summary>
        [DataMember(Name = "media-content")]
        public MediaContent MediaContent = new MediaContent();
        [DataMember(Name = "media-thumbnail")]
        public MediaThumbnail MediaThumbnail = new MediaThumbnail();
        [DataMember(Name = "media-title")]
        public MediaTitle MediaTitle = new MediaTitle();
        [DataMember(Name = "siteTag")]
        public string SiteTag = "";
        [DataMember(Name = "siteInject")]
        public int SiteInject = 0;
    }
}
