/*
 * Response to setting state, carrying the resulting contact in data.
 */
namespace TELDERIA.Server.Wim
{
    public class SetStateResponse : WimResponseBase
    {
        public WimContact data;
    }
}
