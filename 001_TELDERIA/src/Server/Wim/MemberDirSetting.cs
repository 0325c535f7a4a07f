/*
 * Holds one named string setting; the empty-string initializers apply only to instances built in
 * code, not deserialized ones.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
	/// <summary>
	/// key-value pair
	/// </summary>
	[DataContract]
	public class MemberDirSetting
	{
		[DataMember(Name = "name")]
		public string Name = "";

		[DataMember(Name = "value")]
		public string Value = "";
	}
}
