/*
 * Enumerates ten rejection reasons valued 0 to 9, each paired with a camel-case string by its
 * JsonString attribute.
 */
namespace TELDERIA.Server.Wim
{
    public enum RejectReason
    {
        /// <summary>
        /// Unsupported is 0, so an unset RejectReason reads as Unsupported rather than as no
        /// reason.
        /// </summary>
        [JsonString( "unsupported" )] Unsupported = 0,
        [JsonString( "denied" )] Denied = 1,
        [JsonString( "malformed" )] Malformed = 2,
        [JsonString( "timedOut" )] TimedOut = 3,
        [JsonString( "notAvailable" )] NotAvailable = 4,
        [JsonString( "resources" )] Resources = 5,
        [JsonString( "rateLimited" )] RateLimited = 6,
        [JsonString( "noData" )] NoData = 7,
        [JsonString( "version" )] Version = 8,
        [JsonString( "security" )] Security = 9
    }
}
