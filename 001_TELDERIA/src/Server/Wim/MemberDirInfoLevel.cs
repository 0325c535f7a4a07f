/*
 * Three levels, Min, Mid and Full, valued 0 to 2 and paired with lowercase strings.
 */
namespace TELDERIA.Server.Wim
{
    public enum MemberDirInfoLevel
    {
        [JsonString( "min" )] Min = 0,
        [JsonString( "mid" )] Mid = 1,
        [JsonString( "full" )] Full = 2
    }
}
