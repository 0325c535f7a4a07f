/*
 * Declares the named values and data shapes used for the Wim protocol and for the client around
 * it. The enums in the first namespace pair each member with a WimValue string. The interfaces
 * that follow give each property a key through a DataMember name, and some of them use those enums
 * and WimContact as property types, so the enums and the shapes are read together. The later
 * namespaces add plain numeric and [Flags] enums for app data, connection, contact, message and
 * upload state, along with a few small helper types.
 */
using System;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using TELDERIA;
using System.Runtime.Serialization;
using TELDERIA.Server.Wim;
 
namespace TELDERIA.Server.Wim
{
	#region EnumsWimProtocol
	/* Wim Protocol Enumerations */ 
 	
	public enum IMServResultCodeValue{
	
		/// <summary>
		/// Members have no explicit numbers, so each takes its position from zero: _0 is 0, _4 is
		/// 1, _5 is 2, and the last of the 66, _803, is 65. Casting a member to int therefore does
		/// not give the code in its name or WimValue string. Inserting a member in the middle
		/// shifts the integer of every member after it.
		/// </summary>
		[WimValue("0")]
		_0,
		[WimValue("4")]
		_4,
		[WimValue("5")]
		_5,
		[WimValue("6")]
		_6,
		[WimValue("8")]
		_8,
		[WimValue("9")]
		_9,
		[WimValue("10")]
		_10,
		[WimValue("11")]
		_11,
		[WimValue("13")]
		_13,
		[WimValue("15")]
		_15,
		[WimValue("16")]
		_16,
		[WimValue("17")]
		_17,
		[WimValue("18")]
		_18,
		[WimValue("19")]
		_19,
		[WimValue("20")]
		_20,
		[WimValue("22")]
		_22,
		[WimValue("23")]
		_23,
		[WimValue("26")]
		_26,
		[WimValue("27")]
		_27,
		[WimValue("29")]
		_29,
		[WimValue("33")]
		_33,
		[WimValue("34")]
		_34,
		[WimValue("70")]
		_70,
		[WimValue("80")]
		_80,
		[WimValue("81")]
		_81,
		[WimValue("82")]
		_82,
		[WimValue("83")]
		_83,
		[WimValue("84")]
		_84,
		[WimValue("85")]
		_85,
		[WimValue("86")]
		_86,
		[WimValue("90")]
		_90,
		[WimValue("91")]
		_91,
		[WimValue("95")]
		_95,
		[WimValue("100")]
		_100,
		[WimValue("101")]
		_101,
		[WimValue("200")]
		_200,
		[WimValue("300")]
		_300,
		[WimValue("302")]
		_302,
		[WimValue("303")]
		_303,
		[WimValue("304")]
		_304,
		[WimValue("305")]
		_305,
		[WimValue("306")]
		_306,
		[WimValue("307")]
		_307,
		[WimValue("400")]
		_400,
		[WimValue("401")]
		_401,
		[WimValue("402")]
		_402,
		[WimValue("403")]
		_403,
		[WimValue("404")]
		_404,
		[WimValue("500")]
		_500,
		[WimValue("501")]
		_501,
		[WimValue("503")]
		_503,
		[WimValue("504")]
		_504,
		[WimValue("520")]
		_520,
		[WimValue("521")]
		_521,
		[WimValue("522")]
		_522,
		[WimValue("523")]
		_523,
		[WimValue("600")]
		_600,
		[WimValue("601")]
		_601,
		[WimValue("602")]
		_602,
		[WimValue("603")]
		_603,
		[WimValue("604")]
		_604,
		[WimValue("605")]
		_605,
		[WimValue("800")]
		_800,
		[WimValue("801")]
		_801,
		[WimValue("802")]
		_802,
		[WimValue("803")]
		_803
	}
	
	/// <summary>
	/// Wire strings are camel case and members are Pascal case, so MyInfo.ToString() gives
	/// "MyInfo", not "myInfo". The string "lifestream" also belongs to IMFServiceType, so one
	/// string can map to members of different enums.
	/// </summary>
	public enum EventType{
		
