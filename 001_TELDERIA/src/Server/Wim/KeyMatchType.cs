/*
 * Two matching modes, Strcmp and Regex; Strcmp is zero and so is the default value.
 */
namespace TELDERIA.Server.Wim
{
    public enum KeyMatchType
    {
        [JsonString( "" )] Strcmp = 0,
        [JsonString( "regex" )] Regex = 1
    }
}
