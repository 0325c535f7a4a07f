/*
 * Carries one rights result as a data contract. The Access enum is excluded from serialization and
 * travels instead as the "access" string through _s_Access, which EnumProcessor converts in both
 * directions.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class AkesRightsResult
    {
        [IgnoreDataMember]
        public AkesEvalAccessCode Access = default(AkesEvalAccessCode);
        [DataMember(Name = "target")]
        public string Target = "";
        [DataMember(Name = "right")]
        public string Right = "";
        [DataMember(Name = "access")]
        public string _s_Access { get
                {
                    return EnumProcessor.EnumToString(Access);
                }
            set
                {
                    Access = EnumProcessor.StringToEnum<AkesEvalAccessCode>(value);
                } }
    }
}
