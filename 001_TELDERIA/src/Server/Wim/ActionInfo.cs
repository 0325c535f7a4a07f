/*
 * Data contract for an action entry with id, count and additional text; the type travels as a
 * string and is kept in code as an ActionType.
 */
using System;
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim {
    [DataContract]
    public class ActionInfo {
        [DataMember(Name = "id")]
        public String Id = "";

        /// <summary>
        /// The serializer uses this string property; helpers convert it to and from the Type enum
        /// field.
        /// </summary>
        [DataMember(Name = "type")]
        public String _s_Type { get { return Type.EnumToString(); } set { Type = value.StringToEnum<ActionType>(); } }
        [IgnoreDataMember]
        public ActionType Type;

        [DataMember(Name = "count")]
        public Int32 Count;

        [DataMember(Name = "additional")]
        public String Additional = "";
    }
}
