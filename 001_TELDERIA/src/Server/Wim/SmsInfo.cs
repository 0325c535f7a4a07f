/*
 * Holds SMS details: the carrier, the remaining count, the maximum ASCII and Unicode lengths, a
 * reason, the carrier name and URL, and the balance group. It has the same fields and serialized
 * keys as SendSMSSubCode, but as a separate type. The SMSErrors value is kept out of serialization
 * and exchanged as a string under smsError.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class SMSInfo
    {
        /// <summary>
        /// Not serialized; the smsError property reads and writes it.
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
        /// Reading smsError formats SmsError with EnumToString, and writing it parses the string
        /// with StringToEnum.
        /// </summary>
        [DataMemberAttribute(Name = "smsError")]
        public string _s_SmsError
        {
            get { return SmsError.EnumToString(); }
            set { SmsError = value.StringToEnum<SMSErrors>(); }
        }
    }
}
