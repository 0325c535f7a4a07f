/*
 * Three integer segment values, single, initial and trailing, each defaulting to 0.
 */
using System;
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class SmsSegment
    {
        [DataMemberAttribute(Name = "single")] public int Single = 0;
        [DataMemberAttribute(Name = "initial")] public int Initial = 0;
        [DataMemberAttribute(Name = "trailing")] public int Trailing = 0;
    }
}
