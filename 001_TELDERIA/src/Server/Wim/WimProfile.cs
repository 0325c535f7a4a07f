/*
 * Holds one messaging account's persisted session data and a set of request objects, each built
 * with this profile, whose responses come back through the handlers here to update contacts,
 * display name, avatar, status icons and the events raised to listeners. The constructor calls
 * OnDeserialized, which rebuilds the non-serialized URLs, request queue and method objects and
 * subscribes the handlers. Every call on those objects depends on that setup having run. When a
 * session start completes with State Online, the profile requests its own info, presence and the
 * event stream, then refreshes the push token. The Status setter starts or stops polling and sends
 * status changes to the server only while online. Reset forces Offline and resets the method
 * objects and queue under InternalSync.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using Microsoft.Phone;
using Microsoft.Phone.UserData;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Net;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Info;
using System.Net;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using System.Xml.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Windows.Resources;
using System.Net.NetworkInformation;
using System.Windows.Media.Animation;
using TELDERIA.ICQ.Wim;
using TELDERIA.ICQ.Wim.Login;
using static TELDERIA.UI.Helper;
using TELDERIA.Server.TroutTeldeRia;
using TELDERIA.Server.TroutTeldeRia.Model;
using TELDERIA.Server.FilesTeldeRia;
using TELDERIA.Localization;
using TELDERIA.Server;
using TELDERIA.Server.FilesTeldeRia.Jobs;
using TELDERIA.Utils.Delegates;
using TELDERIA.Data;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace TELDERIA.Server.Wim
{
	[DataContract]
	public partial class WimProfile : ProfileBase, IContactCommonInfo
	{

		#region Service settings storage settings
		/// <summary>
		/// Kept with the profile through the data contract, so phone registration state survives a
		/// restart.
		/// </summary>
		[DataMember]
		public PhoneRegistrationState PhoneRegistrationContext;

		/// <summary>
		/// A non-null value is what makes State report Online while the network is up, and its
		/// aimsid is sent with the own-profile directory request.
		/// </summary>
		[DataMember]
		public StartSessionResponse SessionState;

		[DataMember]
		public LoginClientResponse LoginState;

		[DataMember]
		public int DateTimeDelta;

		/// <summary>
		/// Checked together with IsPhoneNumberAttached each time a session start completes, to
		/// decide whether address-book sync runs.
		/// </summary>
		[DataMember]
		public bool AddressBookSynchronizationAllowed;

		[DataMember]
		public string FetchBaseUrl;
		#endregion


		#region Constants
		//Service related settings
		internal readonly static string ApiKey = Uri.EscapeDataString("YOUR_API_KEY");
		/// <summary>
		/// Escaped once here, so the value can go straight into a query string.
		/// </summary>
		internal readonly static string ClientName = Uri.EscapeDataString("TeldeRia Agent WP7");
		internal readonly static string FetchApiVersion = "v0.01";
		internal readonly static string FetchEvents = "longterm";
		internal readonly static string RequestDataType = "json";
		internal readonly static string DefaultService = "ICQ";
		/// <summary>
		/// EscapeDataString percent-encodes the commas too, so the whole list travels as a single
		/// query value.
		/// </summary>
		internal readonly static string RequestFilteredEvents = Uri.EscapeDataString("myInfo,presence,buddylist,typing,im,sentIM,dataIM,offlineIM,userAddedToBuddyList,service");
		internal readonly static string FetchMethodStateValues = Uri.EscapeDataString("aimId,buddyIcon,displayId,friendly,offlineMsg,state,statusMsg,userType,phoneNumber,smsNumber");
		internal readonly static string DevId = "YOUR_DEV_ID";
		internal readonly static string IgnoreProfileTimestamp = "false";

		/// <summary>
		/// When true, Profile_NotifyResult shows a network error for every result other than 200.
		/// </summary>
		internal readonly static bool EmulateErrors = true;

		/// <summary>
		/// Used as the request Tag, so GetMemberDirMethod_ResponseReceived can tell the own-profile
		/// lookup from lookups of other contacts.
		/// </summary>
		private static readonly string GetMyAvatarMethod = "GetMyAvatar";
		private static readonly string HasUnreadTileImage = "/Images/HasUnreadTile.png";
		private static readonly string HasUnreadTileImageBackContent = "/Images/HasUnreadTileBack.png";
		#endregion

		/// <summary>
		/// Neither URL is serialized, so both are set again in OnDeserialized each time setup runs.
		/// </summary>
		[IgnoreDataMember]
		internal string OurApiBaseUrl;
		[IgnoreDataMember]
		internal string ApiBaseUrl;

		/// <summary>
		/// Backing field for NotInList. It stays null until that property first creates the group.
		/// </summary>
		WimGroup _notInList;

		/// <summary>
		/// Created in OnDeserialized and emptied by Reset.
		/// </summary>
		private LinkedList<HttpWebRequest> RequestQueue;

		private BitmapImage _avatarIcon;

		private ServicesConfiguration _servicesConfiguration;

		/// <summary>
		/// The profile starts Offline. The Status setter compares against this value to decide
		/// whether polling starts or stops.
		/// </summary>
		Statuses.ClientStatusGeneral _status = Statuses.ClientStatusGeneral.Offline;

		object _stateSync = new object();

		#region Events
		public event EventHandler<DataEventArgs<AttachPhoneNumberResult>> PhoneNumberAttached;

		/// <summary>
		/// Static, so a subscriber gets full-info results from every profile instance, not just
		/// one.
		/// </summary>
		public static event EventHandler<DataEventArgs<GetMemberDirResponse>> ContactFullInfoReceived;

		public event EventHandler<DataEventArgs<SearchMemberDirResultData>> SearchCompleted;

		public event EventHandler MessageSent;

		public event EventHandler<DataEventArgs<GetBuddyAttributeResponse>> DynamicGroupCounters;

		public event EventHandler<DataEventArgs<UpdateMemberDirResponseData>> ProfileDataUpdated;
		#endregion

		#region Service methods
		/// <summary>
		/// Each request object used below is created in OnDeserialized with this profile as its
		/// owner, and most get their response handler attached there.
		/// </summary>
		GetExpressionMethod getExpressionMethod;
		FetchEventsWimMethod fetchEventsMethod;
		EndSessionMethod endSessionMethod;
		GetMyInfoMethod getMyInfoMethod;
		GetBuddyListMethod getBuddyListMethod;
		GetMemberDirRequest getMemberDirMethod;
		ClientLoginMethod loginClientMethod;
		SearchMemberDirMethod searchMemberDirMethod;
		SendMessageMethod sendImMethod;
		SetStateRequest setStateMethod;
		StartSessionMethod startSessionMethod;
		GetPersonalitiesRequest getPersonalitiesMethod;
		GetImTargetsMethod getImTargetsMethod;
		AddBuddyMethod addBuddyMethod;
		GetBuddyAttributeMethod getBuddyAttributeMethod;
		SetBuddyAttributeRequest setBuddyAttributeMethod;
		GetInitialImMethod getInitialImMethod;
		GetClientLoginUrlMethod getClientLoginUrlMethod;
		IntInvite_UserAddRequestMethod intInvite_UserAddRequestMethod;
		GetBuddyListTSMethod getBuddyListTSMethod;
		GetPresenceMethod getPresenceMethod;
		UpdateMemberDirRequest updateMemberDirMethod;
		Search_UserSearchMethod search_UserSearchMethod;
		GetApplicationSettingsMethod getApplicationSettingsMethod;
		Notifications_NotifierMethod notifications_NotifierMethod;
		StatsMethod statsMethod;
		SetTypingMethod setTypingMethod;
		RemoveSelfMethod removeSelfMethod;
		SyncCheckMethod syncCheckMethod;
		CanAddMethod canAddMethod;
		#endregion


		/// <summary>
		/// Calling OnDeserialized here gives a new instance the same setup that a deserialized one
		/// gets.
		/// </summary>
		public WimProfile() : base() {   
            OnDeserialized(); 
        }


		/// <summary>
		/// Non-member fields are not restored by the data contract serializer, so everything they
		/// need is rebuilt here. Each run adds another handler to the static
		/// PushService.TokenChanged event.
		/// </summary>
		protected override void OnDeserialized() {

			base.OnDeserialized();

            OurApiBaseUrl = "api.login.icq.net";
            ApiBaseUrl = "http://api.icq.net/";
            RequestQueue = new LinkedList<HttpWebRequest>();
			fetchEventsMethod = new FetchEventsWimMethod(this);
			endSessionMethod = new EndSessionMethod(this);
			endSessionMethod.ResponseReceived += new EventHandler<DataEventArgs<WimResponseBase>>(MethodResponse);
			getMyInfoMethod = new GetMyInfoMethod(this);
			getBuddyListMethod = new GetBuddyListMethod(this);
			getBuddyListMethod.ResponseReceived += new EventHandler<DataEventArgs<GetBuddyListResponse>>(GetBuddyListMethod_ResponseReceived);
			getMemberDirMethod = new GetMemberDirRequest(this);
			getMemberDirMethod.ResponseReceived += new EventHandler<DataEventArgs<GetMemberDirResponse>>(GetMemberDirMethod_ResponseReceived);
			loginClientMethod = new ClientLoginMethod(this);
			searchMemberDirMethod = new SearchMemberDirMethod(this);
			searchMemberDirMethod.ResponseReceived += new EventHandler<DataEventArgs<SearchMemberDirResultData>>(SearchMemberDirMethod_ResponseReceived);
			sendImMethod = new SendMessageMethod(this);
			sendImMethod.Complete += new EventHandler(SendImMethod_Complete);
			setStateMethod = new SetStateRequest(this);
			setStateMethod.ResponseReceived += new EventHandler<DataEventArgs<SetStateResponse>>(SetStateMethod_ResponseReceived);
			startSessionMethod = new StartSessionMethod(this);
			startSessionMethod.Complete += new EventHandler(StartSessionMethod_Complete);
			getExpressionMethod = new GetExpressionMethod(this);
			getExpressionMethod.ResponseReceived += new EventHandler<DataEventArgs<GetExpressionResponse>>(GetExpressionMethod_ResponseReceived);
			getPersonalitiesMethod = new GetPersonalitiesRequest(this);
			getPersonalitiesMethod.ResponseReceived += new EventHandler<DataEventArgs<GetPersonalitiesResponse>>(getPersonalitiesMethod_ResponseReceived);
			getImTargetsMethod = new GetImTargetsMethod(this);
			addBuddyMethod = new AddBuddyMethod(this);
			addBuddyMethod.ResponseReceived += new EventHandler<DataEventArgs<AddBuddyResponse>>(addBuddyMethod_ResponseReceived);
			getBuddyAttributeMethod = new GetBuddyAttributeMethod(this);
			getBuddyAttributeMethod.ResponseReceived += new EventHandler<DataEventArgs<GetBuddyAttributeResponse>>(getBuddyAttributeMethod_ResponseReceived);
			setBuddyAttributeMethod = new SetBuddyAttributeRequest(this);
			getInitialImMethod = new GetInitialImMethod(this);
			getClientLoginUrlMethod = new GetClientLoginUrlMethod(this);
			intInvite_UserAddRequestMethod = new IntInvite_UserAddRequestMethod(this);
			getBuddyListTSMethod = new GetBuddyListTSMethod(this);
			getPresenceMethod = new GetPresenceMethod(this);
			getPresenceMethod.ResponseReceived += new EventHandler<DataEventArgs<GetPresenceResponse>>(GetPresenceMethod_ResponseReceived);
			updateMemberDirMethod = new UpdateMemberDirRequest(this);
			updateMemberDirMethod.ResponseReceived += new EventHandler<DataEventArgs<UpdateMemberDirResponse>>(UpdateMemberDirMethod_ResponseReceived);
			search_UserSearchMethod = new Search_UserSearchMethod(this);
			getApplicationSettingsMethod = new GetApplicationSettingsMethod(this);
			notifications_NotifierMethod = new Notifications_NotifierMethod(this);
			statsMethod = new StatsMethod(this);
			setTypingMethod = new SetTypingMethod(this);
			removeSelfMethod = new RemoveSelfMethod(this);
			syncCheckMethod = new SyncCheckMethod(this);

            PushService.TokenChanged += new EventHandler(PushService_TokenChanged);

			// Settings change notifications are wired only when the app data and its settings
			// already exist. Otherwise this profile never reacts to those settings.
			if (AppData.Instance != null)
			{
				if (AppData.Instance.Settings != null)
					AppData.Instance.Settings.PropertyChanged += new PropertyChangedEventHandler(Instance_PropertyChanged);
			}
		}

		/// <summary>
		/// Only raises notifications, so anything bound to State and StateIcon reads them again
		/// after a session ends.
		/// </summary>
		private void MethodResponse(object sender, DataEventArgs<WimResponseBase> e)
		{
			OnPropertyChanged("State");
			OnPropertyChanged("StateIcon");
		}

		//Update ContactList
		void GetBuddyListMethod_ResponseReceived(object sender, DataEventArgs<GetBuddyListResponse> e)
		{

			// The buddy list groups are cast to GroupBase and passed on without saving changes.
			OnContactListUpdated(e.Data.Data.Groups.Cast<GroupBase>(), false);

		}

		/// <summary>
		/// Contacts get their Profile set first, so replacements taken from the new data already
		/// belong to this profile.
		/// </summary>
		protected override void OnContactListUpdated(IEnumerable<GroupBase> data, Boolean savechanges = false)
		{
			foreach (GroupBase group in data)
			{
				foreach (ContactBase contact in group.Contacts)
					contact.Profile = this;
			}


			// Reads the field rather than NotInList, so a missing group is not created just to
			// merge into it.
			if (_notInList != null)
			{

				//Collection of new contacts
				var r1 = from g in data
						from im in g.Contacts
						select im;

				//Collection of old contacts
				var r2 = from im in _notInList.Contacts
						select im;

				//Join
				var r = r1.Join(r2, i => i, i => i, (m, n) => new { OldContact = n, NewContact = m }, ContactComparer.Instance);

				//Executive replacing
				var tempCollection = r.ToArray();

				// The join is enumerated into an array before this loop, because the lazy join
				// reads _notInList.Contacts, and removing from that collection while it is being
				// read would throw. For example, with new contacts A and B and not-in-list
				// contacts B and C, only B is replaced and removed, and C stays in the group.
				lock (InternalSync)
					foreach (var item in tempCollection)
					{
						AppData.Instance.ReplaceContact(item.OldContact, item.NewContact);
						_notInList.Contacts.Remove(item.OldContact);
					}
			}

			// The base update runs after the merge, and then last messages are refreshed for the
			// updated contacts.
			base.OnContactListUpdated(data, savechanges);
			
			OnContactsLastMessage();

		}

		//Query profile info
		private void GetMemberDirMethod_ResponseReceived(object sender, DataEventArgs<GetMemberDirResponse> e)
		{			
			// Only the response tagged by the GetExpression handler counts as the own profile.
			// Every other response goes to the full-info path.
			Boolean isMyProfile = GetMyAvatarMethod.Equals(e.Data.Tag);
			if (isMyProfile)
			{
				if (e.Data.data != null && e.Data.data.infoArray != null && e.Data.data.infoArray.Length > 0 && e.Data.data.infoArray[0].Profile != null)
				{
					MemberDirProfile profile = e.Data.data.infoArray[0].Profile;
					// Friendly name comes first. If it is empty, first and last name are used when
					// at least one of them is set: "Ann" with no last name gives "Ann " with a
					// trailing space. If all three are empty, the user is sent to the profile page
					// instead.
					if (!string.IsNullOrEmpty(profile.FriendlyName))
						DisplayName = profile.FriendlyName;
					else if (!(string.IsNullOrEmpty(profile.FirstName) && string.IsNullOrEmpty(profile.LastName)))
						DisplayName = string.Format("{0} {1}", profile.FirstName, profile.LastName);
					else
						Navigate.Profile(null, this, Login, true, 0);
				}
			}
			else {
				OnContactFullInfoReceived(e);
			}
		}

		//Search contact
		void SearchMemberDirMethod_ResponseReceived(object sender, DataEventArgs<SearchMemberDirResultData> e)
		{
			// A missing payload is dropped, and SearchCompleted is not raised for it.
			if (e.Data == null || e.Data.data == null)
			{
				return;
			}
			OnSearchComplete(e.Data);
		}

		//SetMyInfo
		void UpdateMemberDirMethod_ResponseReceived(object sender, DataEventArgs<UpdateMemberDirResponse> e)
		{
			if (e.Data != null && e.Data.data != null)
			{
				// Copying the delegate keeps a subscriber that unsubscribes between the null check
				// and the call from causing a null invocation.
				var localEvent = ProfileDataUpdated;
				if (localEvent != null)
					localEvent(this, new DataEventArgs<UpdateMemberDirResponseData>(e.Data.data));
			}
		}

		//SetState Status
		void SetStateMethod_ResponseReceived(object sender, DataEventArgs<SetStateResponse> e)
		{
			OnPropertyChanged("State");
			OnPropertyChanged("StateIcon");
		}

		//StartSession
		void StartSessionMethod_Complete(object sender, EventArgs e)
		{
			
			OnPropertyChanged("State");
			OnPropertyChanged("StateIcon");

			// The follow-up calls run only after a successful start. A failed start still
			// refreshes the bindings above.
			if (State != ClientState.Online)
				return;

			// Own info, presence and the event fetch are issued in this order, and the push token
			// is then re-sent for the new session.
			SoundPlayer.PlayChangeStatus();

			getMyInfoMethod.Execute();
			getPresenceMethod.GetPresence();
			fetchEventsMethod.Fetch();

			UpdatePushNotificationToken(PushService.Token);

			// The sync the user allowed runs in each session with the phone attached (the first one after attaching it).
			if (AddressBookSynchronizationAllowed && IsPhoneNumberAttached)
				StartAddressBookSynchronization();
		}

		#region NotificationIndicators
		private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// These three settings change what push notifications should carry, so the current
			// token is registered again whenever one of them changes.
			if (e.PropertyName == "PushNotificationsOn" || e.PropertyName == "PrivateModeOn" || e.PropertyName == "Language")
				 UpdatePushNotificationToken(PushService.Token);
		}

		void PushService_TokenChanged(object sender, EventArgs e)
		{
			UpdatePushNotificationToken(PushService.Token);
		}
		#endregion


		private void GetExpressionMethod_ResponseReceived(object sender, DataEventArgs<GetExpressionResponse> e)
		{
			// An empty or missing expression list leaves the avatar and state icon unchanged.
			if (e.Data == null || e.Data.data == null || e.Data.data.expressions == null || !e.Data.data.expressions.Any())
				return;

					// The BitmapImage is created inside the dispatcher callback, so it is built on
					// the UI thread.
					Deployment.Current.Dispatcher.BeginInvoke(
						delegate()
						{	  
							String link = e.Data.data.expressions[0].Url;

							BitmapImage image = new BitmapImage();
							image.UriSource = new Uri(link, UriKind.Absolute);		
							string getMyInfoIndent = "GetMyInfo";

							// A "GetMyInfo" tag marks the own avatar. It is set, and the own
							// directory profile is then requested with GetMyAvatarMethod as the
							// tag, which leads to the DisplayName update in
							// GetMemberDirMethod_ResponseReceived. Any other tag means the URL is
							// a state icon.
							if (e.Data.Tag.ToString().Equals(getMyInfoIndent))
							{
								AvatarIcon = image;

								getMemberDirMethod.Execute(new GetMemberDirRequestData {
									AimSids = SessionState.data.aimsid,
									Location = true,
									WorkInformation = true,
									PersonalInformation = true,
									UserHost = string.Empty,
									AllowUnknown = true,
									Tag = GetMyAvatarMethod

								});

							} else
							{
								MyStateIcon = image;
							}
						});
		}

		private void getPersonalitiesMethod_ResponseReceived(object sender, DataEventArgs<GetPersonalitiesResponse> e)
		{
			if (e.Data == null)
				return;
			
			// The Tag carries the callback supplied with the request. The cast throws if the Tag
			// is anything else, and the callback also receives a null personalities array.
			Action<Personality[]> action = (Action<Personality[]>)e.Data.Tag;
				action(e.Data.personalities);    
		}

		private void GetPresenceMethod_ResponseReceived(object sender, DataEventArgs<GetPresenceResponse> e)
		{
				// The Tag type chooses the path. A string or a WimContact means a single-user
				// lookup, whose first user is attached to this profile and reported. Any other Tag
				// means the groups are merged as a contact-list update. The single-user paths read
				// Users[0], so they expect at least one user.
				if (e.Data.Tag as string != null)
				{
					WimContact inlist = e.Data.Data.Users[0];
					inlist.Profile = this;
					OnContactInfoReceived(inlist);
				}
				else
				{
					if(e.Data.Tag as WimContact != null)
					{
						WimContact notinlist = e.Data.Data.Users[0];
						notinlist.Profile = this;
						OnContactInfoReceived(notinlist);
					}
				else
					OnContactListUpdated(e.Data.Data.Groups, false);
				}
		}

		private void addBuddyMethod_ResponseReceived(object sender, DataEventArgs<AddBuddyResponse> e)
		{
			// The add counts as successful only when the first result has code _0. A null or empty
			// results array counts as a failure.
			OnContactAdded(e.Data.data.results != null && e.Data.data.results.Length > 0 && e.Data.data.results[0].ResultCode == AddBuddyResultCodeValue._0);
		}

		void SendImMethod_Complete(object sender, EventArgs e)
		{
			var localEvent = MessageSent;
			if (localEvent != null)
				localEvent(this, e);
		}

		void getBuddyAttributeMethod_ResponseReceived(object sender, DataEventArgs<GetBuddyAttributeResponse> e)
		{
			var localEvent = DynamicGroupCounters;
			if (localEvent != null)
				localEvent(this, e);
		}

		private void Profile_NotifyResult(UInt16 result, string message, UInt16 code)
		{
			if (EmulateErrors && result != 200)
				NotificationManager.ShowError(Localization.UI.CommonNetworkError, DisplayName);
		}

		#region Tools

		/// <summary>
		/// Returns an HMAC-SHA256 of the UTF-8 bytes of encodeString, keyed with the UTF-8 bytes of
		/// keyString, as Base64. The 32-byte hash always becomes a 44-character string.
		/// </summary>
		internal static string BinaryToBase64EncryptedString(string keyString, string encodeString)
		{
			byte[] keyAsBytes = Encoding.UTF8.GetBytes(keyString);
			byte[] encodedAsBytes = Encoding.UTF8.GetBytes(encodeString);

			HMACSHA256 txHmac = new HMACSHA256(keyAsBytes);
			byte[] hash = txHmac.ComputeHash(encodedAsBytes);

			//Convert result first to base64
			string resultInBase64 = System.Convert.ToBase64String(hash);

			return resultInBase64;
		}

		/// <summary>
		/// Keeps only the characters char.IsDigit accepts, so "+7 (12) 3-4" becomes "71234". A null
		/// value throws.
		/// </summary>
		private static string DigitsOnly(string value)
		{
			return new string(value.Where(c => char.IsDigit(c)).ToArray());
		}
		#endregion

		/// <summary>
		/// Serialized with the profile. The getter creates the virtual group lazily under
		/// InternalSync, while the setter assigns without taking the lock.
		/// </summary>
		[DataMember]
		public WimGroup NotInList
		{
			get
			{
				lock (InternalSync)
				{
					if (_notInList == null)
						_notInList = new WimGroup()
						{
							Name = Localization.UI.TORVONO_VirtualGroup_NotInList,
							IsVirtual = true
						};

					return _notInList;
				}
			}
			set
			{
				_notInList = value;
			}
		}

		#region Actions with contacts

		/// <summary>
		/// Moves the contact into the "Not in list" group
		/// user side action, not server method result access
		/// </summary>
		/// <param name="toNotInListContact"></param>
		internal GroupBase MoveToNotInList(ContactBase toNotInListContact)
		{
			// Adds the contact only when it is not already in the group. Either way, the caller
			// gets the group back.
			GroupBase result = null;
			lock (InternalSync)
			{
				result = NotInList;
				if (!result.Contacts.Contains(toNotInListContact))
                {
                    result.Contacts.Add(toNotInListContact);
                }
			}
			
			return result;
		}
		#endregion

		/// <summary>
		/// The loop runs exactly once, so the only virtual group reported is FavoriteGroup.
		/// NotInList is not among them.
		/// </summary>
		internal override IEnumerable<GroupBase> VirtualGroups
		{
			get
			{
				for (int i = 0; i<1; i++)
					yield return FavoriteGroup;
			}
		}

		/// <summary>
		/// Null until the login method has stored a response.
		/// </summary>
		internal LoginClientResponseData UserLoginData
		{
			get
			{
				if (loginClientMethod.LastResponse == null)
					return null;
				return loginClientMethod.LastResponse.data;
			}
		}

		#region IProfile Members

		/// <summary>
		/// Online maps to the Online icon and Connecting to the Invisible icon. Any other state
		/// uses the icon for the current Status, falling back to Offline. If a lookup throws, for
		/// example when First finds no match, the getter returns null. The setter ignores any
		/// value.
		/// </summary>
		[IgnoreDataMember]
		public override BitmapImage StateIcon { get { 
			try {
				ClientState currentstate = State;
				
				if (currentstate == ClientState.Online)
				{
					return AppResources.UiScheme.StatusesSet.IcqToobar.First(s => s.Value == Statuses.ClientStatusGeneral.Online).Icon;
				}
				else if (currentstate == ClientState.Connecting )
				{
					return AppResources.UiScheme.StatusesSet.IcqToobar.First(s => s.Value == Statuses.ClientStatusGeneral.Invisible).Icon;
				}
				else
				{
					TELDERIA.Localization.Status s = AppResources.UiScheme.StatusesSet.IcqToobar.FirstOrDefault(t => t.Value == Status);
					if (s == null)
						s = AppResources.UiScheme.StatusesSet.IcqToobar.First(t => t.Value == Statuses.ClientStatusGeneral.Offline);
					return s.Icon;
				}
			} catch{ }
			return null;
		} protected set { } }

		public override BitmapImage AvatarIcon
		{
			get
			{
                // With no avatar set, the getter returns the scheme's large default avatar.
                if (_avatarIcon == null)
                return AppResources.UiScheme.Avatars.DefaultLarge;
                return _avatarIcon;
			}
			protected set
			{
				_avatarIcon = value;
			}
		}
		
		
		/// <summary>
		/// Setting Status to Offline goes through the setter, which stops polling if the profile
		/// was above Offline. The request objects and the queue are then cleared, and the bindings
		/// are notified, all while holding InternalSync.
		/// </summary>
		internal override void Reset()
		{
			lock (InternalSync)
			{
				Status = Statuses.ClientStatusGeneral.Offline;
				
				//End a sounds
				SoundPlayer.PlayDisconnect();
				
				getExpressionMethod.Reset();
				fetchEventsMethod.Reset();
				endSessionMethod.Reset();
				getMyInfoMethod.Reset();
				getBuddyListMethod.Reset();
				getMemberDirMethod.Reset();
				searchMemberDirMethod.Reset();
				sendImMethod.Reset();
				setStateMethod.Reset();
				startSessionMethod.Reset();
				getPersonalitiesMethod.Reset();
				getImTargetsMethod.Reset();
				addBuddyMethod.Reset();
				setBuddyAttributeMethod.Reset();
				getBuddyAttributeMethod.Reset();
				getInitialImMethod.Reset();
				getClientLoginUrlMethod.Reset();
				intInvite_UserAddRequestMethod.Reset();
				getBuddyListTSMethod.Reset();
				getPresenceMethod.Reset();
				updateMemberDirMethod.Reset();
				search_UserSearchMethod.Reset();
				getApplicationSettingsMethod.Reset();
				notifications_NotifierMethod.Reset();
				statsMethod.Reset();
				setTypingMethod.Reset();

				RequestQueue.Clear();

				OnPropertyChanged("State");
				OnPropertyChanged("StateIcon");
			}
		}

		
		/// <summary>
		/// Tells the contact whether the user is typing to it.
		/// </summary>
		internal void SetTyping(ContactBase dst, TypingStatus status)
		{
			setTypingMethod.Execute(status, dst.Id);
		}

		/// <summary>
		/// Only WimContact recipients are accepted. The local message is flagged Delivered and
		/// stamped with local time when it is created, not from any server reply, and the typing
		/// state is cleared after the send call.
		/// </summary>
		internal override InstantMessage SendMessage(ContactBase dst, string message)
		{
			if (dst as WimContact == null)
				throw new Exception();

			sendImMethod.Send((WimContact)dst, message);
            setTypingMethod.Execute(TypingStatus.None, dst.Id);

			InstantMessage imessage = new InstantMessage(dst, this,
				DateTime.Now, message, InstantMessageFlags.Delivered);
			OnOutgoingMessage(imessage);

			return imessage;
		}

		internal override InstantMessage SendMessage(ContactBase dst, FileUpload upload)
		{
			if (dst as WimContact == null)
				throw new Exception();

			sendImMethod.SendFile((WimContact)dst, upload);
            setTypingMethod.Execute(TypingStatus.None, dst.Id);

			// For file sends, the message text is the upload's id (the chat finds the upload by
			// it), flagged as a file transfer.
			InstantMessage imessage = new InstantMessage(dst, this,
				DateTime.Now, upload.ID.ToString(), InstantMessageFlags.Delivered | InstantMessageFlags.FileTransfer);
			OnOutgoingMessage(imessage);

			return imessage;
		}

		//Not supported, Message Multicasting in use - SendMessage(IEnumerable<Contact> dst...)
		internal override void SendMessage(IEnumerable<ContactBase> dsts, string message)
		{
			// Sending to several recipients at once always throws here.
			throw new Exception();
		}
		#endregion
		
		internal override void BeginUpdateContactList()
		{
			// The result arrives through GetBuddyListMethod_ResponseReceived, which merges it
			// through OnContactListUpdated.
			getBuddyListMethod.Execute();
		}
		
		[IgnoreDataMember]
		public override Statuses.ClientStatusGeneral Status 
		{ 
			get
			{
				return _status; 			
			}

			set
			{ 
				// Online is stored as Available. The branches below rely on the enum order, where
				// any value at or below Offline counts as offline.
				if (value == Statuses.ClientStatusGeneral.Online)
					value = Statuses.ClientStatusGeneral.Available;

				// Coming from offline, the value is stored, and polling starts only if the new
				// value is above Offline.
				if (_status <= Statuses.ClientStatusGeneral.Offline)
				{
					_status = value;
					if (value > Statuses.ClientStatusGeneral.Offline)
						StartPollingThread();
				}
				else if (value <= Statuses.ClientStatusGeneral.Offline)
				{
					// Going from online to offline stops polling and plays the status sound before
					// storing the value.
					StopPollingThread();
					SoundPlayer.PlayChangeStatus();
					_status = value;
				}
				else
				{
					// Moving between two values above Offline sends SetState only while connected
					// and only when the value changed. For example, Available to Away while Online
					// sends SetState(Away). Polling is started again in every case of this branch.
					if (State == ClientState.Online)
					{
						if (_status != value)
						{
							_status = value;
							setStateMethod.SetState((PresenceStatus)_status);

							//Play changing status
							SoundPlayer.PlayChangeStatus();
						}
					}
					else
						_status = value;

					StartPollingThread();
				}
			
				// The value is also copied to _s_Status, and listeners are told that both Status
				// and StateIcon changed.
				_s_Status = value;
				OnPropertyChanged("Status");
				OnPropertyChanged("StateIcon");
			}
		}
		
		[IgnoreDataMember]
		public override System.Collections.IEnumerable AcceptableStatuses
		{
			get
			{
				return AppResources.UiScheme.StatusesSet.IcqProfile;
			}
		}
		
		[IgnoreDataMember]
		public override ClientState State
		{
			get
			{
				// No network always means Offline, whatever SessionState holds. The null check
				// covers reads made before setup has created startSessionMethod.
				Boolean bnetworkAvailable = DeviceNetworkInformation.IsNetworkAvailable;

				if (bnetworkAvailable && startSessionMethod != null)
				{
					if (SessionState != null)
						return ClientState.Online;
					else
					if (startSessionMethod.IsBusy || startSessionMethod.IsStarting)
						return ClientState.Connecting;
				}
				return ClientState.Offline;
			}
		}
		
		internal override void Rename(ContactBase contact, string newfriendlyname)
		{
			// Only the friendly-name argument is non-null in this call.
			setBuddyAttributeMethod.SetBuddyAttribute(contact.Id, newfriendlyname, null, null, null, null, null);
		}

		internal void SetNote(ContactBase contact, string note)
		{
			// Only the last argument, the note, is non-null in this call.
			setBuddyAttributeMethod.SetBuddyAttribute(contact.Id, null, null, null, null, null, note);
		}
	}
}
