/*
 * Three sort choices, None, Random and Score, with None as the zero default.
 */
namespace TELDERIA.Server.Wim
{
    public enum SortType
    {
        [JsonString( "none" )] None = 0,
        [JsonString( "random" )] Random = 1,
        [JsonString( "score" )] Score = 2
    }
}
