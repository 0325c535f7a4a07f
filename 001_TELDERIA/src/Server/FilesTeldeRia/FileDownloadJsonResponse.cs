/*
 * Data contracts for a JSON reply that lists files: each DataMember name maps a JSON key to a
 * property, and the nested Item type describes one file with its id, size, name, links, MIME type,
 * checksum and preview flag.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.FilesTeldeRia
{
    [DataContract]
    public class FileDownloadJsonResponse
    {
        [DataMember(Name = "file_list")]
        public Item[] FileList { get; set; }

        [DataContract]
        public class Item
        {
            [DataMember(Name = "is_previewable")]
            public bool IsPreviewable { get; set; }
            [DataMember(Name = "fileid")]
            public int FileID { get; set; }
            /// <summary>
            /// The JSON keys "static" and "static194" carry the two thumbnail URLs.
            /// </summary>
            [DataMember(Name = "static")]
            public string ThumbUrl { get; set; }
            [DataMember(Name = "static194")]
            public string FixedThumbUrl { get; set; }
            [DataMember(Name = "filesize")]
            public int FileSize { get; set; }
            [DataMember(Name = "filename")]
            public string FileName { get; set; }
            [DataMember(Name = "dlink")]
            public string DownloadLink { get; set; }
            [DataMember(Name = "mime")]
            public string Mime { get; set; }
            [DataMember(Name = "md5")]
            public string Md5 { get; set; }

            /// <summary>
            /// Excluded from serialization, so this property is never filled from the JSON; it has
            /// a value only if code assigns one.
            /// </summary>
            [IgnoreDataMember]
            public string Url { get; set; }
        }
    }
}
