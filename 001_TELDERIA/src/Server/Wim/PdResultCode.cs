/*
 * Result codes whose attribute strings stop matching their values after _2: _12 is stored as 3.
 */
namespace TELDERIA.Server.Wim
{
    public enum PDResultCode
    {
        [JsonString( "0" )] _0 = 0,
        [JsonString( "1" )] _1 = 1,
        [JsonString( "2" )] _2 = 2,
        [JsonString( "12" )] _12 = 3,
        [JsonString( "16" )] _16 = 4
    }
}
