/*
 * Describes one education entry: the year, the institute type, name, degree and major. The
 * institute type is kept as an InstituteCode enum and exchanged as a string.
 */
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim
{
    [DataContractAttribute]
    public class Study
    {
        [DataMemberAttribute(Name = "studiesYear")] public int StudiesYear = 0;
        /// <summary>
        /// Excluded from serialization; instituteType below carries it.
        /// </summary>
        [IgnoreDataMemberAttribute]
        public InstituteCode InstituteType;

        /// <summary>
        /// The getter formats with EnumToString and the setter parses with StringToEnum.
        /// </summary>
        [DataMemberAttribute(Name = "instituteType")]
        public string _s_InstituteType
        {
            get { return InstituteType.EnumToString(); }
            set { InstituteType = value.StringToEnum<InstituteCode>(); }
        }

        [DataMemberAttribute(Name = "instituteName")] public string InstituteName = "";
        [DataMemberAttribute(Name = "degree")] public string Degree = "";
        [DataMemberAttribute(Name = "major")] public string Major = "";
    }
}
