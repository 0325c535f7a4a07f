/*
 * Five permit and deny modes valued 0 to 4, identical in values and attribute strings to
 * LocationPdMode.
 */
namespace TELDERIA.Server.Wim
{
    public enum PdMode
    {
        [JsonString( "permitAll" )] PermitAll = 0,
        [JsonString( "permitSome" )] PermitSome = 1,
        [JsonString( "permitOnList" )] PermitOnList = 2,
        [JsonString( "denySome" )] DenySome = 3,
        [JsonString( "denyAll" )] DenyAll = 4
    }
}
