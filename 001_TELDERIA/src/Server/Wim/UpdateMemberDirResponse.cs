/*
 * Response to a member directory update, whose data holds a privateKey string.
 */
using System.Xml.Serialization;

namespace TELDERIA.Server.Wim
{
    public class UpdateMemberDirResponse : TELDERIA.Server.Wim.WimResponseBase
    {
        public UpdateMemberDirResponseData data;

        public UpdateMemberDirResponse() { }
    }

    /// <summary>
    /// Payload type for the response above; privateKey has no initializer and stays null until set.
    /// </summary>
    public class UpdateMemberDirResponseData
    {
        public string privateKey;

        public UpdateMemberDirResponseData() { }
    }
}
