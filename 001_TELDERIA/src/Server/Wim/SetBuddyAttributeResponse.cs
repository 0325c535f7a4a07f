/*
 * Response to setting a buddy attribute; it adds nothing to WimResponseBase.
 */
namespace TELDERIA.Server.Wim
{
	public class SetBuddyAttributeResponse : WimResponseBase
	{
	}
}
