/*
 * Response to sending a message, adding an IM sub-code, a pageview_candidate string and an SMS
 * sub-code to the base Wim response.
 */
namespace TELDERIA.Server.Wim
{
    public class SendMessageResponse : WimResponseBase
    {
        public SendImSubCode subCode;
        public string pageview_candidate;
        public SendSMSSubCode smsCode;
    }
}
