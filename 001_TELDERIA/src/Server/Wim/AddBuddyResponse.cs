/*
 * Shapes the reply to an add-buddy request: a WimResponseBase whose data carries one result per
 * buddy. Each result holds the buddy name and a result code, which travels as a string and is kept
 * in code as an AddBuddyResultCodeValue.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim {
    public class AddBuddyResponse : WimResponseBase {
        public AddBuddyResponseData data;
    }
    public class AddBuddyResponseData {
        public AddBuddyResultCode[] results; 
    }
    [DataContract]
    public class AddBuddyResultCode {
        [DataMember(Name="buddy")]
        public string Buddy = "";

        [DataMember(Name = "resultCode")]
        public string _s_ResultCode { get { return ResultCode.EnumToString(); } set { ResultCode = value.StringToEnum<AddBuddyResultCodeValue>(); } }
        [IgnoreDataMember]
        public AddBuddyResultCodeValue ResultCode;
    }
}