		[WimValue("myInfo")]
		MyInfo,
		[WimValue("presence")]
		Presence,
		[WimValue("buddylist")]
		Buddylist,
		[WimValue("typing")]
		Typing,
		[WimValue("im")]
		Im,
		[WimValue("dataIM")]
		DataIM,
		[WimValue("clientError")]
		ClientError,
		[WimValue("sessionEnded")]
		SessionEnded,
		[WimValue("offlineIM")]
		OfflineIM,
		[WimValue("sentIM")]
		SentIM,
		[WimValue("sentDataIM")]
		SentDataIM,
		[WimValue("siteFeed")]
		SiteFeed,
		[WimValue("lifestream")]
		Lifestream,
		[WimValue("userAddedToBuddyList")]
		UserAddedToBuddyList,
		[WimValue("alert")]
		Alert,
		[WimValue("service")]
		Service
	}
	
	public enum IMChannel{
		
		[WimValue("text")]
		Text,
		[WimValue("data")]
		Data
	}
	
	/// <summary>
	/// "invite" recurs in IMServRightsType and BlockType, and "deny" recurs in AkesEvalAccessCode.
	/// A lookup from a string to a member has to know which enum it targets.
	/// </summary>
	public enum DataIMType{
		
		[WimValue("invite")]
		Invite,
		[WimValue("accept")]
		Accept,
		[WimValue("deny")]
		Deny,
		[WimValue("data")]
		Data,
		[WimValue("end")]
		End
	}
	
	public enum ExpressionType{
		
		[WimValue("miniIcon")]
		MiniIcon,
		[WimValue("buddyIcon")]
		BuddyIcon,
		[WimValue("bigBuddyIcon")]
		BigBuddyIcon,
		[WimValue("arriveSound")]
		ArriveSound,
		[WimValue("departSound")]
		DepartSound,
		[WimValue("imSound")]
		ImSound,
		[WimValue("imChrome")]
		ImChrome,
		[WimValue("superBuddy")]
		SuperBuddy,
		[WimValue("immersiveChromeXML")]
		ImmersiveChromeXML,
		[WimValue("superBuddyXML")]
		SuperBuddyXML,
		[WimValue("icqExtra")]
		IcqExtra,
		[WimValue("imBackground")]
		ImBackground,
		[WimValue("imChromeXML")]
		ImChromeXML,
		[WimValue("emoticon")]
		Emoticon,
	}
	
	public enum IMReplyToType{
		
		[WimValue("sender")]
		Sender,
		[WimValue("imserv")]
		Imserv
	}
	
	public enum IMLocationType{
		
		[WimValue("minute")]
		Minute,
		[WimValue("hour")]
		Hour,
		[WimValue("day")]
		Day
	}
	
	public enum IMFServiceType{
		
		[WimValue("imf")]
		Imf,
		[WimValue("lifestream")]
		Lifestream
	}
	
	/// <summary>
	/// "enabled" is also a string in IMServSettingsType, with a different integer there (5) than
	/// here (12).
	/// </summary>
	public enum IMServActivityType{
		
		[WimValue("memberJoin")]
		MemberJoin,
		[WimValue("memberLeft")]
		MemberLeft,
		[WimValue("inviteAccepted")]
		InviteAccepted,
		[WimValue("inviteTransferAccepted")]
		InviteTransferAccepted,
		[WimValue("inviteRejected")]
		InviteRejected,
		[WimValue("inviteTransferRejected")]
		InviteTransferRejected,
		[WimValue("inviteExpired")]
		InviteExpired,
		[WimValue("inviteTransferExpired")]
		InviteTransferExpired,
		[WimValue("ownerChange")]
		OwnerChange,
		[WimValue("becameEditor")]
		BecameEditor,
		[WimValue("quitEditor")]
		QuitEditor,
		[WimValue("disabled")]
		Disabled,
		[WimValue("enabled")]
		Enabled,
		[WimValue("inviteJoin")]
		InviteJoin,
		[WimValue("inviteOwnerTransferred")]
		InviteOwnerTransferred
	}
	
	public enum IMServRightsType{
		
