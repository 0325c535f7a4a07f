/*
 * Wraps a single permission string.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class UserPermissions
    {
        [DataMemberAttribute(Name = "permission")] public string Permission = "";
    }
}
