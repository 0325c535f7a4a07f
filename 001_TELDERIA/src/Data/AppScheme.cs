/*
 * Defines the app's visual color schemes. Each scheme is an AppScheme instance holding the
 * brushes, colors, image sets and button style that pages read. Each static scheme property builds
 * its instance on first access: an object initializer fills the scheme-specific values, then
 * TextBox.Build and Build derive brushes and fallback values from them. In DEBUG builds SelfCheck
 * then confirms that no public property is null, and only after that is the instance cached in a
 * static field. Several schemes read the phone's theme resources from
 * Application.Current.Resources at that moment, so the cached instance keeps whatever theme was
 * active on first access.
 */
#region

using System;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using TELDERIA.Localization;

#endregion

namespace TELDERIA.Data
{
	/// <summary>
	/// Nearly every property setter is private, so values can only be assigned inside this class,
	/// either in the static getters' object initializers or in Build.
	/// </summary>
	public class AppScheme
	{
		#region Schemes

		/// <summary>
		/// The integers 0 to 5 are given explicitly, so casting between int and Schemes yields
		/// these exact numbers whatever the member order.
		/// </summary>
		public enum Schemes
		{
			Default = 0,
			System = 1,
			Pink = 2,
			Leather = 3,
			Wood = 4,
			Dark = 5
		}

		#endregion

		#region AvatarsSet

		/// <summary>
		/// Loads avatar placeholder images from one folder under /Images/Avatars/. The folder key
		/// must end with a slash, as every Themes constant does, because file names are appended
		/// directly. DefaultSmall is loaded in the constructor; every other image is created on its
		/// first read and then cached in its field.
		/// </summary>
		public class AvatarsSet
		{
			#region Private members

			/// <summary>
			/// Root of every folder-relative avatar path; for example, "/Images/Avatars/" + "Dark/"
			/// gives "/Images/Avatars/Dark/".
			/// </summary>
			private readonly string _colorKeyPath;
			private BitmapImage _defaultLarge;
			private BitmapImage _defaultSmall;
			private BitmapImage _conference;
			private BitmapImage _femaleLarge;
			private BitmapImage _femaleSmall;
			private BitmapImage _maleLarge;
			private BitmapImage _maleSmall;

			#endregion

			public AvatarsSet(string colorkey)
			{
				_colorKeyPath = "/Images/Avatars/" + colorkey;
				// DefaultSmall has no lazy getter, so its image must be created here; the other
				// images wait until first read.
				_defaultSmall = new BitmapImage(new Uri(_colorKeyPath + "unknown-small.png", UriKind.Relative));
			}

			public BitmapImage DefaultSmall
			{
				get
				{
					return _defaultSmall;
				}
			}

			public BitmapImage DefaultLarge
			{
				get
				{
					// The ?? assignment creates the image on the first read and returns the cached
					// object afterwards. With the Pink key the path is
					// "/Images/Avatars/Pink/unknown-large.png".
					return _defaultLarge ?? (_defaultLarge = new BitmapImage(new Uri(_colorKeyPath + "unknown-large.png", UriKind.Relative)));
				}
			}

			public BitmapImage Conference
			{
				get
				{
					// Unlike the other images, this path ignores the folder key, so every
					// AvatarsSet loads the same file, though each set holds its own BitmapImage.
					return _conference ?? (_conference = new BitmapImage(new Uri("/Images/Avatars/chat_avatar.png", UriKind.Relative)));
				}
			}

			public BitmapImage MaleSmall
			{
				get
				{
					return _maleSmall ?? (_maleSmall = new BitmapImage(new Uri(_colorKeyPath + "unknown-small.png", UriKind.Relative)));
				}
			}

			public BitmapImage MaleLarge
			{
				get
				{
					return _maleLarge ?? (_maleLarge = new BitmapImage(new Uri(_colorKeyPath + "unknown-large.png", UriKind.Relative)));
				}
			}

			public BitmapImage FemaleSmall
			{
				get
				{
					return _femaleSmall ?? (_femaleSmall = new BitmapImage(new Uri(_colorKeyPath + "unknown-small.png", UriKind.Relative)));
				}
			}

			public BitmapImage FemaleLarge
			{
				get
				{
					return _femaleLarge ?? (_femaleLarge = new BitmapImage(new Uri(_colorKeyPath + "unknown-large.png", UriKind.Relative)));
				}
			}

			/// <summary>
			/// Folder keys, each ending in a slash, accepted by the AvatarsSet constructor.
			/// SystemScheme picks SystemDark or SystemLight from the phone background color.
			/// </summary>
			public static class Themes
			{
				public const string Default = "Default/";
				public const string Dark = "Dark/";
				public const string Leather = "Leather/";
				public const string Pink = "Pink/";
				public const string SystemDark = "SystemDark/";
				public const string SystemLight = "SystemLight/";
				public const string Wood = "Wood/";
			}
		}

		#endregion

		#region ChatItemScheme

		/// <summary>
		/// Brushes for chat messages: author and timestamp text, plus one MessageScheme for each of
		/// the incoming, outgoing and delivering states. Setters are internal, so the scheme
		/// initializers in this assembly assign them.
		/// </summary>
		public class ChatItemScheme
		{
			#region Private members

			private Brush _authorFore;
			private Brush _msgDateTimeFore;
			private MessageScheme _incoming;
			private MessageScheme _outgoing;
			private MessageScheme _delivering;

			#endregion

			#region Properties

			public Brush AuthorForeground
			{
				get
				{
					return _authorFore;
				}
				internal set
				{
					_authorFore = value;
				}
			}

			public Brush MessageDateTimeForeground
			{
				get
				{
					return _msgDateTimeFore;
				}
				internal set
				{
					_msgDateTimeFore = value;
				}
			}

			public MessageScheme Incoming
			{
				get
				{
					return _incoming;
				}
				internal set
				{
					_incoming = value;
				}
			}

			public MessageScheme Outgoing
			{
				get
				{
					return _outgoing;
				}
				internal set
				{
					_outgoing = value;
				}
			}

			public MessageScheme Delivering
			{
				get
				{
					return _delivering;
				}
				internal set
				{
					_delivering = value;
				}
			}

			#endregion

			#region Nested type: MessageScheme

			/// <summary>
			/// Foreground, background and border brushes for one message state. SystemScheme passes
			/// one brush instance for both background and border, so the bubble and its outline
			/// share a color.
			/// </summary>
			public class MessageScheme
			{
				#region Private members

				private Brush _forecolor;
				private Brush _bgcolor;
				private Brush _border;

				#endregion

				#region Properties

				public Brush Foreground
				{
					get
					{
						return _forecolor;
					}
					internal set
					{
						_forecolor = value;
					}
				}

				public Brush Background
				{
					get
					{
						return _bgcolor;
					}
					internal set
					{
						_bgcolor = value;
					}
				}

				public Brush Border
				{
					get
					{
						return _border;
					}
					internal set
					{
						_border = value;
					}
				}

				#endregion
			}

			#endregion
		}

		#endregion

		#region Logotypes

		/// <summary>
		/// Holds logo and button images resolved from three roots under /Images/Logos/: files with
		/// no folder key, files under the themed key and files under the system key. All images are
		/// created in the constructor; the private setters are reachable only inside this class.
		/// </summary>
		public class Logotypes
		{
			#region Themes

			/// <summary>
			/// Folder keys, each ending in a slash, passed as either argument of the Logotypes
			/// constructor.
			/// </summary>
			public static class Themes
			{
				public const string Black = "Black/";
				public const string Icq = "Icq/";
				public const string White = "White/";
				public const string Pink = "Pink/";
				public const string Wood = "Wood/";
				public const string Leather = "Leather/";
			}

			#endregion

			#region Private members

			private BitmapImage _gtalkLink;
			private BitmapImage _icq;
			private BitmapImage _icqButton;
			private BitmapImage _agent;
			private BitmapImage _agentButton;
			private BitmapImage _icqLink;
			private BitmapImage _okLink;
			private BitmapImage _vkLink;
			private BitmapImage _studiVzLink;
			private BitmapImage _addressBook;
			private BitmapImage _themedIcqButton;
			private BitmapImage _themedAgentButton;
			private BitmapImage _themedAddButton;
			private BitmapImage _fbLink;
			private BitmapImage _phoneIcon;
			private BitmapImage _emailIcon;

			#endregion

			#region Constructors

