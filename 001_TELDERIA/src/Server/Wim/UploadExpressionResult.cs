/*
 * Response to uploading an expression, whose data carries the resulting id.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class UploadExpressionResult : TELDERIA.Server.Wim.WimResponseBase
    {
        /// <summary>
        /// With no Name given, the data contract serializer uses the field name "data" as the key.
        /// </summary>
        [DataMemberAttribute]
        public UploadExpressionResultData data;
    }

    [DataContractAttribute]
    public class UploadExpressionResultData
    { [DataMemberAttribute(Name = "id")] public string Id; }
}
