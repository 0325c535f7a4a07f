using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using TELDERIA.Server;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace TELDERIA.UI
{
    /// <summary>
    /// Contact lists of the accounts, one pivot item per profile of AppData.Instance.Profiles, in the
    /// same order. Without profiles the page goes on to adding one.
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

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (AppData.Instance.Profiles.Count == 0)
            {
                Helper.Navigate.AddProfile(this, true);
                return;
            }

            int index = ShowProfile >= 0 ? ShowProfile : StartProfileSelectedIndex >= 0 ? StartProfileSelectedIndex : PivotContainer.SelectedIndex;
            ShowProfile = StartProfileSelectedIndex = -1;
            FillPivot(index);
            ProfileBase.OnListUpdated += Profile_OnListUpdated;

            // Back from a chat: the tapped contact is brought into view.
            ListBox list = PivotContainer.SelectedItem is PivotItem ? ((PivotItem)PivotContainer.SelectedItem).Content as ListBox : null;
            if (e.NavigationMode == NavigationMode.Back && list != null && LastTappedContact != null && list.Items.Contains(LastTappedContact))
                list.ScrollIntoView(LastTappedContact);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            ProfileBase.OnListUpdated -= Profile_OnListUpdated;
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
                var list = new ListBox { ItemsSource = GetContacts(profile), ItemTemplate = (DataTemplate)Resources["ContactTemplate"] };
                PivotContainer.Items.Add(new PivotItem { Header = string.IsNullOrEmpty(profile.DisplayName) ? profile.Login : profile.DisplayName, DataContext = profile, Content = list });
            }
            if (index >= 0 && index < PivotContainer.Items.Count)
                PivotContainer.SelectedIndex = index;
        }

        /// <summary>
        /// Contacts of all groups of the profile; a snapshot, as the server thread replaces the lists.
        /// </summary>
        static List<ContactBase> GetContacts(ProfileBase profile)
        {
            lock (profile.InternalSync)
            {
                return profile.Groups.SelectMany(g => g.Contacts).Distinct().ToList();
            }
        }

        /// <summary>
        /// Raised by the profile (the sender) off the UI thread when its contact list changes.
        /// </summary>
        void Profile_OnListUpdated(object sender, EventArgs e)
        {
            var profile = sender as ProfileBase;
            if (profile == null)
                return;
            Dispatcher.BeginInvoke(() =>
            {
                foreach (PivotItem item in PivotContainer.Items.OfType<PivotItem>().Where(i => i.DataContext == profile))
                    ((ListBox)item.Content).ItemsSource = GetContacts(profile);
            });
        }

        private void Contact_Tap(object sender, GestureEventArgs e)
        {
            var contact = ((FrameworkElement)sender).DataContext as ContactBase;
            if (contact == null)
                return;
            LastTappedContact = contact;
            Helper.Navigate.Chat(this, contact);
        }

        private void AddProfile_Click(object sender, EventArgs e)
        {
            Helper.Navigate.AddProfile(this);
        }

        private void Settings_Click(object sender, EventArgs e)
        {
            Helper.Navigate.Settings(this, Helper.Navigate.SettingsGroup.List);
        }
    }
}
