/*
 * Data contract for a JSON file-list reply: the file entries, plus counts and delay values read as
 * integers from the named keys.
 */
using System.Runtime.Serialization;

namespace TELDERIA.UI 
{
	[DataContract]
	public class FMRFileList
	{
		[DataMember(Name = "file_list")]
		public FMRFileInfo[] FileList;
		[DataMember(Name = "delay_main")]
		public int DelayMain;
		[DataMember(Name = "file_count")]
		public int FileCount;
		[DataMember(Name = "delay")]
		public int Delay;
		[DataMember(Name = "file_notready_count")]
		public int FileNotReadyCount;
		[DataMember(Name = "delay_tech")]
		public int DelayTech;
	}
}
