/*
 * Describes one service's configuration and connection state as a data contract. It holds names, a
 * nested expression object and six flags covering association, auto-login, online state, roster,
 * authorization and connection failure. Every member has an initializer, so an instance is never
 * left with null strings or a null Expression.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class ServiceConfigsData
    {
        [DataMemberAttribute(Name = "name")] public string Name = "";
        [DataMemberAttribute(Name = "friendlyName")] public string FriendlyName = "";
        [DataMemberAttribute(Name = "myFriendlyName")] public string MyFriendlyName = "";
        /// <summary>
        /// Starts as an empty ServiceExpression so callers can read Expression.BuddyIcon without a
        /// null check.
        /// </summary>
        [DataMemberAttribute(Name = "expression")] public ServiceExpression Expression = new ServiceExpression();
        [DataMemberAttribute(Name = "associated")] public bool Associated = false;
        [DataMemberAttribute(Name = "autoLogin")] public bool AutoLogin = false;
        [DataMemberAttribute(Name = "online")] public bool Online = false;
        [DataMemberAttribute(Name = "haveRoster")] public bool HaveRoster = false;
        [DataMemberAttribute(Name = "notAuthorized")] public bool NotAuthorized = false;
        [DataMemberAttribute(Name = "unableToConnect")] public bool UnableToConnect = false;
    }
}
