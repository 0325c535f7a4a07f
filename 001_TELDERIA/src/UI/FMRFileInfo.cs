/*
 * Data contract for one file entry in a JSON file list. Each field is read from the key named in
 * its DataMember attribute.
 */
using System;
using System.Runtime.Serialization;

namespace TELDERIA.UI 
{
	[DataContract]
	public class FMRFileInfo
	{
		[DataMember(Name = "keepdate")]
		public DateTime KeepDate;
		[DataMember(Name = "filesize")]
		public uint FileSize;
		[DataMember(Name = "filename")]
		public string FileName;
		[DataMember(Name = "dlink")]
		public string Dlink;
		[DataMember(Name = "fileid")]
		public uint Fileid;
		[DataMember(Name = "avstatus")]
		public string AvStatus;
		[DataMember(Name = "static")]
		public string Static;
	}
}
