/*
 * Two special message kinds, ImservMsg at 0 and ImservWirelessMsg at 1.
 */
namespace TELDERIA.Server.Wim
{
    public enum SpecialIM
    {
        [JsonString( "imservMsg" )] ImservMsg = 0,
        [JsonString( "imservWirelessMsg" )] ImservWirelessMsg = 1
    }
}
