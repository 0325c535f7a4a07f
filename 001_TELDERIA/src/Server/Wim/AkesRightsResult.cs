using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class AkesRightsResult
    {
        /// <summary>
        /// Not serialized itself; it travels as text through _s_Access under the "access" key.
        /// </summary>
        [IgnoreDataMember]
        public AkesEvalAccessCode Access = default(AkesEvalAccessCode);
        [DataMember(Name = "target")]
        public string Target = "";
        [DataMember(Name = "right")]
        public string Right = "";
        [DataMember(Name = "access")]
        public string _s_Access { get
                {
                    return EnumStrings.ToName(Access);
                }
            set
                {
                    Access = EnumStrings.Parse<AkesEvalAccessCode>(value);
                } }
    }
}
