/*
 * Two report kinds, Abuse at 0 and Spim at 1, with Abuse as the default.
 */
namespace TELDERIA.Server.Wim
{
    public enum SPIMType
    {
        [JsonString( "abuse" )] Abuse = 0,
        [JsonString( "spim" )] Spim = 1
    }
}
