/*
 * Holds a sub-error and sub-reason for a sent message, with the sub-error kept as an ICBMErrors
 * enum but exchanged as a string.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
	[DataContractAttribute]
	public class SendImSubCode
	{
		/// <summary>
		/// Excluded from serialization; its value travels through the subError string property
		/// instead.
		/// </summary>
		[IgnoreDataMemberAttribute]
		public ICBMErrors SubError;

		[DataMemberAttribute(Name = "subReason")] public string SubReason = "";

		[DataMemberAttribute(Name = "subError")]
		public string _s_SubError
		{
			// The string form comes from EnumToString and is parsed back with StringToEnum from
			// TELDERIA.Tools.
			get { return SubError.EnumToString(); }
			set { SubError = value.StringToEnum<ICBMErrors>(); }
		}
	}
}
