/*
 * Data contract for an evaluation reply: an access code that travels as a string and is kept as an
 * AkesEvalAccessCode, plus a results object.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;
using TELDERIA.Common;
using TELDERIA.Data;

namespace TELDERIA.Server.Wim {
    [DataContract]
    public class AkesEvalResponse {
        [DataMember(Name="access")]
        public string _s_Access { get { return Access.EnumToString(); } set { Access = value.StringToEnum<AkesEvalAccessCode>(); } }
        [IgnoreDataMember]
        public AkesEvalAccessCode Access;

        [DataMember(Name="results")]
        public AkesEvalResults Results = new AkesEvalResults();
    }
}
