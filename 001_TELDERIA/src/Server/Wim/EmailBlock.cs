/*
 * Serializable email block entry with an id and a block type.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class EmailBlock
    {
        /// <summary>
        /// The BlockType enum is excluded from serialization; _s_Type sends and receives it as the
        /// "type" string via EnumProcessor.
        /// </summary>
        [IgnoreDataMember]
        public BlockType Type = default(BlockType);
        [DataMember(Name = "id")]
        public string Id = "";
        [DataMember(Name = "type")]
        public string _s_Type { get
                {
                    return EnumProcessor.EnumToString(Type);
                }
            set
                {
                    Type = EnumProcessor.StringToEnum<BlockType>(value);
                } }
    }
}
