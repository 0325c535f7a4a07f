/*
 * Serializable captcha status holding just a numeric code and a name.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class CaptchaStatus
    {
        [DataMember(Name = "code")]
        public int Code = 0;
        [DataMember(Name = "name")]
        public string Name = "";
    }
}
