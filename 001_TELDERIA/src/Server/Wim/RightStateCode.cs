/*
 * Three right states, Always, Never and Ask, with Always as the zero default.
 */
namespace TELDERIA.Server.Wim
{
    public enum RightStateCode
    {
        [JsonString( "always" )] Always = 0,
        [JsonString( "never" )] Never = 1,
        [JsonString( "ask" )] Ask = 2
    }
}
