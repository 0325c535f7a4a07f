/*
 * Describes the SMS side of a message send: the carrier, the remaining count, the maximum ASCII
 * and Unicode lengths, a reason and the balance group. The error code is kept as an SMSErrors enum
 * but serialized under the smsError key as a string.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
	[DataContractAttribute]
	public class SendSMSSubCode
	{
		/// <summary>
		/// Not serialized directly; smsError below reads and writes it.
		/// </summary>
		[IgnoreDataMemberAttribute]
		public SMSErrors SmsError;

		[DataMemberAttribute(Name = "smsCarrierID")] public int SmsCarrierID;
		[DataMemberAttribute(Name = "smsRemainingCount")] public int SmsRemainingCount;
		[DataMemberAttribute(Name = "smsMaxAsciiLength")] public int SmsMaxAsciiLength;
		[DataMemberAttribute(Name = "smsMaxUnicodeLength")] public int SmsMaxUnicodeLength;
		[DataMemberAttribute(Name = "smsReason")] public string SmsReason = "";
		[DataMemberAttribute(Name = "smsCarrierName")] public string SmsCarrierName = "";
		[DataMemberAttribute(Name = "smsCarrierUrl")] public string SmsCarrierUrl = "";
		[DataMemberAttribute(Name = "smsBalanceGroup")] public string SmsBalanceGroup = "";

		/// <summary>
		/// Converts through the TELDERIA.Tools extensions in both directions, so deserializing
		/// smsError sets SmsError.
		/// </summary>
		[DataMemberAttribute(Name = "smsError")]
		public string _s_SmsError
		{
			get { return SmsError.EnumToString(); }
			set { SmsError = value.StringToEnum<SMSErrors>(); }
		}
	}
}
