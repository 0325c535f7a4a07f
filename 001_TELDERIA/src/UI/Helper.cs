/*
 * Provides the app's shared UI helpers: visual-tree searches, two shared tile press and release
 * storyboards, restyling of inputs and scroll bars, page navigation, in-app notifications and
 * popups. Navigation hands data to the target page through static fields on that page class or
 * through query-string parameters, then queues the navigation on the dispatcher, so callers return
 * before the page changes. NotificationManager and PopupManager also queue their showing work on
 * the UI thread through Deployment.Current.Dispatcher. PopupManager keeps one list of open popups,
 * used as a stack, and hooks the page's back key only while that list is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TELDERIA.Localization;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using TELDERIA.Server.Wim;
using TELDERIA.Server.FilesTeldeRia;
using Microsoft.Phone.Shell;
using static TELDERIA.Data.AppResources;

namespace TELDERIA.UI
{
    /// <summary>
    /// Holds no state of its own apart from the two shared storyboards below; PopupManager keeps
    /// the only other shared state, its list of open popups.
    /// </summary>
    public static class Helper
    {
        public static void InitStatic()
        {
        }
        
		/// <summary>
		/// Static field initializers run in textual order, so both key times must stay above
		/// TilePressStoryboard; if they were moved below it, CreateTileAnimation would receive
		/// default KeyTime values.
		/// </summary>
		static readonly KeyTime TimelineKeyTime1 = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
		static readonly KeyTime TimelineKeyTime2 = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(100));
		/// <summary>
		/// Press: ScaleX and ScaleY go from 1.00 to 0.985 and TranslateX and TranslateY go from 0
		/// to 5 over 100 ms, so a tile 200 pixels wide ends 197 pixels wide and offset 5 pixels on
		/// each axis.
		/// </summary>
		static readonly Storyboard TilePressStoryboard = CreateTileAnimation(TimelineKeyTime1, TimelineKeyTime2,
			1.00, 0.985, 1.00, 0.985, 0, 5, 0, 5);

		/// <summary>
		/// Release mirrors the press values (0.985 to 1.00, 5 to 0), so playing it after the press
		/// brings the element back to its resting transform. The same textual-order rule applies to
		/// these two key times.
		/// </summary>
		static readonly KeyTime TimelineKeyTime3 = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
		static readonly KeyTime TimelineKeyTime4 = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(100));
		static readonly Storyboard TileReleaseStoryboard = CreateTileAnimation(TimelineKeyTime3, TimelineKeyTime4,
			0.985, 1.00, 0.985, 1.00, 5, 0, 5, 0);

        /// <summary>
        /// Walks the tree depth-first in pre-order: each child is yielded before its own subtree,
        /// so for a root with children A (holding A1) and B the order is A, A1, B. The root itself
        /// is never yielded, and the walk is lazy, so it reads the tree only as the caller
        /// enumerates.
        /// </summary>
        internal static IEnumerable<DependencyObject> AllDescendants(DependencyObject root)
        {
            // A null root gives an empty sequence instead of throwing.
            if (root == null)
                yield break;

            int count = VisualTreeHelper.GetChildrenCount(root);

            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);

                yield return child;

                // Items from deep levels pass up through one nested iterator per ancestor, so the
                // cost grows with the depth of the tree.
                foreach (var descendant in AllDescendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Works like AllDescendants but prunes the walk: a matching child is yielded and its
        /// subtree is skipped, so a Border inside a matching Border is never returned. Non-matching
        /// children are searched recursively. Callers here take FirstOrDefault, which ends the walk
        /// at the first hit.
        /// </summary>
        internal static IEnumerable<DependencyObject> Descendants(DependencyObject root, Func<DependencyObject, bool> predicate)
        {
            if (root == null)
                yield break;

            int count = VisualTreeHelper.GetChildrenCount(root);

            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);

                if (predicate(child))
                {
                    yield return child;
                    // This continue does the pruning; without it, matches nested inside a match
                    // would also be returned.
                    continue;
                }

                foreach (var descendant in Descendants(child, predicate))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Returns the first T in the same depth-first pre-order, or null when parent is null or
        /// nothing matches. An earlier sibling's whole subtree is searched before later siblings,
        /// so a T deep under the first child wins over a T that is the second child.
        /// </summary>
        internal static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return default(T);

            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T)
                    return (T)child;

                var result = FindChild<T>(child);

                if (result != null)
                    return result;
            }

            return default(T);
        }

        /// <summary>
        /// Builds four two-key-frame DoubleAnimations and adds them in order. PlayStoryboard binds
        /// children 0 to 3 to ScaleX, ScaleY, TranslateX and TranslateY, so the from1/to1 through
        /// from4/to4 pairs must follow that order. The key frames have no EasingFunction, so values
        /// change linearly between startkey and endkey.
        /// </summary>
        private static Storyboard CreateTileAnimation(KeyTime startkey, KeyTime endkey, double from1, double to1,
            double from2, double to2, double from3, double to3, double from4, double to4, bool autoreverse = false)
        {
            Storyboard storyboard = new Storyboard();
            storyboard.AutoReverse = autoreverse;

            var animation1 = new DoubleAnimationUsingKeyFrames
                                 {
                                     KeyFrames =
                                         {
                                             new EasingDoubleKeyFrame
                                                 {
                                                     KeyTime = startkey,
                                                     Value = from1,
                                                 },
                                             new EasingDoubleKeyFrame
                                                 {
                                                     KeyTime = endkey,
                                                     Value = to1,
                                                 },
                                         }
                                 };

            var animation2 = new DoubleAnimationUsingKeyFrames
                                 {
                                     KeyFrames =
                                         {
                                             new EasingDoubleKeyFrame
                                                 {
                                                     KeyTime = startkey,
                                                     Value = from2,
                                                 },
                                             new EasingDoubleKeyFrame
                                                 {
                                                     KeyTime = endkey,
                                                     Value = to2,
                                                 },
                                         }
                                 };

            var animation3 = new DoubleAnimationUsingKeyFrames
                                 {
                                     KeyFrames =
                                         {
                                             new EasingDoubleKeyFrame
                                                 {
                                                     KeyTime = startkey,
                                                     Value = from3,
                                                 },
                                             new EasingDoubleKeyFrame
                                                 {
                                                     KeyTime = endkey,
                                                     Value = to3,
                                                 },
                                         }
                                 };
            var animation4 = new DoubleAnimationUsingKeyFrames
                                 {
                                     KeyFrames =
                                         {
                                             new EasingDoubleKeyFrame
                                                 {
                                                     KeyTime = startkey,
                                                     Value = from4,
                                                 },
                                             new EasingDoubleKeyFrame
                                                 {
                                                     KeyTime = endkey,
                                                     Value = to4,
                                                 },
                                         }
                                 };

            // The Add order fixes the Children indices that PlayStoryboard targets by position.
            storyboard.Children.Add(animation1);
            storyboard.Children.Add(animation2);
            storyboard.Children.Add(animation3);
            storyboard.Children.Add(animation4);

            return storyboard;
        }

        /// <summary>
        /// Each storyboard is a single shared instance, so every call re-targets it. Stop first
        /// ends any run on the previously targeted element, then the four children are pointed at
        /// uielement and Begin restarts from the first key frame. Pressing a second tile while the
        /// first is still animating therefore moves the animation to the second tile.
        /// </summary>
        static void PlayStoryboard(Storyboard storyboard, FrameworkElement uielement)
        {
            if (storyboard == null)
                return;

            if (uielement == null)
                return;

            storyboard.Stop();

            // The property paths below go through CompositeTransform, so any other kind of
            // RenderTransform, a TransformGroup for example, is replaced by a new
            // CompositeTransform and its earlier values are lost.
            if (uielement.RenderTransform == null || (uielement.RenderTransform as CompositeTransform) == null)
            {
                uielement.RenderTransform = new CompositeTransform();
            }

            Storyboard.SetTarget(storyboard.Children[0], uielement);
            Storyboard.SetTargetProperty(storyboard.Children[0],
                                          new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.ScaleX)"));

            Storyboard.SetTarget(storyboard.Children[1], uielement);
            Storyboard.SetTargetProperty(storyboard.Children[1],
                                          new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.ScaleY)"));

            Storyboard.SetTarget(storyboard.Children[2], uielement);
            Storyboard.SetTargetProperty(storyboard.Children[2],
                                          new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.TranslateX)"));
            
            Storyboard.SetTarget(storyboard.Children[3], uielement);
            Storyboard.SetTargetProperty(storyboard.Children[3],
                                          new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.TranslateY)"));

            storyboard.Begin();
        }

		/// <summary>
		/// Plays the shared press storyboard on the element; the storyboard holds its end values
		/// (0.985 scale, 5 offset) until it is stopped or the release storyboard plays.
		/// </summary>
		internal static void PlayTilePressStoryboard(FrameworkElement uielement)
        {
			PlayStoryboard(TilePressStoryboard, uielement);
        }

        internal static void PlayTileReleaseStoryboard(FrameworkElement uielement)
        {
			PlayStoryboard(TileReleaseStoryboard, uielement);
        }

        /// <summary>
        /// Uses Tag as a one-shot marker. The first call sets it to true and opens the picker; the
        /// next call only clears it, so calls alternate between opening and skipping. Any non-null
        /// Tag set elsewhere counts as the marker and suppresses the next open.
        /// </summary>
        internal static void OpenListPickerIfMarkerNotSet(ListPicker listpicker)
        {
            if (listpicker == null)
                return;

            if (listpicker.Tag != null)
            {
                listpicker.Tag = null;
            }
            else
            {
                listpicker.Tag = true;

                listpicker.Open();
            }
        }

        /// <summary>
        /// Applies the active TextBox brushes from UiScheme. The caret brush is built from a color
        /// and set only on TextBox and PasswordBox, because Control has no CaretBrush.
        /// RefreshControlToOldTheme restores the three other brushes but leaves the caret brush as
        /// set here.
        /// </summary>
        internal static void RefreshControlToNewTheme(Control control)
        {
            if (control == null)
                return;

            control.Background = UiScheme.TextBox.BackgroundActive;
            control.BorderBrush = UiScheme.TextBox.BorderActive;
            control.Foreground = UiScheme.TextBox.ForegroundActive;

            var solidColorBrush = new System.Windows.Media.SolidColorBrush(UiScheme.TextBox.ForegroundCaretActiveColor);

            if (control is TextBox)
                (control as TextBox).CaretBrush = solidColorBrush;

            if (control is PasswordBox)
                (control as PasswordBox).CaretBrush = solidColorBrush;
        }

        /// <summary>
        /// Reverses RefreshControlToNewTheme for Background, BorderBrush and Foreground only; the
        /// caret keeps the active color.
        /// </summary>
        internal static void RefreshControlToOldTheme(Control control)
        {
            if (control == null)
                return;

            control.Background = UiScheme.TextBox.Background;
            control.BorderBrush = UiScheme.TextBox.Border;
            control.Foreground = UiScheme.TextBox.Foreground;
        }

        /// <summary>
        /// Acts only when sender is a CheckBox; any other sender is ignored. It recolours the first
        /// Border and the first Path found in the check box's visual tree. Before the template is
        /// applied the tree has no children, so both lookups return null and nothing changes.
        /// </summary>
        internal static void RefreshUIComponentsStyle(object sender, RoutedEventArgs args)
        {
            var checkBox = sender as CheckBox;

			if (checkBox != null)
            {
                // Descendants stops descending at the first Border, so a Border nested inside it
                // is never the one chosen.
                var border = (Border)Descendants(checkBox, (item) => item is Border).FirstOrDefault();

                if (border != null)
                    border.BorderBrush = UiScheme.TextBox.Border;

                var path = (Path)Descendants(checkBox, (item) => item is Path).FirstOrDefault();

                if (path != null)
                    path.Fill = UiScheme.TextBox.Foreground;
            }
        }

        // The search page wires its focus, check-box and scroll-viewer handlers under these names.
        internal static void day(Control control) { RefreshControlToNewTheme(control); }
        internal static void daz(Control control) { RefreshControlToOldTheme(control); }
        internal static void dba(object sender, RoutedEventArgs args) { RefreshUIComponentsStyle(sender, args); }
        internal static void dbd(ScrollViewer sender) { AutoStyleApplicationBarForScrollviewer(sender); }
        // The contact list control walks its tree, presses its group headers and restyles its scroll bar under these names.
        internal static IEnumerable<DependencyObject> dau(DependencyObject root) { return AllDescendants(root); }
        internal static IEnumerable<DependencyObject> dav(DependencyObject root, Func<DependencyObject, bool> predicate) { return Descendants(root, predicate); }
        internal static void dbh(FrameworkElement element) { PlayTilePressStoryboard(element); }
        internal static string cgt(string phone) { return NormalizePhoneNumber(phone); }
        internal static void dbi(FrameworkElement element) { PlayTileReleaseStoryboard(element); }
        internal static void dbb(FrameworkElement sender) { AutoStyleApplicationBarForScrollviewer(sender); }

        /// <summary>
        /// Finds the first ScrollViewer below sender (sender itself is not tested) and passes it
        /// on. The local variable is typed ScrollViewer, so overload resolution calls the
        /// ScrollViewer overload rather than this method again.
        /// </summary>
        internal static void AutoStyleApplicationBarForScrollviewer(FrameworkElement sender)
        {
            var scrollviewer = (ScrollViewer)Descendants(sender, (item) => item is ScrollViewer).FirstOrDefault();

            if (scrollviewer!=null)
            	AutoStyleApplicationBarForScrollviewer(scrollviewer);
        }

        /// <summary>
        /// Serves as a one-shot Loaded handler: it unsubscribes before retrying, so each Loaded
        /// event triggers one retry. If the scroll bars are still missing, the retry subscribes
        /// again for the next Loaded.
        /// </summary>
        private static void DelayAutoStyleApplicationBarForScrollviewer(object sender, RoutedEventArgs args)
        {
            var scrollviewer = (ScrollViewer)sender;
            scrollviewer.Loaded -= DelayAutoStyleApplicationBarForScrollviewer;
                

            AutoStyleApplicationBarForScrollviewer(scrollviewer);
        }

        /// <summary>
        /// Paints every ScrollBar found under the ScrollViewer with UiScheme.ScrollBarBrush.
        /// ScrollBars come from the viewer's template, so when none exist yet the method defers
        /// itself to the viewer's Loaded event through DelayAutoStyleApplicationBarForScrollviewer.
        /// </summary>
        internal static void AutoStyleApplicationBarForScrollviewer(ScrollViewer sender)
        {
            var toModify = Descendants(sender, (item) => item is ScrollBar).OfType<ScrollBar>().ToArray<ScrollBar>();
            if (toModify != null && toModify.Length > 0)
            {
                foreach (var item in toModify)
                {
                    item.Background = UiScheme.ScrollBarBrush;
                }
            }
            else
            {
                sender.Loaded += DelayAutoStyleApplicationBarForScrollviewer;
            }
        }

        /// <summary>
        /// Creates the system tray's ProgressIndicator on first use. True both shows it and sets it
        /// to indeterminate, and false hides it, so IsVisible and IsIndeterminate always carry the
        /// same value.
        /// </summary>
        internal static void IndeterminateProgressIndicator(bool isactive)
        {
            if (SystemTray.ProgressIndicator == null)
            {
                SystemTray.ProgressIndicator = new ProgressIndicator();
            }

            SystemTray.ProgressIndicator.IsVisible = isactive;
            SystemTray.ProgressIndicator.IsIndeterminate = isactive;

        }

        /// <summary>
        /// Only a WimProfile is acted on; other profiles return untouched. The allowed flag is set
        /// before the phone check, so it stays true even when the user is sent to attach a phone
        /// number first. Synchronization starts here only when a number is already attached.
        /// </summary>
        internal static void AllowAddressBookSynchronization(PhoneApplicationPage sending, ProfileBase profile)
        {
            var wimprofile = profile as WimProfile;

            if (wimprofile == null)
                return;

            wimprofile.AddressBookSynchronizationAllowed = true;

            if (!wimprofile.IsPhoneNumberAttached)
            {
                Helper.Navigate.AttachPhoneNumber(sending, profile);
                return;
            }

            wimprofile.StartAddressBookSynchronization();
        }

        /// <summary>
        /// Trims the number, then adds a '+' prefix when it has more than 9 digits and no leading
        /// '+'. For " 12345678901 " the 11 digits give "+12345678901"; "1234567" (7 digits) and
        /// "+1234567890" come back only trimmed. Digits are counted anywhere in the string, so "1
        /// (234) 567-89-01" (11 digits) becomes "+1 (234) 567-89-01".
        /// </summary>
        internal static string NormalizePhoneNumber(string phone)
        {
            // A null phone throws here. An empty or all-space string ends as "", and its digit
            // count of 0 short-circuits the && before phone[0] could index past the end.
            phone = phone.Trim();

            if (phone.Count(char.IsDigit) > 9 && phone[0] != '+')
                phone = "+" + phone;

            return phone;
        }
     
        /// <summary>
        /// Each method hands its arguments to the target page either through static fields on that
        /// page class or through query-string parameters, then calls NavigateTo. The static fields
        /// are written at once, before the dispatcher runs the queued navigation, so a second call
        /// in the meantime overwrites the first call's values; Auth's Torvono queue is the
        /// exception.
        /// </summary>
        internal static class Navigate
        {
			#region Pages uri list

			static readonly Uri PAGE_ADDCONTACT = new Uri("/Core;component/UI/AddContactPage.xaml", UriKind.Relative);
			static readonly Uri PAGE_AUTH = new Uri("/Core;component/UI/AuthPage.xaml", UriKind.Relative);
            static readonly Uri PAGE_ICQ_AUTH = new Uri("/Core;component/UI/ICQUI/WimPhoneAuthStep1Page.xaml", UriKind.Relative);
			static readonly Uri PAGE_CHAT = new Uri("/Core;component/UI/ChatPage.xaml", UriKind.Relative);
            static readonly Uri PAGE_INCOMINGAUTHORIZATIONREQUEST = new Uri("/Core;component/UI/IncomingAuthRequestPage.xaml", UriKind.Relative);
			static readonly Uri PAGE_MAIN = new Uri("/Core;component/UI/MainPage.xaml", UriKind.Relative);
			static readonly Uri PAGE_ADDPROFILE = new Uri("/Core;component/UI/SelectProfileTypePage.xaml", UriKind.Relative);
            static readonly Uri PAGE_SELECTSTATUS = new Uri("/Core;component/UI/SelectStatusPage.xaml", UriKind.Relative);
            static readonly Uri PAGE_COLLECTTRANSFERFILES = new Uri("/Core;component/UI/CollectTransferFiles.xaml", UriKind.Relative);
            static readonly Uri PAGE_NOTIFICATIONS = new Uri("/Core;component/UI/NotificationsPage.xaml", UriKind.Relative);
            static readonly Uri PAGE_ABOUT = new Uri("/Core;component/UI/AboutPage.xaml", UriKind.Relative);
			/// <summary>
			/// Indexed by (int)SettingsGroup in Settings, so the entries must follow the enum
			/// order: List opens SettingsPage, About opens AboutPage and Theme opens
			/// SettingsThemesPage. A new settings page needs an enum value at the same position as
			/// its entry here.
			/// </summary>
			static readonly Uri[] PAGE_SETTINGS = new Uri[] { 
				new Uri("/Core;component/UI/Settings/SettingsPage.xaml", UriKind.Relative),
				new Uri("/Core;component/UI/Settings/SettingsGeneralPage.xaml", UriKind.Relative),
                new Uri("/Core;component/UI/Settings/SettingsProfilesPage.xaml", UriKind.Relative),
				new Uri("/Core;component/UI/Settings/SettingsAppearancePage.xaml", UriKind.Relative),
                new Uri("/Core;component/UI/Settings/SettingsContactListPage.xaml", UriKind.Relative),
				new Uri("/Core;component/UI/Settings/SettingsNotificationsPage.xaml", UriKind.Relative),
                new Uri("/Core;component/UI/Settings/SettingsMailPage.xaml", UriKind.Relative),
                new Uri("/Core;component/UI/Settings/SettingsMapsPage.xaml", UriKind.Relative),
                new Uri("/Core;component/UI/Settings/SettingsAntispamPage.xaml", UriKind.Relative),
                new Uri("/Core;component/UI/AboutPage.xaml", UriKind.Relative),
                new Uri("/Core;component/UI/Settings/SettingsThemesPage.xaml", UriKind.Relative),

			};
            static readonly Uri PAGE_ICQ_ASKNAME = new Uri("/Core;component/UI/IcqUI/AskNamePage.xaml", UriKind.Relative);
			static readonly Uri PAGE_REVIEWPROFILE = new Uri("/Core;component/UI/AgentUI/AgentContactProfilePage.xaml", UriKind.Relative);
			static readonly Uri PAGE_SEARCH = new Uri("/Core;component/UI/AgentUI/AgentSearchContactsPage.xaml", UriKind.Relative);
			static readonly Uri PAGE_SEARCHRESULT = new Uri("/Core;component/UI/AgentUI/AgentSearchResultsPage.xaml", UriKind.Relative);
			static readonly Uri PAGE_POSTMICROBLOG = new Uri("/Core;component/UI/AgentUI/PostMicroblogPage.xaml", UriKind.Relative);

            #endregion

			/// <summary>
			/// _count equals the number of real groups (11) but has no entry in PAGE_SETTINGS, so
			/// passing it to Settings throws IndexOutOfRangeException.
			/// </summary>
			public enum SettingsGroup
			{
				List,
				General,
                Profiles,
                Appearance,
                ContactList,
				Notifications,
                Mail,
                Maps,
                Antispam,
                About,
                Theme,

				_count,
			}

            #region Pages navigation

            /// <summary>
            /// Handles adding by id: Contact is cleared, so the page starts from the given uin and
            /// friendly name rather than from a contact left by an earlier call.
            /// </summary>
            public static void AddContact(PhoneApplicationPage sending, ProfileBase profile, string uin, string friendly)
            {
                AddContactPage.Profile = profile;
                AddContactPage.Uin = uin;
                AddContactPage.Friendly = friendly;
                AddContactPage.Contact = null;
				NavigateTo(sending, PAGE_ADDCONTACT);
            }

            /// <summary>
            /// The contact is first added to OpenChats if it is not already there. Three outcomes
            /// follow, tested in order: a pending AuthRequest opens the incoming request page; a
            /// contact whose group is editable or unauthorized gets the request-authorization popup
            /// instead of a navigation; otherwise the add page opens for this contact with empty
            /// Uin and Friendly.
            /// </summary>
            public static void AddContact(PhoneApplicationPage sending, ProfileBase profile, ContactBase contact)
			{
				if (!AppData.Instance.OpenChats.Contains(contact))
                    AppData.Instance.OpenChats.Add(contact);

				if (contact.AuthRequest != null)
				{
					// The request's respond value is passed as the isspam argument and ends up in
					// the page's OpenChatOnCreated.
					Helper.Navigate.IncomingAuthRequest(sending, contact, contact.AuthRequest.Message, contact.AuthRequest.respond);
					return;
				}
				
				GroupBase group;

				// When GetGroup(false) returns null, the popup check is skipped and the code falls
				// through to the add page.
				if ((group = contact.GetGroup(false)) != null)
                    if (group.IsEditable || group.IsUnauthorized)
                    {
                        PopupManager.RequestAuth(contact);
                        return;
                    }

                AddContactPage.Profile = profile;
                AddContactPage.Uin = "";
                AddContactPage.Friendly = "";
                AddContactPage.Contact = contact;
                NavigateTo(sending, PAGE_ADDCONTACT);
            }

            /// <summary>
            /// Stores the first-run flag in SelectProfileTypePage.isDebugModeEnabled before
            /// navigating.
            /// </summary>
            public static void AddProfile(PhoneApplicationPage sending, bool IsFirstRun = false)
            {
                SelectProfileTypePage.isDebugModeEnabled = IsFirstRun;
				NavigateTo(sending, PAGE_ADDPROFILE);
            }

            /// <summary>
            /// Torvono requests are queued on AuthPage.PageParams, so several can be pending; Wim
            /// passes the profile through a static field, one at a time. Other profile types
            /// navigate nowhere.
            /// </summary>
            public static void Auth(PhoneApplicationPage sending, ProfileBase profile, bool skipifok, bool skipifcancel,
                bool showerror = false, bool forcebyid = false)
            {
                if (profile is TorvonoProfile)
                {
                    AuthPage.PageParams.AddLast(new AuthPage.Params
                                                    {
                                                        Profile = profile,
                                                        SkipIfOk = skipifok,
                                                        SkipIfCancel = skipifcancel,
                                                        ShowErrorMsg = showerror
                                                    });
					NavigateTo(sending, PAGE_AUTH);
                }
				
				if (profile is WimProfile)
				{
					WimPhoneAuthStep1Page.wimProfile = (WimProfile)profile;
					NavigateTo(sending, PAGE_ICQ_AUTH);
				}
            }

            /// <summary>
            /// Phone-only WIM contacts open their profile page instead of a chat. Otherwise, if
            /// ChatPage is already the frame's content, the chat is switched in place with no
            /// navigation. If not, ChatPage is opened with the query parameters type (icq, torvono
            /// or empty), src (the contact id) and dst (the profile's own login).
            /// </summary>
            public static void Chat(PhoneApplicationPage sending, ContactBase contact)
            {
                if (contact is WimContact)
                {
                    if (contact.IsPhone)
                    {
                        Helper.Navigate.Profile(sending, contact);
                        return;
                    }
                }

                // Unlike NavigateTo, this reads the frame's current content directly instead of
                // through the dispatcher.
                ChatPage chatpage =  ((PhoneApplicationFrame)Application.Current.RootVisual).Content as ChatPage;

				if (chatpage == null)
				{
                    ProfileBase profile = contact.Profile;

                    string type;

					if (profile is WimProfile)
					{
						type = "icq";
					}
                    else if (profile is TorvonoProfile)
					{
						type = "torvono";
					}
					else
                        type = null;

                    
                    // Concatenating a Uri with a string uses the Uri's text. Contact id a@b and
                    // login me give /Core;component/UI/ChatPage.xaml?type=icq&src=a%40b&dst=me,
                    // and an unknown profile type leaves type= empty.
                    string uri = PAGE_CHAT + "?type=" + type + "&src=" + Uri.EscapeDataString(contact.Id) + "&dst=" + Uri.EscapeDataString(profile.Login);
					NavigateTo(sending, new Uri(uri, UriKind.Relative));
				}
				else
				{
					// The chat is switched only when no pivot page is current or the current one
					// shows another contact. The pivot index is taken to be the contact's position
					// in OpenChats, so the pivot's items must follow the order of OpenChats.
					if (chatpage.CurrentPage ==null || chatpage.CurrentPage.DataContext != contact)
					{
						int cidx = AppData.Instance.OpenChats.IndexOf(contact);
						if (cidx < 0)
						{
							AppData.Instance.OpenChats.Add(contact);
						}
						// Looked up again because the contact may have just been appended, which
						// puts it at the last index.
						cidx = AppData.Instance.OpenChats.IndexOf(contact);
						chatpage.PivotContainer.SelectedIndex = cidx;
					}	
				}
            }

            public static void MainPage(PhoneApplicationPage sending)
            {
				NavigateTo(sending, PAGE_MAIN);
            }

            /// <summary>
            /// For Torvono, opens the agent profile page: the profile's own login clears Contact
            /// and passes uin as Wim_Id, while any other uin is looked up across all groups and, if
            /// no contact has that Id, is also passed as Wim_Id; selfprofile becomes isChat. For
            /// WIM, selfprofile opens MyProfilePage with the page number, otherwise ProfilePage
            /// opens through ProfileUri with no group. Other profile types do nothing.
            /// </summary>
            public static void Profile(PhoneApplicationPage sending, ProfileBase profile, string uin, bool selfprofile, int page = 0)
            {
                if (profile is TorvonoProfile)
                {
                    if (profile.Login == uin)
                    {
                        AgentContactProfilePage.Contact = null;
                        AgentContactProfilePage.Wim_Id = uin;
                    }
                    else
                    {
                        // The cast applies to FirstOrDefault's result, so a miss gives null rather
                        // than throwing; a match that is not a torvonoContact would throw
                        // InvalidCastException.
                        AgentContactProfilePage.Contact = (torvonoContact)profile.Groups.SelectMany((group) => group.Contacts)
                                                              .FirstOrDefault((contact) => contact.Id == uin);

                        if (AgentContactProfilePage.Contact == null)
                            AgentContactProfilePage.Wim_Id = uin;
                    }

                    AgentContactProfilePage.isChat = selfprofile;
                    AgentContactProfilePage.Profile = (TorvonoProfile)profile;
                    NavigateTo(sending, PAGE_REVIEWPROFILE);
                }
                else if (profile is WimProfile)
                {
                    if (selfprofile)
                    {
                        Helper.Navigate.NavigateTo(sending, new Uri("/Core;component/UI/ICQUI/MyProfilePage.xaml?profile=" + Uri.EscapeDataString(uin) + "&page=" + page, UriKind.Relative));
                        return;
                    }
                    Helper.Navigate.NavigateTo(sending, ProfileUri((WimProfile)profile, uin, "", selfprofile));
                }
            }

            /// <summary>
            /// Every value is escaped. A null or empty group gives group= with nothing after it,
            /// and the bool is written as True or False. Login me, uin 123, group Friends and false
            /// give
            /// ...ProfilePage.xaml?profile=me&amp;id=123&amp;group=Friends&amp;selfprofile=False.
            /// </summary>
            static Uri ProfileUri(WimProfile profile, string uin, string group, bool selfprofile)
            {
				return new Uri(
                    string.Format("/Core;component/UI/IcqUI/ProfilePage.xaml?profile={0}&id={1}&group={2}&selfprofile={3}",
                                  Uri.EscapeDataString(profile.Login), 
                                  Uri.EscapeDataString(uin), 
                                  string.IsNullOrEmpty(group)?"":Uri.EscapeDataString(group),
                                  selfprofile),
                    UriKind.Relative);
            }

            /// <summary>
            /// Puts the escaped login into the query as the profile parameter of the WIM search
            /// page.
            /// </summary>
            static Uri SearchICQUri(WimProfile profile)
            {
                return new Uri(
                    string.Format("/Core;component/UI/IcqUI/IcqSearchContactsPage.xaml?profile={0}",
                                    Uri.EscapeDataString(profile.Login)),
                    UriKind.Relative);
            }

            static Uri AttachPhoneNumberSTep1Uri(WimProfile profile)
            {
                return new Uri(
                    string.Format("/Core;component/UI/IcqUI/AttachPhoneNumberStep1Page.xaml?profile={0}",
                                    Uri.EscapeDataString(profile.Login)),
                    UriKind.Relative);
            }

            /// <summary>
            /// A torvonoContact opens the agent profile page with Wim_Id cleared and isChat false.
            /// A WimContact opens ProfilePage with its group's name taken from GetGroup(true).
            /// Other contact types do nothing.
            /// </summary>
            public static void Profile(PhoneApplicationPage sending, ContactBase contact)
            {
                torvonoContact mrcontact = contact as torvonoContact;

                if (mrcontact != null)
                {
                    AgentContactProfilePage.Contact = (torvonoContact)contact;
                    AgentContactProfilePage.Wim_Id = null;
                    AgentContactProfilePage.Profile = (TorvonoProfile)contact.Profile;
                    AgentContactProfilePage.isChat = false;
                    NavigateTo(sending, PAGE_REVIEWPROFILE);
                    return;
                }

                if (contact is WimContact)
                {
                    Helper.Navigate.NavigateTo(sending, ProfileUri((WimProfile)contact.Profile, contact.Id, contact.GetGroup(true).Name, false));
                }
            }

            /// <summary>
            /// Only Torvono profiles have a microblog page; other profiles are ignored.
            /// </summary>
            public static void PostMicroblog(PhoneApplicationPage sending, ProfileBase profile)
            {
                if (profile is TorvonoProfile)
                {
                    PostMicroblogPage.Profile = (TorvonoProfile)profile; 
                    NavigateTo(sending, PAGE_POSTMICROBLOG);
                }
            }

            public static void SelectStatus(PhoneApplicationPage sending, ProfileBase profile)
            {
                SelectStatusPage.Profile = profile;
                NavigateTo(sending, PAGE_SELECTSTATUS);
            }

            /// <summary>
            /// Torvono passes the profile through a static field to a fixed page; WIM puts the
            /// login into the query of IcqSearchContactsPage.
            /// </summary>
            public static void Search(PhoneApplicationPage sending, ProfileBase profile)
            {
                if (profile is TorvonoProfile)
                {
                    AgentSearchContactsPage.Profile = profile; 
                    NavigateTo(sending, PAGE_SEARCH);
                    return;
                }

                if (profile is WimProfile)
                {
                    Helper.Navigate.NavigateTo(sending, SearchICQUri((WimProfile)profile));
                }

            }

            /// <summary>
            /// criteria is split by type: a string becomes Id and leaves Details null, a
            /// DetailedSearch becomes Details and leaves Id null, and anything else clears both.
            /// Only Torvono profiles navigate.
            /// </summary>
            public static void SearchResults(PhoneApplicationPage sending, ProfileBase profile, object criteria)
            {
                if (profile is TorvonoProfile)
                {
                    AgentSearchResultsPage.Profile = (TorvonoProfile)profile;
                    AgentSearchResultsPage.Id = criteria as string;
                    AgentSearchResultsPage.Details = criteria is AgentSearchResultsPage.DetailedSearch ? (criteria as AgentSearchResultsPage.DetailedSearch) : null;
					NavigateTo(sending, PAGE_SEARCHRESULT);
                }
            }

            // The registration steps by page: 0 the mailbox and the names, 1 the password and the phone, 2 the code
            // texted to it, 3 a secret question instead. The form goes to the portal's signup service
            // (TorvonoProfile.SendRegistration).
            static readonly Uri[] PAGE_REGISTRATION = {
                new Uri("/Core;component/UI/AgentRegStep1Page.xaml", UriKind.Relative),
                new Uri("/Core;component/UI/AgentUI/AgentRegStep2Page.xaml", UriKind.Relative),
                new Uri("/Core;component/UI/AgentUI/AgentRegStep3aPage.xaml", UriKind.Relative),
                new Uri("/Core;component/UI/AgentUI/AgentRegStep3bPage.xaml", UriKind.Relative) };

            /// <summary>
            /// All four step pages get the profile at once, so whichever step opens, the others
            /// already hold it. page selects the step from PAGE_REGISTRATION (0 to 3); a value of 4
            /// or more throws IndexOutOfRangeException. Non-Torvono profiles are ignored.
            /// </summary>
            public static void RegisterNewAccount(PhoneApplicationPage sending, ProfileBase protocol, uint page = 0)
            {
                if (protocol is TorvonoProfile)
                {
                    AgentRegStep1Page.Profile = AgentRegStep2Page.Profile = MobileAgent.UI.AgentRegStep3aPage.Profile = AgentRegStep3bPage.Profile = protocol;
                    NavigateTo(sending, PAGE_REGISTRATION[page]);
                }
                else return;
            }

            /// <summary>
            /// (int)group is the array index; Mail is 6, for example, and opens SettingsMailPage.
            /// </summary>
            public static void Settings(PhoneApplicationPage sending, SettingsGroup group)
            {
                NavigateTo(sending, PAGE_SETTINGS[(int)group]);
            }

			/// <summary>
			/// Every navigation in this class goes through here. The work is queued with
			/// BeginInvoke, so the call returns before the page changes and can be made from a
			/// background thread. With a sending page, its NavigationService navigates; with null,
			/// the root PhoneApplicationFrame does. If the root visual is not a frame, the request
			/// is dropped without notice.
			/// </summary>
			static void NavigateTo(PhoneApplicationPage sending, Uri uri)
			{
				Deployment.Current.Dispatcher.BeginInvoke(new Action(delegate
				{
					if (sending != null)
					{
						sending.NavigationService.Navigate(uri);
					}
					else
					{
                        PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;

                        if (frame == null)
							return;
						
						frame.Navigate(uri);
					}
				}));
			}

            public static void Notifications(PhoneApplicationPage sending)
            {
                NavigateTo(sending, PAGE_NOTIFICATIONS);
            }

            /// <summary>
            /// target must be an absolute URI string; see OpenBrowser(string).
            /// </summary>
            internal static void ShowForbidden(PhoneApplicationPage sending, string target)
            {
                OpenBrowser(sending, target);
            }

            // The contact profile page's show-my-info link: the web page without, or with, the signed-in session.
            internal static void SelectUserInfo(PhoneApplicationPage sending, Uri target)
            {
                OpenBrowser(sending, target);
            }

            /// <summary>
            /// Unlike OpenBrowser, stays inside the app: the target is URL-encoded into
            /// BrowserPage's src parameter.
            /// </summary>
            internal static void ShowMyInfo(PhoneApplicationPage sending, string target)
            {
                NavigateTo(sending, new Uri("/Core;component/UI/BrowserPage.xaml?src=" + System.Net.HttpUtility.UrlEncode(target), UriKind.Relative));
            }

            // The browser page's own button: its page in the phone's browser.
            internal static void dco(PhoneApplicationPage sending, Uri target) { OpenBrowser(sending, target); }

            /// <summary>
            /// new Uri(string) runs outside the try of the Uri overload, so a null target throws
            /// ArgumentNullException and a relative or malformed one throws UriFormatException to
            /// the caller.
            /// </summary>
            internal static void OpenBrowser(PhoneApplicationPage sending, string target)
            {
                OpenBrowser(sending, new Uri(target));
            }

            /// <summary>
            /// WebBrowserTask opens the phone's browser outside the app. Any exception from setting
            /// the Uri or from Show is caught and dropped, so a failed launch gives no sign.
            /// </summary>
            internal static void OpenBrowser(PhoneApplicationPage sending, Uri target)
            {
                try
                {
                    Microsoft.Phone.Tasks.WebBrowserTask webBrowserTask = new Microsoft.Phone.Tasks.WebBrowserTask();
                    webBrowserTask.Uri = target;
                    webBrowserTask.Show();
                }
                catch (Exception)
                {
                    // ignoring exception
                }
            }

            /// <summary>
            /// A picture of the chat: a sent one opens in the image viewer, one on the web in the browser.
            /// </summary>
            internal static void ToImageViewer(Uri preview, Uri image)
            {
                // The image URI's original text is the lookup key. A matching upload opens
                // ImageViewerPage by its ID through the root frame; an absolute URI with no upload
                // opens the browser; a relative URI with no upload does nothing.
                FileUpload upload = FileUploader.Find(image.OriginalString);
                if (upload != null)
                    NavigateTo(null, new Uri("/Core;component/UI/ImageViewerPage.xaml?UploadID=" + upload.ID, UriKind.Relative));
                else if (image.IsAbsoluteUri)
                    OpenBrowser(null, image);
            }

            /// <summary>
            /// All three values reach the page through static fields before the navigation is
            /// queued.
            /// </summary>
            internal static void IncomingAuthRequest(PhoneApplicationPage sending, ContactBase contact, string message, bool isspam)
            {
                IncomingAuthRequestPage.Contact = contact;
                IncomingAuthRequestPage.IntroduceText = message;
                IncomingAuthRequestPage.OpenChatOnCreated = isspam;
                NavigateTo(sending, PAGE_INCOMINGAUTHORIZATIONREQUEST);
            }

            /// <summary>
            /// showcodes is written into the query as True or False; the current country reaches
            /// the page through a static field.
            /// </summary>
            internal static void SelectCountry(PhoneApplicationPage sending, Country current, bool showcodes)
            {
                SelectCountryPage.SelectedCountry = current;
                NavigateTo(sending, new Uri("/Core;component/UI/SelectCountryPage.xaml?showcodes=" + showcodes, UriKind.Relative));
            }

            /// <summary>
            /// The pictures to send to the contact; Done hands them to the chat (ChatPage.OnFilesSelected).
            /// </summary>
            internal static void CollectTransferFiles(PhoneApplicationPage sending, ContactBase contact)
            {
                CollectTransferFilesPage.Contact = contact;
                NavigateTo(sending, PAGE_COLLECTTRANSFERFILES);
            }

            internal static void IcqAskName(PhoneApplicationPage sending, WimProfile profile)
            {
                AskNamePage.Profile = profile;
                NavigateTo(sending, PAGE_ICQ_ASKNAME);
            }

            internal static void ICQAbout(PhoneApplicationPage sending)
            {
                NavigateTo(sending, PAGE_ABOUT);
            }

            internal static void AttachPhoneNumber(PhoneApplicationPage sending, ProfileBase profile)
            {
                NavigateTo(sending, new Uri("/Core;component/UI/IcqUI/AttachPhoneNumberStep1Page.xaml?profile=" + Uri.EscapeDataString(profile.Login), UriKind.Relative));
            }

            /// <summary>
            /// Does nothing when the root visual is not a frame or the back stack is empty.
            /// </summary>
            internal static void GoBack()
            {
                PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;

                if (frame != null && frame.CanGoBack)
                    frame.GoBack();
            }

            /// <summary>
            /// Closes the app through XNA's Game.Exit rather than through page navigation.
            /// </summary>
            internal static void Exit()
            {
                Microsoft.Xna.Framework.Game game = new Microsoft.Xna.Framework.Game();
                game.Exit();
            }

            internal static void ShowReplaceAccount(PhoneApplicationPage sending, WimProfile profile)
            {
                NavigateTo(sending, new Uri("/Core;component/UI/ICQUI/ReplaceAccountPage.xaml?" + "profile" + "=" + profile.Login , UriKind.Relative));
            }

            internal static void ShowTutorial(PhoneApplicationPage sending)
            {
                NavigateTo(sending, new Uri("/Core;component/UI/TutorialPage.xaml", UriKind.Relative));
            }
			#endregion
		}

        /// <summary>
        /// Adds in-app notifications to AppData.Instance.Notifications and shows message boxes.
        /// Additions and message boxes are queued on the UI thread, while the delete methods act at
        /// once on the calling thread.
        /// </summary>
        internal static class NotificationManager
        {
            /// <summary>
            /// The null checks run on the caller's thread and the page check runs later on the UI
            /// thread. A message for the contact whose chat is open on ChatPage is dropped; on any
            /// other page, or for any other contact, an ImNotification is added.
            /// </summary>
            public static void ShowMessage(InstantMessage im)
            {
                if (im == null || im.Contact == null)
                    return;

                if (AppData.Instance.Notifications == null)
                    return;

                Deployment.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;

                    if (frame == null)
                        return;

                    PhoneApplicationPage page = ((PhoneApplicationFrame)Application.Current.RootVisual).Content as PhoneApplicationPage;

                    if (page == null)
						return;


                    if (page is ChatPage)
                    {
                        var chatcontact = ((ChatPage)page).CurrentContact;

                        // Uses Equals rather than ==, so any Equals override on the contact type
                        // decides which contact counts as the open one.
                        if (chatcontact != null && chatcontact.Equals(im.Contact))
                            return;
                    }

                    AppData.Instance.Notifications.Add(new ImNotification(im)); 
                }));   
            }

			/// <summary>
			/// Queued, so it returns before the box appears and can be called from a background
			/// thread.
			/// </summary>
			public static void ShowError(string message, string caption)
			{
				Deployment.Current.Dispatcher.BeginInvoke(new Action(delegate
				{
                    MessageBox.Show(message, caption, MessageBoxButton.OK);
				}));
			}

            /// <summary>
            /// The sound plays at once on the calling thread; the notification is added later on
            /// the UI thread.
            /// </summary>
            internal static void ShowNewMail(ProfileBase profile, string caption, string unseencount, object data)
            {
                SoundPlayer.PlayNewEmail();
                Deployment.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    AppData.Instance.Notifications.Add(new NewMailNotification(profile, caption, unseencount, data));
                }));
            }

			/// <summary>
			/// The login fills the second constructor argument, the formatted unread/total text the
			/// third, and the profile itself the data slot. If the format were "{0} of {1}", 3
			/// unread and 10 total would give "3 of 10".
			/// </summary>
			internal static void ShowMulMailResult(ProfileBase profile, int unread, int total)
			{
                SoundPlayer.PlayNewEmail();
				string caption = string.Format(TELDERIA.Localization.UI.UnreadMail, unread, total);
				Deployment.Current.Dispatcher.BeginInvoke(new Action(delegate
				{
					AppData.Instance.Notifications.Add(new NewMailNotification(profile, profile.Login, caption, profile));
				}));
			}

            /// <summary>
            /// Removes only NewMailNotification entries whose Profile is this very object; profile
            /// is typed object, so == compares references. ToArray takes a snapshot of the matches
            /// first, so the collection is not changed while the query is still enumerating it.
            /// </summary>
            internal static void NotificationsDeleteAll(object profile)
            {
                foreach (var notification in
                    AppData.Instance.Notifications.OfType<NewMailNotification>().Where(
                        (notification) => notification.Profile == profile).ToArray())
                        AppData.Instance.Notifications.Remove(notification);
            }

            /// <summary>
            /// T narrows the removal to notifications of type T or its subtypes, through
            /// OfType&lt;T&gt;.
            /// </summary>
            internal static void NotificationsDelete<T>(object item) where T:Notification
            {
                ContactBase contact = item as ContactBase;

                if (contact == null)
                    return;

                // Only acts when item is a contact; matching is by the notification's RelatedContact
                // against that contact.
                foreach (var notification in AppData.Instance.Notifications.OfType<T>().Where((notification) => item.Equals(notification.RelatedContact)).ToArray())
                    AppData.Instance.Notifications.Remove(notification);
            }

            /// <summary>
            /// Clears every kind of notification for every profile.
            /// </summary>
            internal static void NotificationsDeleteAll()
            {
                AppData.Instance.Notifications.Clear();
            }
        }

        /// <summary>
        /// Keeps open popups in popupcontrol as a stack: Show pushes, Remove takes out, and the
        /// back key acts on the last entry. The BackKeyPress handler is attached when the list goes
        /// from empty to one entry and detached when Remove empties it, so each Show needs a
        /// matching Remove.
        /// </summary>
        internal static class PopupManager
		{
			/// <summary>
			/// Created lazily by the first Show that reaches a page.
			/// </summary>
			static List<PopupControlBase> popupcontrol;

			/// <summary>
			/// When accepthandler is null, the control's own OnAccept is left in place.
			/// </summary>
			public static void CreateGroup(ProfileBase profile, Action<string> accepthandler = null)
			{
				if (profile == null)
					return;

				var control = new CreateGroupPopupControl { DataContext = profile };

				if (accepthandler != null)
					control.OnAccept = accepthandler;

				Show(control);
			}

			public static void RequestAuth(ContactBase contact)
			{
				if (contact == null)
					return;
				
				var control = new RequestAuthControl { DataContext = contact };
				Show(control);
			}

			public static void MoveContact(ContactBase contact)
			{
				if (contact == null)
					return;

				var control = new MoveContactPopupControl { DataContext = contact };
				Show(control);
			}

            public static void Rename(GroupBase group, ProfileBase profile)
			{
                if (group == null)
                    return;

                if (profile == null)
                    return;

                 // MaxBytes limits a group name to 48 here and a contact name to 64 below; only
                 // the group form carries the profile.
                 var control = new RenamePopupControl { DataContext = group, Profile = profile, MaxBytes = 48};
				Show(control);
			}

			public static void Rename(ContactBase contact)
			{
				if (contact == null)
					return;

                var control = new RenamePopupControl { DataContext = contact, MaxBytes = 64 };
				Show(control);
			}

            public static void SelectPhone(ContactBase contact, Action<string> accepthandler)
            {
                if (contact == null)
                    return;

                var control = new SelectPhonePopupControl { DataContext = contact };

                // Torvono contacts are capped at three phones; other contacts keep the control's
                // default MaxPhones.
                if (contact is torvonoContact)
					control.MaxPhones = 3;

              if (accepthandler != null)
				  control.OnAccept = accepthandler;

				Show(control);

            }

            internal static void PushNotificationsInvitation()
            {
                Show(new PushNotificationsInvitationPopup());
            }

            public static void ExitWithoutPushPopup()
            {
                Show(new ExitWithoutPushPopup());
            }

            public static void ExitWithPushPopup()
            {
                Show(new ExitWithPushPopup());
            }

            public static void SelectSingleItem(DataTemplate template, System.Collections.IEnumerable items,
                                                Action<object> onaccept)
            {
                var popup = new SelectSinglePopup {ItemTemplate = template, Items = items, OnAccept = onaccept};
                Show(popup);
            }

			public static void SelectLanguages(Language[] selected, Action<Language[]> onaccept)
            {
                 var popup = new SelectLanguagesPopup { SelectedItems = selected, OnAccept = onaccept };
                Show(popup);
            }

			public static void EditThreePhones(string title, string subtitle, string hint, string phone1, string phone2, string phone3, int numberslimit, Action<System.Collections.Generic.List<string>> onaccept)
			{
				var popup = new EditThreePhonesPopup
				{
					Title = title,
					SubTitle = subtitle,
					Hint = hint,
					Phone1 = phone1,
					Phone2 = phone2,
					Phone3 = phone3,
					PhonesNumberLimit = numberslimit,
					OnAccept = onaccept
				};
				Show(popup);
			}

			/// <summary>
			/// One phone number of a contact (the WIM profile page's SMS number).
			/// </summary>
			public static void EditThreePhones(string title, string label, string phoneNumber, Action<System.Collections.Generic.List<string>> action)
			{
				// Uses only the first phone slot: label becomes the subtitle, the hint and the
				// other two phones are null, and the limit is 1.
				EditThreePhones(title, label, null, phoneNumber, null, null, 1, action);
			}

            public static void SaveOnExitPopup(Action<MessageBoxResult> oncomplete)
			{
                SaveOnExitPopup popup = new SaveOnExitPopup { OnComplete = oncomplete };
                Show(popup);
            }

			public static void EditTextValue(string key, string value, int maxlength, Action<string> onaccept)
			{
                var popup = new EditTextPopupControl
                        {
                            Key = key, Value = value, MaxLength = maxlength, OnAccept = onaccept
                        };
				Show(popup);
			}

            /*
             * Выводит PopupControlBase на экран
             */
			static void Show(PopupControlBase popupcontrol)
			{
				// Everything runs later on the UI thread. If there is no frame, or its content is
				// not a page, the popup is dropped before any bookkeeping. The parameter hides the
				// static list of the same name, so the list is reached as
				// PopupManager.popupcontrol.
				Deployment.Current.Dispatcher.BeginInvoke(new Action(delegate
				{
					PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;

					if (frame == null)
						return;

					PhoneApplicationPage page = frame.Content as PhoneApplicationPage;

					if (page == null)
						return;

                    var popup = new System.Windows.Controls.Primitives.Popup 
                    {
                        Child = popupcontrol 
                    };

                    // The page is recorded so that Remove can later detach the back-key handler
                    // from that same page.
                    popupcontrol.Page = page;

					if (PopupManager.popupcontrol == null)
						PopupManager.popupcontrol = new List<PopupControlBase>();

					// The handler is attached only for the first open popup; attaching it on every
					// Show would hook it once per popup.
					if (PopupManager.popupcontrol.Count == 0)
						page.BackKeyPress += OnBackKeyPressHandler;

					PopupManager.popupcontrol.Add(popupcontrol);
                    
                    // The Popup is placed in the page's root Panel and shown only when the page's
                    // root content is a Panel.
                    if (page.Content is Panel)
                    {
                        ((Panel)page.Content).Children.Add(popup);

                        popupcontrol.Show();
                    }
				}));
			}



			/// <summary>
			/// While any popup is registered, the back key never navigates: e.Cancel is set even
			/// when the top popup refuses to close because CanClose is false.
			/// </summary>
			static void OnBackKeyPressHandler(object sender, System.ComponentModel.CancelEventArgs e)
			{
				int cnt = PopupManager.popupcontrol.Count;

				if (cnt > 0)
				{
					// Last() is the most recently shown popup still in the list.
					PopupControlBase control = PopupManager.popupcontrol.Last();

					if (control.CanClose)
						control.Hide(null);

					e.Cancel = true;
				}
            }
            
            /// <summary>
            /// Takes the popup out of the list (one not in it is ignored) and, when none remain,
            /// unhooks the back-key handler from the page that Show stored on this popup. A popup
            /// that is not on top can be removed as well, because List.Remove matches by value.
            /// </summary>
            public static void Remove(PopupControlBase popupcontrol)
            {
                if (PopupManager.popupcontrol.Contains(popupcontrol))
				PopupManager.popupcontrol.Remove(popupcontrol);

                if (PopupManager.popupcontrol.Count == 0)
                    popupcontrol.Page.BackKeyPress -= OnBackKeyPressHandler;
            }
        }
    }
}

namespace Helper
{
    // The older message panel (TextBlockEx) opens its links and pictures under this name.
    internal static class Navigate
    {
        internal static void cht(PhoneApplicationPage sending, Uri target) { TELDERIA.UI.Helper.Navigate.OpenBrowser(sending, target); }
    }
}
