/*
 * Holds account statistics: the member-since and start times, counts of IMs sent and received,
 * online and log-off times, and several update counts, each paired with its start time. It also
 * carries a status code kept as a VanityResultCodeValue enum and exchanged as a string. The
 * numeric fields have no initializers, so they default to 0. T and the string-backed status are
 * the only strings.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
	public class VanityInfo
	{
		[DataMemberAttribute(Name = "t")] public string T = "";
		[DataMemberAttribute(Name = "memberSince")] public int MemberSince;
		[DataMemberAttribute(Name = "vanityStartTime")] public int VanityStartTime;

		/// <summary>
		/// Not serialized itself; statusCode below reads and writes it.
		/// </summary>
		[IgnoreDataMemberAttribute]
		public VanityResultCodeValue StatusCode;

		/// <summary>
		/// Reading formats StatusCode with EnumToString, and writing parses the incoming string
		/// with StringToEnum.
		/// </summary>
		[DataMemberAttribute(Name = "statusCode")]
		public string _s_StatusCode
		{
			get { return StatusCode.EnumToString(); }
			set { StatusCode = value.StringToEnum<VanityResultCodeValue>(); }
		}

		/// <summary>
		/// These counters and times are all 32-bit ints.
		/// </summary>
		[DataMemberAttribute(Name = "imsSent")] public int ImsSent;
		[DataMemberAttribute(Name = "imsReceived")] public int ImsReceived;
		[DataMemberAttribute(Name = "onlineTime")] public int OnlineTime;
		[DataMemberAttribute(Name = "awayMsgSet")] public int AwayMsgSet;
		[DataMemberAttribute(Name = "logOffTime")] public int LogOffTime;
		[DataMemberAttribute(Name = "capchaClearTime")] public int CapchaClearTime;
		[DataMemberAttribute(Name = "lsUpdate")] public int LsUpdate;
		[DataMemberAttribute(Name = "lsUpdateStartTime")] public int LsUpdateStartTime;
		[DataMemberAttribute(Name = "buddyIconUpdate")] public int BuddyIconUpdate;
		[DataMemberAttribute(Name = "buddyIconUpdateStartTime")] public int BuddyIconUpdateStartTime;
		[DataMemberAttribute(Name = "buddyInfoViewed")] public int BuddyInfoViewed;
		[DataMemberAttribute(Name = "buddyInfoViewedStartTime")] public int BuddyInfoViewedStartTime;
	}
}
