/*
 * Two local group markers, NotInList at 0 and WaitingAuth at 1, carrying no JsonString attributes.
 */
namespace TELDERIA.Server.Wim
{
    public enum LocalGroups
    {
        NotInList = 0,
        WaitingAuth = 1
    }
}
