/*
 * Enumerates invitee result codes, each tied by its JsonString attribute to a numeric string.
 */
namespace TELDERIA.Server.Wim
{
    public enum InviteeResultCodeValue
    {
        [JsonString( "0" )] _0 = 0,
        /// <summary>
        /// From here on the attribute string holds the code and the underlying value is only the
        /// list position: _3 is stored as 1 but carries "3", so casting the integer does not give
        /// the code.
        /// </summary>
        [JsonString( "3" )] _3 = 1,
        [JsonString( "4" )] _4 = 2,
        [JsonString( "5" )] _5 = 3,
        [JsonString( "8" )] _8 = 4,
        [JsonString( "9" )] _9 = 5,
        [JsonString( "10" )] _10 = 6,
        [JsonString( "11" )] _11 = 7,
        [JsonString( "14" )] _14 = 8,
        [JsonString( "15" )] _15 = 9,
        [JsonString( "17" )] _17 = 10,
        [JsonString( "18" )] _18 = 11,
        [JsonString( "19" )] _19 = 12,
        [JsonString( "23" )] _23 = 13,
        [JsonString( "24" )] _24 = 14
    }
}