			/// <summary>
			/// Both keys must end with a slash because file names are appended with no separator.
			/// On a light phone theme the Agent scheme passes White/ and Black/. IcqButton then
			/// resolves to /Images/Logos/White/icq.png and ThemedIcqButton to
			/// /Images/Logos/Black/icq.png.
			/// </summary>
			public Logotypes(string themedcolorkey, string systemcolorkey)
			{
				var baseImages = "/Images/Logos/";
				var themedImages = baseImages + themedcolorkey;
				var systemImages = baseImages + systemcolorkey;
				_icq = new BitmapImage(new Uri(themedImages + "icq_logo.png", UriKind.Relative));
				// This image and the link images below ignore both keys, so they load the same
				// files in every scheme.
				_agent = new BitmapImage(new Uri(baseImages + "agent_logo.png", UriKind.Relative));
				_icqLink = new BitmapImage(new Uri(baseImages + "icq.png", UriKind.Relative));
				_fbLink = new BitmapImage(new Uri(baseImages + "facebook.png", UriKind.Relative));
				_gtalkLink = new BitmapImage(new Uri(baseImages + "gtalk.png", UriKind.Relative));
				_okLink = new BitmapImage(new Uri(baseImages + "ok.png", UriKind.Relative));
				_vkLink = new BitmapImage(new Uri(baseImages + "vk.png", UriKind.Relative));
				_studiVzLink = new BitmapImage(new Uri(baseImages + "vz.png", UriKind.Relative));
				_addressBook = new BitmapImage(new Uri(baseImages + "address-book.png", UriKind.Relative));
				// Button, phone and email icons follow the themed key, the first constructor
				// argument.
				_icqButton = new BitmapImage(new Uri(themedImages + "icq.png", UriKind.Relative));
				_agentButton = new BitmapImage(new Uri(themedImages + "agent.png", UriKind.Relative));
				_phoneIcon = new BitmapImage(new Uri(themedImages + "phoneicon.png", UriKind.Relative));
				_emailIcon = new BitmapImage(new Uri(themedImages + "emailicon.png", UriKind.Relative));
				// The three Themed* buttons come from the system key, the second argument, which
				// the scheme getters usually choose from the phone background color.
				_themedIcqButton = new BitmapImage(new Uri(systemImages + "icq.png", UriKind.Relative));
				_themedAgentButton = new BitmapImage(new Uri(systemImages + "agent.png", UriKind.Relative));
				_themedAddButton = new BitmapImage(new Uri(systemImages + "add.png", UriKind.Relative));
			}
			#endregion

			#region Properties

			public BitmapImage Icq
			{
				get
				{
					return _icq;
				}
				private set
				{
					_icq = value;
				}
			}

			public BitmapImage Agent
			{
				get
				{
					return _agent;
				}
				private set
				{
					_agent = value;
				}
			}

			public BitmapImage IcqLink
			{
				get
				{
					return _icqLink;
				}
				private set
				{
					_icqLink = value;
				}
			}

			public BitmapImage FacebookLink
			{
				get
				{
					return _fbLink;
				}
				private set
				{
					_fbLink = value;
				}
			}

			public BitmapImage GtalkLink
			{
				get
				{
					return _gtalkLink;
				}
				private set
				{
					_gtalkLink = value;
				}
			}

			public BitmapImage OkLink
			{
				get
				{
					return _okLink;
				}
				private set
				{
					_okLink = value;
				}
			}

			public BitmapImage VkLink
			{
				get
				{
					return _vkLink;
				}
				private set
				{
					_vkLink = value;
				}
			}

			public BitmapImage StudiVzLink
			{
				get
				{
					return _studiVzLink;
				}
				private set
				{
					_studiVzLink = value;
				}
			}

			public BitmapImage AdressBookLink
			{
				get
				{
					return _addressBook;
				}
				private set
				{
					_addressBook = value;
				}
			}

			public BitmapImage IcqButton
			{
				get
				{
					return _icqButton;
				}
				private set
				{
					_icqButton = value;
				}
			}

			public BitmapImage AgentButton
			{
				get
				{
					return _agentButton;
				}
				private set
				{
					_agentButton = value;
				}
			}

			public BitmapImage ThemedIcqButton
			{
				get
				{
					return _themedIcqButton;
				}
				private set
				{
					_themedIcqButton = value;
				}
			}

			public BitmapImage ThemedAgentButton
			{
				get
				{
					return _themedAgentButton;
				}
				private set
				{
					_themedAgentButton = value;
				}
			}

			public BitmapImage ThemedAddButton
			{
				get
				{
					return _themedAddButton;
				}
				private set
				{
					_themedAddButton = value;
				}
			}

			public BitmapImage PhoneIcon
			{
				get
				{
					return _phoneIcon;
				}
				private set
				{
					_phoneIcon = value;
				}
			}

			public BitmapImage EmailIcon
			{
				get
				{
					return _emailIcon;
				}
				private set
				{
					_emailIcon = value;
				}
			}

			#endregion
		}

		#endregion

		#region NotificationScheme

		/// <summary>
		/// Brushes for a notification in its normal and collapsed forms. Several schemes give
		/// CollapsedBackground an alpha of 0x00 (for example 0x00FFFFFF), so in the collapsed form
		/// no background is drawn and only the text shows.
		/// </summary>
		public class NotificationScheme
		{
			#region Private members

			private Brush _bg;
			private Brush _headerfore;
			private Brush _contentfore;
			private Brush _collapsedbg;
			private Brush _collapsedheaderfore;
			private Brush _collapsedcontentfore;

			#endregion

			#region Properties

			public Brush Background
			{
				get
				{
					return _bg;
				}
				internal set
				{
					_bg = value;
				}
			}

			public Brush HeaderForeground
			{
				get
				{
					return _headerfore;
				}
				internal set
				{
					_headerfore = value;
				}
			}

			public Brush ContentForeground
			{
				get { return _contentfore; }
				internal set
				{
					_contentfore = value;
				}
			}

			public Brush CollapsedBackground
			{
				get
				{
					return _collapsedbg;
				}
				internal set
				{
					_collapsedbg = value;
				}
			}

			public Brush CollapsedHeaderForeground
			{
				get
				{
					return _collapsedheaderfore;
				}
				internal set
				{
					_collapsedheaderfore = value;
				}
			}

			public Brush CollapsedContentForeground
			{
				get
				{
					return _collapsedcontentfore;
				}
				internal set
				{
					_collapsedcontentfore = value;
				}
			}

			#endregion
		}

		#endregion

		#region StatusSet

		/// <summary>
		/// Status arrays for each icon family, built from two image roots: themedset for profile
		/// and contact icons, toolbarset for toolbar icons. Both roots are passed without a
		/// trailing slash because every path appended here starts with one.
		/// </summary>
		public class StatusSet
		{
			#region Constructor

			public StatusSet(string themedset, string toolbarset)
			{
				// Each entry pairs a status value, a label read from Localization.UI at
				// construction time, and an image path such as
				// "/Images/Statuses/White/icq-toolbar/Busy.png". This array has eight entries, one
				// more than IcqProfile, because it adds Connecting with the connection-state
				// label.
				IcqToobar = new[] {
                                                  new Status(Server.Statuses.ClientStatusGeneral.Mobile, Localization.UI.ICQ_ClientStatus_Mobile, toolbarset  + "/icq-toolbar/MobileOnline.png"), 
                                                  new Status(Server.Statuses.ClientStatusGeneral.Busy, Localization.UI.ICQ_ClientStatus_Busy, toolbarset  + "/icq-toolbar/Busy.png"), 
                                                  new Status(Server.Statuses.ClientStatusGeneral.Away, Localization.UI.ICQ_ClientStatus_Away, toolbarset + "/icq-toolbar/Away.png"), 
                                                  new Status(Server.Statuses.ClientStatusGeneral.NotAvailable, Localization.UI.ICQ_ClientStatus_NotAvailable, toolbarset  + "/icq-toolbar/NotAvailable.png"), 
                                                  new Status(Server.Statuses.ClientStatusGeneral.Invisible, Localization.UI.ICQ_ClientStatus_Invisible, toolbarset + "/icq-toolbar/Invisible.png"), 
                                                  new Status(Server.Statuses.ClientStatusGeneral.ReadyForChat, Localization.UI.ICQ_ClientStatus_ReadyForChat, toolbarset  + "/icq-toolbar/ReadyForChat.png"), 
                                                  new Status(Server.Statuses.ClientStatusGeneral.Offline, Localization.UI.ICQ_ClientStatus_Offline, toolbarset  + "/icq-toolbar/Offline.png"),
                                                  new Status(Server.Statuses.ClientStatusGeneral.Connecting, Localization.UI.ClientState_Connecting, toolbarset  + "/icq-toolbar/Connecting.png"),
                                          };
				// Same statuses and labels as the toolbar array minus Connecting, with images from
				// the themed root's /icq/ folder.
				IcqProfile = new[] {
                                                new Status(Server.Statuses.ClientStatusGeneral.Mobile, Localization.UI.ICQ_ClientStatus_Mobile, themedset  + "/icq/MobileOnline.png"), 
                                                new Status(Server.Statuses.ClientStatusGeneral.Busy, Localization.UI.ICQ_ClientStatus_Busy, themedset  + "/icq/Busy.png"), 
                                                new Status(Server.Statuses.ClientStatusGeneral.Away, Localization.UI.ICQ_ClientStatus_Away, themedset + "/icq/Away.png"), 
                                                new Status(Server.Statuses.ClientStatusGeneral.NotAvailable, Localization.UI.ICQ_ClientStatus_NotAvailable, themedset  + "/icq/NotAvailable.png"), 
                                                new Status(Server.Statuses.ClientStatusGeneral.Invisible, Localization.UI.ICQ_ClientStatus_Invisible, themedset + "/icq/Invisible.png"), 
                                                new Status(Server.Statuses.ClientStatusGeneral.ReadyForChat, Localization.UI.ICQ_ClientStatus_ReadyForChat, themedset  + "/icq/ReadyForChat.png"), 
                                                new Status(Server.Statuses.ClientStatusGeneral.Offline, Localization.UI.ICQ_ClientStatus_Offline, themedset  + "/icq/Offline.png"),
											};
				// The remaining arrays come from Status.Load, which gets a status list, a
				// localization key prefix and an image folder. These eight share the list and the
				// ICQ_ClientStatus_ prefix and differ only in folder, for example themedset +
				// "/vk/".
				Icq = Status.Load(Server.Statuses.Status, "ICQ_ClientStatus_", themedset + "/icq/");
				Aim = Status.Load(Server.Statuses.Status, "ICQ_ClientStatus_", themedset + "/aim/");
				Facebook = Status.Load(Server.Statuses.Status, "ICQ_ClientStatus_", themedset + "/f/");
				Gtalk = Status.Load(Server.Statuses.Status, "ICQ_ClientStatus_", themedset + "/g/");
				OK = Status.Load(Server.Statuses.Status, "ICQ_ClientStatus_", themedset + "/ok/");
				StudiVZ = Status.Load(Server.Statuses.Status, "ICQ_ClientStatus_", themedset + "/vz/");
				Vk = Status.Load(Server.Statuses.Status, "ICQ_ClientStatus_", themedset + "/vk/");
				Sms = Status.Load(Server.Statuses.Status, "ICQ_ClientStatus_", themedset + "/sms/");
				// The three agent arrays use different status lists but one prefix. The toolbar
				// array reads images from toolbarset, while profile and contact share the
				// themedset Torvono folder.
				AgentToolbar = Status.Load(Server.Statuses.StatusAgentToolbar, "Agent_ClientStatus_", toolbarset + "/Torvono/");
				AgentProfile = Status.Load(Server.Statuses.StatusAgentProfile, "Agent_ClientStatus_", themedset + "/Torvono/");
				AgentContact = Status.Load(Server.Statuses.StatusAgentContact, "Agent_ClientStatus_", themedset + "/Torvono/");
			}

