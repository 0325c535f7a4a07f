/*
 * Holds an incoming authorization request's message and respond flag, and data-contract
 * serialization stores both as one escaped string through Serialized; no other member is
 * serialized.
 */
using System.Runtime.Serialization;
namespace TELDERIA.UI
{
    [DataContract]
    public class IncomingAuthorizationNotification
    {
        [IgnoreDataMember]
        internal bool respond = false;
        internal bool dmd;
        public IncomingAuthorizationNotification() { }
        string message;
        internal IncomingAuthorizationNotification(string message, bool respond) { this.Message = message; this.respond = respond; }
        [IgnoreDataMember]
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
            }
        }

        [DataMember]
        public string Serialized
        {
            get
            {
                // Escaping keeps an ampersand in the message from breaking the split: "Hi & bye"
                // with respond true gives IA&Hi%20%26%20bye&True.
                return string.Format("IA&{0}&{1}", System.Uri.EscapeDataString(Message), respond);
            }
            set
            {
                // The setter skips the leading IA tag and expects exactly that three-part layout.
                var properties = value.Split('&');
                Message = System.Uri.UnescapeDataString(properties[1]);
                respond = bool.Parse(properties[2]);
            }
        }
    }
}
