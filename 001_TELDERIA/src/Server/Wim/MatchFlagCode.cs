/*
 * Match flags whose attribute strings run one above their values: Male is 0 but carries "1".
 */
namespace TELDERIA.Server.Wim
{
    public enum MatchFlagCode
    {
        [JsonString( "1" )] Male = 0,
        [JsonString( "2" )] Female = 1,
        [JsonString( "3" )] Both = 2
    }
}
