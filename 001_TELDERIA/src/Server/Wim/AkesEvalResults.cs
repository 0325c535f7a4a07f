/*
 * Data contract for evaluation results: app data, usage limit and rights lists, plus an integer
 * multiKey. The lists are null when the object is created in code.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim {
    [DataContract]
    public class AkesEvalResults {
        [DataMember(Name = "appData")]
        public List<KeyAppData> AppData;

        [DataMember(Name = "multiKey")]
        public int MultiKey;

        [DataMember(Name = "usageLimits")]
        public List<KeyUsageLimit> UsageLimits;

        [DataMember(Name="rightsResult")]
        public List<AkesRightsResult> RightsResult;
    }
}
