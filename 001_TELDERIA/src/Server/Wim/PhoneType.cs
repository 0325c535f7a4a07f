/*
 * Phone kinds with explicit, non-sequential values; Mobile is 0 and so the default, and Fax, 16,
 * has no JsonString attribute.
 */
namespace TELDERIA.Server.Wim
{
    public enum PhoneType
    {
        Fax = 16,
        [JsonString( "home" )] Home = 2,
        [JsonString( "work" )] Work = 1,
        [JsonString( "mobile" )] Mobile = 0,
        [JsonString( "homeFax" )] HomeFax = 18,
        [JsonString( "workFax" )] WorkFax = 17,
        [JsonString( "other" )] Other = 5
    }
}
