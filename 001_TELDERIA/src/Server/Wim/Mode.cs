/*
 * Read or write mode, valued 0 and 1, with Read as the zero default.
 */
namespace TELDERIA.Server.Wim
{
    public enum Mode
    {
        [JsonString( "read" )] Read = 0,
        [JsonString( "write" )] Write = 1
    }
}
