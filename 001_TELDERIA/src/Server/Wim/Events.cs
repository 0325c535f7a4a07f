namespace TELDERIA.Server.Wim
{
	using System;
	using System.Diagnostics;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using System.Linq;

	/// <summary>
	/// This structure is used to rexeive notify from the buddy list
	/// </summary>
	/// <remarks>
	/// <para>
	/// This service defines an events mechanism that is used to 
	/// exchange data between clients and the WIM service. The mechanism 
	/// is based on a single fetchEvents function that is called by a 
	/// client without parameters and returns events that are addressed 
	/// to this client. 
	/// The fetchEvents function can return an empty array of events.
	/// </para>
	/// <para>
	/// As a result of handling an event (processing the returned events) 
	/// a client can submit another fetchEvents request. For example, if 
	/// a client receives an event that another user has sent it a file, 
	/// it can initiate downloading of this file. In all cases, a client 
	/// should not issue concurrent fetchEvents calls.
	/// </para>
	/// <para>
	/// All events that are addressed to a client have the same structure 
	/// of IMEventData. Each event is a pair of type and data. The type 
	/// of an event defines how the data should be handled. The data of an 
	/// event is defined in the IMEventData fields. That means that each event 
	/// type might use a subset of IMEventData fields.
	/// </para>
	/// </remarks>
	[DataContract]
	public class EventData : WimContact, IAuthRequest, IAvatarIcon, ILinkable, IAlertSource, IImSource, IStatusSource, ISource, IDeliveryStatus, IUsers, IActivity, ILinks, IFiles, ITyping, IServiceData, IContactListData, ITypingData
	{

	#region Constructor

		#region EventData
		/// <summary />
		public EventData() : base( null )
		{ }
		#endregion
		
		#region EventData
		/// <summary />
		public EventData(WimProfile profile) : base ( profile )
		{ }
		#endregion

	#endregion

	#region Properties

		#region Category
		///<summary>
		/// Subscription category
		///</summary>
		[DataMember( Name="category" )]
		public string Category { get ; set ; }
		#endregion

		#region Subcategory
		///<summary>
		/// Subscription subcategory
		///</summary>
		[DataMember( Name="subcategory" )]
		public string Subcategory { get ; set ; }
		#endregion
		
		#region Width
		///<summary>
		/// Picture width
		///</summary>
		[DataMember( Name="width" )]
		public int Width { get ; set ; }
		#endregion

		#region Height
		///<summary>
		/// Picture height
		///</summary>
		[DataMember( Name="height" )]
		public int Height { get ; set ; }
		#endregion

		#region From
		/// <summary>
		/// Sender of message of file
		/// </summary>
		[DataMember( Name="from" )]
		public string From { get ; set ; }
		#endregion

		#region Url
		///<summary>
		/// URL of profile
		///</summary>
		[DataMember( Name="url" )]
		public string Url { get ; set ; }
		#endregion
		
		#region Html
		///<summary>
		/// Profile data
		///</summary>
		[DataMember( Name="html" )]
		public string Html { get ; set ; }
		#endregion

		#region Parameters
		///<summary>
		/// Different parameters of variable type
		///</summary>
		[DataMember( Name="parameters" )]
		public AlertParameter[] Parameters { get ; set ; }
		#endregion
		
		#region Groups
		/// <summary>
		/// Assoc array format of changed groups.
		/// Key is group name and value is array of buddies
		/// </summary>        
        [DataMember( Name="groups" )]
        public WimGroup[] Groups { get ; set ; }
        #endregion

        #region Source
        ///<summary>
        /// Notification publisher
        ///</summary>
        [DataMember( Name="source" )]
        public EventDataSourceType Source { get ; set; }

		/// <summary>
		/// Explicit interface view of Source as a plain string, mapped onto the text content of the
		/// source contact. A null Source reads as null rather than throwing.
		/// </summary>
		string ISource.Source
		{
			get
			{
				if ( null == Source )
					return null ;
				
				return Source.LifestreamEventData_Source;
			}
			set
			{
				// Writing through the interface creates the source contact on demand, so setting a
				// value never fails on an event that arrived without one.
				if ( null == Source )
					Source = new EventDataSourceType () ;
				
				Source.LifestreamEventData_Source = value;
			}
		}

		/// <summary>
		/// The alert, IM and status interfaces all expose the same source contact. They are
		/// read-only views, and assigning through any of them throws NotSupportedException.
		/// </summary>
		WimContact IAlertSource.Source
		{
			get { return Source ; }
			set { throw new NotSupportedException() ; }
		}

		WimContact IImSource.Source
		{
			get { return Source ; }
			set { throw new NotSupportedException() ; }
		}

		WimContact IStatusSource.Source
		{
			get { return Source ; }
			set { throw new NotSupportedException() ; }
		}
        #endregion
        
		#region Cookie
		/// <summary>
		/// Identifier for the IM conversation
		/// </summary>
        [DataMember( Name="cookie" )]
        public string Cookie { get ; set ; }
		#endregion

		#region Channel
		/// <summary/>
        [IgnoreDataMember]
        public IMChannel Channel { get ; set; }

		/// <summary/>
		[DataMember( Name="channel" )]
        public string _s_Channel
        {
        	// Each _s_ wrapper is the serialized form of an enum property: it writes the enum name
        	// and parses it back case-insensitively. An unknown, empty or null string from the
        	// server falls back to the enum's default value.
        	get { return Channel.ToString() ; }
        	// Parsing ignores case, so "im" and "IM" both map to the same IMChannel member.
        	set { Channel = ParseEnum<IMChannel>( value ) ; }
        }
		#endregion
		
		#region Code
		/// <summary/>
        [IgnoreDataMember]
        public ClientError Code { get ; set ; }
        
		   /// <summary/>
		   [DataMember( Name="code" )]
		public string _s_Code
        {
        	// Same string-to-enum rule as Channel. When "code" is absent the enum keeps its
        	// default value and the setter is never called.
        	get { return Code.ToString() ; }
        	set { Code = ParseEnum<ClientError>( value ) ; }
        }
        #endregion

        #region RejectReason
        /// <summary/>
       [IgnoreDataMember]
        public RejectReason RejectReason { get ; set; }

		/// <summary/>
		[DataMember( Name="rejectReason" )]
        public string _s_RejectReason
        {
        	// Same string-to-enum rule as Channel. A rejectReason string with no matching member
        	// falls back to the default value.
        	get { return RejectReason.ToString() ; }
        	set { RejectReason = ParseEnum<RejectReason>( value ) ; }
        }
        #endregion

        #region ErrorInfo
        /// <summary />
        /// <remarks>
        /// Additional info for debugging
        /// </remarks>
        [DataMember( Name="errorInfo" )]
        public string ErrorInfo { get ; set ; }
        #endregion

        #region DataCapability
        /// <summary/>
        [DataMember( Name="dataCapability" )]
        public Capability DataCapability { get ; set ; }
        #endregion
        
        #region DataType
        /// <summary/>
        [IgnoreDataMember]
        public DataIMType DataType { get ; set; }
        
        /// <summary/>
        [DataMember( Name="dataType" )]
        public string _s_DataType
        {
        	// Same string-to-enum rule as Channel. The enum name, not its numeric value, goes on
        	// the wire.
        	get { return DataType.ToString() ; }
        	set { DataType = ParseEnum<DataIMType>( value ) ; }
        }
        #endregion
        
		#region DataMessage
		/// <summary>
		/// IMService only: Base64 of Raw Data
		/// </summary>
        /// <seealso cref="Message"/>
        [DataMember( Name="dataIM" )]
        public string DataIM { get ; set ; }
		#endregion
		
		#region Timestamp
		/// <summary>
		/// Time in seconds since January 1, 1970
		/// </summary>
        [DataMember( Name="timestamp" )]
        public int Timestamp { get ; set ; }
		#endregion
		
		#region InviteMsg
		/// <summary>
		/// Message sent with connection invite
		/// </summary>
        [DataMember( Name="inviteMsg" )]
        public string InviteMsg { get ; set ; }
        #endregion

        #region Ip
        /// <summary />
        /// <remarks>
        /// If ip is not empty, it means that this is a direct connection invitation
        /// (buddy requests a direct connection from us);
        /// This is an ip address of a sender that waits directly for the incoming connection
        /// </remarks>
        [DataMember( Name="ip" )]
        public string Ip { get ; set ; }
        #endregion
        
        #region Port
        /// <summary />
        /// <remarks>
        /// This is a port of a sender that waits directly for the incoming connection
        /// </remarks>
        [DataMember( Name="port" )]
        public int Port { get ; set ; }
        #endregion
        
        #region ProposerIp
        /// <summary />
        /// <remarks>
        /// The local network ip of the peer who proposed the connection. The same as RAW-msg can receive from AIM server by true IM connection.
        /// </remarks>
        [DataMember( Name="proposerIp" )]
        public string ProposerIp { get ; set ; }
        #endregion

        #region VerifiedIp
        /// <summary />
        /// <remarks>
        /// External IP address: received by IPmonitor, not using plugin.
        /// </remarks>
        [DataMember( Name="verifiedIp" )]
        public string VerifiedIp { get ; set ; }
        #endregion
        
        #region UseRS
        /// <summary />
        /// <remarks>
        /// If the parameter is true, it means that this is a redirected connection (use RendezvousServer)
        /// </remarks>
        [DataMember( Name="UseRS" )]
        public bool UseRS { get ; set ; }
        #endregion
        
        #region SequenceNum
        /// <summary />
        /// <remarks>
        /// IMService only: In ordered channels, number of the currently held write message
        /// </remarks>
        [DataMember( Name="sequenceNum" )]
        public int SequenceNum { get ; set ; }
        #endregion
        
		#region Message
		/// <summary>
		/// IMPlugin only
		/// </summary>
		/// <remarks>
		/// Encode with utf8_encode
		/// </remarks>
		/// <seealso cref="DataIM"/>
		[DataMember( Name="message" )]
        public string Message { get ; set ; }
		#endregion
		
		#region Files
		/// <summary>
		/// Array of files that are attached to this IM
		/// </summary>
        [DataMember( Name="files" )]
        public ImFileData[] Files { get ; set ; }
		#endregion
		
		#region AutoResponse
		/// <summary>
		/// Marks an incoming event that was an auto-response IM
		/// </summary>
        [DataMember( Name="autoResponse" )]
        public bool AutoResponse { get ; set ; }
		#endregion
		
		#region SpecialIM
		/// <summary/>
       [IgnoreDataMember]
        public SpecialIM SpecialIM { get ; set; }

		/// <summary/>
		[DataMember( Name="specialIM" )]
        public string _s_SpecialIM
        {
        	// Same string-to-enum rule as Channel. This wrapper only round-trips values that are
        	// SpecialIM member names.
        	get { return SpecialIM.ToString() ; }
        	set { SpecialIM = ParseEnum<SpecialIM>( value ) ; }
        }
        #endregion
        
        #region RawMsg
        /// <summary/>
        [DataMember( Name="rawMsg" )]
        public RawMsg RawMsg { get ; set ; }
        #endregion
        
		#region Targeted 
		/// <summary />
        [DataMember( Name="targeted" )]
        public bool Targeted { get ; set ; }
		#endregion

		#region Delete
		/// <summary />
        [DataMember( Name="delete" )]
        public bool Delete { get ; set ; }
		#endregion

		#region ActivityId
		/// <summary/>
		/// <remarks>
		/// Returned at lifestream.addActivity method
		/// </remarks>
        [DataMember( Name="activityId" )]
        public string ActivityId { get ; set ; }
		#endregion

		#region Type
		/// <summary/>
		/// <remarks>
		/// Event type, for example - "lifestreamUpdate"
		/// </remarks>
        [DataMember( Name="type" )]
        public string Type { get ; set ; }
		#endregion

		#region UpdateType
		/// <summary/>
		/// <remarks>
		/// Event subtype, for example - "removeLifestreamItem"
		/// </remarks>
        [DataMember( Name="updateType" )]
        public string UpdateType { get ; set ; }
		#endregion

		#region Routing
		/// <summary/>
		/// <remarks>
		/// Additional varibale for lifestream event, for example - "lifestream"
		/// </remarks>
        [DataMember( Name="routing" )]
        public string Routing { get ; set ; }
		#endregion

		#region Update
		/// <summary/>
		/// <remarks>
		/// Additional lifestream event atribute
		/// </remarks>
        [DataMember( Name="update" )]
        public string Update { get ; set ; }
		#endregion

		#region Activity
		/// <summary/>
		/// <remarks>
		/// Activity state identifier. Possible values: new | delivered | seen
		/// </remarks>
        [DataMember( Name="activity" )]
        public string Activity { get ; set ; }
		#endregion

		#region Favicon
		/// <summary />
        [DataMember( Name="favicon" )]
        public string Favicon { get ; set ; }
		#endregion

		#region FeedbackEnabled
		/// <summary>
		/// Feedback property affects display of the "Hide This" button in the UI.
		/// </summary>
		[DataMember( Name="feedbackEnabled" )]
        public bool FeedbackEnabled { get ; set ; }
		#endregion
		
		#region Dest
		/// <summary />
        [DataMember( Name="dest" )]
        public WimContact Dest { get ; set ; }
		#endregion
		
		#region ServiceURLs
		/// <summary />
        [DataMember( Name="serviceURLs" )]
        public ServiceURLSData[] ServiceURLs { get ; set ; }
		#endregion

		#region ServiceConfigs
		/// <summary />
        [DataMember( Name="serviceConfigs" )]
        public ServiceConfigsData[] ServiceConfigs { get ; set ; }
		#endregion

		#region ServicePromo
		/// <summary />
        [DataMember( Name="servicePromo" )]
        public ServicePromoData ServicePromo { get ; set ; }
		#endregion


		#region Key
		/// <summary />
		[DataMember( Name="key" )]
        public string Key { get ; set ; }
		#endregion

		#region UpdateTime
		/// <summary />
		[DataMember( Name="updateTime" )]
        public int UpdateTime { get ; set ; }
        #endregion
		
		#region TypingStatus
		/// <summary />
       [IgnoreDataMember]
        public TypingStatus TypingStatus { get ; set; }

		/// <summary />
		[DataMember( Name="typingStatus" )]
        public string _s_TypingStatus
        {
        	// Same string-to-enum rule as Channel. A typingStatus value outside the enum falls
        	// back to the default value during deserialization.
        	get { return TypingStatus.ToString() ; }
        	set { TypingStatus = ParseEnum<TypingStatus>( value ) ; }
        }
        #endregion

		#region Requester
		/// <summary />
		[DataMember( Name="requester" )]
        public string Requester { get ; set ; }
		#endregion
		
		#region AuthRequested
		/// <summary />
		[DataMember( Name="authRequested" )]
        public bool AuthRequested { get ; set ; }
		#endregion
		
		
		#region Msg
		/// <summary />
		[DataMember( Name="msg" )]
        public string Msg { get ; set ; }
		#endregion
	#endregion

	}

	/// <summary>
	/// Source contact of an event. Its element text carries the lifestream source string, which
	/// EventData exposes through ISource.
	/// </summary>
	public class EventDataSourceType : WimContact
	{
	#region Constructor

		#region EventDataSourceType
		/// <summary />
		public EventDataSourceType() : base( null )
		{ }
		#endregion

	#endregion
	
		/// <summary>
		/// Marked as XML text so the source string is the element's inner text and not a child
		/// element. It has no DataMember, so the data contract serializer ignores it.
		/// </summary>
		[XmlText]
		public string LifestreamEventData_Source;

	}
}
