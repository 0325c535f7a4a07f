/*
 * Shows one contact's profile, or the user's own profile when isChat is set, and lets the user
 * change how that contact is listed. The static fields Profile, Contact, Wim_Id and isChat are the
 * page's inputs, read by every method, and the constructor uses them to build the application bar
 * for the kind of contact shown. OnNavigatedTo subscribes to change events and calls
 * UpdateContactUI, which fills the fields, starts a server lookup where details are missing and
 * starts the avatar download. Lookup results come back through ContactDataLoaded, matched by
 * searchOpId, or through ExtendedInfoLoaded, and are drawn by DisplayContactExtendedInfo and
 * DisplayContactExtendedInfoFields. List changes run as chains of OnModified handlers that end in
 * OnModifiedMenu, and OnNavigatedFrom removes the subscriptions made while the page was shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using TELDERIA.Localization;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using TELDERIA.Server.Protocol;
using TELDERIA.Server.Web;
using Microsoft.Phone.Shell;

namespace TELDERIA.UI
{
    using UI = TELDERIA.Localization.UI;

    public partial class AgentContactProfilePage : PhoneApplicationPage
    {
        /// <summary>
        /// Account whose contact groups and server operations the page uses. Every path below reads
        /// it without a check, and OnNavigatedTo leaves the page when it is null.
        /// </summary>
        internal static TorvonoProfile Profile;
        /// <summary>
        /// Contact being shown. It can be null when only an id is known, and OnSearched replaces it
        /// when a lookup returns exactly one match.
        /// </summary>
        internal static torvonoContact Contact;
        /// <summary>
        /// Id of the contact shown. The constructor overwrites it with Contact.Id whenever Contact
        /// is set, so the two agree from then on.
        /// </summary>
        internal static string Wim_Id;
        /// <summary>
        /// Group of Contact found by UpdateContactUI. It is kept so that OnGroupNameChanged can
        /// test the sender and OnNavigatedFrom can remove the PropertyChanged handler.
        /// </summary>
        internal static GroupBase groupBase;

        /// <summary>
        /// Id returned by the last GetInfoOperation call. A value of 0 means no request went out,
        /// and OnSearched drops any result whose SearchId differs from it.
        /// </summary>
        private uint searchOpId;
        /// <summary>
        /// Indexed by the numeric ExZodiac string, with Any at index 0. For example "1" maps to
        /// Aries and "12" to Pisces.
        /// </summary>
        private Zodiac[] cZodiac = new Zodiac[]
        {
            Zodiac.Any, Zodiac.Aries, Zodiac.Taurus, Zodiac.Gemini, Zodiac.Cancer, Zodiac.Leo, Zodiac.Virgo,
            Zodiac.Libra, Zodiac.Scorpio, Zodiac.Sagittarius, Zodiac.Capricorn, Zodiac.Aquarius, Zodiac.Pisces
        };
        /// <summary>
        /// Set as soon as an avatar response callback runs, even a failed one. LoadingAvatar then
        /// returns early, so a later refresh neither starts another download nor overwrites the
        /// downloaded image with the default one.
        /// </summary>
        private bool loaded;

        public AgentContactProfilePage()
        {
            // Must run first, because every named element used below is created here.
            InitializeComponent();

            ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
            ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;

            // Icons and texts start empty and hidden. DisplayContactExtendedInfo fills them only
            // when extended info exists.
            imgGender.Source = null;
            imgZodiac.Source = null;
            imgStatus.Source = null;
            imgGender.Visibility = Visibility.Collapsed;
            imgZodiac.Visibility = Visibility.Collapsed;
            imgStatus.Visibility = Visibility.Collapsed;
            Age.Text = "";
            Origin.Text = "";
            textMicroblog.Text = "";
            FieldId.Text = UI.Wim_Profile_Id;
            FieldPhone.Text = UI.Wim_Profile_Phone;

            // A known Contact takes precedence over an id set by the caller.
            if(Contact != null)
            {
                Wim_Id = Contact.Id;
            }

            // Own-profile mode gets one micropost button and no menu. The return skips the
            // contact-list lookup and the hyperlink visibility choice below, and only the
            // hyperlink text is set.
            if (isChat)
            {
                ApplicationBar.Buttons.Add(new ApplicationBarIconButton { IconUri = new Uri("/Images/AppBar/Dark/appbar.micropost.png", UriKind.Relative), 
                    Text = UI.BAR_Micropost });
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Click += new EventHandler(OnMicropostToChat);
                ApplicationBar.IsMenuEnabled = false;

                hyperlinkEx.Content = UI.Agent_ShowInbox;
                return;
            }

            // Searches every group for a contact with the same id. The result is null when none is
            // found, and a contact found but not in the list counts as not added.
            var groupContact = (torvonoContact)Profile.Groups
                .SelectMany(group => group.Contacts)
                .FirstOrDefault(c => c.Id == Wim_Id);

            bool addedContact = groupContact != null && groupContact.IsInList;

            if (addedContact)
            {
                // Phone contacts get no application bar at all. SetupContactMenuItemsText returns
                // early for them because they have no menu items.
                if (groupContact.IsPhone)
                {
                    ApplicationBar.IsVisible = false;
                }
                else if(groupContact.IsChat)
                {
                    // Chat contacts get a single menu item, the ignore-list toggle, at index 0.
                    ApplicationBar.Mode = ApplicationBarMode.Minimized;
                    ApplicationBar.IsMenuEnabled = true;

                    // SetupContactMenuItemsText sets the shown text later. Handlers and texts are
                    // matched to items by index, so the order of the Add calls must match the
                    // indexes used there.
                    ApplicationBar.MenuItems.Add(new ApplicationBarMenuItem() { 
                        Text = "0", 
                        IsEnabled = true });

                    (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Click += new EventHandler(OnFromToIgnoreList);
                }
                else
                {
                    ApplicationBar.Mode = ApplicationBarMode.Minimized;
                    ApplicationBar.IsMenuEnabled = true;

                    // Moving to another group is offered only when the contact's current group can
                    // be edited.
                    ApplicationBar.MenuItems.Add(new ApplicationBarMenuItem() {
                        Text = "0",
                        IsEnabled = ContactHelper.GetGroup(groupContact, true).IsEditable });

                    ApplicationBar.MenuItems.Add(new ApplicationBarMenuItem() {
                        Text = "1",
                        IsEnabled = true });

                    ApplicationBar.MenuItems.Add(new ApplicationBarMenuItem() {
                        Text = "2",
                        IsEnabled = true });

                    ApplicationBar.MenuItems.Add(new ApplicationBarMenuItem() {
                        Text = "3",
                        IsEnabled = true });

                    (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Click += new EventHandler(OnMove);
                    (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Click += new EventHandler(OnFromToVisibleList);
                    (ApplicationBar.MenuItems[2] as ApplicationBarMenuItem).Click += new EventHandler(OnFromToInvisibleList);
                    (ApplicationBar.MenuItems[3] as ApplicationBarMenuItem).Click += new EventHandler(OnFromToIgnoreList);
                }
                
                // Runs after the items are added, because it addresses them by index.
                SetupContactMenuItemsText(groupContact);
            }
            else
            {
                // A contact that is not in the list gets a single add button instead of the menu.
                ApplicationBar.Buttons.Add(new ApplicationBarIconButton { IconUri = new Uri("/Images/AppBar/Dark/appbar.add.png", UriKind.Relative), 
                    Text = UI.BAR_AddContact, 
                    IsEnabled = true });

                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Click += new EventHandler(OnAddContact);
                ApplicationBar.IsMenuEnabled = false;
            }

            // The link to the user's own info is shown only when isAgentContact returns false for
            // this id.
            if (!torvonoContact.isAgentContact(Wim_Id))
            {
                hyperlinkEx.Visibility = Visibility.Visible;
                hyperlinkEx.Content = UI.Agent_ShowMy;
            }
            else
            {
                hyperlinkEx.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// When true, the page shows Profile's own login, name, status and microblog instead of a
        /// contact's.
        /// </summary>
        internal static bool isChat = false;

        /// <summary>
        /// Sets each menu item's text from the contact's current list flags, so every item reads as
        /// "add to" or "remove from". It relies on the layout the constructor built: one item for a
        /// chat contact and four items, in the order move, visible, invisible, ignore, for the
        /// other kinds.
        /// </summary>
        void SetupContactMenuItemsText(torvonoContact contact)
        {
            if (contact.IsChat)
            {
                (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = contact.IsIgnore
                    ? UI.BAR_FromIgnoreList : UI.BAR_ToIgnoreList;
                return;
            }

            if (contact.IsPhone) return;

            (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = UI.BAR_MoveToGroup;

            (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Text = contact.IsVisible
                ? UI.BAR_FromVisibleList : UI.BAR_ToVisibleList;

            (ApplicationBar.MenuItems[2] as ApplicationBarMenuItem).Text = contact.IsInvisible
                ? UI.BAR_FromInvisibleList : UI.BAR_ToInvisibleList;

            (ApplicationBar.MenuItems[3] as ApplicationBarMenuItem).Text = contact.IsIgnore
                ? UI.BAR_FromIgnoreList : UI.BAR_ToIgnoreList;
        }

        /// <summary>
        /// Static, so every instance of the page shares the same two gender icon bitmaps.
        /// </summary>
        private static readonly BitmapImage MaleIcon = new BitmapImage(new Uri("/Images/male_icon.png", UriKind.Relative));
        private static readonly BitmapImage FemaleIcon = new BitmapImage(new Uri("/Images/female_icon.png", UriKind.Relative));

        /// <summary>
        /// Leaves the page when there is no Profile, going back if possible or else to the main
        /// page. The detail rows are collapsed only on a fresh arrival, so returning from a child
        /// page keeps the rows already shown, while UpdateContactUI refreshes the content on every
        /// arrival.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (Profile == null)
            {
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
                else
                {
                    Helper.Navigate.MainPage(this);
                }
                return;
            }

            // Static event. OnNavigatedFrom removes the handler so that the page does not keep
            // reacting after it is left.
            ProfileBase.ProfileModified += OnProfileModified;

            if (e.NavigationMode != NavigationMode.Back)
            {
                UpdateStackPanelFields();
            }

            UpdateContactUI();
        }

        /// <summary>
        /// The handler may run off the UI thread, so the refresh is queued on the Dispatcher.
        /// </summary>
        void OnProfileModified(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(UpdateContactUI);
        }

        /// <summary>
        /// Picks the id to fetch, preferring Contact.Id over Wim_Id. With no id it shows the
        /// default avatar and stops. Otherwise it shows a placeholder chosen by ExSex and starts an
        /// asynchronous download of the 180-size avatar, which AnimatingAvatarGettingCompleted
        /// handles.
        /// </summary>
        private void LoadingAvatar()
        {
            string id;

            if (Contact != null)
            {
                id = Contact.Id;
            }
            else if (string.IsNullOrEmpty(Wim_Id))
            {
                Avatar.Source = AppResources.UiScheme.Avatars.DefaultLarge;
                return;
            }
            else
            {
                id = Wim_Id;
            }

            // Once a response has arrived, the image already shown is kept.
            if (loaded)
            {
                return;
            }

            // Placeholder by sex: "1" gives the male avatar, "2" the female one, and anything else
            // or missing info gives the default.
            if (Contact == null || Contact.ExtendedInfo == null)
            {
                Avatar.Source = AppResources.UiScheme.Avatars.DefaultLarge;
            }
            else if (Contact.ExtendedInfo.ExSex == "1")
            {
                Avatar.Source = AppResources.UiScheme.Avatars.MaleLarge;
            }
            else if (Contact.ExtendedInfo.ExSex == "2")
            {
                Avatar.Source = AppResources.UiScheme.Avatars.FemaleLarge;
            }
            else
            {
                Avatar.Source = AppResources.UiScheme.Avatars.DefaultLarge;
            }

            // The request is passed as the async state so that the callback can call
            // EndGetResponse on it.
            var request = WebRequest.CreateHttp(torvonoContact.BuildAvatarUri(id, torvonoContact.AvatarSize.Size_180));
            request.BeginGetResponse(AnimatingAvatarGettingCompleted, request);
        }

        /// <summary>
        /// Runs on a background thread. The body is copied into a MemoryStream because the response
        /// stream is disposed when the using blocks end, while the BitmapImage has to be built
        /// later on the UI thread. Any failure, including a status other than OK, is swallowed, so
        /// the placeholder stays.
        /// </summary>
        private void AnimatingAvatarGettingCompleted(IAsyncResult result)
        {
            try
            {
                loaded = true;
                var request = (HttpWebRequest)result.AsyncState;

                using (var response = (HttpWebResponse)request.EndGetResponse(result))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            var memory = new MemoryStream();
                            stream.CopyTo(memory);
                            // Rewinds the copy so that SetSource reads the image from its first
                            // byte.
                            memory.Seek(0, SeekOrigin.Begin);

                            Dispatcher.BeginInvoke(() =>
                            {
                                try
                                {
                                    var bitmapImage = new BitmapImage();
                                    bitmapImage.SetSource(memory);

                                    Avatar.Source = bitmapImage;
                                }
                                catch
                                {
                                }
                            });
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills the page in one of three modes: own profile (isChat), a known Contact, or only an
        /// id. The progress bar is cleared first and turned on again only when a lookup request is
        /// actually sent. It ends with LoadingAvatar in every mode.
        /// </summary>
        void UpdateContactUI()
        {        
            performanceProgressBar1.IsIndeterminate = false;

            // Own-profile mode takes its id, title, microblog and status from Profile itself.
            if (isChat)
            {
                ValueId.Text = Profile.Login;
                pivotContactInfo.Title = Profile.DisplayName.ToUpper();

                if (Profile.Microblog != null)
                {
                    panelMicroblog.Visibility = Visibility.Visible;
                    textMicroblog.Text = Profile.Microblog.Text;
                }
                else
                {
                    panelMicroblog.Visibility = Visibility.Collapsed;
                }

                imgStatus.Source = Profile.StateIcon;
                imgStatus.Visibility = Visibility.Visible;

                // These subscriptions are renewed on every refresh, so each is held once;
                // OnNavigatedFrom removes them.
                Profile.MicroblogUpdated -= OnMicroblogLoaded;
                Profile.MicroblogUpdated += OnMicroblogLoaded;
                Profile.ContactDataLoaded -= OnSearched;
                Profile.ContactDataLoaded += OnSearched;

                // Looks up this id. A positive id means a reply will come through
                // ContactDataLoaded, so the bar spins and OnSearched stays subscribed.
                searchOpId = Profile.GetInfoOperation(Wim_Id);

                if (searchOpId > 0)
                {
                    performanceProgressBar1.IsIndeterminate = true;
                }
                else
                {
                    // No request went out, so no matching result will arrive and the handler is
                    // dropped.
                    Profile.ContactDataLoaded -= OnSearched;
                }

                EditPhones.Visibility = Visibility.Collapsed;

                // Group, name and phone editing are disabled in own-profile mode.
                MoveToGroup.IsHitTestVisible = false;
                GroupName.Text = UI.TORVONO_VirtualGroup_NotInList;
                GroupName.Foreground = AppResources.UiScheme.HeaderForeground;

                Rename.IsHitTestVisible = false;
                DisplayName.Foreground = AppResources.UiScheme.HeaderForeground;

                // Removes the second pivot item. The count check means repeated refreshes remove
                // it only once.
                if (pivotContactInfo.Items.Count > 1)
                {
                    pivotContactInfo.Items.RemoveAt(1);
                }

                LoadingAvatar();
                return;
            }

            if (Contact != null)
            {
                // Chat contacts show their id and display name, with no microblog and no link to
                // the user's own info.
                if (Contact.IsChat)
                {
                    ValueId.Text = Contact.Id;
                    pivotContactInfo.Title = Contact.DisplayName.ToUpper();
                    stackFirName.Visibility = Visibility.Visible;
                    ValueFirName.Text = Contact.DisplayName;
                    hyperlinkEx.Visibility = Visibility.Collapsed;
                    panelMicroblog.Visibility = Visibility.Collapsed;
                }
                else if (Contact.IsPhone)
                {
                    pivotContactInfo.Title = Contact.DisplayName.ToUpper();
                    stackId.Visibility = Visibility.Collapsed;
                    stackFirName.Visibility = Visibility.Visible;
                    ValueFirName.Text = Contact.DisplayName;
                    hyperlinkEx.Visibility = Visibility.Collapsed;
                    panelMicroblog.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ValueId.Text = Contact.Id;
                    pivotContactInfo.Title = Contact.DisplayName.ToUpper();

                    imgStatus.Source = Contact.StateIcon;
                    imgStatus.Visibility = Visibility.Visible;

                    if (Contact.Microblog != null)
                    {
                        panelMicroblog.Visibility = Visibility.Visible;
                        textMicroblog.Text = Contact.Microblog.Text;
                    }
                    else
                    {
                        panelMicroblog.Visibility = Visibility.Collapsed;
                    }

                    // Cached details are drawn at once. Otherwise they are requested, and
                    // OnContactInfoLoaded draws them when ExtendedInfoLoaded fires.
                    if (Contact.ExtendedInfo != null)
                    {
                        DisplayContactExtendedInfo();
                        DisplayContactExtendedInfoFields();
                    }
                    else
                    {
                        // Removing the handler before adding it keeps a single subscription across
                        // repeated refreshes.
                        Contact.ExtendedInfoLoaded -= OnContactInfoLoaded;
                        Contact.ExtendedInfoLoaded += OnContactInfoLoaded;
                        
                        searchOpId = Profile.GetInfoOperation(Contact);
                        
                        if (searchOpId > 0)
                        {
                            performanceProgressBar1.IsIndeterminate = true;
                        }
                        else
                        {
                            Profile.ContactDataLoaded -= OnSearched;
                        }

                    }
                }

                // For example, the numbers "123" and "456" become "123, 456". An empty list shows
                // the no-phones text instead.
                var phones = string.Join(", ", Contact.AvailablePhoneNumbers);
                PhoneNumbers.Text = string.IsNullOrEmpty(phones) ? UI.Wim_Profile_NoPhones : phones;

                groupBase = ContactHelper.GetGroup(Contact, false);

                if (groupBase != null)
                {
                    // Group, name and phone editing are allowed only while the profile is online.
                    bool isEnabled = Profile != null && Profile.State == ClientState.Online;

                    // Keeps the group name in step while the page is open; removing it before
                    // adding keeps a single subscription however often this runs.
                    groupBase.PropertyChanged -= OnGroupNameChanged;
                    groupBase.PropertyChanged += OnGroupNameChanged;

                    GroupName.Text = groupBase.Name;

                    // Editable groups make the group, name and phone rows tappable and draw them
                    // in the active colour. Other groups draw them in the header colour.
                    if (groupBase.IsEditable)
                    {
                        MoveToGroup.IsHitTestVisible = isEnabled;
                        GroupName.Foreground = AppResources.UiScheme.ActiveTextForeground;

                        Rename.IsHitTestVisible = isEnabled;

                        DisplayName.Foreground = AppResources.UiScheme.ActiveTextForeground;

                        EditPhones.IsHitTestVisible = isEnabled;
                        PhoneNumbers.Foreground = AppResources.UiScheme.ActiveTextForeground;
                    }
                    else
                    {
                        MoveToGroup.IsHitTestVisible = false;
                        GroupName.Foreground = AppResources.UiScheme.HeaderForeground;

                        Rename.IsHitTestVisible = false;
                        DisplayName.Foreground = AppResources.UiScheme.HeaderForeground;

                        EditPhones.IsHitTestVisible = false;
                        PhoneNumbers.Foreground = AppResources.UiScheme.HeaderForeground;
                    }
                }
                else
                {
                    MoveToGroup.IsHitTestVisible = false;
                    GroupName.Text = UI.TORVONO_VirtualGroup_NotInList;
                    GroupName.Foreground = AppResources.UiScheme.HeaderForeground;

                    Rename.IsHitTestVisible = false;
                    DisplayName.Foreground = AppResources.UiScheme.HeaderForeground;

                    EditPhones.IsHitTestVisible = false;
                    PhoneNumbers.Foreground = AppResources.UiScheme.HeaderForeground;
                }

                DisplayName.Text = Contact.DisplayName;
            }
            else
            {
                // With no Contact, only an id is known, so every edit control is disabled.
                MoveToGroup.IsHitTestVisible = false;
                GroupName.Text = UI.TORVONO_VirtualGroup_NotInList;
                GroupName.Foreground = AppResources.UiScheme.HeaderForeground;

                Rename.IsHitTestVisible = false;
                DisplayName.Foreground = AppResources.UiScheme.HeaderForeground;

                EditPhones.IsHitTestVisible = false;
                    PhoneNumbers.Foreground = AppResources.UiScheme.HeaderForeground;

                // The id is shown in the title and the id row, and a lookup by id is started.
                // OnSearched then fills in the contact if exactly one match returns.
                if (Wim_Id != "")
                {
                    pivotContactInfo.Title = Wim_Id.ToUpper();
                    ValueId.Text = Wim_Id;
                    panelMicroblog.Visibility = Visibility.Collapsed;

                    Profile.ContactDataLoaded -= OnSearched;
                    Profile.ContactDataLoaded += OnSearched;
                    
                    searchOpId = Profile.GetInfoOperation(Wim_Id);
                    
                    if (searchOpId > 0)
                    {
                        performanceProgressBar1.IsIndeterminate = true;
                    }
                    else
                    {
                        Profile.ContactDataLoaded -= OnSearched;
                    }
                }

            }

            // Runs for every mode except own profile, which calls it before returning.
            LoadingAvatar();
        }

        /// <summary>
        /// Only changes raised by the current group are acted on. Any property change refreshes the
        /// name, and the work is queued on the UI thread.
        /// </summary>
        void OnGroupNameChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender == groupBase && groupBase != null)
            {
                Dispatcher.BeginInvoke(OnGroupChanged);
            }
        }

        /// <summary>
        /// Runs on the UI thread. It refreshes the group name and whether the group row can be
        /// tapped.
        /// </summary>
        void OnGroupChanged()
        {
            GroupName.Text = groupBase.Name;
            MoveToGroup.IsHitTestVisible = groupBase.IsEditable;
        }

        /// <summary>
        /// Shows the new microblog text from Profile, or hides the panel when the data is null. The
        /// work is queued on the UI thread.
        /// </summary>
        void OnMicroblogLoaded(object sender, DataEventArgs<torvonoMicroblog> args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (args.Data != null)
                {
                    panelMicroblog.Visibility = Visibility.Visible;
                    textMicroblog.Text = args.Data.Text;
                }
                else
                {
                    panelMicroblog.Visibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// ContactDataLoaded is shared by all searches of the profile; results whose SearchId
        /// differs from this page's request are skipped. The id is compared on the UI thread, where
        /// it is set once the request is sent, so a reply that comes first still counts.
        /// </summary>
        void OnSearched(object sender, DataEventArgs<TorvonoProfile.SearchResult> args)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (args.Data.SearchId != searchOpId)
                {
                    return;
                }

                // Only the first matching result is used, so the handler unsubscribes itself.
                Profile.ContactDataLoaded -= OnSearched;

                performanceProgressBar1.IsIndeterminate = false;
                
                // Zero matches or several matches leave the page as it was. A single match becomes
                // the page's Contact, so later menu actions act on it.
                if (args.Data.Contacts.Count == 1)
                {
                    Contact = args.Data.Contacts[0];

                    DisplayContactExtendedInfo();
                    DisplayContactExtendedInfoFields();
                }
            });

        }

        /// <summary>
        /// Undoes the subscriptions made by OnNavigatedTo, UpdateContactUI and the constructor's
        /// flow. Each removal is guarded by a null check on its source, except the static
        /// ProfileModified event.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (Contact != null)
            {
                Contact.ExtendedInfoLoaded -= OnContactInfoLoaded;
            }

            // A page left for want of a profile (OnNavigatedTo) has nothing to release on it.
            if (isChat && Profile != null)
            {
                Profile.MicroblogUpdated -= OnMicroblogLoaded;
            }

            if (Profile != null)
            {
                Profile.ContactDataLoaded -= OnSearched;
            }

            if (groupBase != null)
            {
                groupBase.PropertyChanged -= OnGroupNameChanged;
            }

            ProfileBase.ProfileModified -= OnProfileModified;
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Fills the header line. Age shows the parsed birthday as a long date rather than a
        /// computed age. The gender icon is chosen by "1" or "2", zodiac name and icon are taken
        /// from cZodiac by the parsed index, and Origin shows the location.
        /// </summary>
        private void DisplayContactExtendedInfo()
        {
            if (!String.IsNullOrWhiteSpace(Contact.ExtendedInfo.ExBirthday))
            {
                DateTime birthday;

                if (DateTime.TryParse(Contact.ExtendedInfo.ExBirthday, out birthday))
                {
                    Age.Text = birthday.ToLongDateString();
                }
            }

            // For any other non-empty value the icon is made visible while keeping its current
            // source, which the constructor set to null.
            if (!string.IsNullOrEmpty(Contact.ExtendedInfo.ExSex))
            {
                if (Contact.ExtendedInfo.ExSex == "1")
                {
                    imgGender.Source = MaleIcon;
                }
                else if (Contact.ExtendedInfo.ExSex == "2")
                {
                    imgGender.Source = FemaleIcon;
                }

                imgGender.Visibility = Visibility.Visible;
            }

            int zodiac;
            // For example, ExZodiac "5" gives cZodiac[5], Leo. Text that does not parse leaves the
            // zodiac unchanged.
            if (!String.IsNullOrEmpty(Contact.ExtendedInfo.ExZodiac) && int.TryParse(Contact.ExtendedInfo.ExZodiac, out zodiac))
            {
                ValueZodiac.Text = cZodiac[zodiac].Name;
            }

            if (!string.IsNullOrEmpty(Contact.ExtendedInfo.ExZodiac))
            {
                int zodiacIndex;

                if (int.TryParse(Contact.ExtendedInfo.ExZodiac, out zodiacIndex))
                {
                    imgZodiac.Source = cZodiac[zodiacIndex].Icon;
                    imgZodiac.Visibility = Visibility.Visible;
                }
            }

            Origin.Text = Contact.ExtendedInfo.ExLocation;
        }

        /// <summary>
        /// Collapses every detail row. DisplayContactExtendedInfoFields shows again only the rows
        /// that have data.
        /// </summary>
        private void UpdateStackPanelFields()
        {
            stackFirName.Visibility = Visibility.Collapsed;
            stackSurName.Visibility = Visibility.Collapsed;
            stackNickName.Visibility = Visibility.Collapsed;
            stackGender.Visibility = Visibility.Collapsed;
            stackBirthday.Visibility = Visibility.Collapsed;
            stackZodiac.Visibility = Visibility.Collapsed;
            stackLocation.Visibility = Visibility.Collapsed;
            stackPhone.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Each detail row is visible only when its field is non-empty. The birthday row also needs
        /// the date to parse, while the zodiac row shows for any non-empty value and keeps its
        /// previous text when the value does not parse.
        /// </summary>
        private void DisplayContactExtendedInfoFields()
        {            
            if (!String.IsNullOrEmpty(Contact.ExtendedInfo.ExFirstName))
            {
                stackFirName.Visibility = Visibility.Visible;
                ValueFirName.Text = Contact.ExtendedInfo.ExFirstName;
            }
            else
            {
                stackFirName.Visibility = Visibility.Collapsed;
            }

            if (!String.IsNullOrEmpty(Contact.ExtendedInfo.ExLastName))
            {
                stackSurName.Visibility = Visibility.Visible;
                ValueSurName.Text = Contact.ExtendedInfo.ExLastName;
            }
            else
            {
                stackSurName.Visibility = Visibility.Collapsed;
            }

            if (!String.IsNullOrEmpty(Contact.ExtendedInfo.ExNickName))
            {
                stackNickName.Visibility = Visibility.Visible;
                ValueNickName.Text = Contact.ExtendedInfo.ExNickName;
            }
            else
            {
                stackNickName.Visibility = Visibility.Collapsed;
            }

            if (!String.IsNullOrEmpty(Contact.ExtendedInfo.ExSex))
            {
                stackGender.Visibility = Visibility.Visible;

                // "1" and "2" map to male and female. Any other non-empty value shows the
                // unknown-gender text.
                if (Contact.ExtendedInfo.ExSex == "1")
                {
                    ValueGender.Text = UI.Agent_ExInfo_Gender_Male;
                }
                else if(Contact.ExtendedInfo.ExSex == "2")
                {
                    ValueGender.Text = UI.Agent_ExInfo_Gender_Female;
                }
                else
                {
                    ValueGender.Text = UI.Agent_ExInfo_Gender_Unknown;
                }
            }
            else
            {
                stackGender.Visibility = Visibility.Collapsed;
            }

            DateTime birthday;
            if (!String.IsNullOrEmpty(Contact.ExtendedInfo.ExBirthday) && DateTime.TryParse(Contact.ExtendedInfo.ExBirthday, out birthday))
            {
                stackBirthday.Visibility = Visibility.Visible;
                ValueBirthday.Text = birthday.ToLongDateString();
            }
            else
            {
                stackBirthday.Visibility = Visibility.Collapsed;
            }

            if (!String.IsNullOrEmpty(Contact.ExtendedInfo.ExZodiac))
            {
                stackZodiac.Visibility = Visibility.Visible;

                int zodiacIndex;
                if (int.TryParse(Contact.ExtendedInfo.ExZodiac, out zodiacIndex))
                {
                    ValueZodiac.Text = cZodiac[zodiacIndex].Name;
                }
            }
            else
            {
                stackZodiac.Visibility = Visibility.Collapsed;
            }

            if (!String.IsNullOrEmpty(Contact.ExtendedInfo.ExLocation))
            {
                stackLocation.Visibility = Visibility.Visible;
                ValueLocation.Text = Contact.ExtendedInfo.ExLocation;
            }
            else
            {
                stackLocation.Visibility = Visibility.Collapsed;
            }

            if (!String.IsNullOrEmpty(Contact.ExtendedInfo.ExPhone))
            {
                stackPhone.Visibility = Visibility.Visible;
                ValuePhone.Text = Contact.ExtendedInfo.ExPhone;
            }
            else
            {
                stackPhone.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Fires once per request, so the handler removes itself, stops the progress bar and draws
        /// both the header and the detail rows.
        /// </summary>
        void OnContactInfoLoaded(object sender, EventArgs e)
        {
            Contact.ExtendedInfoLoaded -= OnContactInfoLoaded;
            performanceProgressBar1.IsIndeterminate = false;

            DisplayContactExtendedInfo();
            DisplayContactExtendedInfoFields();
        }

        void pivotContactInfo_LoadingPivotItem(object sender, PivotItemEventArgs e)
        {
        }

        /// <summary>
        /// The app bar button and a tap on the microblog panel both open the micropost page for the
        /// profile.
        /// </summary>
        private void OnMicropostToChat(object sender, EventArgs e)
        {
            Helper.Navigate.PostMicroblog(this, Profile);
        }

        private void panelMicroblog_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Helper.Navigate.PostMicroblog(this, Profile);
        }

        /// <summary>
        /// Needs an online profile and shows an offline message otherwise. The handler is added
        /// just before the request and removes itself on the reply.
        /// </summary>
        private void showMy_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (Profile.State != ClientState.Online)
            {
                MessageBox.Show(string.Format(UI.NotEnableIfOffline, UI.ClientState_Offline));
                return;
            }

            Profile.UserInfoReceived += OnUserInfoReceived;
            Profile.GetUserInfo();
        }

        /// <summary>
        /// With no data, the page opens the user-info selection screen. Otherwise the phone list is
        /// merged with the reply, starting from DEFAULT_PHONES in own-profile mode or from
        /// isAgentContactAt's result for a contact, and the page opens the user's own info screen.
        /// </summary>
        void OnUserInfoReceived(object sender, DataEventArgs<string> e)
        {
            Profile.UserInfoReceived -= OnUserInfoReceived;

            var info = e.Data;

            if(info == null)
            {
                Helper.Navigate.SelectUserInfo(this, torvonoContact.isAgentContactAt(Wim_Id));
            }
            else
            {
                string phones;

                if (isChat)
                {
                    phones = TorvonoProfile.UpdatedPhones(TorvonoProfile.DEFAULT_PHONES, Profile.Login, info);
                }                
                else
                {
                    phones = TorvonoProfile.UpdatedPhones(torvonoContact.isAgentContactAt(Wim_Id).ToString(), Profile.Login, info);
                }

                Helper.Navigate.ShowMyInfo(this, phones);
            }
        }

        /// <summary>
        /// Does nothing when no contact is loaded. Otherwise it opens the move-to-group popup.
        /// </summary>
        private void OnMove(object sender, EventArgs e)
        {
            if (Contact == null)
            {
                return;
            }

            Helper.PopupManager.MoveContact(Contact);
        }

        /// <summary>
        /// Toggles the visible list. A contact on the invisible list is first taken off it, and
        /// OnModifiedReduceMenu then adds it to the visible list. While a change is pending the
        /// progress bar spins and the menu is disabled, and OnModifiedMenu undoes both when the
        /// last change is reported.
        /// </summary>
        private void OnFromToVisibleList(object sender, EventArgs e)
        {
            try
            {
                if (Contact == null)
                {
                    return;
                }

                performanceProgressBar1.IsIndeterminate = true;
                ApplicationBar.IsMenuEnabled = false;

                // Already visible, so this call removes the contact from the list.
                if (Contact.IsVisible)
                {
                    Contact.OnModified += OnModifiedMenu;
                    Profile.SetVisible(Contact, !Contact.IsVisible);
                }
                else if (Contact.IsInvisible)
                {
                    Contact.OnModified += OnModifiedReduceMenu;
                    Profile.SetInvisible(Contact, false);
                }
                else
                {
                    Contact.OnModified += OnModifiedMenu;
                    Profile.SetVisible(Contact, true);
                }
            }
            catch
            {
                MessageBox.Show(UI.Agent_Msg_ParametrChangeError);
            }
        }
        
        /// <summary>
        /// Second step of the chain. It swaps itself for OnModifiedMenu so that the next OnModified
        /// completes the action, then flips the visible flag, which adds the contact to the visible
        /// list.
        /// </summary>
        private void OnModifiedReduceMenu(object sender, EventArgs e)
        {
            Contact.OnModified -= OnModifiedReduceMenu;
            Contact.OnModified += OnModifiedMenu;
            Profile.SetVisible(Contact, !Contact.IsVisible);
        }

        /// <summary>
        /// Mirrors OnFromToVisibleList for the invisible list. A visible contact is first removed
        /// from the visible list, and OnModifiedReduceMenu2 then adds it to the invisible list.
        /// </summary>
        private void OnFromToInvisibleList(object sender, EventArgs e)
        {
            try
            {
                if (Contact == null)
                {
                    return;
                }

                performanceProgressBar1.IsIndeterminate = true;
                ApplicationBar.IsMenuEnabled = false;

                if (Contact.IsInvisible)
                {
                    Contact.OnModified += OnModifiedMenu;
                    Profile.SetInvisible(Contact, !Contact.IsInvisible);
                }
                else if (Contact.IsVisible)
                {
                    Contact.OnModified += OnModifiedReduceMenu2;
                    Profile.SetVisible(Contact, false);
                }
                else
                {
                    Contact.OnModified += OnModifiedMenu;
                    Profile.SetInvisible(Contact, true);
                }
            }
            catch
            {
                MessageBox.Show(UI.Agent_Msg_ParametrChangeError);
            }
        }

        /// <summary>
        /// Second step of the invisible chain. It hands over to OnModifiedMenu and then flips the
        /// invisible flag.
        /// </summary>
        void OnModifiedReduceMenu2(object sender, EventArgs e)
        {
            Contact.OnModified -= OnModifiedReduceMenu2;
            Contact.OnModified += OnModifiedMenu;
            Profile.SetInvisible(Contact, !Contact.IsInvisible);
        }

        /// <summary>
        /// Flips the ignore flag in a single step, and OnModifiedMenu handles the report.
        /// </summary>
        private void OnFromToIgnoreList(object sender, EventArgs e)
        {
            try
            {
                if (Contact == null)
                {
                    return;
                }
                
                Contact.OnModified += OnModifiedMenu;
                performanceProgressBar1.IsIndeterminate = true;

                Profile.SetIgnore(Contact, !Contact.IsIgnore);
            }
            catch
            {
                MessageBox.Show(UI.Agent_Msg_ParametrChangeError);
            }
        }

        /// <summary>
        /// Last step of every list change. It removes itself, stops the progress bar, re-enables
        /// the menu and rewrites the item texts from the contact's new flags.
        /// </summary>
        private void OnModifiedMenu(object sender, EventArgs e)
        {
            Contact.OnModified -= OnModifiedMenu;
            performanceProgressBar1.IsIndeterminate = false;
            ApplicationBar.IsMenuEnabled = true;
            SetupContactMenuItemsText(Contact);
        }

        /// <summary>
        /// Opens the add-contact page with the profile and the contact, which is null when only an
        /// id is known.
        /// </summary>
        private void OnAddContact(object sender, EventArgs e)
        {
            Helper.Navigate.AddContact(this, Profile, Contact);
        }

        /// <summary>
        /// Press and release animations for tappable tiles. Leaving the element also plays the
        /// release, so a finger dragged off does not leave the tile shown pressed.
        /// </summary>
        private void MouseDownDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTilePressStoryboard(sender as FrameworkElement);
        }

        private void MouseUpDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        private void MouseLeaveDefaultAnimation(object sender, MouseEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        /// <summary>
        /// Opens the rename popup for the current contact.
        /// </summary>
        private void Rename_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Helper.PopupManager.Rename(Contact);
        }


        private void MoveToGroup_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Helper.PopupManager.MoveContact(Contact);
        }

        /// <summary>
        /// Passes up to the first three saved numbers, with null for each empty slot. For example,
        /// a single number gives that number, null, null. OnEditPhones receives the result.
        /// </summary>
        private void EditPhones_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Helper.PopupManager.EditThreePhones(
                    Contact.DisplayName.ToUpper(),
                    UI.Wim_Profile_EditPhones, null,
                    Contact.AvailablePhoneNumbers.Length > 0 ? Contact.AvailablePhoneNumbers[0] : null,
                    Contact.AvailablePhoneNumbers.Length > 1 ? Contact.AvailablePhoneNumbers[1] : null,
                    Contact.AvailablePhoneNumbers.Length > 2 ? Contact.AvailablePhoneNumbers[2] : null,
                    3,
                    OnEditPhones);
        }

        /// <summary>
        /// Replaces the contact's whole phone array with the list the popup returns.
        /// </summary>
        private void OnEditPhones(List<string> phones)
        {
            Contact.AvailablePhoneNumbers = phones.ToArray();
        }

        #region ProgresssBar & ScrollViewer
        /// <summary>
        /// Hands the loaded scroll viewer to the helper, which styles the application bar for it.
        /// </summary>
        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.AutoStyleApplicationBarForScrollviewer(sender as System.Windows.Controls.ScrollViewer);
        }
        #endregion
    }
}
