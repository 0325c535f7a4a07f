/*
 * Relationship statuses valued 0 to 11, each paired with a camel-case string by its JsonString
 * attribute.
 */
namespace TELDERIA.Server.Wim
{
    public enum RelationshipStatus
    {
        /// <summary>
        /// Unknown is 0, so a field that is never assigned reads as Unknown; Other, at 11, is last.
        /// </summary>
        [JsonString( "unknown" )] Unknown = 0,
        [JsonString( "single" )] Single = 1,
        [JsonString( "dating" )] Dating = 2,
        [JsonString( "longTermRelationship" )] LongTermRelationship = 3,
        [JsonString( "engaged" )] Engaged = 4,
        [JsonString( "married" )] Married = 5,
        [JsonString( "divorced" )] Divorced = 6,
        [JsonString( "seperated" )] Seperated = 7,
        [JsonString( "widowed" )] Widowed = 8,
        [JsonString( "openRelationship" )] OpenRelationship = 9,
        [JsonString( "askMe" )] AskMe = 10,
        [JsonString( "other" )] Other = 11
    }
}
