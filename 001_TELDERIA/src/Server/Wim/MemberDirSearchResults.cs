/*
 * Receives one page of member directory search results: counts for the total matches, how many
 * were skipped and how many profiles were returned, plus the profile entries.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TELDERIA.Server;
using TELDERIA.Data;
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
	/// <summary>
	/// Dataframe for results of a member directory search
	/// </summary>
	[DataContract]
	public class MemberDirSearchResults
	{
		[DataMember(Name = "nTotal")]
		public int NTotal;

		[DataMember(Name = "nSkipped")]
		public int NSkipped;

		[DataMember(Name = "nProfiles")]
		public int NProfiles;

		/// <summary>
		/// The initializer does not run during deserialization, and a response without infoArray
		/// leaves this null, so callers must check for null.
		/// </summary>
		[DataMember(Name = "infoArray")]
		public List<MemberDirInfo> InfoArray = null;
	}
}
