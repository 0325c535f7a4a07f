/*
 * Adds a contact to a profile using static fields that are set before navigating here: Contact, if
 * set, wins over Uin and Friendly. On arrival the name box is filled. The app bar button checks
 * that the profile is online and the contact is not already listed. It then sends the add request,
 * subscribes to the static BuddyAdded event and starts a 30-second timer. Whichever comes first,
 * the event or the timer, restores the UI and leaves the page, and OnNavigatingFrom stops any
 * timer still running.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TELDERIA.Server;

namespace TELDERIA.UI
{
    public partial class AddContactPage : PhoneApplicationPage
    {
        /// <summary>
        /// These fields are static, so they are shared by every instance. If both Contact and Uin
        /// are null, the page navigates away as soon as it opens.
        /// </summary>
        public static TELDERIA.Server.ProfileBase Profile;
        public static TELDERIA.Server.ContactBase Contact;
        public static string Uin, Friendly;
        /// <summary>
        /// Non-null only while an add request is waiting for BuddyAdded or for its timeout.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer;

        public AddContactPage()
        {
            InitializeComponent();

            ApplicationBar.BackgroundColor = Data.AppResources.UiScheme.AppBarBackgroundColor;
            ApplicationBar.ForegroundColor = Data.AppResources.UiScheme.AppBarForegroundColor;
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = Localization.UI.BAR_AddContact;

            // When the colour scheme changes, the two text boxes are restyled to the unfocused
            // theme.
            Data.AppData.Instance.Resources.PropertyChanged += (a, d) => {
                if (d.PropertyName == "Scheme")
                {
                    Helper.RefreshControlToOldTheme(FriendlyName);
                    Helper.RefreshControlToOldTheme(AuthRequest);
                }
            };
            checkMy.Loaded += Helper.RefreshUIComponentsStyle;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            TELDERIA.Server.ContactBase contact = Contact;
            string uin = Uin;

            // With no contact and no identifier there is nothing to add, so go back, or go to the
            // main page when there is no back history.
            if (contact == null && uin == null)
            {
                if (this.NavigationService.CanGoBack)
                    this.NavigationService.GoBack();
                else
                    Helper.Navigate.MainPage(this);
            }
            else if (e.NavigationMode != System.Windows.Navigation.NavigationMode.Back)
            {
                // This is skipped when returning via Back, so what the user typed is kept. The
                // name falls back to the identifier. For example, a Contact with an empty
                // DisplayName and Id "123" shows "123".
                string name;
                if (Contact != null)
                {
                    name = Contact.DisplayName;
                    if (string.IsNullOrEmpty(name))
                        name = Contact.Id;
                }
                else
                {
                    name = Friendly;
                    if (string.IsNullOrEmpty(name))
                        name = Uin;
                }

                FriendlyName.Text = name;

                // The group picker stays hidden until the select-group link is clicked.
                this.SelectGroupPanel.Visibility = System.Windows.Visibility.Collapsed;
                this.hyperlinkButton1.Visibility = System.Windows.Visibility.Visible;

                // The checkbox only applies to torvonoContact, and its value is only sent on that
                // branch.
                checkMy.Visibility = (Contact != null && Contact is Server.Torvono.torvonoContact) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        void listPicker_OpenOnTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Tag works as a toggle: a tap with a null Tag sets it and opens the picker, and the
            // next tap only clears it. So taps alternate between opening and not opening.
            var lp = sender as Microsoft.Phone.Controls.ListPicker;
            if (lp.Tag == null)
            {
                lp.Tag = true;
                lp.Open();
            }
            else
                lp.Tag = null;
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Adding needs an online profile. Otherwise a message is shown and nothing is sent.
            if (Profile.State != TELDERIA.Server.ClientState.Online)
            {
                MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
                return;
            }
            else if (Profile.HasContact(Contact != null ? Contact.Id : Uin, false))
            {
                // An existing contact counts as already added only if its group is listed and
                // authorized. If not, the code falls through and re-sends the add request. A
                // listed Uin always just goes back.
                if (Contact != null)
                {
                    TELDERIA.Server.GroupBase gr = Contact.GetGroup(true);
                    if (gr != null && !gr.IsNotInList && !gr.IsUnauthorized)
                    {
                        base.NavigationService.GoBack();
                        return;
                    }
                }
                else
                {
                    base.NavigationService.GoBack();
                    return;
                }
            }

            // The authorization request text is mandatory.
            if (string.IsNullOrEmpty(AuthRequest.Text))
            {
                MessageBox.Show(Localization.UI.EmptyAuthRequest);
                return;
            }

            // The app bar is hidden so the button cannot be tapped again while the request is
            // pending.
            performanceProgressBar2.IsIndeterminate = true;
            ApplicationBar.IsVisible = false;

            // With no group chosen, the request goes to the profile's first group.
            TELDERIA.Server.GroupBase group = listPicker1.SelectedItem as TELDERIA.Server.GroupBase;
            if (group == null)
                group = Profile.Groups.First();

            // On timeout, stop listening and restore the UI. Then ask the profile to refresh its
            // contact list, since the add may still have gone through, report the timeout and
            // leave.
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 30);
            timer.Tick += new EventHandler((a, d) =>
            {
                timer.Stop();
                timer = null;
                TELDERIA.Server.ProfileBase.BuddyAdded -= profile_BuddyAdded;

                performanceProgressBar2.IsIndeterminate = false;
                ApplicationBar.IsVisible = true;

                Profile.BeginUpdateContactList();

                MessageBox.Show(Localization.UI.MSG_Timeout);

                if (base.NavigationService.CanGoBack)
                    base.NavigationService.GoBack();
                else
                    Helper.Navigate.MainPage(this);
            });
            timer.Start();

            // BuddyAdded is static and is raised for every profile, hence the sender check in the
            // handler.
            TELDERIA.Server.ProfileBase.BuddyAdded += profile_BuddyAdded;

            if (Contact != null)
            {
                // Only the torvono variant takes the checkMy value, which is why the checkbox is
                // shown only for torvono contacts.
                if (Contact is TELDERIA.Server.Torvono.torvonoContact)
                {
                    (Profile as TELDERIA.Server.Torvono.TorvonoProfile).AddContact(group,
                        TELDERIA.Server.Torvono.torvonoContact.ContactType.Contact,
                        Contact.Id, this.FriendlyName.Text, this.AuthRequest.Text, checkMy.IsChecked.Value);
                }
                else
                {
                    Profile.AddContact(group,
                        Contact.Id, this.FriendlyName.Text, this.AuthRequest.Text);
                }
            }
            else
            {
                Profile.AddContact(group,
                    Uin, this.FriendlyName.Text, this.AuthRequest.Text);
            }
        }

        /// <summary>
        /// A true Data value selects the failure message. The handler unsubscribes at once, so it
        /// runs at most once per request.
        /// </summary>
        void profile_BuddyAdded(object sender, DataEventArgs<bool> e)
        {
            if (sender == Profile)
            {
                TELDERIA.Server.ProfileBase.BuddyAdded -= profile_BuddyAdded;

                // UI work is marshalled to the dispatcher. GoBack triggers OnNavigatingFrom, which
                // stops the pending timer.
                Dispatcher.BeginInvoke(() =>
                {
                    string msg = e.Data ? TELDERIA.Localization.UI.Msg_ContactAddingFails : TELDERIA.Localization.UI.Msg_ContactAdd;
                    MessageBoxResult result = MessageBox.Show(msg);

                    this.performanceProgressBar2.IsIndeterminate = false;
                    this.ApplicationBar.IsVisible = true;
                    this.NavigationService.GoBack();

                    // The added contact is looked up by Contact.Id first, then by Uin, and is
                    // added to the open chats if it is not already there.
                    TELDERIA.Server.ContactBase c = null;
                    if (Contact != null)
                        c = Profile.GetContactById(Contact.Id, true);
                    if (c == null && !string.IsNullOrEmpty(Uin))
                        c = Profile.GetContactById(Uin, true);

                    if (c != null && !string.IsNullOrEmpty(c.Id) && !Data.AppData.Instance.OpenChats.Contains(c))
                        Data.AppData.Instance.OpenChats.Add(c);
                });
            }
        }

        void hyperlinkSelectGroup_Click(object sender, RoutedEventArgs e)
        {
            // Virtual groups are excluded from the picker.
            listPicker1.ItemsSource = Profile.Groups.Where(a => !a.IsVirtual).ToArray();

            this.hyperlinkButton1.Visibility = System.Windows.Visibility.Collapsed;
            this.SelectGroupPanel.Visibility = System.Windows.Visibility.Visible;
        }

        void hyperlinkNewGroup_Click(object sender, RoutedEventArgs e)
        {
            // After the popup creates a group, the picker is refilled and the group whose name
            // matches the entered string is selected.
            Helper.PopupManager.CreateGroup(Profile, new Action<string>((s) =>
            {
                listPicker1.ItemsSource = null;
                listPicker1.ItemsSource = Profile.Groups.Where(a => !a.IsVirtual).ToArray();

                var gr = Profile.Groups.FirstOrDefault(a => !a.IsVirtual && a.Name == s);

                if (gr != null)
                    listPicker1.SelectedItem = gr;
            }));
        }

        /// <summary>
        /// The timer is stopped on any navigation away, but the BuddyAdded subscription is removed
        /// only when going Back.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }

            if (e.NavigationMode == NavigationMode.Back)
                TELDERIA.Server.ProfileBase.BuddyAdded -= profile_BuddyAdded;

            base.OnNavigatingFrom(e);
        }

        /// <summary>
        /// Focused text boxes switch to the new theme, and on losing focus they switch back to the
        /// old one.
        /// </summary>
        void textbox_GotFocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToNewTheme(sender as Control);
        }

        void textbox_LostFocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToOldTheme(sender as Control);
        }

        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.AutoStyleApplicationBarForScrollviewer(sender as ScrollViewer);
        }
    }
}
