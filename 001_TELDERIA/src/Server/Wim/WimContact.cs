/*
 * Models a contact from the Wim service as a data contract, mapping serialized member names onto
 * its own fields and onto the ContactBase properties DisplayName, State and Id. The text and icon
 * shown for the contact come from StateMessageEx and StateIcon. Each checks the profile
 * connection, typing, SMS phones and several message sources in a fixed order, and then falls back
 * to a status table chosen by user type and service. Merge copies a fresher instance into this
 * one, raises change notifications, plays sounds on online transitions and ends with UpdateInfo.
 * UpdateInfo recomputes the cached _statusMessage, which Filter also overwrites. Typing and avatar
 * state are kept in fields set by scheduler and image-cache callbacks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using System.Windows.Media.Imaging;
using TELDERIA.Data;
using TELDERIA.Localization;
using System.Net;

namespace TELDERIA.Server.Wim
{
	[DataContract]
	public class WimContact : ContactBase
	{
		/// <summary>
		/// Cached line shown under the contact; Merge, UpdateInfo and Filter write it, and
		/// StateMessage and StateMessageEx read it before the serialized messages.
		/// </summary>
		private string _statusMessage;
		/// <summary>
		/// Token for the pending typing timeout; non-null means typing, and a new object per call
		/// lets the scheduler cancel exactly the previous timeout.
		/// </summary>
		private object _watchdog;
		/// <summary>
		/// Set once the avatar load finishes or fails, or when there is no icon URL; together with
		/// m_AvatarIcon it decides whether AvatarIcon returns the image, returns the default, or
		/// starts a load.
		/// </summary>
		private bool _avatarResolved;
		protected BitmapImage m_AvatarIcon;
		private string _aimId;
		private string _imserv;
		private ExpressionList _expressions;

		[DataMember(Name = "aimId")]
		public string AimId { get { return _aimId; } set { _aimId = value; } }

		[DataMember(Name = "friendly")]
		public string Friendly
		{
			get { return DisplayName; }
			set
			{
				// A null or empty friendly name falls back to AimId, so DisplayName is empty only
				// when AimId is too.
				if (string.IsNullOrEmpty(value))
				{
					DisplayName = AimId;
				}
				else
				{
					DisplayName = value;
				}
			}
		}

		/// <summary>
		/// These initializers run only for constructed instances; deserialization skips
		/// constructors and initializers, so a member missing from the payload stays null.
		/// </summary>
		[DataMember(Name = "displayId")]
		public string DisplayId = "";

		[DataMember(Name = "emailId")]
		public string EmailId = "";

		[DataMember(Name = "profileMsg")]
		public string ProfileMsg = "";

		[DataMember(Name = "statusMsg")]
		public string StatusMsg = "";

		[DataMember(Name = "buddyIcon")]
		public string BuddyIcon = "";

		[IgnoreDataMember]
		public UserType UserType = UserType.Icq;

		[DataMember(Name = "phoneNumber")]
		public string PhoneNumber = "";

		[DataMember(Name = "cellNumber")]
		public string CellNumber = "";

		[DataMember(Name = "smsNumber")]
		public string SmsNumber = "";

		[DataMember(Name = "workNumber")]
		public string WorkNumber = "";

		[DataMember(Name="otherNumber")]
		public string OtherNumber = "";

		[DataMember(Name = "attachedPhoneNumber")]
		public string AttachedPhoneNumber;

		[DataMember(Name="abPhones")]
		public Phone[] ABPhones;

		[DataMember(Name="service")]
		public string Service = "";

		public WimContact()
		{
		}

		public WimContact(WimProfile profile)
			: base(profile)
		{
		}

		/// <summary>
		/// Runs after deserialization and covers payloads without a friendly member, where the
		/// Friendly setter never runs and DisplayName would otherwise stay empty.
		/// </summary>
		[OnDeserialized]
		public void Init2(StreamingContext ctx)
		{
			if (string.IsNullOrEmpty(DisplayName))
			{
				DisplayName = AimId;
			}
		}

		/// <summary>
		/// Serialized as the lower-case PresenceStatus name; parsing ignores case and an unknown
		/// name gives Unknown.
		/// </summary>
		[DataMember(Name="state")]
		public string _s_State { 
			get { return ((PresenceStatus)State).ToString().ToLower(); } 
			set { State = (Statuses.ClientStatusGeneral)ParseEnum<PresenceStatus>(value); } }

		/// <summary>
		/// Serialized by enum name; an unknown name parses to default(UserType).
		/// </summary>
		[DataMember(Name = "userType")]
		public string _s_UserType { get { return ((UserType)UserType).ToString(); } set { UserType = ParseEnum<UserType>(value); } }

		/// <summary>
		/// Parses an enum name case-insensitively, returning the default value when it cannot be parsed.
		/// </summary>
		protected static T ParseEnum<T>(string value)
		{
			// A null value throws ArgumentNullException, which derives from ArgumentException, so
			// null also returns the default.
			try { return (T)Enum.Parse(typeof(T), value, true); }
			catch (ArgumentException) { return default(T); }
		}

		[DataMember(Name="imserv")]
		public string Imserv
		{
			get { return _imserv; }
			set { _imserv = value; }
		}

		[DataMember(Name="expressions")]
		public ExpressionList Expressions
		{
			get { return _expressions; }
			set { _expressions = value; }
		}

		public override string Id { get { return AimId; } set { AimId = value; } }

		public override string StateMessageEx
		{
			get { 
				var profileState = Profile.State;
				var clientState = State;

				// An offline profile, or a contact state of 2 or below, shows offline text before
				// anything else; Merge uses the same threshold of 2 for online transitions.
				if (ClientState.Online != profileState || (int)clientState <= 2)
				{
					return Localization.UI.ICQ_ClientStatus_Offline;
				}
				// After that the order is typing, then the first address-book phone for SMS
				// contacts, then the cached line, StatusMsg, ProfileMsg, and finally the
				// status-table name.
				if (IsTyping)
				{
					return Localization.UI.WimTypingStatusTyping;
				}
				if (UserType == UserType.Sms && ABPhones != null && ABPhones.Length > 0)
				{
					return ABPhones[0].PhoneNumber;
				}
				if (!string.IsNullOrEmpty(_statusMessage))
				{
					return _statusMessage;
				}
				if (!string.IsNullOrEmpty(StatusMsg))
				{
					return StatusMsg;
				}
				if (!string.IsNullOrEmpty(ProfileMsg))
					return ProfileMsg;

				return GetStatusText().Name; }
		}

		/// <summary>
		/// AIM contacts pick a table by Service and Imserv contacts by Imserv, with State as the
		/// index; for example UserType Aim, Service "vk" and State 4 gives Vk[4]. An unknown
		/// Service under AIM uses the Aim table, but an unknown Imserv or UserType uses ICQ entry
		/// 1.
		/// </summary>
		private Status GetStatusText()
		{
			Status ret;
			try
			{
				switch (UserType)
				{
					case UserType.Aim:
						switch (Service)
						{
							case "gtalk":
								ret = AppResources.UiScheme.StatusesSet.Gtalk[(int)State];
								break;
							case "facebook":
								ret = AppResources.UiScheme.StatusesSet.Facebook[(int)State];
								break;
							case "odnoklassniki":
								ret = AppResources.UiScheme.StatusesSet.OK[(int)State];
								break;
							case "studivz":
								ret = AppResources.UiScheme.StatusesSet.StudiVZ[(int)State];
								break;
							case "vk":
								ret = AppResources.UiScheme.StatusesSet.Vk[(int)State];
								break;
							default:
								ret = AppResources.UiScheme.StatusesSet.Aim[(int)State];
								break;
						}
						break;
					case UserType.Icq:
						ret = AppResources.UiScheme.StatusesSet.Icq[(int)State];
						break;
					case UserType.Imserv:
						switch (Imserv)
						{
							case "facebook":
								ret = AppResources.UiScheme.StatusesSet.Facebook[(int)State];
								break;
							case "gtalk":
								ret = AppResources.UiScheme.StatusesSet.Gtalk[(int)State];
								break;
							case "odnoklassniki":
								ret = AppResources.UiScheme.StatusesSet.OK[(int)State];
								break;
							case "studivz":
								ret = AppResources.UiScheme.StatusesSet.StudiVZ[(int)State];
								break;
							case "vk":
								ret = AppResources.UiScheme.StatusesSet.Vk[(int)State];
								break;
							default:
								ret = AppResources.UiScheme.StatusesSet.Icq[1];
								break;
						}
						break;
					case UserType.Interop:
						// Interop statuses are matched by Id rather than by index; when no entry
						// matches, the ICQ fallback is used.
						ret = AppResources.UiScheme.StatusesSet.AgentContact.FirstOrDefault(
							a => a.Id == State) ?? AppResources.UiScheme.StatusesSet.Icq[1];
						break;
					case UserType.Sms:
						ret = AppResources.UiScheme.StatusesSet.Sms[(int)State];
						break;
					default:
						ret = AppResources.UiScheme.StatusesSet.Icq[1];
						break;
				}
			}
			catch
			{
				// Any exception, such as a State outside a table's range, also gives ICQ entry 1.
				ret = AppResources.UiScheme.StatusesSet.Icq[1];
			}
			return ret;
		}

		/// <summary>
		/// Unlike StateMessageEx, this applies no online or typing checks: the cached line wins,
		/// otherwise StatusMsg.
		/// </summary>
		public override string StateMessage
		{
			get {
				if (string.IsNullOrEmpty(_statusMessage))
				{
					return StatusMsg;
				}
				return _statusMessage;
			}
		}

		public bool IsTyping
		{
			get { return _watchdog != null; }
			set
			{
				// Each true assignment cancels the old timeout and installs a fresh token,
				// restarting the 5000 ms window; notifications fire only on the change into
				// typing.
				if (value)
				{
					Scheduler.Instance.Unschedule(_watchdog);
					var wasTyping = IsTyping;
					_watchdog = new object();
					if (!wasTyping)
					{
						OnPropertyChanged("StateIcon");
						OnPropertyChanged("StateMessageEx");
					}
					Scheduler.Instance.Schedule(5000, OnWatchdog, _watchdog);
				}
				else
				{
					// Turning typing off clears it at once, and OnWatchdog notifies even if the
					// contact was not typing.
					Scheduler.Instance.Unschedule(_watchdog);
					OnWatchdog();
				}
			}
		}

		/// <summary>
		/// Called by the scheduler after 5000 ms or directly when typing is turned off; clearing
		/// the token ends typing.
		/// </summary>
		private void OnWatchdog()
		{
			_watchdog = null;
			OnPropertyChanged("StateIcon");
			OnPropertyChanged("StateMessageEx");
		}

		public override bool IsPhone
		{
			get { return UserType == UserType.Sms; }
		}

		public override BitmapImage StateIcon
		{
			get
			{
				// Unread messages outrank everything, even an offline profile. After that, an
				// offline profile, an SMS contact or an offline contact shows no icon, typing
				// shows the typing icon, and only the remaining contacts use the status-table
				// icon.
				if (UnreadMessagesCounter > 0)
				{
					return AppResources.UiScheme.HasUnreadStatusIcon;
				}
				var profileState = Profile.State;
				if (ClientState.Online != profileState)
				{
					return null;
				}
				if (IsTyping)
					return AppResources.UiScheme.TypingStatusIcon;
				if (UserType == UserType.Sms)
				{
					return null;
				}
				if (State == Statuses.ClientStatusGeneral.Offline)
				{
					return null;
				}
				return GetStatusText().Icon;
			}
		}

		public override BitmapImage AvatarIcon
		{
			get
			{
				// Once a load has been requested, the image is returned only after the loaded
				// callback marks it resolved; until then the default is shown.
				if (null != m_AvatarIcon)
				{
					return _avatarResolved ? m_AvatarIcon : AppResources.UiScheme.Avatars.DefaultSmall;
				}
				if (_avatarResolved)
				{
					return AppResources.UiScheme.Avatars.DefaultSmall;
				}
				if (!string.IsNullOrEmpty(BuddyIcon))
				{
					// A BuddyIcon that is not an absolute URI makes the Uri constructor throw;
					// otherwise the load starts only once, because m_AvatarIcon is now set.
					m_AvatarIcon = ImageCache.Load(new Uri(BuddyIcon, UriKind.Absolute), OnAvatarIconLoaded, OnAvatarIconLoadFailed,
												  OnAvatarIconLoadCanceled);
				}
				else
				{
					// No URL: mark resolved so later reads go straight to the default.
					_avatarResolved = true;
				}
				return AppResources.UiScheme.Avatars.DefaultSmall; }
		}

		private void OnAvatarIconLoaded()
		{
			_avatarResolved = true;
			OnPropertyChanged("AvatarIcon");
		}

		private void OnAvatarIconLoadFailed()
		{
			m_AvatarIcon = null;
			_avatarResolved = true;
			OnPropertyChanged("AvatarIcon");
		}

		/// <summary>
		/// Unlike failure, cancelling also resets the resolved flag, so the next AvatarIcon read
		/// starts a new load.
		/// </summary>
		private void OnAvatarIconLoadCanceled()
		{
			m_AvatarIcon = null;
			_avatarResolved = false;
			OnPropertyChanged("AvatarIcon");
		}

		internal override string[] AvailablePhoneNumbers
		{
			get { return GetAvailablePhoneNumbers().ToArray(); }
			set
			{
				
			}
		}

		/// <summary>
		/// Yields the SMS number, then each address-book phone with the raw number preferred over
		/// the formatted one, then PhoneNumber and WorkNumber. Empty SMS, phone and work numbers
		/// are skipped.
		/// </summary>
		private IEnumerable<string> GetAvailablePhoneNumbers()
		{
			if (!string.IsNullOrEmpty(SmsNumber))
			{
				yield return SmsNumber;
			}
				if (ABPhones != null)
				{
					foreach (var phone in ABPhones)
					{
						if (string.IsNullOrEmpty(phone.RawNumber))
						{
							yield return phone.PhoneNumber;
						}
						else
						{
							yield return phone.RawNumber;
						}
					}
				}
			if (!string.IsNullOrEmpty(PhoneNumber))
			{
				yield return PhoneNumber;
			}
			if (!string.IsNullOrEmpty(WorkNumber))
			{
				yield return WorkNumber;
			}
		}

		protected override string[] AvailableEmails
		{
			get { return GetAvailableEmails().ToArray(); }
		}

		private IEnumerable<string> GetAvailableEmails()
		{
			if (!string.IsNullOrEmpty(EmailId))
			{
				yield return EmailId;
			}
		}

		/// <summary>
		/// Returns false for a non-WimContact or for itself. changed starts from base.Merge and is
		/// then set only by changes to the friendly name, user type, numbers, Imserv and Service;
		/// the ids, state, messages, avatar, expressions and ABPhones are copied without affecting
		/// it.
		/// </summary>
		public override bool Merge(ContactBase src)
		{
			var a = src as WimContact;
			if (null == a)
				return false;
			if (ReferenceEquals(this, a))
				return false;
			var changed = base.Merge(src);
            AimId = a.AimId;
			DisplayId = a.DisplayId;
			EmailId = a.EmailId;
			if (Friendly != a.Friendly)
			{
				changed = true;
				Friendly = a.Friendly;
				OnPropertyChanged("DisplayName");
			}
			if(State != a.State)
			{
                // States above 2 count as online. Crossing the threshold plays the online sound,
                // or plays the offline sound only while the profile is online, and refreshes the
                // list; for example, 1 to 5 plays the online sound.
                var wasOnline = (int) State > 2;
				State = a.State;
				OnPropertyChanged("StateIcon");
                if(wasOnline != ((int)State > 2))
				{
					if ((int)State > 2)
					{
						SoundPlayer.PlayUserOnline();
					}
					else if (Profile.State == ClientState.Online)
					{
						SoundPlayer.PlayUserOffline();
					}
					Profile.InvalidateContactList();
				}
			}
			if(AttachedPhoneNumber != a.AttachedPhoneNumber)
			{
				AttachedPhoneNumber = a.AttachedPhoneNumber;
			}
			// A null message leaves the current one. A present message is HTML-decoded and, if
			// different, also becomes the cached line, with ProfileMsg winning when both change.
			if (a.StatusMsg != null)
			{
				string statusMsg = HttpUtility.HtmlDecode(a.StatusMsg);
				if(StatusMsg != statusMsg)
				{
					StatusMsg = statusMsg;
					_statusMessage = StatusMsg;
				}
			}
			if (a.ProfileMsg != null)
			{
				string profileMsg = HttpUtility.HtmlDecode(a.ProfileMsg);
				if(ProfileMsg != profileMsg)
				{
					ProfileMsg = profileMsg;
					_statusMessage = ProfileMsg;
				}
			}
			// An empty incoming icon keeps the current one; a new URL resets the avatar state so
			// the next read loads it.
			if(BuddyIcon != a.BuddyIcon && !string.IsNullOrEmpty(a.BuddyIcon))
			{
					BuddyIcon = a.BuddyIcon;
					m_AvatarIcon = null;
					_avatarResolved = false;
					OnPropertyChanged("AvatarIcon");
			}
			if (a.Expressions != null)
			{
				Expressions = a.Expressions;
				OnPropertyChanged("AvatarIcon");
			}
			if (UserType != a.UserType)
			{
				UserType = a.UserType; changed |= true;
			}
			if (PhoneNumber != a.PhoneNumber)
			{
				PhoneNumber = a.PhoneNumber; changed |= true;
			}
			if (CellNumber != a.CellNumber)
			{
				CellNumber = a.CellNumber; changed |= true;
			}
			if (SmsNumber != a.SmsNumber)
			{
				SmsNumber = a.SmsNumber; changed |= true;
			}
			if (WorkNumber != a.WorkNumber)
			{
				WorkNumber = a.WorkNumber; changed |= true;
			}
			if (OtherNumber != a.OtherNumber)
			{
				OtherNumber = a.OtherNumber; changed |= true;
			}
			if (Imserv != a.Imserv)
			{
				Imserv = a.Imserv; changed |= true;
			}
			if (Service != a.Service)
			{
				Service = a.Service; changed |= true;
			}
			ABPhones = a.ABPhones;
			// UpdateInfo recomputes the cached line, so the values written above survive only
			// where its branches choose them.
			UpdateInfo();
			return changed;
		}

		/// <summary>
		/// With unread messages, shows the last message of the last history entry, or an image
		/// notice for a file transfer. Otherwise it shows ProfileMsg, then StatusMsg, then the ICQ
		/// status name for State.
		/// </summary>
		internal override void UpdateInfo()
		{
			var waitCounter = UnreadMessagesCounter;
			if(waitCounter > 0)
			{
				var lastIndex = History.InnerCount - 1;
				// Empty history is first filled from the pending chat notifications for this
				// contact.
				if (lastIndex < 0)
				{
					var o = AppData.Instance.Notifications.OfType<UI.ImNotification>();
					foreach (var chatNotification in o.Where(b => b.Contact.Equals(this)))
					{
						History.Add(chatNotification.IM);
					}
					lastIndex = History.InnerCount - 1;
				}
				var lastUserMessages = History[lastIndex];
				var lastMessage = lastUserMessages.Last();
				if (lastMessage.IsFileTransfer)
					_statusMessage = Localization.UI.IncomingImageNotification;
				else
					_statusMessage = lastMessage.Text;
			}
			else if (!string.IsNullOrEmpty(ProfileMsg))
			{
				_statusMessage = ProfileMsg;
			}
			else if (!string.IsNullOrEmpty(StatusMsg))
			{
				_statusMessage = StatusMsg;
			}
			else
			{
				_statusMessage = AppResources.UiScheme.StatusesSet.Icq[(int)State].Name;
			}

			base.UpdateInfo();
		}

		/// <summary>
		/// An empty filter sets visibility from ShowOffline or a non-offline state and resets the
		/// line to ProfileMsg. Otherwise the display name is matched case-insensitively in the
		/// current culture, then the id and numbers, then address-book phones, and the matching
		/// field becomes the shown line.
		/// </summary>
		internal override bool Filter(string filter)
		{
			bool ret;
			if (string.IsNullOrEmpty(filter))
			{
				ret = TELDERIA.Data.AppData.Instance.Settings.ShowOffline || State != Statuses.ClientStatusGeneral.Offline;
				_statusMessage = ProfileMsg;
			}
			else if (DisplayName.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0)
			{
				ret = true;
				_statusMessage = StateMessageEx;
			}
			else if(   SetFilterMessage(Id, filter, ref _statusMessage)
				   || SetFilterMessage(Id, filter, ref _statusMessage)
				   || SetFilterMessage(PhoneNumber, filter, ref _statusMessage)
				   || SetFilterMessage(CellNumber, filter, ref _statusMessage)
				   || SetFilterMessage(SmsNumber, filter, ref _statusMessage)
				   || SetFilterMessage(WorkNumber, filter, ref _statusMessage)
				   || SetFilterMessage(OtherNumber, filter, ref _statusMessage))
			{
				ret = true;
			}
			else
			{
				if(ABPhones != null)
				{
					// FirstOrDefault stops at the first match, so only that phone is written to
					// the line.
					ret = ABPhones.FirstOrDefault(a => SetFilterMessage(a.PhoneNumber, filter, ref _statusMessage)) != null;
				}
				else
				{
					ret = false;
				}
			}
			return ret;
		}

		/// <summary>
		/// Null targets never match; on a match the target replaces the message.
		/// </summary>
		static bool SetFilterMessage(string target, string filter, ref string message)
		{
			if (target != null && target.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0)
			{
				message = target;
				return true;
			}
			return false;
		}

		public override string ToString()
		{
			return Id;
		}
	}
}
