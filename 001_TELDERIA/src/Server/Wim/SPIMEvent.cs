/*
 * Four event kinds, User, Decline, SwAuth and SwIm, valued 0 to 3.
 */
namespace TELDERIA.Server.Wim
{
    public enum SPIMEvent
    {
        [JsonString( "user" )] User = 0,
        [JsonString( "decline" )] Decline = 1,
        [JsonString( "swAuth" )] SwAuth = 2,
        [JsonString( "swIm" )] SwIm = 3
    }
}
