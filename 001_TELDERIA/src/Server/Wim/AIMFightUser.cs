/*
 * Data contract for one ranked user entry, with aimId, score and rank.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim {
    [DataContract]
    public class AIMFightUser {
        [DataMember(Name="aimId")]
        public string AimId = "";

        [DataMember(Name="score")]
        public int Score;

        [DataMember(Name="rank")]
        public int Rank;
    }
}
