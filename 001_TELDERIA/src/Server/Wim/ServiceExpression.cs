/*
 * Holds a service's expression data, currently only a buddy icon string.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class ServiceExpression
    {
        /// <summary>
        /// The serialized key contains a space, which is why it needs an explicit Name.
        /// </summary>
        [DataMemberAttribute(Name = "Buddy Icon")] public string BuddyIcon = "";
    }
}