		[WimValue("invite")]
		Invite,
		[WimValue("approve")]
		Approve,
		[WimValue("ownerTransfer")]
		OwnerTransfer,
		[WimValue("delete")]
		Delete,
		[WimValue("approveIM")]
		ApproveIM,
		[WimValue("manageDescription")]
		ManageDescription,
		[WimValue("manageFriendlyName")]
		ManageFriendlyName,
		[WimValue("manageBLDisplay")]
		ManageBLDisplay,
		[WimValue("manageImsReplyTo")]
		ManageImsReplyTo,
		[WimValue("manageEnabled")]
		ManageEnabled,
		[WimValue("manageSendIms")]
		ManageSendIms,
		[WimValue("removeMember")]
		RemoveMember,
		[WimValue("removeOwner")]
		RemoveOwner,
		[WimValue("removeNonMember")]
		RemoveNonMember,
		[WimValue("removeEditor")]
		RemoveEditor,
		[WimValue("removeModerator")]
		RemoveModerator,
		[WimValue("removeIMServ")]
		RemoveIMServ
	}
	
	public enum IMServSettingsType{
		
		[WimValue("description")]
		Description,
		[WimValue("membershipType")]
		MembershipType,
		[WimValue("imReplyType")]
		ImReplyType,
		[WimValue("sendIMs")]
		SendIMs,
		[WimValue("displayType")]
		DisplayType,
		[WimValue("enabled")]
		Enabled,
		[WimValue("friendly")]
		Friendly
	}
	
	public enum BLDisplayType{
		
		[WimValue("withMembers")]
		WithMembers,
		[WimValue("withoutMembers")]
		WithoutMembers
	}
	
	public enum ICQUserType{
		
		[WimValue("icq")]
		Icq,
		[WimValue("compad")]
		Compad,
		[WimValue("oldIcq")]
		OldIcq
	}
	
	/// <summary>
	/// These names run from 0 to 16 without gaps and in order, so each member's integer equals the
	/// number in its string; for example, _12 is 12. That match holds only while the list stays
	/// gapless and ordered.
	/// </summary>
	public enum ICBMErrors{
		
		[WimValue("0")]
		_0,
		[WimValue("1")]
		_1,
		[WimValue("2")]
		_2,
		[WimValue("3")]
		_3,
		[WimValue("4")]
		_4,
		[WimValue("5")]
		_5,
		[WimValue("6")]
		_6,
		[WimValue("7")]
		_7,
		[WimValue("8")]
		_8,
		[WimValue("9")]
		_9,
		[WimValue("10")]
		_10,
		[WimValue("11")]
		_11,
		[WimValue("12")]
		_12,
		[WimValue("13")]
		_13,
		[WimValue("14")]
		_14,
		[WimValue("15")]
		_15,
		[WimValue("16")]
		_16
	}
	
	public enum AkesEvalAccessCode{
		
		[WimValue("permit")]
		Permit,
		[WimValue("deny")]
		Deny,
		[WimValue("authRequired")]
		AuthRequired,
		[WimValue("rightsNotSet")]
		RightsNotSet
	}
	
	public enum BlockType{
		
		[WimValue("invite")]
		Invite,
		[WimValue("olm")]
		Olm,
		[WimValue("login")]
		Login,
		[WimValue("all")]
		All
	}
	
	public enum HideLevel{
		
		[WimValue("none")]
		None,
		[WimValue("emailsAndCellular")]
		EmailsAndCellular,
		[WimValue("allExceptFln")]
		AllExceptFln,
		[WimValue("all")]
		All
	}
	
	/// <summary>
	/// The list starts at "1", so each integer is one less than its string: _1 is 0 and _3 is 2.
	/// default(DisclosurePreference) is therefore _1.
	/// </summary>
	public enum DisclosurePreference{
		
		[WimValue("1")]
		_1,
		[WimValue("2")]
		_2,
		[WimValue("3")]
		_3
	}
	
	/// <summary>
	/// The strings run 0 to 3 in order, so here the integer of each member matches its string.
	/// </summary>
	public enum AvTrackResultCodeValue{
		
		[WimValue("0")]
		_0,
		[WimValue("1")]
		_1,
		[WimValue("2")]
		_2,
		[WimValue("3")]
		_3
	}
	
	public enum AlertType{
		
		[WimValue("alert")]
		Alert
	}
	
