/*
 * Defines the data contracts that carry Wim server requests and responses, covering IM service
 * activity and filters, API keys, locations, jobs, media and login results, and maps each field to
 * a fixed wire key through DataMember names. Enum-valued data is kept in a typed field marked
 * IgnoreDataMember and is reached by the serializer only through a string property prefixed with
 * _s_, whose getter calls EnumToString and whose setter calls StringToEnum from TELDERIA.Tools.
 * Most string fields start as empty strings, list fields are left null until assigned, and
 * KeyResult and MemberDirInfo create their nested object up front. The login response classes use
 * XmlType attributes on plain lowercase fields, and the phone-login classes carry no serialization
 * attributes at all.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELDERIA.Tools;

namespace TELDERIA.Server.Wim {
	/// <summary>
	/// Describes a group of broadcast location points as a box given by two corners (lat1/lon1 and
	/// lat2/lon2), along with how many distinct points fall in it and their average age; a new
	/// instance has every number at zero and an empty name.
	/// </summary>
	[DataContract]
	public class IMConversationLocation {
		/// <summary>
		/// distinct location points 
		/// </summary>
		[DataMember(Name = "count")]
		public int Count = default(int);
		/// <summary>
		/// average age of the location points 
		/// </summary>
		[DataMember(Name = "age")]
		public int Age = default(int);
		/// <summary>
		/// Userover south-left latitude 
		/// </summary>
		[DataMember(Name = "lat1")]
		public float Lat1 = default(float);
		/// <summary>
		/// Userover south-left longitude
		/// </summary>
		[DataMember(Name = "lon1")]
		public float Lon1 = default(float);
		/// <summary>
		/// Userover north-right latitude
		/// </summary>
		[DataMember(Name = "lat2")]
		public float Lat2 = default(float);
		/// <summary>
		/// Userover north-right longitude 
		/// </summary>
		[DataMember(Name = "lon2")]
		public float Lon2 = default(float);
		/// <summary>
		/// user who is broadcasting
		/// </summary>
		[DataMember(Name = "name")]
		public string Name = "";
	}
	/// <summary>
	/// Three values sent together under the keys enabled, confirmed and phone; a new instance reads
	/// false, false and an empty phone string.
	/// </summary>
	[DataContract]
	public class IMFData {
		[DataMember(Name = "enabled")]
		public bool Enabled = default(bool);
		[DataMember(Name = "confirmed")]
		public bool Confirmed = default(bool);
		[DataMember(Name = "phone")]
		public string Phone = "";
	}
	/// <summary>
	/// Unlike most classes here, every string field starts null, Id explicitly and the rest by
	/// default, so readers must check them for null rather than for empty text; Size is an int, so
	/// it cannot hold a value above int.MaxValue.
	/// </summary>
	[DataContract]
	public class ImFileData {
		[DataMember(Name = "id")]
		public string Id = null;
		[DataMember(Name = "mimeType")]
		public string MimeType;
		[DataMember(Name = "thumbUrl")]
		public string ThumbUrl;
		[DataMember(Name = "url")]
		public string Url;
		[DataMember(Name = "name")]
		public string Name;
		[DataMember(Name = "md5")]
		public string Md5;
		[DataMember(Name = "size")]
		public int Size;
	}
	/// <summary>
	/// A single point rather than the two-corner box of IMConversationLocation; coordinates are
	/// floats here, while Location and LifestreamStatusData carry lat and lon as strings.
	/// </summary>
	[DataContract]
	public class IMLocation {
		/// <summary>
		/// distinct location points
		/// </summary>
		[DataMember(Name = "count")]
		public int Count = default(int);
		/// <summary>
		/// latitude
		/// </summary>
		[DataMember(Name = "lat")]
		public float Lat = default(float);
		/// <summary>
		/// longitude
		/// </summary>
		[DataMember(Name = "lon")]
		public float Lon = default(float);
		/// <summary>
		/// user who is broadcasting
		/// </summary>
		[DataMember(Name = "name")]
		public string Name = "";
	}
	/// <summary>
	/// Activities has no initializer, so it stays null until it is assigned; numMatch and
	/// numRemaining travel as separate counts, and nothing in this class ties them to the size of
	/// the list.
	/// </summary>
	[DataContract]
	public class IMServActivityInfo {
		[DataMember(Name = "code")]
		public int Code = default(int);
		[DataMember(Name = "numMatch")]
		public int NumMatch = default(int);
		[DataMember(Name = "numRemaining")]
		public int NumRemaining = default(int);
		[DataMember(Name = "activities")]
		public List<IMServActivityRecord> Activities;  
		[DataMember(Name = "imserv")]
		public string Imserv = "";
	}
	[DataContract]
	public class IMServActivityRecord {
		/// <summary>
		/// The serializer skips this typed field; its value goes on the wire only as text through
		/// _s_Action below.
		/// </summary>
		[IgnoreDataMember]
		public IMServActivityType Action;
		/// <summary>
		/// Serializing runs the getter, which turns Action into text with EnumToString, and
		/// deserializing runs the setter, which parses the incoming text back into Action with
		/// StringToEnum; every other _s_ property in this file works the same way for its own enum.
		/// </summary>
		[DataMember(Name = "action")]
		public string _s_Action { get { return Action.EnumToString(); } set { Action = value.StringToEnum<IMServActivityType>(); } }
		[DataMember(Name = "timestamp")]
		public int Timestamp = default(int);
		[DataMember(Name = "member1")]
		public string Member1 = "";
		[DataMember(Name = "member2")]
		public string Member2 = "";
	}
	/// <summary>
	/// Selects IM service members by a startTime/endTime window, a member type, a name and a regex;
	/// both times are ints with no initializer, so they serialize as 0 unless set.
	/// </summary>
	[DataContract]
	public class IMServFilter {
		[DataMember(Name = "startTime")]
		public int StartTime;  
		[DataMember(Name = "endTime")]
		public int EndTime;  
		[IgnoreDataMember]
		public MemberType MemberType;
		/// <summary>
		/// Serializing a filter runs this getter, so MemberType must hold a value that
		/// EnumToString can turn into text.
		/// </summary>
		[DataMember(Name = "memberType")]
		public string _s_MemberType { get { return MemberType.EnumToString(); } set { MemberType = value.StringToEnum<MemberType>(); } }		
		[DataMember(Name = "name")]
		public string Name = "";
		[DataMember(Name = "regex")]
		public string Regex = "";
	}
	/// <summary>
	/// One stored IM: a date held as an int plus sender and message strings.
	/// </summary>
	[DataContract]
	public class IMServIM {
		[DataMember(Name = "date")]
		public int Date;  
		[DataMember(Name = "sender")]
		public string Sender = "";
		[DataMember(Name = "message")]
		public string Message = "";
	}
	/// <summary>
	/// Works like IMServFilter but matches on message text and also carries a sort order, so
	/// serializing it runs two enum-to-text getters, MemberType and SortOrder.
	/// </summary>
	[DataContract]
	public class IMServIMFilter {
		[DataMember(Name = "startTime")]
		public int StartTime;  
		[DataMember(Name = "endTime")]
		public int EndTime;  
		[IgnoreDataMember]
		public MemberType MemberType;
		[DataMember(Name = "memberType")]
		public string _s_MemberType { get { return MemberType.EnumToString(); } set { MemberType = value.StringToEnum<MemberType>(); } }		
		[IgnoreDataMember]
		public IMServSortOrderType SortOrder;
		[DataMember(Name = "sortOrder")]
		public string _s_SortOrder { get { return SortOrder.EnumToString(); } set { SortOrder = value.StringToEnum<IMServSortOrderType>(); } }		
		[DataMember(Name = "message")]
		public string Message = "";
		[DataMember(Name = "regex")]
		public string Regex = "";
	}
	/// <summary>
	/// A member entry whose type passes as text under memberType, plus the member, the member who
	/// invited them, and whether an owner transfer invitation is pending.
	/// </summary>
	[DataContract]
	public class IMServMemberInfo {
		[IgnoreDataMember]
		public MemberType MemberType;
		[DataMember(Name = "memberType")]
		public string _s_MemberType { get { return MemberType.EnumToString(); } set { MemberType = value.StringToEnum<MemberType>(); } }
		[DataMember(Name = "ownerTransferInvited")]
		public bool OwnerTransferInvited;
		[DataMember(Name = "member")]
		public string Member = "";
		[DataMember(Name = "inviter")]
		public string Inviter = "";
	}
	/// <summary>
	/// Pairs a member with a result code; the code is held as IMServResultCodeValue and sent as
	/// text under resultCode.
	/// </summary>
	[DataContract]
	public class IMServResultCode {
		[IgnoreDataMember]
		public IMServResultCodeValue ResultCode;
		[DataMember(Name = "resultCode")]
		public string _s_ResultCode { get { return ResultCode.EnumToString(); } set { ResultCode = value.StringToEnum<IMServResultCodeValue>(); } }
		[DataMember(Name = "member")]
		public string Member = "";
	}
	/// <summary>
	/// An interest entry: an InterestCode sent as text under code, plus free text.
	/// </summary>
	[DataContract]
	public class Interest {
		[IgnoreDataMember]
		public InterestCode Code;
		[DataMember(Name = "code")]
		public string _s_Code { get { return Code.EnumToString(); } set { Code = value.StringToEnum<InterestCode>(); } }
		[DataMember(Name = "text")]
		public string Text = "";
	}
	/// <summary>
	/// Result for one invitee: a status from InviteeResultCodeValue sent as text, plus the email
	/// and token strings.
	/// </summary>
	[DataContract]
	public class InviteeResult {
		[IgnoreDataMember]
		public InviteeResultCodeValue Status;
		[DataMember(Name = "status")]
		public string _s_Status { get { return Status.EnumToString(); } set { Status = value.StringToEnum<InviteeResultCodeValue>(); } }
		[DataMember(Name = "email")]
		public string Email = "";
		[DataMember(Name = "token")]
		public string Token = "";
	}
	/// <summary>
	/// Industry and SubIndustry are two independent enum fields, each with its own _s_ property, so
	/// each is converted to and from text separately.
	/// </summary>
	[DataContract]
	public class Job {
		[IgnoreDataMember]
		public IndustryCode Industry;
		[DataMember(Name = "industry")]
		public string _s_Industry { get { return Industry.EnumToString(); } set { Industry = value.StringToEnum<IndustryCode>(); } }		
		[IgnoreDataMember]
		public SubIndustryCode SubIndustry;
		[DataMember(Name = "subIndustry")]
		public string _s_SubIndustry { get { return SubIndustry.EnumToString(); } set { SubIndustry = value.StringToEnum<SubIndustryCode>(); } }		
		[DataMember(Name = "startDate")]
		public int StartDate = default(int);
		[DataMember(Name = "endDate")]
		public int EndDate = default(int);
		[DataMember(Name = "title")]
		public string Title = "";
		[DataMember(Name = "company")]
		public string Company = "";
		[DataMember(Name = "website")]
		public string Website = "";
		[DataMember(Name = "department")]
		public string Department = "";
		[DataMember(Name = "street")]
		public string Street = "";
		[DataMember(Name = "city")]
		public string City = "";
		[DataMember(Name = "state")]
		public string State = "";
		[DataMember(Name = "zip")]
		public string Zip = "";
		[DataMember(Name = "country")]
		public string Country = "";
	}
	/// <summary>
	/// An allowed IP entry as an ip string and a mask string; neither value is parsed or checked
	/// here.
	/// </summary>
	[DataContract]
	public class KeyAllowIP {
		[DataMember(Name = "ip")]
		public string Ip = "";
		[DataMember(Name = "mask")]
		public string Mask = "";
	}
	/// <summary>
	/// A named counter with its count and the int setTime at which it was set.
	/// </summary>
	[DataContract]
	public class KeyAppCounter {
		[DataMember(Name = "count")]
		public int Count = default(int);
		[DataMember(Name = "setTime")]
		public int SetTime = default(int);
		[DataMember(Name = "name")]
		public string Name = "";
	}
	[DataContract]
	public class KeyAppData {
		[DataMember(Name = "name")]
		public string Name = "";
		[DataMember(Name = "value")]
		public string Value = "";
	}
	/// <summary>
	/// Pairs a name/value with a KeyMatchType that is sent as text under match.
	/// </summary>
	[DataContract]
	public class KeyAppMatch {
		[IgnoreDataMember]
		public KeyMatchType Match;
		[DataMember(Name = "match")]
		public string _s_Match { get { return Match.EnumToString(); } set { Match = value.StringToEnum<KeyMatchType>(); } }
		[DataMember(Name = "name")]
		public string Name = "";
		[DataMember(Name = "value")]
		public string Value = "";
	}
	/// <summary>
	/// Collects the settings of one key; the five list fields (allowIPs, appDataArray,
	/// appMatchArray, fingerPrints, referers, usageLimits aside from the first) and every other
	/// list here start null, while the string fields start empty, so suspended and authRequired are
	/// text, not booleans.
	/// </summary>
	[DataContract]
	public class KeyAttributes {
		[DataMember(Name = "confirmedDate")]
		public int ConfirmedDate = default(int);
		[DataMember(Name = "allowIPs")]
		public List<KeyAllowIP> AllowIPs;  
		[DataMember(Name = "appDataArray")]
		public List<KeyAppData> AppDataArray;  
		[DataMember(Name = "appMatchArray")]
		public List<KeyAppMatch> AppMatchArray;  
		[DataMember(Name = "description")]
		public string Description = "";
		/// <summary>
		/// Held as the typed Mode and sent as text under mode through the property below.
		/// </summary>
		[IgnoreDataMember]
		public Mode Mode;
		[DataMember(Name = "mode")]
		public string _s_Mode { get { return Mode.EnumToString(); } set { Mode = value.StringToEnum<Mode>(); } }		
		[DataMember(Name = "authRequired")]
		public string AuthRequired = "";
		[DataMember(Name = "email")]
		public string Email = "";
		[DataMember(Name = "fileName")]
		public string FileName = "";
		[DataMember(Name = "firstName")]
		public string FirstName = "";
		[DataMember(Name = "lastName")]
		public string LastName = "";
		[DataMember(Name = "appName")]
		public string AppName = "";
		[DataMember(Name = "suspended")]
		public string Suspended = "";
		[DataMember(Name = "url")]
		public string Url = "";
		[DataMember(Name = "fingerPrints")]
		public List<KeyFingerPrint> FingerPrints;  
		[DataMember(Name = "referers")]
		public List<KeyReferrer> Referers;  
		/// <summary>
		/// Carried as an ordinary string member and serialized under cipherSecret like any other
		/// field of this class.
		/// </summary>
		[DataMember(Name = "cipherSecret")]
		public string CipherSecret = "";
		[DataMember(Name = "usageLimits")]
		public List<KeyUsageLimit> UsageLimits;  
	}
	/// <summary>
	/// One fingerprint record: an int date, a hash, a description, a file name and a kvName/kvValue
	/// pair.
	/// </summary>
	[DataContract]
	public class KeyFingerPrint {
		[DataMember(Name = "date")]
		public int Date = default(int);
		[DataMember(Name = "hash")]
		public string Hash = "";
		[DataMember(Name = "description")]
		public string Description = "";
		[DataMember(Name = "fileName")]
		public string FileName = "";
		[DataMember(Name = "kvName")]
		public string KvName = "";
		[DataMember(Name = "kvValue")]
		public string KvValue = "";
	}
	[DataContract]
	public class KeyKV {
		[DataMember(Name = "name")]
		public string Name = "";
		[DataMember(Name = "value")]
		public string Value = "";
	}
	/// <summary>
	/// Port is held as a string, so values such as an empty port travel as text rather than as a
	/// number.
	/// </summary>
	[DataContract]
	public class KeyReferrer {
		[DataMember(Name = "protocol")]
		public string Protocol = "";
		[DataMember(Name = "host")]
		public string Host = "";
		[DataMember(Name = "port")]
		public string Port = "";
		[DataMember(Name = "path")]
		public string Path = "";
	}
	/// <summary>
	/// Describes one key: KeyType and SubType are typed enums sent as text, and the create, modify
	/// and expire dates are ints.
	/// </summary>
	[DataContract]
	public class KeyResult {
		[IgnoreDataMember]
		public KeyTypeCode KeyType;
		[DataMember(Name = "keyType")]
		public string _s_KeyType { get { return KeyType.EnumToString(); } set { KeyType = value.StringToEnum<KeyTypeCode>(); } }		
		[IgnoreDataMember]
		public KeySubTypeCode SubType;
		[DataMember(Name = "subType")]
		public string _s_SubType { get { return SubType.EnumToString(); } set { SubType = value.StringToEnum<KeySubTypeCode>(); } }		
		[DataMember(Name = "id")]
		public string Id = "";
		[DataMember(Name = "owner")]
		public string Owner = "";
		[DataMember(Name = "createDate")]
		public int CreateDate = default(int);
		[DataMember(Name = "modifyDate")]
		public int ModifyDate = default(int);
		[DataMember(Name = "expireDate")]
		public int ExpireDate = default(int);
		[DataMember(Name = "ruleSet")]
		public string RuleSet = "";
		/// <summary>
		/// Created up front, so code can set attributes on a new KeyResult without creating a
		/// KeyAttributes first.
		/// </summary>
		[DataMember(Name = "attributes")]
		public KeyAttributes Attributes = new KeyAttributes();
	}
	/// <summary>
	/// Usage figures for one key: peak users, session count, IMs sent and received, and firstPeakTS
	/// as an int.
	/// </summary>
	[DataContract]
	public class KeyStats {
		[DataMember(Name = "key")]
		public string Key = "";
		[DataMember(Name = "peakUsers")]
		public int PeakUsers = default(int);
		[DataMember(Name = "sessions")]
		public int Sessions = default(int);
		[DataMember(Name = "imsSent")]
		public int ImsSent = default(int);
		[DataMember(Name = "imsReceived")]
		public int ImsReceived = default(int);
		[DataMember(Name = "firstPeakTS")]
		public int FirstPeakTS = default(int);
	}
	/// <summary>
	/// One usage limit: a count allowed over a duration, both ints defaulting to 0.
	/// </summary>
	[DataContract]
	public class KeyUsageLimit {
		[DataMember(Name = "count")]
		public int Count = default(int);
		[DataMember(Name = "duration")]
		public int Duration = default(int);
	}
	/// <summary>
	/// NumMediaIds and MediaIds are separate members, and MediaIds starts null; nothing here keeps
	/// the count equal to the list length.
	/// </summary>
	[DataContract]
	public class LifestreamStatusData {
		[DataMember(Name = "activityId")]
		public string ActivityId = "";
		[DataMember(Name = "numComments")]
		public int NumComments = default(int);
		[DataMember(Name = "numMediaIds")]
		public int NumMediaIds = default(int);
		[DataMember(Name = "mediaIds")]
		public List<string> MediaIds;  
		[DataMember(Name = "locationId")]
		public string LocationId = "";
		[DataMember(Name = "lat")]
		public string Lat = "";
		[DataMember(Name = "lon")]
		public string Lon = "";
	}
	/// <summary>
	/// Every member, coordinates and accuracy included, is a string, so a caller has to parse lat
	/// and lon before doing any arithmetic.
	/// </summary>
	[DataContract]
	public class Location {
		[DataMember(Name = "desc")]
		public string Desc = "";
		[DataMember(Name = "street")]
		public string Street = "";
		[DataMember(Name = "city")]
		public string City = "";
		[DataMember(Name = "country")]
		public string Country = "";
		[DataMember(Name = "state")]
		public string State = "";
		[DataMember(Name = "postcode")]
		public string Postcode = "";
		[DataMember(Name = "accuracy")]
		public string Accuracy = "";
		[DataMember(Name = "lat")]
		public string Lat = "";
		[DataMember(Name = "lon")]
		public string Lon = "";
		[DataMember(Name = "accu_string")]
		public string AccuString = "";
	}
	/// <summary>
	/// Gives location access to one aimId, limited by a list of QuietHours that starts null.
	/// </summary>
	[DataContract]
	public class LocationAllow {
		[DataMember(Name = "aimId")]
		public string AimId = "";
		[DataMember(Name = "quietHours")]
		public List<QuietHours> QuietHours;  
	}
	[DataContract]
	public class LocationFilter {
		[DataMember(Name = "name")]
		public string Name = "";
	}
	/// <summary>
	/// A named location group with string lat/lon, an int radius, and nearMe and hideFlag booleans
	/// that default to false.
	/// </summary>
	[DataContract]
	public class LocationSmartGroupInfo {
		[DataMember(Name = "name")]
		public string Name = "";
		[DataMember(Name = "lat")]
		public string Lat = "";
		[DataMember(Name = "lon")]
		public string Lon = "";
		[DataMember(Name = "radius")]
		public int Radius = default(int);
		[DataMember(Name = "nearMe")]
		public bool NearMe = default(bool);
		[DataMember(Name = "hideFlag")]
		public bool HideFlag = default(bool);
	}
    /// <summary>
    /// Extends WimResponseBase with a single data field and uses no DataContract attributes;
    /// DebuggerStepThrough makes the debugger step over its code.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    public class LoginClientResponse : WimResponseBase
    {
        public LoginClientResponseData data;
    }

    /// <summary>
    /// Marked for XML serialization as an anonymous type in a fixed namespace; each public field is
    /// written and read under its own lowercase name.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://api.login.aol.com")]
    public class LoginClientResponseData
    {
        public LoginClientResponseDataToken token;

        public string sessionSecret;

        /// <summary>
        /// An int, unlike expiresIn in the token class, which is held as a string.
        /// </summary>
        public int hostTime;

        public string loginId;
        
        /// <summary>
        /// Holds the info and context strings of a login challenge.
        /// </summary>
        public LoginClientResponseDataChallenge challenge;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://api.login.aol.com")]
    public class LoginClientResponseDataChallenge
    {
        
        public string info;
        
        public string context;
    }

    /// <summary>
    /// expiresIn is a string, so callers must parse it before using it as a number of any kind.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://api.login.aol.com")]
    public class LoginClientResponseDataToken
    {
        
        public string expiresIn;
        
        public string a;
    }

	/// <summary>
	/// Has no serialization attributes; it carries a sessionKey instead of the sessionSecret of
	/// LoginClientResponseData, plus an autoCreated flag.
	/// </summary>
	public class LoginWithPhoneNumberData
	{
		public string loginId;
		public LoginWithPhoneNumberToken token;
		public string sessionKey;
		public int hostTime;
		public bool autoCreated;
	}


	public class LoginWithPhoneNumberToken
	{
		public string expiresIn;
		public string a;
	}
	/// <summary>
	/// Size and address of a media item: int height and width, both 0 by default, plus a url.
	/// </summary>
	[DataContract]
	public class MediaContent {
		[DataMember(Name = "height")]
		public int Height = default(int);
		[DataMember(Name = "width")]
		public int Width = default(int);
		[DataMember(Name = "url")]
		public string Url = "";
	}
	/// <summary>
	/// Same shape as MediaContent, kept as its own type for the thumbnail.
	/// </summary>
	[DataContract]
	public class MediaThumbnail {
		[DataMember(Name = "height")]
		public int Height = default(int);
		[DataMember(Name = "width")]
		public int Width = default(int);
		[DataMember(Name = "url")]
		public string Url = "";
	}
	[DataContract]
	public class MediaTitle {
		[DataMember(Name = "contentValue")]
		public string ContentValue = "";
	}
	/// <summary>
	/// Profile is created up front, so a new MemberDirInfo never holds a null profile until
	/// something assigns one.
	/// </summary>
	[DataContract]
	public class MemberDirInfo {
		[DataMember(Name = "profile")]
		public MemberDirProfile Profile = new MemberDirProfile();
	}
}
