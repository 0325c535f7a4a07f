/*
 * Holds one member's directory profile as a data contract, mapping each property to a wire name
 * and sending every enum only through a string "_s_" twin. The constructor and the
 * post-deserialization hook both keep every collection non-null, because the serializer does not
 * run constructors. UIHomeAddress gives the UI a first home address and creates one on demand.
 * Merge copies every writable property from another profile over this one by reflection, and Clone
 * makes a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization;
using TELDERIA.Tools;
using TELDERIA.Server;
using System.Reflection;
using TELDERIA.Data;

namespace TELDERIA.Server.Wim
{
    /// <summary>
    /// Member directory profile dataframe.
    /// </summary>
    [DataContract]
    public class MemberDirProfile : AppDataFrame, IDataFrame<MemberDirProfile>
    {
        /// <summary>
        /// Starts every collection as an empty list so that code reading a freshly built profile
        /// can call Count or Add without null checks.
        /// </summary>
        public MemberDirProfile()
        {
            Emails = new List<Email>();
            Groups = new List<Interest>();
            HomeAddress = new List<Address>();
            Interests = new List<Interest>();
            Jobs = new List<Job>();
            OriginAddress = new List<Address>();
            Pasts = new List<Interest>();
            Phones = new List<Phone>();
            Studies = new List<Study>();
        }

        /// <summary>
        /// DataContractSerializer builds objects without calling the constructor, so any list
        /// missing from the payload would stay null; this hook runs after deserialization and puts
        /// an empty list in place of each null. Lists that came in the payload are left as they
        /// are.
        /// </summary>
        [OnDeserialized]
        public void Init(StreamingContext ctx)
        {
            if (null == Emails) { Emails = new List<Email>(); }
            if (null == Groups) { Groups = new List<Interest>(); }
            if (null == HomeAddress) { HomeAddress = new List<Address>(); }
            if (null == Interests) { Interests = new List<Interest>(); }
            if (null == Jobs) { Jobs = new List<Job>(); }
            if (null == OriginAddress) { OriginAddress = new List<Address>(); }
            if (null == Pasts) { Pasts = new List<Interest>(); }
            if (null == Phones) { Phones = new List<Phone>(); }
            if (null == Studies) { Studies = new List<Study>(); }
        }

        /// <summary>
        /// Not serialized; the order and spacing of the two names come from the localized format
        /// string, not from this code.
        /// </summary>
        [IgnoreDataMember]
        public String FullName { get { return string.Format(Localization.UI.FullNameFormat, FirstName, LastName); } }

        /// <summary>
        /// MemberwiseClone copies references, so the clone and the original share the same list
        /// instances: adding an email to the clone's Emails also changes the original.
        /// </summary>
        public MemberDirProfile Clone()
        {
            return (MemberDirProfile)this.MemberwiseClone();
        }
        /// <summary>
        /// This attribute applies to UIHomeAddress below, so the getter does not run during
        /// serialization.
        /// </summary>
        [IgnoreDataMember]

        public Address UIHomeAddress
        {
            get {
                // Reading this property changes the profile: an empty list gets a blank Address
                // appended, and that entry is then serialized with the profile. The UI can
                // therefore bind to fields of HomeAddress[0] even when no address exists yet.
                if (HomeAddress.Count == 0)
                {
                    HomeAddress.Add(new Address());
                }
                return HomeAddress[0];
            }
        }

        #region merge src into this

        /// <summary>
        /// Overwrites this profile with values from src profile.
        /// </summary>
        public bool Merge(MemberDirProfile src)
        {
            // Type.GetProperties() returns public properties, including those inherited from the
            // base frame, so base members such as DisplayName are copied as well.
            foreach (PropertyInfo srcProp in typeof(MemberDirProfile).GetProperties())
            {
                // Get-only members such as FullName and UIHomeAddress fail CanWrite and are
                // skipped before GetValue runs, so the UIHomeAddress getter never adds an address
                // to src. Names starting with "_s_" are skipped because their enum counterparts
                // are copied directly and need no string round trip.
                if (srcProp.CanRead && srcProp.CanWrite && !srcProp.Name.StartsWith("_s_"))
                {
                    // Every value is copied as it stands, so a null or empty field in src
                    // overwrites a filled one here. Lists are assigned by reference, so after the
                    // merge both profiles share src's list objects.
                    srcProp.SetValue(this, srcProp.GetValue(src, null), null);
                }
            }
            return false;
        }
        #endregion merge src into this

        #region dataframe props

        [DataMember(Name = "aimId")]
        public String AimId { get; set; }

        [DataMember(Name = "firstName")]
        public String FirstName { get; set; }

        [DataMember(Name = "lastName")]
        public String LastName { get; set; }

        /// <summary>
        /// Backing field with no DataMember attribute, so under the data contract it is written and
        /// read only through _s_Gender.
        /// </summary>
        Gender gender;
        [IgnoreDataMember]
        public Gender Gender { get { return gender; } set { gender = value; } }

        /// <summary>
        /// Wire form of Gender as a string; the setter parses through ValueOf, and the getter
        /// writes the enum through EnumToString. The same pattern is used for every other "_s_" member
        /// below.
        /// </summary>
        [DataMember(Name = "gender")]
        public String _s_Gender { get { return this.Gender.EnumToString(); } set { this.Gender = value.StringToEnum<Gender>(); } }

        [DataMember(Name = "homeAddress")]
        public List<Address> HomeAddress { get; set; }

        /// <summary>
        /// Has no storage of its own: the wire name "friendlyName" reads and writes the base
        /// class's DisplayName, and Merge copies that value through both properties.
        /// </summary>
        [DataMember(Name = "friendlyName")]
        public String FriendlyName { get { return this.DisplayName; } set { this.DisplayName = value; } }

        [DataMember(Name = "website1")]
        public String Website1 { get; set; }

        RelationshipStatus relationshipStatus;
        [IgnoreDataMember]
        public RelationshipStatus RelationshipStatus { get { return relationshipStatus; } set { relationshipStatus = value; } }
        [DataMember(Name = "relationshipStatus")]
        public String _s_RelationshipStatus { get { return this.RelationshipStatus.EnumToString(); } set { this.RelationshipStatus = value.StringToEnum<RelationshipStatus>(); } }

        [DataMember(Name = "lang1")]
        public String Lang1 { get; set; }

        [DataMember(Name = "jobs")]
        public List<Job> Jobs { get; set; }

        [DataMember(Name = "aboutMe")]
        public String AboutMe { get; set; }

        /// <summary>
        /// Nullable and not required, so a payload without birthDate leaves the value null instead
        /// of zero.
        /// </summary>
        [DataMember(IsRequired = false, Name = "birthDate")]
        public int? BirthDate { get; set; }

        [DataMember(Name = "privateKey")]
        public String PrivateKey { get; set; }

        /// <summary>
        /// Home origin
        /// </summary>
        [DataMember(Name = "originAddress")]
        public List<Address> OriginAddress { get; set; }

        [DataMember(Name = "lang2")]
        public String Lang2 { get; set; }

        [DataMember(Name = "lang3")]
        public String Lang3 { get; set; }

        [DataMember(Name = "validatedEmail")]
        public String ValidatedEmail { get; set; }

        [DataMember(Name = "pendingEmail")]
        public String PendingEmail { get; set; }

        [DataMember(Name = "emails")]
        public List<Email> Emails { get; set; }

        [DataMember(Name = "phones")]
        public List<Phone> Phones { get; set; }

        EducationCode education;
        [IgnoreDataMember]
        public EducationCode Education { get { return education; } set { education = value; } }
        [DataMember(Name = "education")]
        public String _s_Education { get { return this.Education.EnumToString(); } set { this.Education = value.StringToEnum<EducationCode>(); } }

        [DataMember(Name = "studies")]
        public List<Study> Studies { get; set; }

        [DataMember(Name = "interests")]
        public List<Interest> Interests { get; set; }

        [DataMember(Name = "groups")]
        public List<Interest> Groups { get; set; }

        [DataMember(Name = "pasts")]
        public List<Interest> Pasts { get; set; }

        /// <summary>
        /// Plain ints such as this one are written as they stand; a missing key leaves them at
        /// zero.
        /// </summary>
        [DataMember(Name = "anniversary")]
        public int Anniversary { get; set; }

        [DataMember(Name = "children")]
        public int Children { get; set; }

        ReligionCode religion;
        [IgnoreDataMember]
        public ReligionCode Religion { get { return religion; } set { religion = value; } }
        [DataMember(Name = "religion")]
        public String _s_Religion { get { return this.Religion.EnumToString(); } set { this.Religion = value.StringToEnum<ReligionCode>(); } }

        SexualOrientationCode sexualOrientation;
        [IgnoreDataMember]
        public SexualOrientationCode SexualOrientation { get { return sexualOrientation; } set { sexualOrientation = value; } }
        [DataMember(Name = "sexualOrientation")]
        public String _s_SexualOrientation { get { return this.SexualOrientation.EnumToString(); } set { this.SexualOrientation = value.StringToEnum<SexualOrientationCode>(); } }

        [DataMember(Name = "smoking")]
        public bool Smoking { get; set; }

        [DataMember(Name = "height")]
        public int Height { get; set; }

        HairColorCode hairColor;
        [IgnoreDataMember]
        public HairColorCode HairColor { get { return hairColor; } set { hairColor = value; } }
        [DataMember(Name = "hairColor")]
        public String _s_HairColor { get { return this.HairColor.EnumToString(); } set { this.HairColor = value.StringToEnum<HairColorCode>(); } }

        [DataMember(Name = "tz")]
        public int Tz { get; set; } // timezone offset

        [DataMember(Name = "online")]
        public bool Online { get; set; }

        /// <summary>
        /// list of those user's ICQ partner's ids
        /// </summary>
        [DataMember(Name = "partnerIds")]
        public String PartnerIds { get; set; }

        [DataMember(Name = "photo")]
        public bool Photo { get; set; }

        [DataMember(Name = "localLangCd")]
        public String LocalLangCd { get; set; }

        [DataMember(Name = "lastupdated")]
        public int Lastupdated { get; set; }

        ICQUserType userType;
        [IgnoreDataMember]
        public ICQUserType UserType { get { return userType; } set { userType = value; } }
        [DataMember(Name = "userType")]
        public String _s_UserType { get { return this.UserType.EnumToString(); } set { this.UserType = value.StringToEnum<ICQUserType>(); } }

        [DataMember(Name = "allowEmail")]
        public bool AllowEmail { get; set; } // may be sent ICQ emails

        HideLevel hideLevel;
        [IgnoreDataMember]
        public HideLevel HideLevel { get { return hideLevel; } set { hideLevel = value; } }
        [DataMember(Name = "hideLevel")]
        public String _s_HideLevel { get { return this.HideLevel.EnumToString(); } set { this.HideLevel = value.StringToEnum<HideLevel>(); } }

        [DataMember(Name = "betaFlag")]
        public int BetaFlag { get; set; }

        [DataMember(Name = "statusLine")]
        public String StatusLine { get; set; }

        [DataMember(Name = "hideFlag")]
        public bool HideFlag { get; set; }

        [DataMember(Name = "autoSms")]
        public bool AutoSms { get; set; } // flag on for all the sms that they receive

        [DataMember(Name = "validatedCellular")]
        public String ValidatedCellular { get; set; } // CellPhone only legacy. assume its validated

        [DataMember(Name = "authRequired")]
        public bool AuthRequired { get; set; }

        [DataMember(Name = "webAware")]
        public bool WebAware { get; set; }

        /// <summary>
        /// The matchFlag wire value is a string like the other enums; an unparseable value goes
        /// through StringToEnum, whose result decides what MatchFlag holds.
        /// </summary>
        MatchFlagCode matchFlag;
        [IgnoreDataMember]
        public MatchFlagCode MatchFlag { get { return matchFlag; } set { matchFlag = value; } }
        [DataMember(Name = "matchFlag")]
        public string _s_MatchFlag { get { return this.MatchFlag.EnumToString(); } set { this.MatchFlag = value.StringToEnum<MatchFlagCode>(); } }

        [DataMember(Name = "allowSearchable")]
        public string AllowSearchable { get; set; }

        [DataMember(Name = "allowEditInfo")]
        public String AllowEditInfo { get; set; }

        [DataMember(Name = "searchableDefault")]
        public string SearchableDefault { get; set; }

        [DataMember(Name = "showMyBIDefault")]
        public string ShowMyBIDefault { get; set; }

		#endregion

	}
}