			#endregion

			#region Fields

			/// <summary>
			/// These are public fields, not properties, and they belong to a nested type, so
			/// SelfCheck never tests them for null.
			/// </summary>
			public Status[] IcqToobar;
			public Status[] IcqProfile;
			public Status[] Icq;
			public Status[] Aim;
			public Status[] Facebook;
			public Status[] Gtalk;
			public Status[] OK;
			public Status[] StudiVZ;
			public Status[] Vk;
			public Status[] Sms;
			public Status[] AgentToolbar;
			public Status[] AgentProfile;
			public Status[] AgentContact;
			#endregion
		}

		#endregion

		#region TextBoxColors

		/// <summary>
		/// Colors and brushes for text boxes in normal and active states. Colors are assigned
		/// through the internal setters and Build turns them into brushes. The three Active brushes
		/// have private setters and stay null until Build runs.
		/// </summary>
		public class TextBoxScheme
		{
			#region Private members

			private Brush _forecolor;
			private Brush _forecolorActive;
			private Color _forecolorActiveOrig;
			private Brush _border;
			private Color _borderOrig;
			private Brush _borderActive;
			private Brush _bg;
			private Color _bgOrig;
			private Brush _bgActive;
			/// <summary>
			/// Caret color for the active state; it exists only as a Color, and Build makes no
			/// brush from it.
			/// </summary>
			private Color _forecolorActiveOrigCaret;
			private Color _borderOrigActive;
			private Color _bgOrigActive;

			#endregion

			#region Properties

			/// <summary>
			/// Foreground is the one brush Build does not recreate from a color, so each scheme
			/// must assign it directly.
			/// </summary>
			public Brush Foreground
			{
				get
				{
					return _forecolor;
				}
				internal set
				{
					_forecolor = value;
				}
			}

			public Brush ForegroundActive
			{
				get
				{
					return _forecolorActive;
				}
				private set
				{
					_forecolorActive = value;
				}
			}

			public Color ForegroundCaretActiveColor
			{
				get
				{
					return _forecolorActiveOrigCaret;
				}
				internal set
				{
					_forecolorActiveOrigCaret = value;
				}
			}

			/// <summary>
			/// Build replaces whatever brush is set here with a new brush of BorderColor. The Pink
			/// and Wood schemes set only BorderColor and get this brush from Build.
			/// </summary>
			public Brush Border
			{
				get
				{
					return _border;
				}
				internal set
				{
					_border = value;
				}
			}

			public Color BorderColor
			{
				get
				{
					return _borderOrig;
				}
				internal set
				{
					_borderOrig = value;
				}
			}

			public Brush BorderActive
			{
				get
				{
					return _borderActive;
				}
				private set
				{
					_borderActive = value;
				}
			}

			/// <summary>
			/// Build replaces this with a brush of BackgroundColor. Pink, Wood and Leather set only
			/// the color.
			/// </summary>
			public Brush Background
			{
				get
				{
					return _bg;
				}
				internal set
				{
					_bg = value;
				}
			}

			public Color BackgroundColor
			{
				get
				{
					return _bgOrig;
				}
				internal set
				{
					_bgOrig = value;
				}
			}

			public Brush BackgroundActive
			{
				get
				{
					return _bgActive;
				}
				private set
				{
					_bgActive = value;
				}
			}

			public Color ForegroundActiveColor
			{
				get
				{
					return _forecolorActiveOrig;
				}
				internal set
				{
					_forecolorActiveOrig = value;
				}
			}

			public Color BorderActiveColor
			{
				get
				{
					return _borderOrigActive;
				}
				internal set
				{
					_borderOrigActive = value;
				}
			}

			public Color BackgroundActiveColor
			{
				get
				{
					return _bgOrigActive;
				}
				internal set
				{
					_bgOrigActive = value;
				}
			}

			#endregion

			/// <summary>
			/// Must run after every color property is assigned, because each new brush captures the
			/// color at this moment and later color changes are not reflected. For example,
			/// BackgroundColor 0x7F000000 yields a black Background brush at alpha 0x7F. A Color
			/// left unassigned is all zero bytes, which gives a fully transparent brush rather than
			/// null.
			/// </summary>
			public void Build()
			{
				ForegroundActive = new SolidColorBrush(ForegroundActiveColor);
				BorderActive = new SolidColorBrush(BorderActiveColor);
				BackgroundActive = new SolidColorBrush(BackgroundActiveColor);
				Background = new SolidColorBrush(BackgroundColor);
				Border = new SolidColorBrush(BorderColor);
			}
		}

		#endregion

		#region Static members

		/// <summary>
		/// One cached instance per scheme getter. Each field stays null until its getter first
		/// completes and is returned on every later call; _default backs both Default and Agent.
		/// </summary>
		private static AppScheme _default;
		private static AppScheme _icq;
		private static AppScheme _systemscheme;
		private static AppScheme _pink;
		private static AppScheme _leather;
		private static AppScheme _wood;
		private static AppScheme _dark;

		#endregion

		#region Public fields

		/// <summary>
		/// A public field, so SelfCheck, which reads properties, does not see it directly.
		/// AvatarsForBinding exposes the same object, and Build assigns the Default avatar set if a
		/// scheme left this null.
		/// </summary>
		public AvatarsSet Avatars;

		#endregion

		#region Private members

		/// <summary>
		/// Resource key for the display name; Name looks it up on every read.
		/// </summary>
		private readonly string _namekey;
		private Brush _activeFore;
		private Brush _activeFore2;
		private Brush _anketaFieldFore;
		private Color _appBarBg;
		private Color _appBarFore;
		private Color _appBarAccent;
		private Brush _appBarBgBrush;
		private Brush _appBarBrush;
		private Brush _appBarForeBrush;
		private Style _btnStyle;
		private ChatItemScheme _chatItemScheme;
		private Brush _elementBg;
		private Brush _groupBg;
		private Brush _groupFore;
		private Thickness _groupHeaderMargin;
		private Brush _groupsPopupBg;
		private BitmapImage _hasUnreadStatusIcon;
		private SolidColorBrush _headerFore;
		private Brush _lockPanelBg;
		private Logotypes _logos;
		private NotificationScheme _nfc;
		private Brush _pageBg;
		private Brush _popupFore;
		private Brush _popupBg;
		private Brush _popupGroupBg;
		private Brush _popupGroupFore;
		private Thickness _profileStatusMargin;
		private Brush _scrollBarBrush;
		private Brush _semitransparentPopupBg;
		private StatusSet _statuses;
		private Color _systemtrayFore;
		private TextBoxScheme _textBoxScheme;
		private Brush _transparentClickable;
		private BitmapImage _typingIcon;
		private Brush _microblogBg;
		private Color _microblogFgOrig;
		private Brush _microblogFg;
		private Brush _unreadCounterFore;

		#endregion

		#region Constructor

		/// <summary>
		/// Sets values every scheme shares before the object initializer runs, so an initializer
		/// can still replace them, as Wood does with ProfilePageStatusMargin.
		/// </summary>
		public AppScheme(string namekey)
		{
			// Left margin of -8 for the profile page status, kept unless a scheme overrides it.
			_profileStatusMargin = new Thickness(-8, 0, 0, 0);
			// FromArgb(0x01000000) is black with alpha 1 out of 255, so it is almost invisible yet
			// still a real brush. Elements with a null background are not hit-tested.
			_transparentClickable = new SolidColorBrush(FromArgb(0x01000000));
			_typingIcon = new BitmapImage(new Uri("/Images/Statuses/typing.png", UriKind.Relative));
			_namekey = namekey;
		}

		#endregion

		#region Public static properties

		/// <summary>
		/// Returns Agent, so Default and Agent are one cached instance stored in _default.
		/// </summary>
		public static AppScheme Default
		{
			get
			{
				return Agent;
			}
		}

