/*
 * Build and download details for upgrades, holding a release set and a parallel beta set. Each set
 * has a build number, install hash, download URL, info URL and short info URL. The beta set also
 * has a build string. Integers default to 0 and strings to empty.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class UpgradeInfo
    {
        [DataMemberAttribute(Name = "buildNum")] public int BuildNum = 0;
        [DataMemberAttribute(Name = "betaBuildNum")] public int BetaBuildNum = 0;
        /// <summary>
        /// An integer, not a bool, unlike UpgradeData.Recommended.
        /// </summary>
        [DataMemberAttribute(Name = "recommendedUpgrade")] public int RecommendedUpgrade = 0;
        [DataMemberAttribute(Name = "instHash")] public string InstHash = "";
        /// <summary>
        /// The key is "dlUrlUrl", while the beta counterpart is "betaDlUrl".
        /// </summary>
        [DataMemberAttribute(Name = "dlUrlUrl")] public string DlUrlUrl = "";
        [DataMemberAttribute(Name = "infoUrl")] public string InfoUrl = "";
        [DataMemberAttribute(Name = "shortInfoUrl")] public string ShortInfoUrl = "";
        [DataMemberAttribute(Name = "betaInstHash")] public string BetaInstHash = "";
        [DataMemberAttribute(Name = "betaDlUrl")] public string BetaDlUrl = "";
        [DataMemberAttribute(Name = "betaInfoUrl")] public string BetaInfoUrl = "";
        [DataMemberAttribute(Name = "betaShortInfoUrl")] public string BetaShortInfoUrl = "";
        [DataMemberAttribute(Name = "betaBuildStr")] public string BetaBuildStr = "";
    }
}
