/*
 * Lists interest categories as enum values numbered 0 to 7, each paired with a lowercase string
 * through its JsonString attribute.
 */
namespace TELDERIA.Server.Wim
{
    public enum InterestedInCode
    {
        [JsonString( "buddies" )] Buddies = 0,
        [JsonString( "friendship" )] Friendship = 1,
        [JsonString( "contacts" )] Contacts = 2,
        [JsonString( "askme" )] Askme = 3,
        [JsonString( "dating" )] Dating = 4,
        [JsonString( "relationship" )] Relationship = 5,
        [JsonString( "men" )] Men = 6,
        [JsonString( "women" )] Women = 7
    }
}