		/// <summary>
		/// On first access the initializer sets the scheme values, TextBox.Build and Build derive
		/// the rest, and SelfCheck runs in DEBUG builds. Only then is the instance stored. If any
		/// step throws, _default stays null and the next access starts over.
		/// </summary>
		public static AppScheme Agent
		{
			get
			{
				if (_default == null)
				{
					// Detects a dark phone theme by comparing the phone background color with
					// black. This cast is outside any try block, so a missing or non-Color
					// resource makes the getter throw.
					var isBlack = (((Color)Application.Current.Resources["PhoneBackgroundColor"]) == Colors.Black);
					// FromHex splits each literal as ARGB; for example, 0xFF26DEF4 becomes alpha
					// 0xFF, red 0x26, green 0xDE, blue 0xF4. GroupForeground, LockPanelBackground,
					// ScrollBarBrush and UnreadCounterForeground are left unset here, and Build
					// supplies them.
					var defverdue = new AppScheme("UI_Settings_ColorScheme_Default")
					{
						Avatars = new AvatarsSet(AvatarsSet.Themes.Default),
					    ActiveTextForeground = FromHex(0xFF26DEF4), ActiveTextForeground2 = FromHex(0xCFFFFFFF),
						ChatItem =
							new ChatItemScheme
							{
								Incoming =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xffffffff),
										Border = FromHex(0x00000000),
										Foreground = FromHex(0xFF012648)
									},
								Outgoing =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFAED3F4),
										Border = FromHex(0xFF8C8C8C),
										Foreground = FromHex(0xFF012648)
									},
								Delivering =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFAED3F4),
										Border = FromHex(0xFF8C8C8C),
										Foreground = FromHex(0xFF012648)
									},
								AuthorForeground = FromHex(0xFF012648),
								MessageDateTimeForeground = FromHex(0x7FFFFFFF)
							},
						ElementBackground = FromHex(0xCFFFFFFF),
						LogoSet = new Logotypes(Logotypes.Themes.White, isBlack ? Logotypes.Themes.White : Logotypes.Themes.Black),
						MicroblogBackground = FromHex(0x3F000000),
						MicroblogForegroundColor = FromArgb(0xFFFFFFFF),
						GroupBackground = FromHex(0x1fFFFFFF), GroupsPopupBackground = FromHex(0xa0000000), HasUnreadStatusIcon = new BitmapImage(new Uri("/Images/Statuses/White/im_has_unread.png", UriKind.Relative)),
						HeaderForeground = new SolidColorBrush(Colors.White),
						Notification =
							new NotificationScheme
							{
								Background = FromHex(0xFFFFFFFF),
								HeaderForeground = FromHex(0xFF000000),
								ContentForeground = FromHex(0x80000000),
								CollapsedBackground = FromHex(0x00FFFFFF),
								CollapsedHeaderForeground = FromHex(0xFFFFFFFF),
								CollapsedContentForeground = FromHex(0x80FFFFFF)
							},
						PageBackground = new ImageBrush { ImageSource = new BitmapImage(new Uri("/Images/Skins/Default/bg.png", UriKind.Relative)) },
						PopupForeground = new SolidColorBrush(Colors.Black), PopupBackground = new SolidColorBrush(Colors.White), PopupGroupBackground = FromHex(0xFF217BCE),
                        SystemTrayForeground = FromArgb(0xFFFEFEFE),
						TextBox =
							new TextBoxScheme
							{
								Foreground = new SolidColorBrush(Colors.White),
								ForegroundActiveColor = Colors.White,
								ForegroundCaretActiveColor = Colors.White,
								Border = FromHex(0x7F000000),
								BorderColor = FromArgb(0x7F000000),
								BorderActiveColor = FromArgb(0xB3000000),
								Background = FromHex(0x7F000000),
								BackgroundColor = FromArgb(0x7F000000),
								BackgroundActiveColor = FromArgb(0xB3000000)
							},
						SemiTransparentPopupBackground = FromHex(0xbfffffff)
					};
					// Turns the text box colors above into brushes. Without this call the three
					// active text box brushes would remain null.
					defverdue.TextBox.Build();
					// Reads the phone chrome, foreground and accent colors for the app bar. If any
					// lookup or cast throws, the catch sets all three to black, white and purple,
					// replacing any values already read.
					try
					{
						defverdue.AppBarBackgroundColor = (Color)Application.Current.Resources["PhoneChromeColor"];
						defverdue.AppBarForegroundColor = (Color)Application.Current.Resources["PhoneForegroundColor"];
						defverdue.AppBarAccentColor = (Color)Application.Current.Resources["PhoneAccentColor"];
					}
					catch
					{
						defverdue.AppBarBackgroundColor = Colors.Black;
						defverdue.AppBarForegroundColor = Colors.White;
						defverdue.AppBarAccentColor = Colors.Purple;
					}
					defverdue.StatusesSet = new StatusSet(isBlack ? "/Images/Statuses/White" : "/Images/Statuses/White", "/Images/Statuses/White");
					// Runs after the app bar colors and status set are in place, because it makes
					// brushes from those colors and passes this scheme to the button template
					// factory.
					defverdue.Build();
					SelfCheck(defverdue);
					_default = defverdue;
				}

				return _default;
			}
		}

		/// <summary>
		/// Built in the same order as Agent, but with a flat light page color instead of an image
		/// background.
		/// </summary>
		public static AppScheme Icq
		{
			get
			{
				if (_icq == null)
				{
					var isBlack = (((Color)Application.Current.Resources["PhoneBackgroundColor"]) == Colors.Black);
					// HeaderForeground is black and GroupForeground is unset, so Build sets
					// GroupForeground to that black brush. It also derives ScrollBarBrush as black
					// at alpha 0x7F. PopupGroupBackground is set here, so that fallback does not
					// apply.
					var icqverdue = new AppScheme("UI_Settings_ColorScheme_Default")
					{
						Avatars = new AvatarsSet(AvatarsSet.Themes.Default),
						ActiveTextForeground = FromHex(0xFF49A717), ActiveTextForeground2 = FromHex(0xFFD5D5D5),
						ChatItem = new ChatItemScheme
									   {
											Incoming = new ChatItemScheme.MessageScheme
															{
																Background = FromHex(0xFFD9F0BB),
																Border = FromHex(0x00000000),
																Foreground = new SolidColorBrush(Colors.Black)
															},
											Outgoing = new ChatItemScheme.MessageScheme
															{
																Background = FromHex(0xFFE3E3E3),
																Border = FromHex(0xFF8C8C8C),
																Foreground = new SolidColorBrush(Colors.Black)
															},
											Delivering = new ChatItemScheme.MessageScheme
																{
																	Background = FromHex(0xFFE3E3E3),
																	Border = FromHex(0xFF8C8C8C),
																	Foreground = new SolidColorBrush(Colors.Black)
																},
											AuthorForeground = FromHex(0xFF336600),
											MessageDateTimeForeground = FromHex(0x7F666666)
									   },
						ElementBackground = FromHex(0xFFD5D5D5),
						LogoSet = new Logotypes(Logotypes.Themes.Icq, isBlack ? Logotypes.Themes.White : Logotypes.Themes.Icq),
						MicroblogBackground = FromHex(0x3F000000),
						MicroblogForegroundColor = FromArgb(0xFF000000),
						GroupBackground = FromHex(0xFFD5D5D5), GroupsPopupBackground = FromHex(0xE0FFFFFF), HasUnreadStatusIcon = new BitmapImage(new Uri("/Images/Statuses/Green/im_has_unread.png", UriKind.Relative)),
						HeaderForeground = new SolidColorBrush(Colors.Black), 
						PageBackground = FromHex(0xFFF8F9F4),
						PopupForeground = new SolidColorBrush(Colors.Black), PopupBackground = new SolidColorBrush(Colors.White), PopupGroupBackground = FromHex(0xFFD5D5D5),
						SystemTrayForeground = FromArgb(0xFF000000),
						TextBox =
							new TextBoxScheme
								{
										Foreground = new SolidColorBrush(Colors.Black),
										ForegroundActiveColor = Colors.Black,
										ForegroundCaretActiveColor = Colors.Black,
										Border = FromHex(0xFFA4A4A4),
										BorderColor = FromArgb(0xFFA4A4A4),
										BorderActiveColor = FromArgb(0xFFA4A4A4),
										Background = FromHex(0xFFCCCCCC),
										BackgroundColor = FromArgb(0xFFCCCCCC),
										BackgroundActiveColor = FromArgb(0xFFCCCCCC)
								},
						SemiTransparentPopupBackground = FromHex(0xbfffffff),
						Notification = new NotificationScheme
						{
							Background = FromHex(0xFF49A717),
							HeaderForeground = FromHex(0xFFFFFFFF),
							ContentForeground = FromHex(0x80FFFFFF),
							CollapsedBackground = FromHex(0xFFFFFFFF),
							CollapsedHeaderForeground = FromHex(0xFF49A717),
							CollapsedContentForeground = FromHex(0x8049A717)
						}
					};
					icqverdue.TextBox.Build();
					try
					{
						icqverdue.AppBarBackgroundColor = (Color)Application.Current.Resources["PhoneChromeColor"];
						icqverdue.AppBarForegroundColor = (Color)Application.Current.Resources["PhoneForegroundColor"];
						icqverdue.AppBarAccentColor = (Color)Application.Current.Resources["PhoneAccentColor"];
					}
					catch
					{
						icqverdue.AppBarBackgroundColor = Colors.Black;
						icqverdue.AppBarForegroundColor = Colors.White;
						icqverdue.AppBarAccentColor = Colors.Purple;
					}

					// Profile and contact status images come from the Green folder, toolbar images
					// from White.
					icqverdue.StatusesSet = new StatusSet("/Images/Statuses/Green", "/Images/Statuses/White");

					icqverdue.Build();
					SelfCheck(icqverdue);
					_icq = icqverdue;
				}
				return _icq;
			}
		}

		/// <summary>
		/// Follows the phone theme instead of fixed colors. Most brushes come from the phone's
		/// named resources, and a few literals are chosen by isBlack. All are read once, so the
		/// cached scheme keeps the theme active at first access.
		/// </summary>
		public static AppScheme SystemScheme
		{
			get
			{
				if (_systemscheme == null)
				{
					var systemverdue = new AppScheme("UI_Settings_ColorScheme_System");
					var isBlack = (((Color)Application.Current.Resources["PhoneBackgroundColor"]) == Colors.Black);
					// Uses the SystemDark/ avatar folder on a black background and SystemLight/
					// otherwise.
					systemverdue.Avatars = new AvatarsSet(isBlack ? AvatarsSet.Themes.SystemDark : AvatarsSet.Themes.SystemLight);

					// ActiveTextForeground2 shares the same accent brush instance as
					// ActiveTextForeground.
					systemverdue.ActiveTextForeground = (Brush)Application.Current.Resources["PhoneAccentBrush"]; systemverdue.ActiveTextForeground2 = systemverdue.ActiveTextForeground;
					try
					{
						systemverdue.AppBarBackgroundColor = (Color)Application.Current.Resources["PhoneChromeColor"];
						systemverdue.AppBarForegroundColor = (Color)Application.Current.Resources["PhoneForegroundColor"];
						systemverdue.AppBarAccentColor = (Color)Application.Current.Resources["PhoneAccentColor"];
					}
					catch
					{
						systemverdue.AppBarBackgroundColor = Colors.Black;
						systemverdue.AppBarForegroundColor = Colors.White;
						systemverdue.AppBarAccentColor = Colors.Purple;
					}
					// Both literals fit in int, so the conditional is typed int and needs the cast
					// for FromHex. On a dark background incoming bubbles are white at alpha 0x4A,
					// on a light one black at alpha 0x43. Outgoing bubbles below use the fainter
					// 0x33 or 0x2A.
					var origFgColor = FromHex((uint)(isBlack ? 0x4AFFFFFF : 0x43000000));
					var bgOrigColor = FromHex((uint)(isBlack ? 0x33FFFFFF : 0x2A000000));
					// Each bubble uses one brush for both Background and Border, and Outgoing and
					// Delivering share the same bgOrigColor instance.
					systemverdue.ChatItem =
						new ChatItemScheme
						{
							Incoming =
								new ChatItemScheme.MessageScheme
								{
									Background = origFgColor,
									Border = origFgColor,
									Foreground = (Brush)Application.Current.Resources["PhoneForegroundBrush"]
								},
							Outgoing =
								new ChatItemScheme.MessageScheme
								{
									Background = bgOrigColor,
									Border = bgOrigColor,
									Foreground = (Brush)Application.Current.Resources["PhoneForegroundBrush"]
								},
							Delivering =
								new ChatItemScheme.MessageScheme
								{
									Background = bgOrigColor,
									Border = bgOrigColor,
									Foreground = (Brush)Application.Current.Resources["PhoneForegroundBrush"]
								},
							AuthorForeground = (Brush)Application.Current.Resources["PhoneAccentBrush"],
							MessageDateTimeForeground = (Brush)Application.Current.Resources["PhoneSubtleBrush"]
						};
					systemverdue.ElementBackground = (Brush)Application.Current.Resources["PhoneChromeBrush"];
					// Set explicitly, so Build's default of black at alpha 0xCC applies only on a
					// dark background; a light one gets white at alpha 0xCC.
					systemverdue.LockPanelBackground = FromHex((uint)(isBlack ? 0xCC000000 : 0xCCFFFFFF));
					systemverdue.LogoSet = new Logotypes(isBlack ? Logotypes.Themes.White : Logotypes.Themes.Black, isBlack ? Logotypes.Themes.White : Logotypes.Themes.Black);
					systemverdue.MicroblogBackground = (Brush)Application.Current.Resources["PhoneChromeBrush"];
					systemverdue.MicroblogForegroundColor = (Color)Application.Current.Resources["PhoneForegroundColor"];
					systemverdue.GroupBackground = (Brush)Application.Current.Resources["PhoneAccentBrush"];
					// Because GroupForeground is set here, Build skips its HeaderForeground
					// fallback and PopupGroupForeground becomes this white brush.
					systemverdue.GroupForeground = FromHex(0xffffffff);
					systemverdue.GroupsPopupBackground = FromHex((uint)(isBlack ? 0xF0000000 : 0xF0FFFFFF));
					systemverdue.HasUnreadStatusIcon = new BitmapImage(new Uri(isBlack ? "/Images/Statuses/White/im_has_unread.png" : "/Images/Statuses/Green/im_has_unread.png", UriKind.Relative));
					// The cast to SolidColorBrush matches HeaderForeground's type, which Build
					// passes to AdjAlpha. A resource of another brush type makes the cast throw.
					systemverdue.HeaderForeground = (SolidColorBrush)Application.Current.Resources["PhoneForegroundBrush"];
					systemverdue.PageBackground = (Brush)Application.Current.Resources["PhoneBackgroundBrush"];
					systemverdue.PopupForeground = (Brush)Application.Current.Resources["PhoneSemitransparentBrush"];
					// PopupBackground uses the phone foreground brush while the page uses the
					// phone background brush, so popups take the opposite tone of the page.
					systemverdue.PopupBackground = (Brush)Application.Current.Resources["PhoneForegroundBrush"];
					systemverdue.PopupGroupBackground = (Brush)Application.Current.Resources["PhoneAccentBrush"];
					systemverdue.SystemTrayForeground = isBlack ? FromArgb(0xFFFEFEFE) : FromArgb(0xff000000);
					// Every text box value comes from a phone resource. TextBox.Build then
					// replaces Background and Border with new brushes of BackgroundColor and
					// BorderColor.
					systemverdue.TextBox =
						new TextBoxScheme
							{
								Foreground = (Brush)Application.Current.Resources["PhoneTextBoxForegroundBrush"],
								Border = (Brush)Application.Current.Resources["PhoneTextBoxForegroundBrush"],
								BorderColor = (Color)Application.Current.Resources["PhoneTextBoxForegroundColor"],
								Background = (Brush)Application.Current.Resources["PhoneTextBoxBrush"],
								BackgroundColor = (Color)Application.Current.Resources["PhoneTextBoxColor"],
								ForegroundActiveColor = (Color)Application.Current.Resources["PhoneTextBoxForegroundColor"],
								ForegroundCaretActiveColor = (Color)Application.Current.Resources["PhoneTextCaretColor"],
								BorderActiveColor = (Color)Application.Current.Resources["PhoneTextBoxEditBorderColor"],
								BackgroundActiveColor = (Color)Application.Current.Resources["PhoneTextBoxEditBackgroundColor"]
							};
					systemverdue.TextBox.Build();
					systemverdue.SemiTransparentPopupBackground = FromHex(0xBFFFFFFF);
					// Expanded and collapsed notifications get identical colors: the accent brush
					// with white text.
					systemverdue.Notification = new NotificationScheme
					{
						Background = (Brush)Application.Current.Resources["PhoneAccentBrush"],
						HeaderForeground = new SolidColorBrush(Colors.White),
						ContentForeground = new SolidColorBrush(Colors.White),
						CollapsedBackground = (Brush)Application.Current.Resources["PhoneAccentBrush"],
						CollapsedHeaderForeground = new SolidColorBrush(Colors.White),
						CollapsedContentForeground = new SolidColorBrush(Colors.White),
					};
					// Profile images come from White on a dark background and from Green on a
					// light one; toolbar images always come from White.
					systemverdue.StatusesSet = new StatusSet(isBlack ? "/Images/Statuses/White" : "/Images/Statuses/Green", "/Images/Statuses/White");
					systemverdue.Build();
					SelfCheck(systemverdue);
					_systemscheme = systemverdue;
				}
				return _systemscheme;
			}
		}

		/// <summary>
		/// Like Dark, Wood and Leather, this scheme sets its app bar colors as literals in the
		/// initializer and reads no chrome resources, so it needs no try block.
		/// </summary>
		public static AppScheme Pink
		{
			get
			{
				if (_pink == null)
				{
					var isBlack = (((Color)Application.Current.Resources["PhoneBackgroundColor"]) == Colors.Black);
					// PopupGroupBackground, GroupForeground and UnreadCounterForeground are left
					// unset and Build derives them. The text box gets only colors, so
					// TextBox.Build creates its Border and Background. GroupsPopupBackground and
					// PageBackground are two separate brushes over the same image, and only the
					// page one uses Stretch.None.
					var pinkverdue = new AppScheme("UI_Settings_ColorScheme_Pink")
					{
						Avatars = new AvatarsSet(AvatarsSet.Themes.Pink),
						ActiveTextForeground = FromHex(0xFFDB2970), ActiveTextForeground2 = FromHex(0x8F000000),
                        AppBarBackgroundColor = FromArgb(0xFFD86C97), AppBarForegroundColor = Colors.White, AppBarAccentColor = Colors.DarkGray,
						ChatItem =
							new ChatItemScheme
							{
								Incoming =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFF1D7E2),
										Border = FromHex(0x00000000),
										Foreground = FromHex(0xFF012648)
									},
								Outgoing =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFE3E1DA),
										Border = FromHex(0xFF8C8C8C),
										Foreground = FromHex(0xFF012648)
									},
								Delivering =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFE3E1DA),
										Border = FromHex(0xFF8C8C8C),
										Foreground = FromHex(0xFF012648)
									},
								AuthorForeground = FromHex(0xFF012648),
								MessageDateTimeForeground = FromHex(0x7F000000)
							},
						ElementBackground = FromHex(0xCFFFFFFF),
						LogoSet = new Logotypes(Logotypes.Themes.Pink, isBlack ? Logotypes.Themes.White : Logotypes.Themes.Pink),
						MicroblogBackground = FromHex(0x3fFFFFFF),
						MicroblogForegroundColor = FromArgb(0xFF000000),
						GroupBackground = FromHex(0xB3FBCADD), GroupsPopupBackground = new ImageBrush { ImageSource = new BitmapImage(new Uri("/Images/Skins/Pink/bg.jpg", UriKind.Relative)) }, HasUnreadStatusIcon = new BitmapImage(new Uri("/Images/Statuses/Pink/im_has_unread.png", UriKind.Relative)),
						HeaderForeground = new SolidColorBrush(Colors.Black),
						Notification =
							new NotificationScheme
							{
								Background = FromHex(0xFFD86C97),
								HeaderForeground = FromHex(0xFF000000),
								ContentForeground = FromHex(0x80000000),
								CollapsedBackground = FromHex(0x00FFFFFF),
								CollapsedHeaderForeground = FromHex(0xFFFFFFFF),
								CollapsedContentForeground = FromHex(0x80FFFFFF)
							},
						PageBackground = new ImageBrush { ImageSource = new BitmapImage(new Uri("/Images/Skins/Pink/bg.jpg", UriKind.Relative)), Stretch = Stretch.None },
						PopupForeground = new SolidColorBrush(Colors.Black), PopupBackground = new SolidColorBrush(Colors.White),
						TextBox =
							new TextBoxScheme
							{
								Foreground = new SolidColorBrush(Colors.Black),
								ForegroundActiveColor = Colors.Black,
								ForegroundCaretActiveColor = Colors.Black,
								BorderColor = FromArgb(0x5F000000),
								BorderActiveColor = FromArgb(0xB3000000),
								BackgroundColor = FromArgb(0x7FFFFFFF),
								BackgroundActiveColor = FromArgb(0xB3FFFFFF)
							},
						SemiTransparentPopupBackground = FromHex(0xbfffffff),
						SystemTrayForeground = FromArgb(0xFF000000)
					};
					// Must precede Build and SelfCheck so the text box brushes exist before the
					// scheme is cached.
					pinkverdue.TextBox.Build();
					pinkverdue.StatusesSet = new StatusSet("/Images/Statuses/Pink", "/Images/Statuses/White");
					pinkverdue.Build();
					SelfCheck(pinkverdue);
					_pink = pinkverdue;
				}
				return _pink;
			}
		}

		/// <summary>
		/// Delivering bubbles here use 0xFF888888, darker than the 0xFF999999 of outgoing ones. The
		/// other schemes give those two states identical colors.
		/// </summary>
		public static AppScheme Dark
		{
			get
			{
				if (_dark == null)
				{
					var isBlack = (((Color)Application.Current.Resources["PhoneBackgroundColor"]) == Colors.Black);
					// UnreadCounterForeground is white here, so Build's fallback to
					// PopupForeground, which is black, does not apply.
					var darkverdue = new AppScheme("UI_Settings_ColorScheme_Dark")
					{
						Avatars = new AvatarsSet(AvatarsSet.Themes.Dark),
						ActiveTextForeground = FromHex(0xFF9EE2FF), ActiveTextForeground2 = FromHex(0xFF999999),
						AppBarBackgroundColor = FromArgb(0xFF474747), AppBarForegroundColor = Colors.White, AppBarAccentColor = FromArgb(0xFF9EE2FF),
						ChatItem =
							new ChatItemScheme
							{
								Incoming =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFCEE5EF),
										Border = FromHex(0xFFCEE5EF),
										Foreground = FromHex(0xFF000000)
									},
								Outgoing =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFF999999),
										Border = FromHex(0xFFE4E4E4),
										Foreground = FromHex(0xFF000000)
									},
								Delivering =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFF888888),
										Border = FromHex(0xFFE4E4E4),
										Foreground = FromHex(0xFF000000)
									},
								AuthorForeground = FromHex(0xFF012648),
								MessageDateTimeForeground = FromHex(0x7fffffff)
							},
						ElementBackground = FromHex(0xCFFFFFFF),
						LogoSet = new Logotypes(Logotypes.Themes.White, isBlack ? Logotypes.Themes.White : Logotypes.Themes.Black),
						MicroblogBackground = FromHex(0x3F000000),
						MicroblogForegroundColor = FromArgb(0xFFFFFFFF),
						GroupBackground = FromHex(0x33FFFFFF), GroupsPopupBackground =
							new ImageBrush { ImageSource = new BitmapImage(new Uri("/Images/Skins/Dark/bg.jpg", UriKind.Relative)), Stretch = Stretch.None }, HasUnreadStatusIcon = new BitmapImage(new Uri("/Images/Statuses/Blue/im_has_unread.png", UriKind.Relative)),
						UnreadCounterForeground = FromHex(0xffffffff), HeaderForeground = new SolidColorBrush(Colors.White),
						Notification =
							new NotificationScheme
							{
								Background = FromHex(0xFFFFFFFF),
								HeaderForeground = FromHex(0xFF000000),
								ContentForeground = FromHex(0x80000000),
								CollapsedBackground = FromHex(0x00FFFFFF),
								CollapsedHeaderForeground = FromHex(0xFFFFFFFF),
								CollapsedContentForeground = FromHex(0x80FFFFFF)
							},
						PageBackground = new ImageBrush { ImageSource = new BitmapImage(new Uri("/Images/Skins/Dark/bg.jpg", UriKind.Relative)), Stretch = Stretch.None },
						PopupForeground = new SolidColorBrush(Colors.Black), PopupBackground = new SolidColorBrush(Colors.White), PopupGroupBackground = FromHex(0x33FFFFFF),
						SystemTrayForeground = FromArgb(0xFFFEFEFE),
						TextBox =
							new TextBoxScheme
								{
									Foreground = new SolidColorBrush(Colors.White),
									ForegroundActiveColor = Colors.White,
									ForegroundCaretActiveColor = Colors.White,
									Border = FromHex(0x7F000000),
									BorderColor = FromArgb(0x7F000000),
									BorderActiveColor = FromArgb(0xB3000000),
									Background = FromHex(0x7F000000),
									BackgroundColor = FromArgb(0x7F000000),
									BackgroundActiveColor = FromArgb(0xB3000000)
								},
						SemiTransparentPopupBackground = FromHex(0xbfffffff)
					};
					darkverdue.TextBox.Build();

					darkverdue.StatusesSet = new StatusSet("/Images/Statuses/Blue", "/Images/Statuses/White");

					darkverdue.Build();
					SelfCheck(darkverdue);
					_dark = darkverdue;
				}
				return _dark;
			}
		}

		/// <summary>
		/// StatusesSet is assigned inside the initializer rather than afterwards. Either order
		/// works, because Build neither reads nor replaces it.
		/// </summary>
		public static AppScheme Wood
		{
			get
			{
				if (_wood == null)
				{
					var isBlack = (((Color)Application.Current.Resources["PhoneBackgroundColor"]) == Colors.Black);
					// ProfilePageStatusMargin (0,0,8,0) replaces the constructor's (-8,0,0,0).
					// ElementBackground 0x00ffffff has alpha 0, so element backgrounds are fully
					// transparent.
					var woodverdue = new AppScheme("UI_Settings_ColorScheme_Wood")
					{
						Avatars = new AvatarsSet(AvatarsSet.Themes.Wood),
						ActiveTextForeground = FromHex(0xFFFFC499), ActiveTextForeground2 = FromHex(0xFFF9FBC0),
 						AppBarBackgroundColor = FromArgb(0xFF482119), AppBarForegroundColor = Colors.White, AppBarAccentColor = Colors.DarkGray,
						ChatItem =
							new ChatItemScheme
							{
								Incoming =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFF7B495),
										Border = FromHex(0x00000000),
										Foreground = FromHex(0xFF000000)
									},
								Outgoing =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFFFF4E7),
										Border = FromHex(0xFF8C8C8C),
										Foreground = FromHex(0xFF000000)
									},
								Delivering =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFFFF4E7),
										Border = FromHex(0xFF8C8C8C),
										Foreground = FromHex(0xFF000000)
									},
								AuthorForeground = FromHex(0xFFBA4011),
								MessageDateTimeForeground = FromHex(0x7fffffff)
							},
						ElementBackground = FromHex(0x00ffffff),
						LogoSet = new Logotypes(Logotypes.Themes.White, isBlack ? Logotypes.Themes.White : Logotypes.Themes.Wood),
						MicroblogBackground = FromHex(0x3fFFFFFF),
						MicroblogForegroundColor = FromArgb(0xFF000000),
						GroupBackground = new ImageBrush { ImageSource = new BitmapImage(new Uri("/Images/Skins/Wood/bg-gr.png", UriKind.Relative)) },
						GroupForeground = new SolidColorBrush(Colors.White),
						GroupsPopupBackground = FromHex(0xCC000000), HasUnreadStatusIcon = new BitmapImage(new Uri("/Images/Statuses/Wood/im_has_unread.png", UriKind.Relative)),
						HeaderForeground = new SolidColorBrush(Colors.White),
						Notification =
							new NotificationScheme
							{
								Background = FromHex(0xFF7C3526),
								HeaderForeground = FromHex(0xFFFFFFFF),
								ContentForeground = FromHex(0x80FFFFFF),
								CollapsedBackground = FromHex(0x00FFFFFF),
								CollapsedHeaderForeground = FromHex(0xFFFFFFFF),
								CollapsedContentForeground = FromHex(0x80FFFFFF)
							},
						PageBackground = new ImageBrush { ImageSource = new BitmapImage(new Uri("/Images/Skins/Wood/bg.jpg", UriKind.Relative)), Stretch = Stretch.None },
						PopupForeground = new SolidColorBrush(Colors.Black), PopupBackground = new SolidColorBrush(Colors.White),
						ProfilePageStatusMargin = new Thickness(0, 0, 8, 0),
                        SystemTrayForeground = FromArgb(0xFFFEFEFE),
						TextBox =
							new TextBoxScheme
							{
								Foreground = new SolidColorBrush(Colors.White),
								ForegroundActiveColor = Colors.White,
								ForegroundCaretActiveColor = Colors.White,
								BorderColor = FromArgb(0xEF482119),
								BorderActiveColor = FromArgb(0xFF482119),
								BackgroundColor = FromArgb(0x7F000000),
								BackgroundActiveColor = FromArgb(0x7F000000)
							},
						SemiTransparentPopupBackground = FromHex(0xBF000000),
						StatusesSet = new StatusSet("/Images/Statuses/Wood", "/Images/Statuses/White"),
						UnreadCounterForeground = FromHex(0xFFC27D69)
					};
					// Runs after the initializer, because an object initializer cannot read the
					// object it builds. PopupGroupBackground now shares the bg-gr.png image brush
					// instance, which is also what Build's fallback would assign.
					woodverdue.PopupGroupBackground = woodverdue.GroupBackground;
					woodverdue.TextBox.Build();
					woodverdue.Build();
					SelfCheck(woodverdue);
					_wood = woodverdue;
				}
				return _wood;
			}
		}

		public static AppScheme Leather
		{
			get
			{
				if (_leather == null)
				{
					var isBlack = (((Color)Application.Current.Resources["PhoneBackgroundColor"]) == Colors.Black);
					// One ImageBrush instance serves as both PageBackground and
					// GroupsPopupBackground.
					var tmpbrush = new ImageBrush { ImageSource = new BitmapImage(new Uri("/Images/Skins/Leather/bg.jpg", UriKind.Relative)), Stretch = Stretch.None };
					// The text box sets Border but not Background; TextBox.Build replaces the
					// former and creates the latter from the colors. PopupGroupBackground is a
					// separate brush with the same color as GroupBackground.
					var leatherverdue = new AppScheme("UI_Settings_ColorScheme_Leather")
					{
						Avatars = new AvatarsSet(AvatarsSet.Themes.Leather),
						ActiveTextForeground = FromHex(0xFFFFFBC3), ActiveTextForeground2 = FromHex(0xFFFCBDAA),
						AppBarBackgroundColor = FromArgb(0xFF4A2E2E), AppBarForegroundColor = Colors.White, AppBarAccentColor = FromArgb(0xFFFF674A),
						ChatItem =
							new ChatItemScheme
							{
								Incoming =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFCB7454),
										Border = FromHex(0xFFCB7454),
										Foreground = FromHex(0xFF000000)
									},
								Outgoing =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFEABFB1),
										Border = FromHex(0xFFEABFB1),
										Foreground = FromHex(0xFF000000)
									},
								Delivering =
									new ChatItemScheme.MessageScheme
									{
										Background = FromHex(0xFFEABFB1),
										Border = FromHex(0xFFEABFB1),
										Foreground = FromHex(0xFF000000)
									},
								AuthorForeground = FromHex(0xFF012648),
								MessageDateTimeForeground = FromHex(0x7fffffff)
							},
						ElementBackground = FromHex(0xCFFFFFFF),
						LogoSet = new Logotypes(Logotypes.Themes.White, isBlack ? Logotypes.Themes.White : Logotypes.Themes.Leather),
						MicroblogBackground = FromHex(0x3F000000),
						MicroblogForegroundColor = FromArgb(0xFFffffff),
						GroupBackground = FromHex(0x7F7C3526), GroupsPopupBackground = tmpbrush, HasUnreadStatusIcon = new BitmapImage(new Uri("/Images/Statuses/Leather/im_has_unread.png", UriKind.Relative)),
						UnreadCounterForeground = FromHex(0xFFffffff), HeaderForeground = new SolidColorBrush(Colors.White),
						Notification = new NotificationScheme
						{
							Background = FromHex(0xFF713A2C),
							HeaderForeground = FromHex(0xFFffffff),
							ContentForeground = FromHex(0x80ffffff),
							CollapsedBackground = FromHex(0x00FFFFFF),
							CollapsedHeaderForeground = FromHex(0xFFffffff),
							CollapsedContentForeground = FromHex(0x80FFFFFF)
						},
						PageBackground = tmpbrush,
						PopupForeground = new SolidColorBrush(Colors.White), PopupBackground = FromHex(0xFFEFD0C2), PopupGroupBackground = FromHex(0x7F7C3526),
						SystemTrayForeground = FromArgb(0xFFFEFEFE),
						TextBox =
							new TextBoxScheme
							{
								Foreground = new SolidColorBrush(Colors.White),
								ForegroundActiveColor = Colors.White,
								ForegroundCaretActiveColor = Colors.White,
								Border = FromHex(0x7F000000),
								BorderColor = FromArgb(0x7F000000),
								BorderActiveColor = FromArgb(0xB3000000),
								BackgroundColor = FromArgb(0x7F000000),
								BackgroundActiveColor = FromArgb(0xB3000000)
							},
						SemiTransparentPopupBackground = FromHex(0xbfffffff)
					};
					leatherverdue.TextBox.Build();
					leatherverdue.StatusesSet = new StatusSet("/Images/Statuses/Leather", "/Images/Statuses/White");
					leatherverdue.Build();
					SelfCheck(leatherverdue);
					_leather = leatherverdue;
				}
				return _leather;
			}
		}

		#endregion

		#region Public members

		/// <summary>
		/// Derives the remaining values from those the initializer set, so it must run after the
		/// initializer and before SelfCheck. Unset values fall back along chains: GroupForeground
		/// to HeaderForeground, PopupGroupForeground to the resulting GroupForeground,
		/// PopupGroupBackground to GroupBackground, UnreadCounterForeground to PopupForeground.
		/// HeaderForeground must be non-null because AdjAlpha reads its Color.
		/// </summary>
		public void Build()
		{
			// Each brush captures its color now, so a color changed after Build does not reach
			// these brushes.
			AppBarBackgroundBrush = new SolidColorBrush(AppBarBackgroundColor);
			AppBarForegroundBrush = new SolidColorBrush(AppBarForegroundColor);
			AppBarAccentBrush = new SolidColorBrush(AppBarAccentColor);
			MicroblogForeground = new SolidColorBrush(MicroblogForegroundColor);

			// A fresh button style is created on every call. Its template comes from
			// Templates.CreateButtonTemplate, which receives this scheme, so anything the template
			// reads must already be set.
			ButtonStyle = new Style(typeof(Button));
			ButtonStyle.Setters.Add(new Setter(Control.TemplateProperty, Templates.CreateButtonTemplate(this)));

			// Order matters: GroupForeground is resolved before PopupGroupForeground copies it. A
			// scheme that sets neither ends with both equal to HeaderForeground.
			GroupForeground = GroupForeground ?? HeaderForeground;
			PopupGroupForeground = PopupGroupForeground ?? GroupForeground;
			PopupGroupBackground = PopupGroupBackground ?? GroupBackground;
			// Schemes without their own lock panel color get black at alpha 0xCC.
			LockPanelBackground = LockPanelBackground ?? FromHex(0xCC000000);
			// For example, a white HeaderForeground, 0xFFFFFFFF, yields a scroll bar brush of
			// 0x7FFFFFFF, the same color at alpha 0x7F.
			ScrollBarBrush = ScrollBarBrush ?? AdjAlpha(HeaderForeground, 0x7f);
			// A default Thickness has Left 0, so unless a left margin of at least 12 was set, this
			// becomes 12 on the left and 4 at the bottom.
			if (GroupHeaderMargin.Left < 12)
				GroupHeaderMargin = new Thickness(12, 0, 0, 4);
			UnreadCounterForeground = UnreadCounterForeground ?? PopupForeground;

			// Guarantees an avatar set even when a scheme assigned none.
			Avatars = Avatars ?? new AvatarsSet(AvatarsSet.Themes.Default);
			// Always overwritten with HeaderForeground, so AnketaFieldForeground never differs
			// from it.
			AnketaFieldForeground = HeaderForeground;
		}

		/// <summary>
		/// Looks up the localized name on every read with Localization.UI.Culture, so it follows
		/// culture changes made after caching. The StatusSet labels, by contrast, are fixed when
		/// the set is built. A missing key makes GetString return null.
		/// </summary>
		public string Name
		{
			get
			{
				return Localization.UI.ResourceManager.GetString(_namekey, Localization.UI.Culture);
			}
		}

		/// <summary>
		/// Exposes the public Avatars field as a property, since data binding reads properties;
		/// this is also the form in which SelfCheck tests the avatar set.
		/// </summary>
		public AvatarsSet AvatarsForBinding
		{
			get
			{
				return Avatars;
			}
		}

		public Brush ActiveTextForeground
		{
			get
			{
				return _activeFore;
			}
			private set
			{
				_activeFore = value;
			}
		}

		public Brush ActiveTextForeground2
		{
			get
			{
				return _activeFore2;
			}
			private set
			{
				_activeFore2 = value;
			}
		}

		public Brush AnketaFieldForeground
		{
			get
			{
				return _anketaFieldFore;
			}
			private set
			{
				_anketaFieldFore = value;
			}
		}

		/// <summary>
		/// The three app bar values are stored as Colors; Build turns them into brushes, and the
		/// brush properties stay null until it runs.
		/// </summary>
		public Color AppBarBackgroundColor
		{
			get
			{
				return _appBarBg;
			}
			private set
			{
				_appBarBg = value;
			}
		}

		public Color AppBarForegroundColor
		{
			get
			{
				return _appBarFore;
			}
			private set
			{
				_appBarFore = value;
			}
		}

		public Color AppBarAccentColor
		{
			get
			{
				return _appBarAccent;
			}
			private set
			{
				_appBarAccent = value;
			}
		}

		public Brush AppBarBackgroundBrush
		{
			get
			{
				return _appBarBgBrush;
			}
			private set
			{
				_appBarBgBrush = value;
			}
		}

		public Brush AppBarForegroundBrush
		{
			get
			{
				return _appBarForeBrush;
			}
			private set
			{
				_appBarForeBrush = value;
			}
		}

		/// <summary>
		/// Backed by _appBarBrush, the field holding the accent brush.
		/// </summary>
		public Brush AppBarAccentBrush
		{
			get
			{
				return _appBarBrush;
			}
			private set
			{
				_appBarBrush = value;
			}
		}

		/// <summary>
		/// Assigned only by Build, which creates a new Style for Button on every call.
		/// </summary>
		public Style ButtonStyle
		{
			get { return _btnStyle; }
			private set
			{
				_btnStyle = value;
			}
		}

		public ChatItemScheme ChatItem
		{
			get
			{
				return _chatItemScheme;
			}
			private set
			{
				_chatItemScheme = value;
			}
		}

		public Brush ElementBackground
		{
			get
			{
				return _elementBg;
			}
			private set
			{
				_elementBg = value;
			}
		}

		public Brush GroupBackground
		{
			get
			{
				return _groupBg;
			}
			private set
			{
				_groupBg = value;
			}
		}

		public Brush GroupForeground
		{
			get
			{
				return _groupFore;
			}
			private set
			{
				_groupFore = value;
			}
		}

		/// <summary>
		/// Assigned by Build, which enforces a left margin of at least 12.
		/// </summary>
		public Thickness GroupHeaderMargin
		{
			get
			{
				return _groupHeaderMargin;
			}
			private set
			{
				_groupHeaderMargin = value;
			}
		}

		public Brush GroupsPopupBackground
		{
			get
			{
				return _groupsPopupBg;
			}
			private set
			{
				_groupsPopupBg = value;
			}
		}

		public BitmapImage HasUnreadStatusIcon
		{
			get
			{
				return _hasUnreadStatusIcon;
			}
			private set
			{
				_hasUnreadStatusIcon = value;
			}
		}

		/// <summary>
		/// Typed SolidColorBrush rather than Brush, which lets Build pass it to AdjAlpha to derive
		/// ScrollBarBrush.
		/// </summary>
		public SolidColorBrush HeaderForeground
		{
			get
			{
				return _headerFore;
			}
			private set
			{
				_headerFore = value;
			}
		}

		public Brush LockPanelBackground
		{
			get
			{
				return _lockPanelBg;
			}
			private set
			{
				_lockPanelBg = value;
			}
		}

		public Logotypes LogoSet
		{
			get
			{
				return _logos;
			}
			private set
			{
				_logos = value;
			}
		}

		public NotificationScheme Notification
		{
			get
			{
				return _nfc;
			}
			private set
			{
				_nfc = value;
			}
		}

		public Brush PageBackground
		{
			get
			{
				return _pageBg;
			}
			private set
			{
				_pageBg = value;
			}
		}

		public Brush PopupForeground
		{
			get
			{
				return _popupFore;
			}
			private set
			{
				_popupFore = value;
			}
		}

		public Brush PopupBackground
		{
			get
			{
				return _popupBg;
			}
			private set
			{
				_popupBg = value;
			}
		}

		public Brush PopupGroupBackground
		{
			get
			{
				return _popupGroupBg;
			}
			private set
			{
				_popupGroupBg = value;
			}
		}

		public Brush PopupGroupForeground
		{
			get
			{
				return _popupGroupFore;
			}
			private set
			{
				_popupGroupFore = value;
			}
		}

		/// <summary>
		/// Set to (-8,0,0,0) by the constructor; Wood overrides it to (0,0,8,0).
		/// </summary>
		public Thickness ProfilePageStatusMargin
		{
			get
			{
				return _profileStatusMargin;
			}
			private set
			{
				_profileStatusMargin = value;
			}
		}

		public Brush ScrollBarBrush
		{
			get
			{
				return _scrollBarBrush;
			}
			private set
			{
				_scrollBarBrush = value;
			}
		}

		public Brush SemiTransparentPopupBackground
		{
			get
			{
				return _semitransparentPopupBg;
			}
			private set
			{
				_semitransparentPopupBg = value;
			}
		}

		public StatusSet StatusesSet
		{
			get
			{
				return _statuses;
			}
			private set
			{
				_statuses = value;
			}
		}

		public Color SystemTrayForeground
		{
			get
			{
				return _systemtrayFore;
			}
			private set
			{
				_systemtrayFore = value;
			}
		}

		public TextBoxScheme TextBox
		{
			get
			{
				return _textBoxScheme;
			}
			private set
			{
				_textBoxScheme = value;
			}
		}

		public Brush TransparentClickable
		{
			get
			{
				return _transparentClickable;
			}
			private set
			{
				_transparentClickable = value;
			}
		}

		/// <summary>
		/// Loaded in the constructor from one fixed path, so every scheme uses the same typing
		/// image file.
		/// </summary>
		public BitmapImage TypingStatusIcon
		{
			get
			{
				return _typingIcon;
			}
			private set
			{
				_typingIcon = value;
			}
		}

		public Brush MicroblogBackground
		{
			get
			{
				return _microblogBg;
			}
			private set
			{
				_microblogBg = value;
			}
		}

		public Color MicroblogForegroundColor
		{
			get
			{
				return _microblogFgOrig;
			}
			private set
			{
				_microblogFgOrig = value;
			}
		}

		public Brush MicroblogForeground
		{
			get
			{
				return _microblogFg;
			}
			private set
			{
				_microblogFg = value;
			}
		}

		public Brush UnreadCounterForeground
		{
			get
			{
				return _unreadCounterFore;
			}
			private set
			{
				_unreadCounterFore = value;
			}
		}

		#endregion

		/// <summary>
		/// Fixed at 50 for every scheme. Being a boxed double, it is never null and always passes
		/// SelfCheck.
		/// </summary>
		public double ItemHeight
		{
			get { return 50; }
		}

		/// <summary>
		/// With [Conditional("DEBUG")], calls to this method are kept only where the DEBUG symbol
		/// is defined, so other builds skip the check entirely and cache schemes without it.
		/// </summary>
		[Conditional("DEBUG")]
		public static void SelfCheck(object target)
		{
			// The static getters always pass a freshly built scheme, so this guards only against
			// direct calls with null.
			if (target == null)
				throw new Exception("target is null");
			// Only public properties are checked. SelfCheck runs after Build, so the members that
			// Build fills (ButtonStyle, the AppBar brushes, MicroblogForeground,
			// AnketaFieldForeground) are checked too.
			foreach (var prop in target.GetType().GetProperties())
			{
				// Skips the static scheme properties, whose type is AppScheme. Reading them here
				// would re-enter a getter whose cache is still null: Agent calls SelfCheck, which
				// would call Agent again, recursing without end. It would also build every other
				// scheme as a side effect.
				if (prop.PropertyType == typeof(AppScheme))
					continue;

				// Runs each property getter, so a getter that throws aborts the check with its own
				// exception.
				var elem = prop.GetValue(target, null);
				// Stops at the first null property and names it in the message. Only null fails,
				// so a transparent brush or a zero Color passes.
				if (elem == null)
					throw new Exception("scheme is incomplete: " + prop.Name);
			}
		}

		#region Helper methods

		/// <summary>
		/// Splits a 0xAARRGGBB value into four bytes, highest first. For example, 0xB3000000 gives
		/// alpha 0xB3 (179) and red, green and blue 0: mostly opaque black.
		/// </summary>
		internal static Color FromArgb(uint a)
		{
			return Color.FromArgb(
				(byte)((a >> 24) & 0xff),
				(byte)((a >> 16) & 0xff),
				(byte)((a >> 8) & 0xff),
				(byte)((a) & 0xff));
		}

		/// <summary>
		/// Each call returns a new brush, so two scheme values built from the same literal are
		/// separate instances.
		/// </summary>
		internal static SolidColorBrush FromHex(uint a)
		{
			return new SolidColorBrush(FromArgb(a));
		}

		/// <summary>
		/// Keeps red, green and blue and replaces only the alpha byte.
		/// </summary>
		internal static Color ChangeAlpha(Color a, byte alpha)
		{
			return Color.FromArgb(alpha, a.R, a.G, a.B);
		}

		/// <summary>
		/// Reads only the brush's Color, so any Opacity set on the brush itself is not carried
		/// over, and a null brush throws.
		/// </summary>
		internal static SolidColorBrush AdjAlpha(SolidColorBrush a, byte alpha)
		{
			return new SolidColorBrush(ChangeAlpha(a.Color, alpha));
		}
		#endregion
	}
}