	/// <summary>
	/// Gaps in the codes make integers and strings diverge after _1: _3 is 2, _13 is 3, _17 is 4
	/// and _26 is 5.
	/// </summary>
	public enum AddBuddyResultCodeValue{
		
		[WimValue("0")]
		_0,
		[WimValue("1")]
		_1,
		[WimValue("3")]
		_3,
		[WimValue("13")]
		_13,
		[WimValue("17")]
		_17,
		[WimValue("26")]
		_26
	}
	
	/// <summary>
	/// Unknown comes first, so it is the zero value and the default for an unset field of this
	/// type. The same holds for IndustryCode, HairColorCode and EducationCode.
	/// </summary>
	public enum Gender{
		
		[WimValue("unknown")]
		Unknown,
		[WimValue("male")]
		Male,
		[WimValue("female")]
		Female
	}
	
	public enum IndustryCode{
		
		[WimValue("unknown")]
		Unknown,
		[WimValue("noAnswer")]
		NoAnswer,
		[WimValue("agriculture")]
		Agriculture,
		[WimValue("arts")]
		Arts,
		[WimValue("construction")]
		Construction,
		[WimValue("consumerGoods")]
		ConsumerGoods,
		[WimValue("corporateServices")]
		CorporateServices,
		[WimValue("education")]
		Education,
		[WimValue("finance")]
		Finance,
		[WimValue("government")]
		Government,
		[WimValue("highTech")]
		HighTech,
		[WimValue("legal")]
		Legal,
		[WimValue("manufacturing")]
		Manufacturing,
		[WimValue("media")]
		Media,
		[WimValue("medicalAndHealthCare")]
		MedicalAndHealthCare,
		[WimValue("nonProfitOrganizationManagement")]
		NonProfitOrganizationManagement,
		[WimValue("recreationTravelAndEntertainment")]
		RecreationTravelAndEntertainment,
		[WimValue("serviceIndustry")]
		ServiceIndustry,
		[WimValue("transportation")]
		Transportation,
		[WimValue("other")]
		Other
	}
	
	public enum HairColorCode{
		
		[WimValue("unknown")]
		Unknown,
		[WimValue("noAnswer")]
		NoAnswer,
		[WimValue("auburn")]
		Auburn,
		[WimValue("black")]
		Black,
		[WimValue("blonde")]
		Blonde,
		[WimValue("lightBrown")]
		LightBrown,
		[WimValue("darkBrown")]
		DarkBrown,
		[WimValue("red")]
		Red,
		[WimValue("gray")]
		Gray,
		[WimValue("saltPepper")]
		SaltPepper,
		[WimValue("bald")]
		Bald,
		[WimValue("changesOften")]
		ChangesOften,
		[WimValue("other")]
		Other
	}
	
	public enum EducationCode{
		
		[WimValue("unknown")]
		Unknown,
		[WimValue("elementry")]
		Elementry,
		[WimValue("highSchool")]
		HighSchool,
		[WimValue("collage")]
		Collage,
		[WimValue("associatedDegree")]
		AssociatedDegree,
		[WimValue("bachelorsDegree")]
		BachelorsDegree,
		[WimValue("mastersDegree")]
		MastersDegree,
		[WimValue("phd")]
		Phd,
		[WimValue("postDoctoral")]
		PostDoctoral
	}
	
	/// <summary>
	/// Any is last, so the zero value and default is MaleForFemale, not Any.
	/// </summary>
	public enum GenderMatchCode{
		
		[WimValue("maleForFemale")]
		MaleForFemale,
		[WimValue("maleForMale")]
		MaleForMale,
		[WimValue("femaleForMale")]
		FemaleForMale,
		[WimValue("femaleForFemale")]
		FemaleForFemale,
		[WimValue("any")]
		Any
	}
	
	/// <summary>
	/// "highSchool" is also an EducationCode string, but the integers differ: HighSchool is 1 here
	/// and 2 there.
	/// </summary>
	public enum InstituteCode{
		
		[WimValue("elementarySchool")]
		ElementarySchool,
		[WimValue("highSchool")]
		HighSchool,
		[WimValue("college")]
		College,
		[WimValue("university")]
		University,
		[WimValue("military")]
		Military,
		[WimValue("pastWorkPlace")]
		PastWorkPlace,
		[WimValue("pastOrganization")]
		PastOrganization,
		[WimValue("otherPast")]
		OtherPast
	}
	
