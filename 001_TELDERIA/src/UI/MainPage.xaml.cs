using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using TELDERIA.Server;
using TELDERIA.Server.Wim;

namespace TELDERIA.UI
{
    /// <summary>
    /// Contact lists of the accounts, one pivot item with a ContactList per profile of
    /// AppData.Instance.Profiles, in the same order. Without profiles the page goes on to adding one.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Profile index to show, set after a login; -1 when not set. Read once on navigation.
        /// </summary>
        public static int ShowProfile = -1;
        public static int StartProfileSelectedIndex = -1;

        /// <summary>
        /// Set by a tap on a contact with no open chat and no unread messages.
        /// </summary>
        public static ContactBase NewChatContact;
        public static ContactBase LastTappedContact;

        public MainPage()
        {
            InitializeComponent();

            ApplicationBar.BackgroundColor = Data.AppResources.UiScheme.AppBarBackgroundColor;
            ApplicationBar.ForegroundColor = Data.AppResources.UiScheme.AppBarForegroundColor;
        }

        ProfileBase CurrentProfile
        {
            get { return PivotContainer.SelectedItem is PivotItem ? ((PivotItem)PivotContainer.SelectedItem).DataContext as ProfileBase : null; }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // A first start shows the tutorial once, then goes on to adding an account.
            if (AppData.Instance.Profiles.Count == 0)
            {
                if (AppData.Instance.Settings.TutorialComplete)
                    Helper.Navigate.AddProfile(this, true);
                else
                    Helper.Navigate.ShowTutorial(this);
                return;
            }

            // The main page is the app's root once there is an account: the sign-in pages before it
            // are left, and the back key leaves the app from here.
            while (NavigationService.CanGoBack)
                NavigationService.RemoveBackEntry();

            // An account that a phone sign-in has just made has no name yet: it is asked for one first.
            WimProfile made = StartProfileSelectedIndex >= 0 && StartProfileSelectedIndex < AppData.Instance.Profiles.Count ? AppData.Instance.Profiles[StartProfileSelectedIndex] as WimProfile : null;
            if (made != null && made.PhoneRegistrationContext != null && made.PhoneRegistrationContext.AutoCreated)
            {
                ShowProfile = StartProfileSelectedIndex;
                StartProfileSelectedIndex = -1;
                Helper.Navigate.IcqAskName(this, made);
                return;
            }

            // Push notifications are offered until the user has chosen.
            if (!AppData.Instance.Settings.PushNotificationsHasValue)
                Helper.PopupManager.PushNotificationsInvitation();

            int index = ShowProfile >= 0 ? ShowProfile : StartProfileSelectedIndex >= 0 ? StartProfileSelectedIndex : PivotContainer.SelectedIndex;
            ShowProfile = StartProfileSelectedIndex = -1;
            FillPivot(index);
            ProfileBase.OnListUpdated += Profile_ListChanged;
            AppData.Instance.Settings.PropertyChanged += Settings_PropertyChanged;

            // Back from a chat: the tapped contact is brought into view.
            ContactList list = PivotContainer.SelectedItem is PivotItem ? ((PivotItem)PivotContainer.SelectedItem).Content as ContactList : null;
            if (e.NavigationMode == NavigationMode.Back && list != null && LastTappedContact != null && list.Items.Contains(LastTappedContact))
                list.ScrollIntoView(LastTappedContact);
        }

