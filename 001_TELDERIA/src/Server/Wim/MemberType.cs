/*
 * Membership roles and states valued 0 to 6; NonMember is 0, so a default-initialized MemberType
 * reads as NonMember.
 */
namespace TELDERIA.Server.Wim
{
    public enum MemberType
    {
        [JsonString( "nonMember" )] NonMember = 0,
        [JsonString( "owner" )] Owner = 1,
        [JsonString( "editor" )] Editor = 2,
        [JsonString( "moderator" )] Moderator = 3,
        [JsonString( "member" )] Member = 4,
        [JsonString( "invite" )] Invite = 5,
        [JsonString( "pending" )] Pending = 6
    }
}
