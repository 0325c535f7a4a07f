/*
 * Shows one contact's profile, or the user's own, and lets the user rename that contact, move it
 * to another group or edit its phone number. FillData reads the navigation query string to find
 * the account profile, the group and the contact. It then asks the server for common contact info,
 * directory details and a large avatar. The answers come back through static events and a
 * callback, which fill _user, Contact and _is_avatar_set. RefreshGui and RefreshTitle then redraw
 * from that shared state, and control updates go through the Dispatcher. FillData runs when the
 * page loads, on back or refresh navigation, and whenever ProfileUpdated is raised.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using TELDERIA.Data;
using TELDERIA.Data.Roster;
using TELDERIA.Logger;
using TELDERIA.Localization;
using TELDERIA.Server;
using TELDERIA.Server.Wim;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using static TELDERIA.Server.Statuses;
using System.Windows.Input;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;


#endregion

namespace TELDERIA.UI
{
	using System.Windows.Media.Imaging;

	public partial class ProfilePage : PhoneApplicationPage
	{
		/// <summary>
		/// Query-string keys for navigating to this page; FillData reads the same literal strings.
		/// </summary>
		public static class Parameters
		{
			public const string ID = "id";
			public const string GROUP = "group";
			public const string PROFILE = "profile";
			public const string IS_SELF_PROFILE = "selfprofile";
		}

		#region Fields (2)

		/// <summary>
		/// Contact id from the query string; it is the key sent with the server requests, and
		/// replies are matched against it.
		/// </summary>
		private string _cid;
		private WimProfile _profile;
		private GroupBase _group;
		private WimContact _contact;
		/// <summary>
		/// Directory profile of the shown user, filled only by OnDirectoryInfo_Arrived; it stays
		/// null until a matching reply arrives.
		/// </summary>
		private MemberDirProfile _user;
		private bool _isMyProfile;
		/// <summary>
		/// Set when the big-icon request returned a URL, so RefreshGui does not replace the
		/// downloaded avatar with the contact's cached icon.
		/// </summary>
		private bool _is_avatar_set;

		#endregion Fields

		/// <summary>
		/// Gender icons are static, so every page instance shares the same two images.
		/// </summary>
		private static readonly BitmapImage IconMale = new BitmapImage(new Uri("/Images/male_icon.png", UriKind.Relative));
		private static readonly BitmapImage IconFemale = new BitmapImage(new Uri("/Images/female_icon.png", UriKind.Relative));

		#region Constructors

		/// <summary>
		/// Styles the application bar and sets the localized text of its first button; the cast
		/// expects Buttons[0] to be an ApplicationBarIconButton.
		/// </summary>
		public ProfilePage()
		{
			InitializeComponent();
			ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
			ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;
			var currentApplicationBarIconButton = ((ApplicationBarIconButton)ApplicationBar.Buttons[0]);
			currentApplicationBarIconButton.Text = TELDERIA.Localization.UI.BAR_AddContact;
		}

		#endregion Constructors

		#region Properties (3)

		public WimProfile Profile
		{
			get
			{
				return _profile;
			}
			set
			{
				_profile = value;
			}
		}

		/// <summary>
		/// The setter moves the PropertyChanged subscription from the old group to the new one, so
		/// only the current group can trigger RefreshGroupGui.
		/// </summary>
		private GroupBase CurrentGroup
		{
			get
			{
				return _group;
			}
			set
			{
				if (_group != null)
					_group.PropertyChanged -= OnGroup_PropertyChanged;

				_group = value;

				if (_group != null)
					_group.PropertyChanged += OnGroup_PropertyChanged;
			}
		}

		/// <summary>
		/// Like CurrentGroup, the setter moves the PropertyChanged subscription, so assigning null
		/// detaches the page from the contact.
		/// </summary>
		private WimContact Contact
		{
			get { return _contact; }
			set
			{
				if (_contact != null)
					_contact.PropertyChanged -= this.OnContact_PropertyChanged;

				_contact = value;

				if (_contact != null)
					_contact.PropertyChanged += this.OnContact_PropertyChanged;
			}
		}

		#endregion Properties


		#region Methods (27)

		/// <summary>
		/// Builds the contact-details list: the contact itself first (skipped for SMS-only users),
		/// then phones with duplicate suffixes merged, then distinct emails.
		/// </summary>
		private IEnumerable<ProfileItemEx> GetProfileItems()
		{

			if (Contact != null)
			{
				if (Contact.UserType != UserType.Sms)
					yield return new ContactProfileItem(Contact, !_isMyProfile);
			}
			#region extened fields
			// Phones that share an ending are treated as one number and the longer form is kept.
			// For "1234567" followed by "+71234567", the second ends with the first and replaces
			// it. For "+71234567" followed by "1234567", the shorter one is dropped.
			var uniquePhones = new List<string>();
			foreach (var phone in GetPhones())
			{
				bool addNew = false;
				for (int i = 0; i < uniquePhones.Count; i++)
				{
					// Current phone number is longer or equal to the number in the list
					if (phone.EndsWith(uniquePhones[i]))
					{
						uniquePhones[i] = phone;
						addNew = true;
						break;
					}
					// There is a `long` number with similar ending (same short code)
					else if (uniquePhones[i].EndsWith(phone))
					{
						addNew = true;
						break;
					}
				}
				if (addNew == false)
					uniquePhones.Add(phone);
			}

			using (var numberEnum = uniquePhones.GetEnumerator())
				while (numberEnum.MoveNext())
				{
					var phoneNumber = numberEnum.Current; ;
					yield return new PhoneProfileItem(phoneNumber);
				}

			// Distinct uses default string equality, so emails differing only by letter case both
			// appear.
			using (var emailEnum = GetEmails().Distinct().GetEnumerator())
				while (emailEnum.MoveNext())
				{
					var email = emailEnum.Current;
					yield return new EmailProfileItem(email);
				}
			#endregion
		}

		/// <summary>
		/// Emails come in a fixed order: the contact's email id, then the directory's validated
		/// email, its listed addresses and its pending email.
		/// </summary>
		private IEnumerable<string> GetEmails()
		{
			if (Contact != null)
			{
				if (!string.IsNullOrEmpty(Contact.EmailId))
					yield return Contact.EmailId;
			}
			if (_user != null)
			{
				if (!string.IsNullOrEmpty(_user.ValidatedEmail))
					yield return _user.ValidatedEmail;
				if (_user.Emails != null)
					foreach (var email in _user.Emails)
						yield return email.Addr;
				if (!string.IsNullOrEmpty(_user.PendingEmail))
					yield return _user.PendingEmail;
			}
		}

		/// <summary>
		/// Phones come in a fixed order: the account's own attached number (own profile only), then
		/// the contact's SMS number, address-book numbers, phone and work numbers, then the
		/// directory phones.
		/// </summary>
		private IEnumerable<string> GetPhones()
		{
			if (_isMyProfile)
			{
				string phone = null;
				// The catch covers any null along the session-state chain and turns it into "no
				// attached phone".
				try
				{
					phone = Profile.SessionState.data.myInfo.AttachedPhoneNumber;
				}
				catch
				{
					phone = null;
				}
				if (!string.IsNullOrEmpty(phone))
				{
					// The attached number is normalized to start with '+', so it can match
					// suffixes of other numbers in GetProfileItems.
					if (phone[0] != '+')
						phone = '+' + phone;
					yield return phone;
				}
			}
			if (Contact != null)
			{
				if (!string.IsNullOrEmpty(Contact.SmsNumber))
					yield return Contact.SmsNumber;
				if (Contact.ABPhones != null)
					foreach (var phone in Contact.ABPhones)
					{
						// The raw address-book form is preferred; the parsed number is used only
						// when the raw one is empty.
						if (string.IsNullOrEmpty(phone.RawNumber))
							yield return phone.PhoneNumber;
						else
							yield return phone.RawNumber;
					}
				if (!string.IsNullOrEmpty(Contact.PhoneNumber))
					yield return Contact.PhoneNumber;
				if (!string.IsNullOrEmpty(Contact.WorkNumber))
					yield return Contact.WorkNumber;
			}

			if (_user != null && _user.Phones != null)
				foreach (var phone in _user.Phones)
					yield return phone.PhoneNumber;
		}

		/// <summary>
		/// Get sex for profile page
		/// </summary>
		public BitmapImage GetSex()
		{
			// Returns null both when directory data has not arrived and when the gender is neither
			// male nor female.
			if (_user == null)
				return null;

			switch (_user.Gender)
			{
				case Gender.Female:
					return IconFemale;
				case Gender.Male:
					return IconMale;
			}
			return null;
		}






		/// <summary>
		/// Maps a birth date to its sign by fixed day cutoffs per month. For example, 20 March
		/// gives Pisces and 21 March gives Aries; 21 January is already Aquarius.
		/// </summary>
		public Zodiac ZodiacSign(DateTime date)
		{
			switch (date.Month)
			{
				case 1:
					return (date.Day > 20) ? Zodiac.Aquarius : Zodiac.Capricorn;
				case 2:
					return (date.Day > 19) ? Zodiac.Pisces : Zodiac.Aquarius;
				case 3:
					return (date.Day <= 20) ? Zodiac.Pisces : Zodiac.Aries;
				case 4:
					return (date.Day <= 20) ? Zodiac.Aries : Zodiac.Taurus;
				case 5:
					return (date.Day <= 21) ? Zodiac.Taurus : Zodiac.Gemini;
				case 6:
					return (date.Day <= 22) ? Zodiac.Gemini : Zodiac.Cancer;
				case 7:
					return (date.Day <= 22) ? Zodiac.Cancer : Zodiac.Leo;
				case 8:
					return (date.Day <= 23) ? Zodiac.Leo : Zodiac.Virgo;
				case 9:
					return (date.Day <= 23) ? Zodiac.Virgo : Zodiac.Libra;
				case 10:
					return (date.Day <= 23) ? Zodiac.Libra : Zodiac.Scorpio;
				case 11:
					return (date.Day <= 22) ? Zodiac.Scorpio : Zodiac.Sagittarius;
				case 12:
					return (date.Day <= 21) ? Zodiac.Sagittarius : Zodiac.Capricorn;
			}
			throw new Exception();
		}

		/// <summary>
		/// -1 means the count is not known and 0 means none; any other value is shown as the number
		/// itself.
		/// </summary>
		private string ChildrenText(int children)
		{
			switch (children)
			{
				case -1:
					return TELDERIA.Localization.UI.Wim_Profile_ChildrenUnknown;
				case 0:
					return TELDERIA.Localization.UI.Wim_Profile_NoChildren;
				default:
					return children.ToString();
			}
		}
		/// <summary>
		/// Any value not listed, including Unknown, falls back to the "unknown" text.
		/// </summary>
		private string RelationshipText(RelationshipStatus val)
		{
			switch (val)
			{
				case RelationshipStatus.AskMe:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_AskMe;
				case RelationshipStatus.Dating:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_Dating;
				case RelationshipStatus.Divorced:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_Divorced;
				case RelationshipStatus.Engaged:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_Engaged;
				case RelationshipStatus.LongTermRelationship:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_LongTermRelationship;
				case RelationshipStatus.Married:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_Married;
				case RelationshipStatus.OpenRelationship:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_OpenRelationship;
				case RelationshipStatus.Other:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_Other;
				case RelationshipStatus.Seperated:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_Seperated;
				case RelationshipStatus.Single:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_Single;
				case RelationshipStatus.Widowed:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_Widowed;
				default:
					return TELDERIA.Localization.UI.Wim_RelationshipStatus_Unknown;
			}
		}

		/// <summary>
		/// Appends a language's display name, with a comma separator when the builder already has
		/// text. Unknown or empty ids add nothing. When the stored name contains '/', only the part
		/// after the first slash is used, so "A/B" shows as "B".
		/// </summary>
		private void ToLanguage(StringBuilder sb, string langId)
		{
			if (string.IsNullOrEmpty(langId))
				return;
			var lang = TELDERIA.Localization.Language.Languages.FirstOrDefault(l => l.Id.Equals(langId));
			if (lang == null)
				return;
			var parts = lang.Name.Split('/');
			if (sb.Length > 0)
				sb.Append(", ");
			sb.Append(parts.Length > 1 ? parts[1] : lang.Name);
		}

		/// <summary>
		/// Scans the real groups in order and returns the first contact whose id matches
		/// case-insensitively, along with its group. Virtual groups are not searched, and both
		/// outputs are null when nothing matches.
		/// </summary>
		private static void GetContactByCid(string cid, WimProfile profile, out WimContact contact, out GroupBase group)
		{
			foreach (GroupBase currentGroup in profile.Groups)
			{

				foreach (WimContact contact1 in currentGroup.Contacts.OfType<WimContact>())
				{
					if (String.Equals(contact1.Id, cid, StringComparison.InvariantCultureIgnoreCase))
					{
						contact = contact1;
						group = currentGroup;
						return;
					}
				}
			}
			contact = null;
			group = null;
		}

		/// <summary>
		/// Update gui 
		/// </summary>
		private void FillData()
		{
			// Reading these keys from the indexer requires them to be present in the query string;
			// selfprofile falls back to false when it does not parse as a boolean.
			_cid = NavigationContext.QueryString["id"];
			var isSelfProfile = NavigationContext.QueryString["selfprofile"];
			if (!bool.TryParse(isSelfProfile, out _isMyProfile))
				_isMyProfile = false;

			// Получаем профиль
			var profile = AppData.Instance.Profiles.OfType<WimProfile>().FirstOrDefault(n => n.Login == (NavigationContext.QueryString["profile"]));

			bool changed = false;

			// Получаем контакт
			var groupname = NavigationContext.QueryString["group"];
			WimContact contact = null;
			GroupBase group = null;
			if (!String.IsNullOrEmpty(groupname))
			{
				// The group name is matched case-insensitively, first among real groups and then
				// among virtual groups.
				group = profile.Groups.FirstOrDefault(n => String.Equals(n.Name, groupname, StringComparison.InvariantCultureIgnoreCase));
				if (group == null)
					group = profile.VirtualGroups.FirstOrDefault(n => String.Equals(n.Name, groupname, StringComparison.InvariantCultureIgnoreCase));
				if (group != null)
					contact = group.Contacts.OfType<WimContact>().FirstOrDefault(n => String.Equals(n.Id, _cid, StringComparison.InvariantCultureIgnoreCase));
			}

			// если не получилось взять из группы, то взять из списка всех контактов
			if (contact == null)
				GetContactByCid(_cid, profile, out contact, out group);

			//Запрос по выбранному пользователю
			if (contact == null)
			{
				// Если текущий контакт, уже имеем в этом контакте стрку, тогда нет нужды запрашивать данные с сервера
				if (Contact == null || !String.Equals(Contact.Id, _cid, StringComparison.InvariantCultureIgnoreCase))
				{
					//Подписываемся на результат
					ProfileBase.ContactCommonInfoArrived += OnContactCommonInfo_Arrived;
					//Запрашиваем информацию о контакте
					profile.RequestContactInfo(_cid, _cid);
					// группа не активна
					group = null;
					// сбросим группу чтобы больше не биндился.
					NavigationContext.QueryString["group"] = "";
				}
				else
				{
					// The contact received earlier through OnContactCommonInfo_Arrived is reused,
					// so no new request is sent.
					contact = Contact;
					group = null;
				}
			}
			// This must be computed before the assignments below, because it compares the new
			// values with the current ones. It decides whether the detail, directory and avatar
			// requests are sent again. OnNavigatedFrom clears Contact, so after coming back any
			// contact that is found counts as a change.
			changed = !ReferenceEquals(profile, Profile) || !ReferenceEquals(group, CurrentGroup) || !ReferenceEquals(contact, Contact);

			// Устанавливаем данные для страницы
			Profile = profile;
			CurrentGroup = group;
			Contact = contact;
			//Проверка возможности редактирования контакта
			var isOnline = Profile != null && Profile.State == ClientState.Online;
			// When offline, the user is told and the placeholder is shown; it is collapsed again
			// below if a reload is started.
			if (!isOnline)
			{

				MessageBox.Show(TELDERIA.Localization.UI.NotEnableIfOffline);
				this.NoData.Visibility = System.Windows.Visibility.Visible;
			}
			if (changed)
			{
				this.NoData.Visibility = System.Windows.Visibility.Collapsed;
				// Получаем детальную информацию о пользователе
				WimProfile.ContactFullInfoReceived += new EventHandler<DataEventArgs<GetMemberDirResponse>>(OnDirectoryInfo_Arrived);
				Profile.GetUserInfo(_cid, _cid);
				// Resetting the flag before the avatar request lets RefreshGui show the cached
				// icon until SetIcon supplies a URL.
				_is_avatar_set = false;
				//Получим аватарку
				profile.RequestExpression(_cid, ExpressionType.BigBuddyIcon, SetIcon);
				this.FullName.Visibility = Visibility.Collapsed;
			}

			if (CurrentGroup != null)
			{
				// The CurrentGroup setter already subscribed this handler; removing it before adding
				// keeps a single subscription however often this runs.
				CurrentGroup.PropertyChanged -= OnGroup_PropertyChanged;
				CurrentGroup.PropertyChanged += OnGroup_PropertyChanged;
				GroupName.Text = CurrentGroup.Name;
				if (CurrentGroup.IsEditable)
				{
					MoveToGroup.IsHitTestVisible = isOnline;
					GroupName.Foreground = AppResources.UiScheme.ActiveTextForeground;
					Rename.IsHitTestVisible = isOnline;
					DisplayName.Foreground = AppResources.UiScheme.ActiveTextForeground;
					EditPhones.IsHitTestVisible = isOnline;
					PhoneNumbers.Foreground = AppResources.UiScheme.ActiveTextForeground;
					// The add-contact bar is shown for a loaded contact that is still pending: it
					// has an auth request, it sits in a not-in-list or unauthorized group, or its
					// state is default, NotAuthorized or Undetermined.
					ApplicationBar.IsVisible =
						Contact != null &&
						Contact.Profile != null &&
						Contact.Profile.IsContactListLoading == Visibility.Collapsed &&
						(Contact.AuthRequest != null ||
						CurrentGroup.IsNotInList || CurrentGroup.IsUnauthorized ||
						Contact.State == default(ClientStatusGeneral) ||
						Contact.State == ClientStatusGeneral.NotAuthorized ||
						Contact.State == ClientStatusGeneral.Undetermined);
				}
				else
				{
					MoveToGroup.IsHitTestVisible = false;
					GroupName.Foreground = AppResources.UiScheme.HeaderForeground;
					Rename.IsHitTestVisible = false;
					DisplayName.Foreground = AppResources.UiScheme.HeaderForeground;
					EditPhones.IsHitTestVisible = false;
					PhoneNumbers.Foreground = AppResources.UiScheme.HeaderForeground;
					ApplicationBar.IsVisible = CurrentGroup.IsUnauthorized || group.IsNotInList;
				}
			}
			else
			{
				MoveToGroup.IsHitTestVisible = false;
				GroupName.Text = TELDERIA.Localization.UI.TORVONO_VirtualGroup_NotInList;
				GroupName.Foreground = AppResources.UiScheme.HeaderForeground;
				Rename.IsHitTestVisible = false;
				DisplayName.Foreground = AppResources.UiScheme.HeaderForeground;
				EditPhones.IsHitTestVisible = false;
				PhoneNumbers.Foreground = AppResources.UiScheme.HeaderForeground;
				ApplicationBar.IsVisible = !_isMyProfile;
			}

			RefreshGui();


			// On the user's own profile the third pivot page is removed; the count check keeps
			// repeated calls from removing further pages.
			if (_isMyProfile)
				if (PivotContainer.Items.Count > 2)
					PivotContainer.Items.RemoveAt(2);
		}

		/// <summary>
		/// Callback for the big-icon request. The flag is set when the first expression carries a
		/// URL, and only that URL is loaded, as an absolute address.
		/// </summary>
		void SetIcon(Expression[] exs)
		{
			if (exs != null)
			{
				for (var i = 0; i < exs.Length; i++)
				{
					if (!string.IsNullOrEmpty(exs[0].Url))
					{
						_is_avatar_set = true;
						break;
					}
				}
			}
			if (exs == null || exs.Length == 0 || string.IsNullOrEmpty(exs[0].Url))
				return;
			this.Avatar.Source = new BitmapImage(new Uri(exs[0].Url, UriKind.Absolute));
		}

		/// <summary>
		/// Refresh title data
		/// </summary>
		private void RefreshTitle()
		{
			if (Contact != null && !string.IsNullOrEmpty(Contact.Friendly) &&
				!string.Equals(Contact.Friendly, _cid))
			{
				PivotContainer.Title = _isMyProfile ? TELDERIA.Localization.UI.Wim_Profile_MyProfile : Contact.Friendly;
				DisplayName.Text = Contact.Friendly;
				return;
			}
			if (_user != null && !string.IsNullOrEmpty(_user.FriendlyName) &&
				!string.Equals(_user.FriendlyName, _cid))
			{
				PivotContainer.Title = _isMyProfile ? TELDERIA.Localization.UI.Wim_Profile_MyProfile : _user.FriendlyName;
				DisplayName.Text = _user.FriendlyName;
				return;
			}
			PivotContainer.Title = _isMyProfile ? TELDERIA.Localization.UI.Wim_Profile_MyProfile : _cid;
			DisplayName.Text = _cid;
		}

		/// <summary>
		/// Refresh title, avatar and status
		/// </summary>
		private void RefreshGui()
		{
			RefreshTitle();
			if (Contact != null)
			{
				// The cached icon is used only when no avatar URL was found; the small default
				// placeholder is swapped for its large form.
				if (_is_avatar_set == false)   // If in this page there is no request
				{
					var rsm = Contact.AvatarIcon;
					if (rsm != AppResources.UiScheme.Avatars.DefaultSmall)
						this.Avatar.Source = Contact.AvatarIcon;
					else
						this.Avatar.Source = AppResources.UiScheme.Avatars.DefaultLarge;
				}
				// The status bubble is hidden when the text is blank or the state is Pending or
				// lower in the enum order.
				if (string.IsNullOrWhiteSpace(Contact.StatusMsg) || Contact.State <= ClientStatusGeneral.Pending)
				{
					this.MessageEditorTiangle.Visibility = Visibility.Collapsed;
					this.MicroblogBorder.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.textMicroblog.Text = Contact.StatusMsg;
					this.MessageEditorTiangle.Visibility = Visibility.Visible;
					this.MicroblogBorder.Visibility = Visibility.Visible;
				}
				// The details list is rebuilt on every refresh, so phone and email changes on the
				// contact show up.
				this.Contacts.ItemsSource = GetProfileItems().ToArray();
			}
			else
			{
				if (!_is_avatar_set)
					this.Avatar.Source = AppResources.UiScheme.Avatars.DefaultLarge;
				this.MessageEditorTiangle.Visibility = Visibility.Collapsed;
				this.MicroblogBorder.Visibility = Visibility.Collapsed;
				this.Contacts.ItemsSource = new ProfileItemEx[] { };
			}
			if (Contact != null)
			{
				PhoneNumbers.Text = !string.IsNullOrEmpty(Contact.SmsNumber) ? Contact.SmsNumber : TELDERIA.Localization.UI.Wim_Profile_NoPhones;
			}
			else
			{
				PhoneNumbers.Text = TELDERIA.Localization.UI.Wim_Profile_NoPhones;
			}
		}

		/// <summary>
		/// Subscribes to ProfileUpdated while visible. FillData runs here only for back and refresh
		/// navigation; a first visit relies on the Loaded handler.
		/// </summary>
		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			ProfileBase.ProfileUpdated += this.RosterProfileInvalidate;
			switch (e.NavigationMode)
			{
				case (System.Windows.Navigation.NavigationMode.Back):
				case (System.Windows.Navigation.NavigationMode.Refresh):
					{
						this.FillData();
						break;
					}
			}
			base.OnNavigatedTo(e);
		}

		/// <summary>
		/// Clearing Contact and CurrentGroup through their setters also detaches their
		/// PropertyChanged handlers.
		/// </summary>
		protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
		{
			ProfileBase.ProfileUpdated -= this.RosterProfileInvalidate;
			this.Contact = null;
			this.CurrentGroup = null;
			base.OnNavigatedFrom(e);
		}

		private void OnContact_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.RefreshGui();
		}
		/// <summary>
		/// Ignores replies from other profiles or for other ids, and unsubscribes only after the
		/// matching one. The cast assumes the data is a WimContact. The redraw goes through the
		/// Dispatcher because it touches controls.
		/// </summary>
		private void OnContactCommonInfo_Arrived(object sender, DataEventArgs<IContactCommonInfo> e)
		{
			if (sender != Profile) return;
			if (!String.Equals(e.Data.Id, _cid, StringComparison.InvariantCultureIgnoreCase))
			{
				return;
			}
			ProfileBase.ContactCommonInfoArrived -= OnContactCommonInfo_Arrived;
			Contact = (WimContact)e.Data;
			Dispatcher.BeginInvoke(this.RefreshGui);
		}

		/// <summary>
		/// Re-resolves the whole page on the UI thread whenever a profile reports an update.
		/// </summary>
		private void RosterProfileInvalidate(object sender, EventArgs e)
		{
			this.Dispatcher.BeginInvoke(this.FillData);
		}

		/// <summary>
		/// Events from a group that is no longer current are ignored before anything is queued on
		/// the Dispatcher.
		/// </summary>
		void OnGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender != this.CurrentGroup) return;
			if (this.CurrentGroup == null) return;
			this.Dispatcher.BeginInvoke(RefreshGroupGui);
		}

		private void RefreshGroupGui()
		{
			this.GroupName.Text = this.CurrentGroup.Name;
			this.MoveToGroup.IsHitTestVisible = this.CurrentGroup.IsEditable;
		}

		/// <summary>
		/// Handles the directory reply for this page's profile and tag, then unsubscribes. The item
		/// list is built in the handler and then shown through the Dispatcher.
		/// </summary>
		private void OnDirectoryInfo_Arrived(object sender, DataEventArgs<GetMemberDirResponse> e)
		{
			if (Profile != sender)
				return;
			if (!_cid.Equals(e.Data.Tag))
				return;

			WimProfile.ContactFullInfoReceived -= OnDirectoryInfo_Arrived;
			if (e.Data.data != null && e.Data.data.infoArray != null && e.Data.data.infoArray.Length > 0)
				_user = e.Data.data.infoArray[0].Profile;
			var profileItems = new List<ProfileItem>();
			if (_user != null)
			{
				#region Text only
				if (!string.IsNullOrWhiteSpace(_user.AboutMe))
					profileItems.Add(new ProfileItem(TELDERIA.Localization.UI.Wim_Profile_About, _user.AboutMe));

				// Trimming spaces and commas tidies the joined text when the relationship text is
				// empty; the children part is always included.
				if (_user.Children > 0 || _user.RelationshipStatus != RelationshipStatus.Unknown)
				{
					var value = string.Format("{0}, {1}: {2}", RelationshipText(_user.RelationshipStatus), TELDERIA.Localization.UI.Wim_Profile_Children, ChildrenText(_user.Children));
					value = value.Trim(new[] { ' ', ',' });
					profileItems.Add(new ProfileItem(TELDERIA.Localization.UI.Wim_Profile_Relationship, value));
				}
				#endregion

				#region universal objects
				if (_user.HomeAddress != null)
				{
					foreach (var address in _user.HomeAddress)
					{
						var street = address.Street == null ? "" : address.Street.Trim();
						var city = address.City == null ? "" : address.City.Trim();
						var state = address.State == null ? "" : address.State.Trim();
						string country;
						if (!string.IsNullOrEmpty(address.Country))
						{
							country = address.Country.Trim();
							// Country codes are looked up by id; an unknown code becomes an empty
							// country.
							var countryObj = Country.Countries.FirstOrDefault(c => c.Id == country);
							country = countryObj == null ? "" : countryObj.Name;
						}
						else
						{
							country = "";
						}
						var zip = address.Zip == null ? "" : address.Zip.Trim();
						// Empty segments leave separators behind, so the result is trimmed and one
						// ", ," collapses to ",". For example, "a, , b" becomes "a, b". An address
						// with every part empty is skipped.
						var addr =
							string.Format(TELDERIA.Localization.UI.AddressFormat, street, city, state, country, zip)
								.Trim(new[] { ' ', ',' }).Replace(", ,", ",");
						if (!string.IsNullOrEmpty(addr))
							profileItems.Add(new ProfileItem(TELDERIA.Localization.UI.Wim_Profile_Address, addr));
					}
				}

				if (_user.Jobs != null)
				{
					foreach (var job in _user.Jobs)
					{
						// When both company and title are empty, only ", " remains; trimming
						// empties it and the job is skipped.
						var value = string.Format("{0}, {1}", job.Company, job.Title);
						value = value.Trim(new[] { ' ', ',' });
						if (!string.IsNullOrEmpty(value))
							profileItems.Add(new ProfileItem(TELDERIA.Localization.UI.Wim_Profile_Job, value));
					}

				}

				if (_user.Interests != null)
				{
					var sb = new StringBuilder();
					foreach (var i in _user.Interests)
					{
						if (i.Text != null)
						{
							var s = i.Text.Trim();
							if (s != string.Empty)
								sb.Append(s).Append(", ");
						}
					}
					if (sb.Length > 0)
					{
						// Removes the trailing ", " left by the loop.
						sb.Remove(sb.Length - 2, 2);
						profileItems.Add(new ProfileItem(TELDERIA.Localization.UI.Wim_Profile_Interests, sb.ToString()));
					}
				}
				#endregion

				#region Languages
				var langsb = new StringBuilder();
				ToLanguage(langsb, _user.Lang1);
				// Duplicate language ids are skipped: Lang2 when it equals Lang1, and Lang3 when
				// it equals either of them. ToLanguage skips empty ids.
				if (_user.Lang2 != _user.Lang1)
				{
					ToLanguage(langsb, _user.Lang2);
				}
				if (!(_user.Lang3 == _user.Lang2))
				{
					if (_user.Lang3 != _user.Lang1)
					{
						ToLanguage(langsb, _user.Lang3);
					}
				}
				if (langsb.Length > 0)
					profileItems.Add(new ProfileItem(TELDERIA.Localization.UI.Wim_Profile_Languages, langsb.ToString()));

				#endregion
			}

			Dispatcher.BeginInvoke(() =>
			{
				RefreshTitle();
				if (_user != null && !string.IsNullOrWhiteSpace(_user.FullName))
				{
					this.FullName.Text = _user.FullName;
					this.FullName.Visibility = Visibility.Visible;
				}
				else
				{
					this.FullName.Visibility = Visibility.Collapsed;
				}

				if (_user != null)
				{
					switch (_user.Gender)
					{
						case Gender.Male:
							this.SexIcon.Visibility = Visibility.Visible;
							SexIcon.Source = ProfilePage.IconMale;
							break;

						case Gender.Female:
							this.SexIcon.Visibility = Visibility.Visible;
							SexIcon.Source = ProfilePage.IconFemale;
							break;

						case Gender.Unknown:
							this.SexIcon.Visibility = Visibility.Collapsed;
							break;
					}
				}
				else
				{
					this.SexIcon.Visibility = Visibility.Collapsed;
				}

				if (_user != null && _user.BirthDate != null)
				{
					// The birth date is stored as Unix time in milliseconds.
					var birthDate = UnixDateConverter.ReadMillisecondsUnixDate(_user.BirthDate.Value);
					var zodiacSign = ZodiacSign(birthDate);
					var nowDate = DateTime.Today;
					// Age is the difference in years, minus one if the birthday has not yet come
					// this year. For a birth on 15 June, viewed on 14 June twenty-four years
					// later, AddYears(24) is still ahead, so the age is 23.
					var age = nowDate.Year - birthDate.Year;

					if (nowDate < birthDate.AddYears(age))
						age--;

					this.ZodiacIcon.Source = zodiacSign.Icon;
					this.Age.Text = String.Format("{0}: {1}, {2} ({3})", TELDERIA.Localization.UI.Wim_Profile_Age, age, zodiacSign.Name,
						birthDate.ToShortDateString());
				}
				else
				{
					this.ZodiacIcon.Visibility = Visibility.Collapsed;
					this.Age.Visibility = Visibility.Collapsed;
				}

				this.Details.ItemsSource = profileItems;
				// The placeholder shows whenever no detail items were built, including when no
				// directory data came back.
				this.NoData.Visibility = (profileItems != null && profileItems.Count > 0) ? Visibility.Collapsed : Visibility.Visible;

				RefreshGui();

			});
		}

		/// <summary>
		/// Press and release storyboards give tiles a tap effect; leaving also plays the release so
		/// a tile does not stay pressed.
		/// </summary>
		private void MouseDownDefaultAnimation(object sender, MouseButtonEventArgs e)
		{
			TELDERIA.UI.Helper.PlayTilePressStoryboard(sender as FrameworkElement);
		}

		private void MouseUpDefaultAnimation(object sender, MouseButtonEventArgs e)
		{
			TELDERIA.UI.Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
		}

		private void MouseLeaveDefaultAnimation(object sender, MouseEventArgs e)
		{
			TELDERIA.UI.Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
		}

		private void Rename_Tap(object sender, GestureEventArgs e)
		{
			Helper.PopupManager.Rename(Contact);
		}

		private void MoveToGroup_Tap(object sender, GestureEventArgs e)
		{
			Helper.PopupManager.MoveContact(Contact);
		}

		/// <summary>
		/// Each row's DataContext is the ProfileItemEx built by GetProfileItems; tapping it runs
		/// that item's own action.
		/// </summary>
		private void Grid_Tap(object sender, GestureEventArgs e)
		{
			var el = sender as FrameworkElement;
			if (el == null) return;
			var element = el.DataContext as ProfileItemEx;
			if (element == null) return;
			element.Invoke();
		}
		private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
		{
			this.FillData();
		}

		/// <summary>
		/// Adding requires the profile to be online; otherwise the offline message is formatted
		/// with the offline state name.
		/// </summary>
		private void appbarAdd_Click(object sender, EventArgs e)
		{
			if (Profile.State != ClientState.Online)
			{
				MessageBox.Show(string.Format(TELDERIA.Localization.UI.NotEnableIfOffline, TELDERIA.Localization.UI.ClientState_Offline));
				return;
			}
			Helper.Navigate.AddContact(this, Profile, Contact);
		}

		/// <summary>
		/// Only the first number returned by the popup is used. The contact is changed and sent to
		/// the server only when the number differs and at least one of old and new is non-empty.
		/// The label is then updated directly.
		/// </summary>
		private void EditPhones_Tap(object sender, GestureEventArgs e)
		{
			TELDERIA.UI.Helper.PopupManager.EditThreePhones(
				title: Contact.DisplayName.ToUpper(),
				label: TELDERIA.Localization.UI.Wim_Profile_EditPhones,
				phoneNumber: Contact.SmsNumber,
				action: numbers =>
				{
					string number = (numbers.Count > 0) ? numbers[0] : String.Empty;
					bool r1 = Contact.SmsNumber != number;
					if (r1)
					{
						if (!string.IsNullOrEmpty(Contact.SmsNumber) || !string.IsNullOrEmpty(number))
						{
							Contact.SmsNumber = number;
							_profile.SetContactPhone(Contact, Contact.SmsNumber);
							PhoneNumbers.Text = !string.IsNullOrEmpty(Contact.SmsNumber) ? Contact.SmsNumber : TELDERIA.Localization.UI.Wim_Profile_NoPhones;
						}
					}
				});
		}
		/// <summary>
		/// Adjusts the application bar style to the scroll viewer when it loads.
		/// </summary>
		void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
		{
			UI.Helper.AutoStyleApplicationBarForScrollviewer((ScrollViewer)sender);
		}

		#endregion Methods
	}
}
