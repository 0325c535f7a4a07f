/*
 * Empty data contract with no members, so it serializes as an object with no fields.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class Capability
    {
    }
}
