/*
 * Enumerates eighteen key types numbered 0 to 17, each paired with a string by its JsonString
 * attribute.
 */
namespace TELDERIA.Server.Wim
{
    public enum KeyTypeCode
    {
        [JsonString( "presence" )] Presence = 0,
        [JsonString( "contacts" )] Contacts = 1,
        [JsonString( "plugIn" )] PlugIn = 2,
        [JsonString( "aimCc" )] AimCc = 3,
        [JsonString( "quickNote" )] QuickNote = 4,
        [JsonString( "aimMe" )] AimMe = 5,
        [JsonString( "consumerBots" )] ConsumerBots = 6,
        [JsonString( "userInfo" )] UserInfo = 7,
        [JsonString( "location" )] Location = 8,
        [JsonString( "expressions" )] Expressions = 9,
        [JsonString( "prefs" )] Prefs = 10,
        [JsonString( "openServices" )] OpenServices = 11,
        /// <summary>
        /// OPEN_SERVCIES is a separate value, 12, with its own attribute string, so it is not an
        /// alias of OpenServices (11), and a comparison against one does not match the other.
        /// </summary>
        [JsonString( "OPEN_SERVCIES" )] OPEN_SERVCIES = 12,
        [JsonString( "wim" )] Wim = 13,
        [JsonString( "akes" )] Akes = 14,
        [JsonString( "poll" )] Poll = 15,
        [JsonString( "actium" )] Actium = 16,
        [JsonString( "reg" )] Reg = 17
    }
}
