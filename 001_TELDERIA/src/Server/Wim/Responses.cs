/*
 * Response shapes for WIM service calls: every top-level response class here extends
 * WimResponseBase and exposes its payload through one public member holding buddy groups, fetched
 * events, buddy attributes, directory entries, expressions, presence or personalities.
 * Serialization attributes map lowercase payload keys onto these fields. Only
 * GetBuddyListResponseData repairs a missing array after deserialization; elsewhere an absent
 * array or object stays null and an absent number reads as 0.
 */
namespace TELDERIA.Server.Wim
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Text;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;
	using TELDERIA.Tools;

	/// <summary>
	/// Expression entry of a buddy, such as an icon. The type travels as a string and is converted
	/// through EnumToString and StringToEnum.
	/// </summary>
	[DataContract]
	public class Expression
	{

		/// <summary>
		/// The enum itself is kept out of the contract; _s_Type is what gets serialized, and its
		/// getter and setter both work on this one field, so setting either changes the other.
		/// </summary>
		[IgnoreDataMember]
		public ExpressionType Type ;

		/// <summary>
		/// A newly constructed Expression starts with an empty Id and Url instead of null.
		/// </summary>
		[DataMember( Name="id" )]
		public string Id = "";

		[DataMember( Name="type" )]
        public string _s_Type
        {
        	get { return Type.EnumToString() ; }
        	set { Type = value.StringToEnum<ExpressionType>();}
        }	
        
		[DataMember( Name="url" )]
		public string Url = "";
	}

	[DataContract]
	public class ExpressionList
	{
		[DataMember( Name="smallBuddyIcon" )]
		public string SmallBuddyIconId;

		[DataMember( Name="buddyIcon" )]
		public string BuddyIconId;

		[DataMember( Name="bigBuddyIcon" )]
		public string BigBuddyIconId;
	}

	public class ExpressionsCpllection
	{
		public Expression[] expressions;
	}
		
	/// <summary>
	/// DebuggerStepThrough makes the debugger step over this type; the Xml attributes bind it to
	/// the buddy-list namespace for XmlSerializer, while the DataMember names govern the data
	/// contract serializer.
	/// </summary>
	[DebuggerStepThrough]
	[DataContract]
	[XmlRoot( Namespace="http://developer.aim.com/xsd/buddylist.xsd" , IsNullable=false )]
	[XmlType( Namespace="http://developer.aim.com/xsd/buddylist.xsd" , AnonymousType=true )]
	public class GetBuddyListResponse : WimResponseBase
	{

		#region Data
		/// <summary/>
        [DataMember( Name="data" )]
        public GetBuddyListResponseData Data ;
        #endregion
        
	}
	
	[DebuggerStepThrough]
	[DataContract]
	[XmlType( Namespace="http://developer.aim.com/xsd/buddylist.xsd" , AnonymousType=true )]
	public class GetBuddyListResponseData
	{

		#region Groups
		/// <summary />
        [XmlArrayItem( "groups" , IsNullable=false )]
        [DataMember( Name="groups" )]
        public WimGroup[] Groups ;
        #endregion
        
		/// <summary>
		/// Runs after the serializer has filled the fields, so a payload without a groups key still
		/// yields a usable array: Groups.Length is 0 rather than Groups being null, and callers can
		/// loop over it without a null check.
		/// </summary>
		[OnDeserialized()]
		public void Init( StreamingContext ctx )
		{
			if ( Groups == null )
				Groups = new WimGroup[0];
		}
	}

	[DataContract]
	public class FetchEventsResponse : WimResponseBase
	{

		#region Data
		/// <summary/>
		[DataMember( Name="data" )]
		public FetchEventsResponseData Data;
		#endregion
	}

	/// <summary>
	/// Nothing here replaces a missing events array, so Events can be null after a fetch, and an
	/// absent timeToNextFetch reads as 0.
	/// </summary>
	[DataContract]
	public class FetchEventsResponseData
	{

		#region Events
		/// <summary />
		[DataMember( Name="events" )]
		public Event[] Events;
		#endregion

		#region FetchBaseURL
		/// <summary />
		[DataMember( Name="fetchBaseURL" )]
		public string FetchBaseURL;
		#endregion

		#region TimeToNextFetch
		/// <summary />
		[DataMember( Name="timeToNextFetch" )]
		public int TimeToNextFetch;
		#endregion
	}
	
	/// <summary>
	/// Marked with DataContract, so the DataMember names here apply under the data contract
	/// serializer.
	/// </summary>
	[DataContract]
	public class GetBuddyAttributeResponseData
	{
		[DataMember( Name="privateKey" )]
		public string PrivateKey;

		[DataMember( Name="friendly" )]
		public string Friendly;
		
		[DataMember( Name="smsNumber" )]
		public string SmsNumber;
		
		[DataMember( Name="workNumber" )]
		public string WorkNumber;
		
		[DataMember( Name="otherNumber" )]
		public string OtherNumber;
		
		[DataMember( Name="homeNumber" )]
		public string HomeNumber;
		
		[DataMember( Name="note" )]
		public string Note;
	}

	/// <summary>
	/// The data member is typed as GetBuddyAttributeResponseData.
	/// </summary>
	public class GetBuddyAttributeResponse : WimResponseBase
	{
		public GetBuddyAttributeResponseData data;
	}

	public class GetMemberDirResponse  : WimResponseBase
	{
		public GetMemberDirResponseData data;
	}

	public class GetMemberDirResponseData
	{
		public MemberDirInfo[] infoArray;
	}

	public class GetExpressionResponse  : WimResponseBase
	{
		public ExpressionsCpllection data;
	}

	[DataContract]
	public class ExpressionTarget
	{
		[DataMember(Name="name")]
		public string Name="";

		[DataMember(Name="status")]
		public int    Status;

		/// <summary>
		/// Stays null when the payload has no expressions key, because no default list is created.
		/// </summary>
		[DataMember(Name="expressions")]
		public List<Expression> Expressions;
	}

	[DataContract]
	public class EventStatus
	{
		[DataMember(Name="event")]
		public int Event;

		[DataMember(Name="code")]
		public int Code;
	}

	[DataContract]
	public class GroupPermissions
	{
		[DataMember(Name="permission")]
		public string Permission="";
	}


	[DataContract]
	public class GetPresenceResponse : WimResponseBase
	{
		[DataMember( Name="data" )]
        public GetPresenceResponseData Data;
	}
	
	/// <summary>
	/// Groups and Users get no default after deserialization, so either one can be null.
	/// </summary>
	[DataContract]
	public class GetPresenceResponseData
	{
		/// <summary />
		[DataMember( Name="groups" )]
		public WimGroup[] Groups;

		/// <summary />
		[DataMember( Name="users" )]
		public WimContact[] Users;
	}

	
	public class GetPersonalitiesResponse  : WimResponseBase
	{
		public Personality[] personalities;
	}

}
