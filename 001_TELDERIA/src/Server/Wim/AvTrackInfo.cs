/*
 * Describes one audio/video track as a data contract. It holds timing integers, title and link
 * strings for album, artist, playlist, podcast and series, genre and image lists, and a status
 * enum. The status enum is serialized only through the _s_StatusCode string wrapper.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class AvTrackInfo
    {
        [DataMember(Name = "startDate")]
        public int StartDate = 0;
        /// <summary>
        /// The serialized key is "Duration", capitalised unlike every other key here, so clients
        /// must match that exact spelling.
        /// </summary>
        [DataMember(Name = "Duration")]
        public int Duration = 0;
        /// <summary>
        /// Not serialized directly; the "statusCode" property below carries this value as text.
        /// </summary>
        [IgnoreDataMember]
        public AvTrackResultCodeValue StatusCode = default(AvTrackResultCodeValue);
        [DataMember(Name = "t")]
        public string T = "";
        [DataMember(Name = "title")]
        public string Title = "";
        [DataMember(Name = "uri")]
        public string Uri = "";
        [DataMember(Name = "album")]
        public string Album = "";
        [DataMember(Name = "albumLink")]
        public string AlbumLink = "";
        [DataMember(Name = "artist")]
        public string Artist = "";
        [DataMember(Name = "artistLink")]
        public string ArtistLink = "";
        [DataMember(Name = "playlist")]
        public string Playlist = "";
        [DataMember(Name = "playlistLink")]
        public string PlaylistLink = "";
        [DataMember(Name = "podcast")]
        public string Podcast = "";
        [DataMember(Name = "podcastLink")]
        public string PodcastLink = "";
        [DataMember(Name = "series")]
        public string Series = "";
        [DataMember(Name = "seriesLink")]
        public string SeriesLink = "";
        /// <summary>
        /// Genres and Images both default to null rather than empty lists.
        /// </summary>
        [DataMember(Name = "genres")]
        public List<string> Genres = default(List<string>);
        [DataMember(Name = "images")]
        public List<AvTrackImage> Images = default(List<AvTrackImage>);
        /// <summary>
        /// Reading this calls EnumProcessor.EnumToString on StatusCode, and assigning it parses the
        /// text back into StatusCode, so the two members always stay in step.
        /// </summary>
        [DataMember(Name = "statusCode")]
        public string _s_StatusCode { get
                {
                    return EnumProcessor.EnumToString(StatusCode);
                }
            set
                {
                    StatusCode = EnumProcessor.StringToEnum<AvTrackResultCodeValue>(value);
                } }
    }
}