	public enum BeboProfileType{
		
		[WimValue("none")]
		None,
		[WimValue("stub")]
		Stub,
		[WimValue("full")]
		Full
	}
	
	public enum BuddyFeedPrivacyMode{
		
		[WimValue("buddyFeedOnly")]
		BuddyFeedOnly,
		[WimValue("buddyAndSiteFeed")]
		BuddyAndSiteFeed
	}
	
	public enum BuddylistPDMode{
		
		[WimValue("all")]
		All,
		[WimValue("none")]
		None,
		[WimValue("buddies")]
		Buddies
	}
	
	public enum ActionType{
		
		[WimValue("click")]
		Click,
		[WimValue("mouseover")]
		Mouseover
	}
	
	/// <summary>
	/// None comes first, so an unset sort order reads as None.
	/// </summary>
	public enum IMServSortOrderType{
		
		[WimValue("none")]
		None,
		[WimValue("ascendingName")]
		AscendingName,
		[WimValue("descendingName")]
		DescendingName,
		[WimValue("ascendingDate")]
		AscendingDate,
		[WimValue("descendingDate")]
		DescendingDate,
		[WimValue("ascendingLoginTime")]
		AscendingLoginTime,
		[WimValue("descendingLoginTime")]
		DescendingLoginTime
	}
	
	public enum ClientError{
		
		[WimValue("unsupported")]
		Unsupported,
		[WimValue("malformed")]
		Malformed,
		[WimValue("channel")]
		Channel
	}
	
	public enum Format{
		
		[WimValue("json")]
		Json,
		[WimValue("xml")]
		Xml,
		[WimValue("php")]
		Php,
		[WimValue("amf0")]
		Amf0,
		[WimValue("amf3")]
		Amf3
	}
	
	/// <summary>
	/// This is the only enum in this region without WimValue attributes, so it has no paired
	/// string. None = 0 is its default before any result is assigned.
	/// </summary>
	public enum AttachPhoneNumberResult{
		
		None,
		NetworkError,
		Success,
		SmsError,
		AlreadyAttached
	}
	#endregion
	
	#region DataObjectsWimProtocol
	/* Wim Protocol DataObjects */
	
	#region DataIMData
	
	internal interface IDataIMData{
	
		/// <summary>
		/// Each DataMember name gives the key for its property. ISentDataIMData repeats every
		/// member here, except that Dest takes the place of Source, so the two shapes line up field
		/// for field.
		/// </summary>
		[DataMember(Name="source")]
		WimContact Source{
					
			get;
			set;
		}
		[DataMember(Name="dataCapability")]
		Capability DataCapability{
					
			get;
			set;
		}
		[DataMember(Name="dataType")]
		DataIMType DataType{
					
			get;
			set;
		}
		[DataMember(Name="dataIM")]
		string DataIM{
					
			get;
			set;
		}
		[DataMember(Name="timestamp")]
		int Timestamp{
					
			get;
			set;
		}
		[DataMember(Name="inviteMsg")]
		string InviteMsg{
					
			get;
			set;
		}
		[DataMember(Name="ip")]
		string Ip{
					
			get;
			set;
		}
		[DataMember(Name="port")]
		int Port{
					
			get;
			set;
		}
		[DataMember(Name="proposerIp")]
		string ProposerIp{
					
			get;
			set;
		}
		[DataMember(Name="verifiedIp")]
		string VerifiedIp{
					
			get;
			set;
		}
		/// <summary>
		/// The key "UseRS" keeps the capitals of the property name, unlike the camel-case keys
		/// around it. DataMember names are matched exactly as written.
		/// </summary>
		[DataMember(Name="UseRS")]
		bool UseRS{
					
			get;
			set;
		}
		[DataMember(Name="sequenceNum")]
		int SequenceNum{
					
			get;
			set;
		}
		[DataMember(Name="cookie")]
		string Cookie{
					
			get;
			set;
		}
	}
	#endregion
	
	#region IMData
	
