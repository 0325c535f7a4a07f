/*
 * Three policies, Open, Restricted and Closed, with Open as the zero default.
 */
namespace TELDERIA.Server.Wim
{
    public enum MembershipPolicy
    {
        [JsonString( "open" )] Open = 0,
        [JsonString( "restricted" )] Restricted = 1,
        [JsonString( "closed" )] Closed = 2
    }
}
