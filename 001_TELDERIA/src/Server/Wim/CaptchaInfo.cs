/*
 * Serializable captcha state: a code, a name and a comment, a flag saying whether a captcha is in
 * force, and when it was set and cleared plus a clear count.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class CaptchaInfo
    {
        [DataMember(Name = "code")]
        public int Code = 0;
        [DataMember(Name = "name")]
        public string Name = "";
        [DataMember(Name = "comment")]
        public string Comment = "";
        [DataMember(Name = "captcha")]
        public bool Captcha = false;
        /// <summary>
        /// Both times are plain ints, and no unit or epoch is enforced in this class.
        /// </summary>
        [DataMember(Name = "captchaClearedTime")]
        public int CaptchaClearedTime = 0;
        [DataMember(Name = "captchaSetTime")]
        public int CaptchaSetTime = 0;
        [DataMember(Name = "captchaClearedCount")]
        public int CaptchaClearedCount = 0;
    }
}