	/// <summary>
	/// Source is a WimContact here. Files reuses the ImFileData[] type that IOfflineIMData also
	/// uses.
	/// </summary>
	internal interface IIMData{
	
		[DataMember(Name="source")]
		WimContact Source{
					
			get;
			set;
		}
		[DataMember(Name="message")]
		string Message{
					
			get;
			set;
		}
		[DataMember(Name="autoResponse")]
		bool AutoResponse{
					
			get;
			set;
		}
		[DataMember(Name="timestamp")]
		int Timestamp{
					
			get;
			set;
		}
		[DataMember(Name="imserv")]
		string Imserv{
					
			get;
			set;
		}
		[DataMember(Name="specialIM")]
		SpecialIM SpecialIM{
					
			get;
			set;
		}
		[DataMember(Name="rawMsg")]
		RawMsg RawMsg{
					
			get;
			set;
		}
		[DataMember(Name="files")]
		ImFileData[] Files{
					
			get;
			set;
		}
	}
	#endregion
	
	#region DiscloseExpData
	
	/// <summary>
	/// Source is a plain string here, not a WimContact as in IIMData and IDataIMData, so code that
	/// moves a source between these shapes has to convert it.
	/// </summary>
	internal interface IDiscloseExpData{
	
		[DataMember(Name="targeted")]
		bool Targeted{
					
			get;
			set;
		}
		[DataMember(Name="delete")]
		bool Delete{
					
			get;
			set;
		}
		[DataMember(Name="source")]
		string Source{
					
			get;
			set;
		}
		[DataMember(Name="timestamp")]
		int Timestamp{
					
			get;
			set;
		}
		[DataMember(Name="activityId")]
		string ActivityId{
					
			get;
			set;
		}
		[DataMember(Name="type")]
		string Type{
					
			get;
			set;
		}
		[DataMember(Name="updateType")]
		string UpdateType{
					
			get;
			set;
		}
		[DataMember(Name="routing")]
		string Routing{
					
			get;
			set;
		}
		[DataMember(Name="update")]
		string Update{
					
			get;
			set;
		}
		[DataMember(Name="activity")]
		string Activity{
					
			get;
			set;
		}
		[DataMember(Name="favicon")]
		string Favicon{
					
			get;
			set;
		}
		[DataMember(Name="feedbackEnabled")]
		bool FeedbackEnabled{
					
			get;
			set;
		}
	}
	#endregion
	
	#region OfflineIMData
	
	/// <summary>
	/// Identifies the other party by the aimId string rather than a WimContact.
	/// </summary>
	internal interface IOfflineIMData{
	
		[DataMember(Name="aimId")]
		string AimId{
					
			get;
			set;
		}
		[DataMember(Name="message")]
		string Message{
					
			get;
			set;
		}
		[DataMember(Name="timestamp")]
		int Timestamp{
					
			get;
			set;
		}
		[DataMember(Name="files")]
		ImFileData[] Files{
					
			get;
			set;
		}
	}
	#endregion
	
	#region SentDataIMData
	
	internal interface ISentDataIMData{
	
		[DataMember(Name="dest")]
		WimContact Dest{
					
			get;
			set;
		}
		[DataMember(Name="dataCapability")]
		Capability DataCapability{
					
			get;
			set;
		}
		[DataMember(Name="dataType")]
		DataIMType DataType{
					
			get;
			set;
		}
		[DataMember(Name="dataIM")]
		string DataIM{
					
			get;
			set;
		}
		[DataMember(Name="timestamp")]
		int Timestamp{
					
			get;
			set;
		}
		[DataMember(Name="inviteMsg")]
		string InviteMsg{
					
			get;
			set;
		}
		[DataMember(Name="ip")]
		string Ip{
					
			get;
			set;
		}
		[DataMember(Name="port")]
		int Port{
					
			get;
			set;
		}
		[DataMember(Name="proposerIp")]
		string ProposerIp{
					
			get;
			set;
		}
		[DataMember(Name="verifiedIp")]
		string VerifiedIp{
					
			get;
			set;
		}
		[DataMember(Name="UseRS")]
		bool UseRS{
					
			get;
			set;
		}
		[DataMember(Name="sequenceNum")]
		int SequenceNum{
					
			get;
			set;
		}
		[DataMember(Name="cookie")]
		string Cookie{
					
			get;
			set;
		}
	}
	#endregion
	
