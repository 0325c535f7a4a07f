/*
 * Five key subtype values, General through Unrestricted, valued 0 to 4 and each paired with a
 * lowercase string by its JsonString attribute.
 */
namespace TELDERIA.Server.Wim
{
    public enum KeySubTypeCode
    {
        [JsonString( "general" )] General = 0,
        [JsonString( "dev" )] Dev = 1,
        [JsonString( "deploy" )] Deploy = 2,
        [JsonString( "unlimited" )] Unlimited = 3,
        [JsonString( "unrestricted" )] Unrestricted = 4
    }
}