        /// <summary>
        /// The back key that leaves the app tells once what happens to messages then: with push on,
        /// that they come as notifications; with push off, it offers to turn it on.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            AppSettings settings = AppData.Instance.Settings;
            if (e.Cancel || NavigationService.CanGoBack || AppData.Instance.Profiles.Count == 0 || settings.ShowPushInformation)
                return;
            e.Cancel = true;
            settings.ShowPushInformation = true;
            if (settings.PushNotificationsOn)
                Helper.PopupManager.ExitWithPushPopup();
            else
                Helper.PopupManager.ExitWithoutPushPopup();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            ProfileBase.OnListUpdated -= Profile_ListChanged;
            AppData.Instance.Settings.PropertyChanged -= Settings_PropertyChanged;
            foreach (ProfileBase profile in AppData.Instance.Profiles)
                profile.PropertyChanged -= Profile_PropertyChanged;
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Rebuilds the pivot from the profiles and selects the given index when it is valid.
        /// </summary>
        void FillPivot(int index)
        {
            PivotContainer.Items.Clear();
            foreach (ProfileBase profile in AppData.Instance.Profiles)
            {
                profile.PropertyChanged -= Profile_PropertyChanged;
                profile.PropertyChanged += Profile_PropertyChanged;
                var list = new ContactList { ItemsSource = ListItems(profile) };
                PivotContainer.Items.Add(new PivotItem { Header = string.IsNullOrEmpty(profile.DisplayName) ? profile.Login : profile.DisplayName, DataContext = profile, Content = list });
            }
            if (index >= 0 && index < PivotContainer.Items.Count)
                PivotContainer.SelectedIndex = index;
        }

        /// <summary>
        /// What the contact list of a profile shows: with groups on, each group's header followed by
        /// its contacts; with groups off, the contacts alone. Contacts that their Filter hides (offline
        /// ones, unless shown) are left out, and the rest go in the app's contact order. The list is a
        /// snapshot, as the server thread replaces the groups.
        /// </summary>
        internal static List<object> ListItems(ProfileBase profile)
        {
            var items = new List<object>();
            lock (profile.InternalSync)
            {
                if (!AppData.Instance.Settings.ShowGroups)
                {
                    items.AddRange(profile.Groups.SelectMany(g => g.Contacts).Distinct().Where(c => c.Filter(string.Empty)).OrderBy(c => c, AppData.Instance.ContactComparer));
                    return items;
                }
                foreach (GroupBase group in profile.Groups)
                {
                    items.Add(new UiGroup(profile, group));
                    items.AddRange(group.Contacts.Where(c => c.Filter(string.Empty)).OrderBy(c => c, AppData.Instance.ContactComparer));
                }
            }
            return items;
        }

        void Refresh(ProfileBase profile)
        {
            Dispatcher.BeginInvoke(() =>
            {
                foreach (PivotItem item in PivotContainer.Items.OfType<PivotItem>().Where(i => profile == null || i.DataContext == profile))
                    ((ContactList)item.Content).ItemsSource = ListItems((ProfileBase)item.DataContext);
            });
        }

        /// <summary>
        /// Raised by the profile (the sender) off the UI thread when its contact list changes.
        /// </summary>
        void Profile_ListChanged(object sender, EventArgs e)
        {
            if (sender is ProfileBase)
                Refresh((ProfileBase)sender);
        }

        /// <summary>
        /// Presence changes what the list shows or its order ("Groups").
        /// </summary>
        void Profile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Groups")
                Refresh((ProfileBase)sender);
        }

        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowOffline" || e.PropertyName == "ShowGroups")
                Refresh(null);
        }

        private void Status_Click(object sender, EventArgs e)
        {
            Helper.Navigate.SelectStatus(this, CurrentProfile);
        }

        private void Search_Click(object sender, EventArgs e)
        {
            Helper.Navigate.Search(this, CurrentProfile);
        }

        private void AddProfile_Click(object sender, EventArgs e)
        {
            Helper.Navigate.AddProfile(this);
        }

        private void Settings_Click(object sender, EventArgs e)
        {
            Helper.Navigate.Settings(this, Helper.Navigate.SettingsGroup.List);
        }

        private void Notifications_Click(object sender, EventArgs e)
        {
            Helper.Navigate.Notifications(this);
        }

        private void About_Click(object sender, EventArgs e)
        {
            Helper.Navigate.ICQAbout(this);
        }
    }
}