	#region SentIMData
	
	/// <summary>
	/// Holds only Dest, Message, AutoResponse and Timestamp. It has none of the Imserv, SpecialIM,
	/// RawMsg or Files members that IIMData carries.
	/// </summary>
	internal interface ISentIMData{
	
		[DataMember(Name="dest")]
		WimContact Dest{
					
			get;
			set;
		}
		[DataMember(Name="message")]
		string Message{
					
			get;
			set;
		}
		[DataMember(Name="autoResponse")]
		bool AutoResponse{
					
			get;
			set;
		}
		[DataMember(Name="timestamp")]
		int Timestamp{
					
			get;
			set;
		}
	}
	#endregion
	
	#region ServiceData
	
	/// <summary>
	/// ServiceURLs and ServiceConfigs are arrays, while ServicePromo is a single object.
	/// </summary>
	internal interface IServiceData{
	
		[DataMember(Name="serviceURLs")]
		ServiceURLSData[] ServiceURLs{
					
			get;
			set;
		}
		[DataMember(Name="serviceConfigs")]
		ServiceConfigsData[] ServiceConfigs{
					
			get;
			set;
		}
		[DataMember(Name="servicePromo")]
		ServicePromoData ServicePromo{
					
			get;
			set;
		}
	}
	#endregion
	
	#region FeedServiceData
	
	internal interface IFeedServiceData{
	
		[DataMember(Name="key")]
		string Key{
					
			get;
			set;
		}
		[DataMember(Name="favicon")]
		string Favicon{
					
			get;
			set;
		}
		[DataMember(Name="updateTime")]
		int UpdateTime{
					
			get;
			set;
		}
	}
	#endregion
	
	#region TypingData
	
	internal interface ITypingData{
	
		[DataMember(Name="aimId")]
		string AimId{
					
			get;
			set;
		}
		/// <summary>
		/// IgnoreDataMember leaves TypingStatus out of the serialized form, so it has no key and is
		/// neither read nor written by the serializer. It is the only such property among these
		/// interfaces.
		/// </summary>
		[IgnoreDataMember]
		TypingStatus TypingStatus{
					
			get;
			set;
		}
	}
	#endregion
	
	#endregion
}

namespace TELDERIA
{
	/// <summary>
	/// An implementer supplies both overloads, one with no arguments and one that takes a
	/// PhoneApplicationPage.
	/// </summary>
	public interface IAction{
	
		void Invoke();
		void Invoke(PhoneApplicationPage page);
	}
	
	/// <summary>
	/// Picks one item from an array. The class constraint limits T to reference types, so an
	/// implementation can return null when nothing fits.
	/// </summary>
	public delegate T SelectSingle<T>(T[] items) where T : class;
	
	/// <summary>
	/// FirstAndSecond is 3, which is First | Second. A test of (flags &amp; FirstAndSecond) ==
	/// FirstAndSecond therefore needs both bits set, while Third is the next bit, 4.
	/// </summary>
	[Flags]
	internal enum InternalFlags{
	
		None = 0,
		First = 1,
		Second = 2,
		FirstAndSecond = 3,
		Third = 4
	}
	
	/// <summary>
	/// Numbering starts at 1, so default(InternalKind) is 0, which matches no named member.
	/// </summary>
	internal enum InternalKind{
	
		First = 1,
		Second = 2
	}
	
	/// <summary>
	/// Four 32-bit unsigned words in a mutable struct. Assigning it copies all four fields, so a
	/// change made through a copy does not reach the original.
	/// </summary>
	internal struct HashState{
	
		public uint A;
		public uint B;
		public uint C;
		public uint D;
	}
}

namespace TELDERIA.Data
{
	/// <summary>
	/// Bit flags: Settings is 1, Statistics 2, Profiles 4, then 16, 64, 128 and 256, which leaves
	/// bits 8 and 32 unnamed. All is 65535 (0xFFFF), the low 16 bits, so it holds every named
	/// element plus the unnamed bits. Settings | ContactList is 17.
	/// </summary>
	[Flags]
	public enum AppDataElement{
	
