/*
 * Seven orientation codes valued 0 to 6; Unknown, 0, is the default and is distinct from NoAnswer,
 * 1.
 */
namespace TELDERIA.Server.Wim
{
    public enum SexualOrientationCode
    {
        [JsonString( "unknown" )] Unknown = 0,
        [JsonString( "noAnswer" )] NoAnswer = 1,
        [JsonString( "straight" )] Straight = 2,
        [JsonString( "gay" )] Gay = 3,
        [JsonString( "biSexual" )] BiSexual = 4,
        [JsonString( "lesbian" )] Lesbian = 5,
        [JsonString( "other" )] Other = 6
    }
}
