/*
 * Maps a service group to a buddy list group, with a hide flag.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class ServiceGroupInfo
    {
        [DataMemberAttribute(Name = "serviceGroupName")] public string ServiceGroupName = "";
        /// <summary>
        /// The key is spelled "buddylistGroupName" with a lowercase l, while ServiceGroup uses
        /// "buddyListGroupName".
        /// </summary>
        [DataMemberAttribute(Name = "buddylistGroupName")] public string BuddylistGroupName = "";
        [DataMemberAttribute(Name = "hide")] public bool Hide = false;
    }
}