		Settings = 1,
		Statistics = 2,
		Profiles = 4,
		ContactList = 16,
		OpenChats = 64,
		Notifications = 128,
		PushKnownUrls = 256,
		None = 0,
		All = 65535
	}
	
	/// <summary>
	/// None = 0 is the default, meaning no direction has been chosen.
	/// </summary>
	internal enum ReadDirection{
	
		None = 0,
		Forward = 1,
		Backward = 2
	}
}

namespace TELDERIA.Server
{
	/// <summary>
	/// Marked DataContract with EnumMember and no Value, so data-contract serializers write the
	/// member name ("Always", "OnlyWiFi", "Never") rather than the number. Renaming a member
	/// changes what is written and what can be read back.
	/// </summary>
	[DataContract]
	public enum AutoDownloadFilesSettings{
	
		[EnumMember]
		Always = 0,
		[EnumMember]
		OnlyWiFi = 1,
		[EnumMember]
		Never = 2
	}
	
	/// <summary>
	/// Offline is 1, Online is 2 and Connecting is 15. Zero has no name, so a default ClientState
	/// matches none of them, and the numbers are not a sequence to step through.
	/// </summary>
	public enum ClientState{
	
		Offline = 1,
		Online = 2,
		Connecting = 15
	}
	
	/// <summary>
	/// Visible and Invisible are separate bits, so the type itself allows both at once (3).
	/// ActiveChat combines freely with either, as in Visible | ActiveChat = 5.
	/// </summary>
	[Flags]
	public enum ContactFlags{
	
		None = 0,
		Visible = 1,
		Invisible = 2,
		ActiveChat = 4
	}
	
	/// <summary>
	/// The DataMember names give the keys "requester", "authRequested" and "msg".
	/// </summary>
	public interface IAuthRequest{
	
		[DataMember(Name="requester")]
		string Requester{
					
			get;
			set;
		}
		[DataMember(Name="authRequested")]
		bool AuthRequested{
					
			get;
			set;
		}
		[DataMember(Name="msg")]
		string Msg{
					
			get;
			set;
		}
	}
	
	/// <summary>
	/// Only DisplayName has a setter. Id and the two icons are read-only through this interface.
	/// </summary>
	public interface IContactCommonInfo{
	
		BitmapImage AvatarIcon{
					
			get;
		}
		BitmapImage StateIcon{
					
			get;
		}
		string DisplayName{
					
			get;
			set;
		}
		string Id{
					
			get;
		}
	}
	
	/// <summary>
	/// Outgoing and PlainText are both 0, so they set no bits: (flags &amp; Outgoing) is 0 for
	/// every value and HasFlag(Outgoing) is true for every value. An outgoing message is one whose
	/// Incoming bit is clear. For example, an incoming unread message is Incoming | Unread = 3.
	/// FileTransfer is 256, leaving 32 to 128 unnamed.
	/// </summary>
	[Flags]
	public enum InstantMessageFlags{
	
		Outgoing = 0,
		Incoming = 1,
		Unread = 2,
		Delivered = 4,
		EOF = 8,
		StickersOnly = 16,
		PlainText = 0,
		FileTransfer = 256
	}
	
	/// <summary>
	/// Wim is 0, so it is the default profile type.
	/// </summary>
	public enum ProfileTypes{
	
		Wim = 0,
		Torvono = 1
	}
}

namespace TELDERIA.Server.FilesTeldeRia
{
	public enum FileUploadAccountType{
	
		/// <summary>
		/// The numbers match ProfileTypes (Wim = 0, Torvono = 1). If either enum is cast to the other,
		/// change both together.
		/// </summary>
		Wim = 0,
		Torvono = 1
	}
	
	/// <summary>
	/// The values run from Queued = 0, which is also the default, through MessageSent = 6. Failed
	/// and Cancelled sit between Uploading and Uploaded, so a comparison such as state &gt;=
	/// Uploading also takes in those two.
	/// </summary>
	public enum FileUploadState{
	
		Queued = 0,
		StorageSelect = 1,
		Uploading = 2,
		Failed = 3,
		Cancelled = 4,
		Uploaded = 5,
		MessageSent = 6
	}
}
