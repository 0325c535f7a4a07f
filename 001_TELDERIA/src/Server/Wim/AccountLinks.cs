/*
 * Data contract pairing an aimId with a visible flag for a linked account.
 */
using System;
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim {
    [DataContract]
    public class AccountLinks {
        [DataMember(Name="aimId")]
        public String AimId = "";

        [DataMember(Name="visible")]
        public Boolean Visible;
    }
}
