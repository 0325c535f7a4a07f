/*
 * Models one contact of a messaging account, such as a person, a group chat or a phone-only entry,
 * and keeps its display state in step with raw status data from the server. Setting TorvonoStatus
 * maps the numeric status and the StatusPict key to a general State and may play an online or
 * offline sound. It then queues work on the UI dispatcher that rebuilds the status text and calls
 * UpdateInfo, which recomputes the state icon and the secondary text m_Info. Merge copies a newer
 * copy of the same contact onto this instance and reports whether a persisted or listed field
 * changed. The avatar is loaded lazily through ImageCache, and phone numbers are converted between
 * a comma-joined string and an array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Runtime.Serialization;
using MRA;
using TELDERIA.Localization;
using TELDERIA.Data;

namespace TELDERIA.Server.Torvono
{
	/// <summary>
	/// Only members marked DataMember are persisted; status, visibility and extended info are
	/// rebuilt at runtime, and Init1 resets State after loading.
	/// </summary>
	[DataContract]
	public class torvonoContact : ContactBase
	{
		string m_Id;
		bool m_IsVisible;
		bool m_IsInvisible;
		bool m_IsIgnore;
		bool m_IsInList;
		bool m_IsAuthorized;
		[IgnoreDataMember]
		public uint TorvonoId;
        [DataMember]
		public uint GroupId;
        [DataMember]
		public string Phones;
        [IgnoreDataMember]
		public string StatusPict;
		string m_StatusName;
        [IgnoreDataMember]
		public string StatusDesc;
        [IgnoreDataMember]
		public uint Caps;
        [IgnoreDataMember]
		public string ClientDesc;
		torvonoMicroblog m_Microblog;
        [DataMember]
		public ContactType Type;
        [IgnoreDataMember]
        public List<ContactBase> ChatMembers;
		torvonoExInfo m_ExtendedInfo;
		event EventHandler<EventArgs> m_ExtendedInfoLoaded;
		/// <summary>
		/// Built once when the type initializes; UpdateUiStatus and UpdateStateIcon both read it to
		/// turn a StatusPict key into an extra general status.
		/// </summary>
		[IgnoreDataMember]
		public static Dictionary<string, Statuses.ClientStatusGeneral> ExStats = CreateExStats();

		/// <summary>
		/// Rebuilds the cached state icon and announces StateIcon whenever the shared AppResources
		/// reports a new Scheme, so icons follow the active theme.
		/// </summary>
		public torvonoContact()
		{
			AppResources.Instance.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == "Scheme")
				{
					m_StateIcon = UpdateStateIcon();
					OnPropertyChanged("StateIcon");
				}
			};
		}

		/// <summary>
		/// Passes the profile to the base constructor and subscribes to scheme changes the same way
		/// as the parameterless constructor.
		/// </summary>
		public torvonoContact(TorvonoProfile profile) : base(profile)
        {
			AppResources.Instance.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == "Scheme") {
					m_StateIcon = UpdateStateIcon();
					OnPropertyChanged("StateIcon");
				}
			};
		}

        /// <summary>
        /// The setter refreshes m_Info through UpdateInfo and raises StateMessage; m_StateMessage
        /// itself is not changed here, so listeners re-read its existing value.
        /// </summary>
        [IgnoreDataMember]
		public string StatusName
		{
			get { return m_StatusName; }
			set
			{
				m_StatusName = value;
				UpdateInfo();
				OnPropertyChanged("StateMessage");
			}
		}

        [IgnoreDataMember]
		public torvonoMicroblog Microblog
		{
			get { return m_Microblog; }
			set
			{
				m_Microblog = value;
				OnPropertyChanged("StateMessage");
				UpdateInfo();
			}
		}

		/// <summary>
		/// Both flags derive only from Type, and they steer the icon, avatar and info-text choices
		/// below.
		/// </summary>
		public override bool IsChat {
			get { return Type == ContactType.Chat; }
		}

		public override bool IsPhone {
			get { return Type == ContactType.Phone; }
		}

        /// <summary>
        /// The setter posts the event to the UI dispatcher so handlers run on the UI thread; if
        /// nobody is subscribed at that moment, nothing is queued, and later subscribers are not
        /// told about the value already stored.
        /// </summary>
        [IgnoreDataMember]
		public torvonoExInfo ExtendedInfo
		{
			get { return m_ExtendedInfo; }
			set
			{
				m_ExtendedInfo = value;
				if (m_ExtendedInfoLoaded != null)
				{
					((DependencyObject)Deployment.Current).Dispatcher.BeginInvoke(() =>
					{
						m_ExtendedInfoLoaded.Invoke(this, new EventArgs());
					});
				}
			}
		}

		/// <summary>
		/// Custom accessors combine or remove the handler lock-free: each pass builds a new
		/// delegate from the value just read and stores it only if the field still holds that
		/// value, retrying otherwise.
		/// </summary>
		public event EventHandler<EventArgs> ExtendedInfoLoaded
		{
			add
			{
				EventHandler<EventArgs> previous;
				EventHandler<EventArgs> current = m_ExtendedInfoLoaded;
				do
				{
					previous = current;
					EventHandler<EventArgs> combined = (EventHandler<EventArgs>)Delegate.Combine(previous, value);
					// CompareExchange returns the field's value before the call; if another thread
					// changed it after it was read, that value differs from previous and the loop
					// runs again with it.
					current = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref m_ExtendedInfoLoaded, combined, previous);
				}
				while (previous != current);
			}
			remove
			{
				EventHandler<EventArgs> previous;
				EventHandler<EventArgs> current = m_ExtendedInfoLoaded;
				do
				{
					previous = current;
					EventHandler<EventArgs> reduced = (EventHandler<EventArgs>)Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref m_ExtendedInfoLoaded, reduced, previous);
				}
				while (previous != current);
			}
		}

        uint m_TorvonoStatus;

		public event EventHandler<EventArgs> OnModified;
		/// <summary>
		/// Raises OnModified on the UI dispatcher rather than on the calling thread.
		/// </summary>
		public void Modified()
		{
			if (OnModified != null)
				(((DependencyObject)Deployment.Current).Dispatcher).BeginInvoke(() =>
				{
					OnModified(this, new EventArgs());
				});
		}

        /// <summary>
        /// UpdateUiStatus runs at once on the caller's thread, so State and sounds change
        /// immediately, while the status text and UpdateInfo run later on the dispatcher;
        /// StateMessage keeps its old text until then.
        /// </summary>
        [IgnoreDataMember]
		public uint TorvonoStatus {
			get { return m_TorvonoStatus; }
			set
			{
				m_TorvonoStatus = value;
				UpdateUiStatus();
                Deployment.Current.Dispatcher.BeginInvoke(() =>{
					m_StateMessage = GetStatusText();
					UpdateInfo();
				});
			}
		}

		/// <summary>
		/// Starts empty; the TorvonoStatus setter and the UpdateInfo fallback fill it.
		/// </summary>
		string m_StateMessage = "";

		public override string StateMessage
		{
			get { return m_StateMessage; }
		}

        BitmapImage m_StateIcon;
        public override BitmapImage StateIcon {get{return m_StateIcon;}}

		/// <summary>
		/// Online with the "status_dnd" or "status_chat" picture gets a fixed text, and any other
		/// Online picture gets StatusName, which may be null or empty. Every code other than
		/// Offline, Away and Online gets the Online text.
		/// </summary>
		string GetStatusText()
		{
			switch (TorvonoStatus)
			{
				case (uint)StatusAgent.Offline:
					return Localization.UI.Agent_ClientStatus_Offline;
				case (uint)StatusAgent.Away:
					return Localization.UI.Agent_ClientStatus_Away;
				case (uint)StatusAgent.Online:
					if (StatusPict == "status_dnd")
					    return Localization.UI.Agent_ClientStatus_Dnd;
					else if (StatusPict == "status_chat")
						return Localization.UI.Agent_ClientStatus_ReadyForChat;
					else
						return StatusName;
				default:
					return Localization.UI.Agent_ClientStatus_Online;
			}
		}

		/// <summary>
		/// Integer State values above 2 count as online. wasOnline is read before State is
		/// reassigned so the transition can be detected; phone entries are forced to Online
		/// whatever their status code.
		/// </summary>
		void UpdateUiStatus() {
			bool wasOnline = (int)State > 2;
			if (Type == ContactType.Phone) {
				State = Statuses.ClientStatusGeneral.Online;
			} else {
				switch (TorvonoStatus) {
					case (uint)StatusAgent.Offline:
						State = Statuses.ClientStatusGeneral.Offline;
						break;
					case (uint)StatusAgent.Away:
						State = Statuses.ClientStatusGeneral.Away;
						break;
					case (uint)StatusAgent.Online:
						// The picture only refines the Online code: fixed keys map to Busy and
						// ReadyForChat, ExStats keys map to their extra status, and anything else,
						// including null, gives plain Online.
						if (StatusPict == "status_dnd")
							State = Statuses.ClientStatusGeneral.Busy;
						else if (StatusPict == "status_chat")
							State = Statuses.ClientStatusGeneral.ReadyForChat;
						else if (!string.IsNullOrEmpty(StatusPict) && ExStats.ContainsKey(StatusPict))
							try { State = ExStats[StatusPict]; } catch { State = Statuses.ClientStatusGeneral.Online; }
						else
							State = Statuses.ClientStatusGeneral.Online;
						break;
					default:
						State = Statuses.ClientStatusGeneral.Online;
						break;
				}
			}
			// A drop from above 2 to 2 or below plays the offline sound only while the profile
			// itself is online; a rise above 2 plays the online sound. StatisticsMode suppresses
			// both.
			if (wasOnline) {
				if ((int)State <= 2 && Profile.State == ClientState.Online && !((TorvonoProfile) Profile).StatisticsMode)
				{
				    SoundPlayer.PlayUserOffline();
				}
			} else if ((int)State > 2) {
				if (!((TorvonoProfile) Profile).StatisticsMode)
				{
				   SoundPlayer.PlayUserOnline();
				}
			}
		}

		/// <summary>
		/// Status is not persisted, so a loaded contact starts as Unknown until its first
		/// TorvonoStatus assignment.
		/// </summary>
		[OnDeserialized]
		public void Init1(StreamingContext ctx)
		{
			State = Statuses.ClientStatusGeneral.Unknown;
		}

        /// <summary>
        /// The setter raises no property change, so bound views see a new name only after another
        /// notification.
        /// </summary>
        [DataMember]
        public string m_DisplayName = "";
        public override string DisplayName
        {
            get { return m_DisplayName; }
            set
            {
                m_DisplayName = value;
            }
        }

		[DataMember]
		public override string Id
		{
			get { return m_Id; }
			set { m_Id = value; }
		}

        internal static string[] SplitId(string authorString)
        {
            string[] parts = new string[2];
            int at = authorString.IndexOf('@');
            if (at == -1)
                return null;
            parts[0] = authorString.Substring(0, at);
            string domain = authorString.Substring(at + 1, authorString.Length - at - 1);
            int dot = domain.IndexOf('.');
            if (dot == -1)
                return null;
            parts[1] = domain.Substring(0, dot);
            return parts;
        }

		internal static Uri BuildAvatarUri(string uin, AvatarSize size)
		{
			string[] parts = SplitId(uin);
			if (parts != null)
				switch (size)
				{
					case AvatarSize.Size_45:
						return new Uri("http://avatars.example/" + parts[1] + "/" + parts[0] + "/_avatarsmall", UriKind.Absolute);
					case AvatarSize.Size_90:
						return new Uri("http://avatars.example/" + parts[1] + "/" + parts[0] + "/_avatar", UriKind.Absolute);
					case AvatarSize.Size_180:
						return new Uri("http://photos.example/" + parts[1] + "/" + parts[0] + "/_mrimavatar180", UriKind.Absolute);
					default:
						return new Uri("http://avatars.example/" + parts[1] + "/" + parts[0] + "/_mrimavatar" + (int)size, UriKind.Absolute);
				}
			else
				return null;
		}

		/// <summary>
		/// AvatarIcon goes through this virtual hook, so a derived contact can supply a different
		/// address.
		/// </summary>
		internal virtual Uri GetAvatarUri(string uin, torvonoContact.AvatarSize size)
		{
			return BuildAvatarUri(uin, size);
		}

		/// <summary>
		/// Uses the same split as the avatar address: the short domain first, then the user part;
		/// null when the id cannot be split.
		/// </summary>
		internal static Uri BuildProfileUri(string uin)
		{
			string[] parts = SplitId(uin);
			if (parts != null)
				return new Uri("http://profiles.example/" + parts[1] + "/" + parts[0] + "/");
			else
				return null;
		}

        /// <summary>
        /// IsAuthorized is persisted, while the visibility and ignore flags are not and come back
        /// through Merge.
        /// </summary>
        [DataMember]
		public bool IsAuthorized { get { return m_IsAuthorized; } set { m_IsAuthorized = value; } }
        [IgnoreDataMember]
		public override bool IsVisible { get { return m_IsVisible; } set { m_IsVisible = value; } }
        [IgnoreDataMember]
		public override bool IsInvisible { get { return m_IsInvisible; } set { m_IsInvisible = value; } }
        [IgnoreDataMember]
		public bool IsIgnore { get { return m_IsIgnore; } set { m_IsIgnore = value; } }
        [IgnoreDataMember]
		public bool IsInList { get { return m_IsInList; } set { m_IsInList = value; } }

		/// <summary>
		/// Keys are StatusPict strings from the server, and each of the 48 keys maps to its own
		/// extra general status. Assigning through the indexer means a repeated key would overwrite
		/// the earlier entry rather than throw.
		/// </summary>
		static Dictionary<string, Statuses.ClientStatusGeneral> CreateExStats()
		{
			var stats = new Dictionary<string, Statuses.ClientStatusGeneral>();
			stats["status_5"] = Statuses.ClientStatusGeneral.AgentX01;
			stats["status_18"] = Statuses.ClientStatusGeneral.AgentX02;
			stats["status_19"] = Statuses.ClientStatusGeneral.AgentX03;
			stats["status_7"] = Statuses.ClientStatusGeneral.AgentX04;
			stats["status_10"] = Statuses.ClientStatusGeneral.AgentX05;
			stats["status_47"] = Statuses.ClientStatusGeneral.AgentX06;
			stats["status_22"] = Statuses.ClientStatusGeneral.AgentX07;
			stats["status_26"] = Statuses.ClientStatusGeneral.AgentX08;
			stats["status_24"] = Statuses.ClientStatusGeneral.AgentX09;
			stats["status_27"] = Statuses.ClientStatusGeneral.AgentX10;
			stats["status_23"] = Statuses.ClientStatusGeneral.AgentX11;
			stats["status_4"] = Statuses.ClientStatusGeneral.AgentX12;
			stats["status_9"] = Statuses.ClientStatusGeneral.AgentX13;
			stats["status_6"] = Statuses.ClientStatusGeneral.AgentX14;
			stats["status_21"] = Statuses.ClientStatusGeneral.AgentX15;
			stats["status_20"] = Statuses.ClientStatusGeneral.AgentX16;
			stats["status_17"] = Statuses.ClientStatusGeneral.AgentX17;
			stats["status_8"] = Statuses.ClientStatusGeneral.AgentX18;
			stats["status_15"] = Statuses.ClientStatusGeneral.AgentX19;
			stats["status_16"] = Statuses.ClientStatusGeneral.AgentX20;
			stats["status_28"] = Statuses.ClientStatusGeneral.AgentX21;
			stats["status_51"] = Statuses.ClientStatusGeneral.AgentX22;
			stats["status_52"] = Statuses.ClientStatusGeneral.AgentX23;
			stats["status_46"] = Statuses.ClientStatusGeneral.AgentX24;
			stats["status_12"] = Statuses.ClientStatusGeneral.AgentX25;
			stats["status_13"] = Statuses.ClientStatusGeneral.AgentX26;
			stats["status_11"] = Statuses.ClientStatusGeneral.AgentX27;
			stats["status_14"] = Statuses.ClientStatusGeneral.AgentX28;
			stats["status_48"] = Statuses.ClientStatusGeneral.AgentX29;
			stats["status_53"] = Statuses.ClientStatusGeneral.AgentX30;
			stats["status_29"] = Statuses.ClientStatusGeneral.AgentX31;
			stats["status_30"] = Statuses.ClientStatusGeneral.AgentX32;
			stats["status_32"] = Statuses.ClientStatusGeneral.AgentX33;
			stats["status_33"] = Statuses.ClientStatusGeneral.AgentX34;
			stats["status_40"] = Statuses.ClientStatusGeneral.AgentX35;
			stats["status_41"] = Statuses.ClientStatusGeneral.AgentX36;
			stats["status_34"] = Statuses.ClientStatusGeneral.AgentX37;
			stats["status_35"] = Statuses.ClientStatusGeneral.AgentX38;
			stats["status_36"] = Statuses.ClientStatusGeneral.AgentX39;
			stats["status_37"] = Statuses.ClientStatusGeneral.AgentX40;
			stats["status_38"] = Statuses.ClientStatusGeneral.AgentX41;
			stats["status_39"] = Statuses.ClientStatusGeneral.AgentX42;
			stats["status_42"] = Statuses.ClientStatusGeneral.AgentX43;
			stats["status_43"] = Statuses.ClientStatusGeneral.AgentX44;
			stats["status_49"] = Statuses.ClientStatusGeneral.AgentX45;
			stats["status_44"] = Statuses.ClientStatusGeneral.AgentX46;
			stats["status_45"] = Statuses.ClientStatusGeneral.AgentX47;
			stats["status_50"] = Statuses.ClientStatusGeneral.AgentX48;
			return stats;
		}

		/// <summary>
		/// Set once a load attempt has settled or no address could be built; together with
		/// m_AvatarIcon it decides whether the real image or the default is returned.
		/// </summary>
		bool m_AvatarLoaded;
		protected BitmapImage m_AvatarIcon = null;
		/// <summary>
		/// Unread messages take priority over every status. Chat and phone entries get no icon, and
		/// an offline contact gets an icon only when it is not authorized. Each lookup expects the
		/// scheme's AgentContact set to contain that status id.
		/// </summary>
		protected virtual BitmapImage UpdateStateIcon()
		{
			if (UnreadMessagesCounter > 0)
			{
				return AppResources.UiScheme.HasUnreadStatusIcon;
			}
			if (IsChat)
				return null;
			if (IsPhone)
				return null;
			switch (TorvonoStatus)
			{
				case (uint)StatusAgent.Offline:
					if (!IsAuthorized)
						return AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(s => s.Id == Statuses.ClientStatusGeneral.NotAuthorized).Icon;
					else
						return null;
				case (uint)StatusAgent.Away:
					return AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(s => s.Id == Statuses.ClientStatusGeneral.Away).Icon;
				case (uint)StatusAgent.Online:
					if (StatusPict == "status_dnd")
						return AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(s => s.Id == Statuses.ClientStatusGeneral.Busy).Icon;
					else if (StatusPict == "status_chat")
						return AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(s => s.Id == Statuses.ClientStatusGeneral.ReadyForChat).Icon;
					else if (StatusPict != null && ExStats.ContainsKey(StatusPict))
						return AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(s => s.Id == ExStats[StatusPict]).Icon;
					else
						return AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(s => s.Id == Statuses.ClientStatusGeneral.Online).Icon;
				case (uint)StatusAgent.Undeterm:
					return AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(s => s.Id == Statuses.ClientStatusGeneral.Undetermined).Icon;
				default:
					return AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(s => s.Id == Statuses.ClientStatusGeneral.Online).Icon;
			}
		}

		/// <summary>
		/// Only ContactType.Contact entries have a loaded picture. The first read starts
		/// ImageCache.Load with Size_50, which falls to the numbered branch of BuildAvatarUri, and
		/// returns the default until a callback marks the load settled.
		/// </summary>
		public override BitmapImage AvatarIcon
		{
			get
			{
				switch (Type)
				{
					case ContactType.Contact:
						if (m_AvatarIcon == null)
						{
							if (m_AvatarLoaded)
							{
								return AppResources.UiScheme.Avatars.DefaultSmall;
							}
							var url = GetAvatarUri(m_Id, AvatarSize.Size_50);
							if (url != null)
							{
								// The first callback keeps the image and marks it loaded. The
								// second drops it but still marks it loaded, so later reads return
								// the default without retrying. The third drops it and clears the
								// flag, so the next read starts a new load.
								m_AvatarIcon = ImageCache.Load(url, () =>
								{
									m_AvatarLoaded = true;
									OnPropertyChanged("AvatarIcon");
								}, () =>
								{
									m_AvatarIcon = null;
									m_AvatarLoaded = true;
									OnPropertyChanged("AvatarIcon");
								}, () =>
								{
									m_AvatarIcon = null;
									m_AvatarLoaded = false;
									OnPropertyChanged("AvatarIcon");
								});
							}
							else
							{
							  // With no usable address the contact is marked settled, so later
							  // reads skip loading and return the default.
							  m_AvatarLoaded = true;
							}
							return AppResources.UiScheme.Avatars.DefaultSmall;
						}
						else
							if (m_AvatarLoaded)
							{
								return m_AvatarIcon;
							}
							else
								return AppResources.UiScheme.Avatars.DefaultSmall;
					case ContactType.Chat:
						return AppResources.UiScheme.Avatars.Conference;
					case ContactType.Phone:
						return AppResources.UiScheme.Avatars.DefaultSmall;
					default:
						return AppResources.UiScheme.Avatars.DefaultSmall;
				};
			}
		}

		/// <summary>
		/// The getter splits Phones on commas, drops empty parts and prefixes "+"; for example,
		/// "7900,,123" gives ["+7900", "+123"]. The result is cached until Merge clears the cache
		/// after Phones changes.
		/// </summary>
		internal override string[] AvailablePhoneNumbers
		{
			get
			{
				if (m_PhoneNumbers == null)
					if (Phones != null)
					{
					    string[] separators = { "," };
					    m_PhoneNumbers = Phones.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < m_PhoneNumbers.Length; i++)
                            m_PhoneNumbers[i] = "+" + m_PhoneNumbers[i];
					}
					else
						m_PhoneNumbers = new string[] { };
				return m_PhoneNumbers;
			}
			set
			{
				// Keeps at most the first three numbers and stores the entries as given, so later
				// reads return them in that form rather than re-prefixed. Phones is rebuilt
				// without "+": an 11-digit number starting with '8' gets '7' instead, so ["+7900",
				// "89001234567"] becomes "7900,79001234567".
				if (value != null)
				{
					if (value.Length <= 3)
						m_PhoneNumbers = value;
					else
						m_PhoneNumbers = value.Take(3).ToArray();
					Phones = "";
					foreach (var phn in m_PhoneNumbers)
						if (phn[0] == '+')
							Phones += phn.Substring(1) + ",";
						else
							if (phn.Length == 11 && phn[0] == '8')
								Phones += '7' + phn.Substring(1) + ",";
							else
								Phones += phn + ",";
					// Removes the trailing comma; an empty input array leaves Phones as an empty
					// string.
					if (Phones.Length > 1)
						Phones = Phones.Substring(0, Phones.Length - 1);
					// The new string goes to the profile, and only phone entries refresh their
					// info, since only they show Phones there.
					Profile.SetContactPhone(this, Phones);
	                if (Type == ContactType.Phone)
	                    UpdateInfo();
				}
			}
		}

		protected override string[] AvailableEmails { get { return new string[] { m_Id }; } }

		/// <summary>
		/// The result is true when base.Merge reports a change or when Id, DisplayName, Phones,
		/// Type, GroupId or IsAuthorized differ. Status fields, microblog, visibility flags and the
		/// unread counter are copied without affecting it. A source of another contact type gets
		/// only the base merge.
		/// </summary>
		public override bool Merge(ContactBase src)
		{
			var ls = base.Merge(src);
			var oth = src as torvonoContact;		
			if (oth != null)
			{
				var other = oth;
				if (Id != oth.Id)
				{
					ls = true;
					Id = oth.Id;
				}
				TorvonoId = oth.TorvonoId;
				if (DisplayName != oth.DisplayName)
				{
					ls = true;
					// Setting TorvonoStatus plays sounds and queues a text refresh, so the status
					// picture and name are copied first for it to read.
					DisplayName = (src as torvonoContact).DisplayName;
				}
				StatusPict = other.StatusPict;
				StatusName = other.StatusName;
				StatusDesc = other.StatusDesc;
				TorvonoStatus = other.TorvonoStatus;
				Caps = other.Caps;
				ClientDesc = other.ClientDesc;
				if (Phones != oth.Phones)
				{
					ls = true;
					Phones = oth.Phones;
					// Clearing the cache makes the next AvailablePhoneNumbers read parse the new
					// Phones string.
					m_PhoneNumbers = null;
				}
				if (Type != oth.Type)
				{
					ls = true;
					Type = oth.Type;
				}
				if (GroupId != oth.GroupId)
				{
					ls = true;
					GroupId = oth.GroupId;
				}
				Microblog = oth.Microblog;
				if (IsAuthorized != oth.IsAuthorized)
				{
					ls = true;
					IsAuthorized = oth.IsAuthorized;
				}
				IsVisible = oth.IsVisible;
				IsInvisible = oth.IsInvisible;
				IsIgnore = oth.IsIgnore;
				IsInList = oth.IsInList;

			    // The StatusName and Microblog setters above already ran UpdateInfo with the old
			    // counter; the UpdateInfo queued by the TorvonoStatus setter runs later on the
			    // dispatcher and sees this value.
			    UnreadMessagesCounter = oth.UnreadMessagesCounter;
				
			}
			return ls;
		}

		/// <summary>
		/// A null, empty or whitespace name falls back to the id as display name. Profile is
		/// assigned explicitly in addition to being passed to the constructor.
		/// </summary>
		internal static torvonoContact Create(TorvonoProfile profile, string id, string name = "", ContactType type = ContactType.Contact)
		{
			torvonoContact torvonoContact = new torvonoContact(profile);
			torvonoContact.Type = type;
			torvonoContact.Id = id;
			if (!string.IsNullOrWhiteSpace(name)) {
				torvonoContact.DisplayName = name;
			} else {
				torvonoContact.DisplayName = id;
			}
			torvonoContact.Profile = profile;
			return torvonoContact;
		}

        internal static bool IsIcqId(string uin)
        {
            string[] parts = uin.Split(new string[] { "@" }, StringSplitOptions.None);
            if (parts.Length == 2)
                return parts[1] == "uin.icq";
            else
                return false;
        }

        // The names the profile's parsers call for IsIcqId and Create.
        internal static bool alx(string uin) { return IsIcqId(uin); }
        internal static torvonoContact alw(TorvonoProfile profile, string id, string name, ContactType type) { return Create(profile, id, name, type); }
        // The profile page's names: ICQ ids and ids BuildProfileUri cannot split have no web profile; else its address.
        internal static bool isAgentContact(string uin) { return IsIcqId(uin) || BuildProfileUri(uin) == null; }
        internal static Uri isAgentContactAt(string uin) { return BuildProfileUri(uin); }


		/// <summary>
		/// Returns the text last built by UpdateInfo, which is null until UpdateInfo first runs.
		/// </summary>
		public override string StateMessageEx
		{
			get { return m_Info; }
		}

        
        /// <summary>
        /// Follows a shorter version of UpdateInfo's order: with unread messages it returns the
        /// last history message's text, and if reading history throws, the exception is swallowed
        /// and the status rules below apply.
        /// </summary>
        public string SearchResultsStatusMessage
        {
            get
            {
                if (UnreadMessagesCounter > 0)
                {
                    try { return History[History.InnerCount - 1].Last().Text; }
                    catch { }
                }
                if (IsPhone)
                    return Phones;
                else if (IsChat)
                    return Localization.UI.Contact_Chat;
                else if (TorvonoStatus == (uint)StatusAgent.Online && StatusPict != "status_dnd" && StatusPict != "status_chat")
                    return StatusName;
                else
                    return m_StateMessage;
        
            }
        }

        public string m_Info;
        /// <summary>
        /// Refreshes the icon first, then m_Info. With unread messages it shows the last message,
        /// or an image notice for a file transfer, and resets the counter to zero when history is
        /// empty. Otherwise it picks the first match among phone, chat, not in list, not
        /// authorized, profile offline, plain Online, microblog and stored status text. An empty
        /// pick falls back to GetStatusText, which also updates m_StateMessage.
        /// </summary>
        internal override void UpdateInfo()
        {
            var newIcon = UpdateStateIcon();
            m_StateIcon = newIcon;
            OnPropertyChanged("StateIcon");
            if (UnreadMessagesCounter > 0)
            {
                // Any exception while reading history is swallowed, leaving m_Info as it was.
                try
                {
                    var i = History.InnerCount - 1;
                    if (i < 0)
                        UnreadMessagesCounter = 0;
                    else
                    {
                        var msg = History[i].Last();
                        if (msg.IsFileTransfer)
                            m_Info = Localization.UI.IncomingImageNotification;
                        else
                            m_Info = msg.Text;
                    }
                }
                catch
                {
                }
            }
            else
            {
                if (IsPhone)
                {
                    m_Info = Phones;
                }
                else if (IsChat)
                {
                    m_Info = Localization.UI.Contact_Chat;
                }
                else if (!IsInList)
                {
                    m_Info = Localization.UI.Agent_ClientStatus_NotAuthorized;
                }
                else if (!IsAuthorized)
                {
                    m_Info = Localization.UI.Contact_Unauthorized;
                }
                else if (Profile.State == ClientState.Offline)
                {
                    m_Info = Localization.UI.Agent_ClientStatus_Offline;
                }
                else if (TorvonoStatus == (uint)StatusAgent.Online && StatusPict != "status_dnd" && StatusPict != "status_chat")
                {
                    m_Info = StatusName;
                }
                else
                    if (Microblog != null)
                    {
                        m_Info = Microblog.Text;
                    }
                    else
                    {
                        m_Info = m_StateMessage;
                    }
                if (string.IsNullOrEmpty(m_Info))
                {
                    m_Info = m_StateMessage = GetStatusText();
                }
            }
			
            // The base refresh runs after m_Info is set, so it sees the new text.
            base.UpdateInfo();
        }
		        
		internal override bool Filter(string filter)
		{
			return Id.IndexOf(filter) != -1 || (DisplayName != null && DisplayName.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) != -1);
		}

		public override string ToString()
		{
			return Id;
		}

		/// <summary>
		/// Each value equals its pixel size, and BuildAvatarUri's default branch appends that
		/// number to the path.
		/// </summary>
		internal enum AvatarSize : int
		{
			Size_22 = 22,
			Size_32 = 32,
			Size_40 = 40,
			Size_45 = 45,
			Size_50 = 50,
			Size_90 = 90,
			Size_120 = 120,
			Size_128 = 128,
			Size_180 = 180,
			Size_190 = 190
		}

		/// <summary>
		/// Parsed-phone cache shared by the AvailablePhoneNumbers getter and setter; null means
		/// Phones must be parsed again.
		/// </summary>
		String[] m_PhoneNumbers;

		public class torvonoExInfo
		{
			public string ExNickName;
			public string ExFirstName;
			public string ExLastName;
			public string ExSex;
			public string ExBirthday;
			public string ExZodiac;
			public string ExCountry;
			public string ExCity;
			public string ExLocation;
			public string ExPhone;
		}
        /// <summary>
        /// Contact, Chat and Phone have their own branches throughout the class; Group and ICQ
        /// reach only the default branches, for example the small default avatar.
        /// </summary>
        public enum ContactType
		{
			Contact,
			Chat,
			Phone,
			Group,
			ICQ
		}
	}
}
