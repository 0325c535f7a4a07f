/*
 * Shows an incoming authorization request from a contact and lets the user accept or decline it,
 * optionally choosing a group or creating a new one first. The caller sets the static Contact,
 * IntroduceText and OpenChatOnCreated before navigating here. OnNavigatedTo then copies the
 * contact's profile into the static Profile and fills the group picker with that profile's
 * non-virtual groups. Both Accept and Decline require the profile to be online and reply through
 * Profile.AuthReply. When a chat should open for a contact not yet in the list, the page adds the
 * contact and waits for ProfileBase.OnListUpdated, with a 30-second DispatcherTimer as the
 * fallback; OnNavigatingFrom tears both down.
 */
namespace TELDERIA.UI
{
    using global::TELDERIA.Data;
    using global::TELDERIA.Localization;
    using global::TELDERIA.Server;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    public partial class IncomingAuthRequestPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set by the caller before navigating here; if it is null, OnNavigatedTo leaves the page
        /// at once.
        /// </summary>
        internal static ContactBase Contact;
        internal static string IntroduceText;
        /// <summary>
        /// When true, Accept may also add the contact to the list and open its chat once the list
        /// update arrives.
        /// </summary>
        internal static bool OpenChatOnCreated;

        /// <summary>
        /// Static, so all instances of the page share it; it is refreshed from Contact on every
        /// navigation to the page.
        /// </summary>
        private static ProfileBase Profile;

        /// <summary>
        /// Non-null only while Accept is waiting for the contact list update; OnTimerTick,
        /// OnListUpdatedAfterAdded and OnNavigatingFrom each stop and clear it.
        /// </summary>
        private DispatcherTimer _timer;

        public IncomingAuthRequestPage()
        {
            this.InitializeComponent();

            // apply AppBar theme
            this.ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
            this.ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;

            // apply localisation in AppBar
            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = UI.BAR_Accept;
            (this.ApplicationBar.Buttons[1] as ApplicationBarIconButton).Text = UI.BAR_Decline;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // With no contact there is nothing to show, so return to the previous page, or to the
            // main page when the back stack is empty.
            if (Contact == null)
            {
                if (this.NavigationService.CanGoBack)
                    this.NavigationService.GoBack();
                else
                    Helper.Navigate.MainPage(this);
                return;
            }

            Profile = Contact.Profile;

            this.LayoutRoot.DataContext = Contact;

            this.IntroduceMessage.Text = IncomingAuthRequestPage.IntroduceText;

            // Virtual groups are left out; the array is a snapshot, so OnGroupAdded rebuilds it
            // after a new group appears.
            this.GroupSelector.ItemsSource = Profile.Groups.Where(x => !x.IsVirtual).ToArray();
        }

        private void hyperlinkButton2_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the app bar keeps Accept and Decline from being pressed behind the popup;
            // every path that closes the popup shows the bar again.
            this.CreateGroupPopup.IsOpen = true;
            this.ApplicationBar.IsVisible = false;
        }

        private void CreateGroupControl_OkHandler(object sender, EventArgs e)
        {
            // The indeterminate progress bar doubles as a busy flag, so a second OK during
            // creation, or an empty name, does nothing.
            if (!this.performanceProgressBar1.IsIndeterminate && !String.IsNullOrEmpty(this.CreateGroupControl.NewName))
            {
                // The handler is subscribed before AddGroup so that an update raised during the
                // call is not missed.
                ProfileBase.OnListUpdated += this.OnGroupAdded;
                Profile.AddGroup(this.CreateGroupControl.NewName);
                this.performanceProgressBar1.IsIndeterminate = true;
            }
        }

        private void OnGroupAdded(object a, EventArgs d)
        {
            // OnListUpdated is static and can be raised for any profile; only this page's profile
            // counts, and the handler removes itself after the first match.
            if (a == Profile)
            {
                ProfileBase.OnListUpdated -= this.OnGroupAdded;
                // The control updates are queued through the Dispatcher so they run on the UI
                // thread.
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.GroupSelector.ItemsSource = null;
                    this.GroupSelector.ItemsSource = Profile.Groups.Where(x => !x.IsVirtual).ToArray();

                    // The new group is found by name among the non-virtual groups; if none
                    // matches, the picker keeps whatever selection the control gives it.
                    var createdGroup = Profile.Groups.FirstOrDefault(g => !g.IsVirtual && g.Name == this.CreateGroupControl.NewName);

                    if (createdGroup != null)
                    {
                        this.GroupSelector.SelectedItem = createdGroup;
                    }

                    this.CreateGroupPopup.IsOpen = false;
                    this.ApplicationBar.IsVisible = true;
                    this.performanceProgressBar1.IsIndeterminate = false;
                });
            }
        }

        private void CreateGroupControl_CancelHandler(object sender, EventArgs e)
        {
            this.CreateGroupPopup.IsOpen = false;
            this.ApplicationBar.IsVisible = true;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // While the popup is open, Back only closes it and cancels the navigation instead of
            // leaving the page.
            if (this.CreateGroupPopup.IsOpen)
            {
                this.CreateGroupPopup.IsOpen = false;
                this.ApplicationBar.IsVisible = true;
                e.Cancel = true;
            }

            base.OnBackKeyPress(e);
        }

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Removing a handler that was never added has no effect, so this runs every time;
            // stopping the timer keeps its tick from navigating after the page is gone.
            ProfileBase.OnListUpdated -= this.OnListUpdatedAfterAdded;

            if (this._timer != null)
            {
                this._timer.Stop();
                this._timer = null;
            }

            base.OnNavigatingFrom(e);
        }

        private void ApplicationBarIconButton_Accept_Click(object sender, EventArgs e)
        {
            // While offline, both reply buttons only show a message and change nothing.
            if (Profile.State != ClientState.Online)
            {
                MessageBox.Show(String.Format(UI.NotEnableIfOffline, UI.ClientState_Offline));
            }
            else if (!Profile.HasContact(Contact.Id, false))
            {
                // This branch runs when Profile.HasContact(Contact.Id, false) returns false.
                this.performanceProgressBar2.IsIndeterminate = true;

                this.ApplicationBar.IsVisible = false;

                // With nothing selected, the code falls back to the first of all the profile's
                // groups, virtual ones included.
                var selectedGroup = (GroupBase)this.GroupSelector.SelectedItem ?? Profile.Groups.First();

                // The reply is sent and the stored request cleared before any list change or
                // navigation below.
                Profile.AuthReply(Contact, true);
                Contact.AuthRequest = null;

                if (OpenChatOnCreated)
                {
                    // If the contact is already in the list after the reply and is not marked
                    // IsNotInList, there is nothing to add, so the page just leaves.
                    if (Profile.HasContact(Contact, false) && !Profile.GetContactById(Contact.Id, true).IsNotInList)
                    {
                        if (this.NavigationService.CanGoBack)
                        {
                            this.NavigationService.GoBack();
                        }
                        else
                        {
                            Helper.Navigate.MainPage(this);
                        }
                    }
                    else if (!String.IsNullOrEmpty(this.IntroduceMessage.Text))
                    {
                        // The contact is added with UI.AuthorizationRequest as the message, and
                        // the page waits up to 30 seconds for the list update. Whichever of
                        // OnListUpdatedAfterAdded and OnTimerTick runs first stops the other.
                        this._timer = new DispatcherTimer();
                        this._timer.Interval = new TimeSpan(0, 0, 30);
                        this._timer.Tick += this.OnTimerTick;
                        this._timer.Start();

                        // The handler is subscribed before AddContact so that an update raised
                        // during the call is caught.
                        ProfileBase.OnListUpdated += this.OnListUpdatedAfterAdded;
                        Profile.AddContact(selectedGroup, Contact.Id, this.FriendlyName.Text, UI.AuthorizationRequest);
                    }
                    else
                    {
                        // With an empty introduce text the controls are restored and only a
                        // message is shown; the page stays open.
                        this.performanceProgressBar2.IsIndeterminate = false;
                        this.ApplicationBar.IsVisible = true;
                        MessageBox.Show(UI.EmptyAuthRequest);
                    }
                }
                else
                {
                    this.performanceProgressBar2.IsIndeterminate = false;
                    this.ApplicationBar.IsVisible = true;

                    if (this.NavigationService.CanGoBack)
                    {
                        this.NavigationService.GoBack();
                    }
                    else
                    {
                        Helper.Navigate.MainPage(this);
                    }
                }
            }
            else
            {
                // The contact is already in the list, so the page leaves first and then clears the
                // request and sends the reply.
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
                else
                {
                    Helper.Navigate.MainPage(this);
                }
                Contact.AuthRequest = null;
                Profile.AuthReply(Contact, true);
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopping and clearing the timer makes this tick fire only once.
            this._timer.Stop();
            this._timer = null;

            ProfileBase.OnListUpdated -= this.OnListUpdatedAfterAdded;

            this.performanceProgressBar2.IsIndeterminate = false;
            this.ApplicationBar.IsVisible = true;
            // After the timeout the page asks the profile to refresh its contact list, then tells
            // the user and leaves.
            Profile.BeginUpdateContactList();

            MessageBox.Show(UI.MSG_Timeout);

            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
            {
                Helper.Navigate.MainPage(this);
            }
        }


        private void ApplicationBarIconButton_Decline_Click(object sender, EventArgs e)
        {
            if (Profile.State != ClientState.Online)
            {
                MessageBox.Show(String.Format(UI.NotEnableIfOffline, UI.ClientState_Offline));
            }
            else
            {
                // Declining sends a negative reply and clears the stored request before leaving.
                Profile.AuthReply(Contact, false);
                Contact.AuthRequest = null;

                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
                else
                {
                    Helper.Navigate.MainPage(this);
                }
            }
        }

        private void OnListUpdatedAfterAdded(object a, EventArgs d)
        {
            if (a == Profile)
            {
                ProfileBase.OnListUpdated -= this.OnListUpdatedAfterAdded;
                this.Dispatcher.BeginInvoke(() =>
                                              {
                                                  // Stopping the timer here keeps the timeout path
                                                  // from also running.
                                                  this._timer.Stop();
                                                  this._timer = null;
                                                  this.performanceProgressBar2.IsIndeterminate = false;
                                                  this.ApplicationBar.IsVisible = true;

                                  // открываем чат если его еще нет в списке открытых чатов
                                  if (!AppData.Instance.OpenChats.Contains(Contact))
                                                      AppData.Instance.OpenChats.Add(Contact);

                                  if (this.NavigationService.CanGoBack)
                                  {
                                      this.NavigationService.GoBack();
                                  }
                                  else
                                  {
                                      Helper.Navigate.MainPage(this);
                                  }
                                              });
            }
        }

        #region ItemsContol events
        //преход на экран деталей
        private void ContactItem_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Opens the profile details of the requesting contact within Profile.
            Helper.Navigate.Profile(this, Profile, Contact.Id, false, 0);
        }

        /// <summary>
        /// открыть picker при первом нажатии, следующее нажатие пропускается
        /// </summary>
        private void listPicker_OpenOnTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var picker = (ListPicker)sender;

            // Tag holds the toggle state: the first tap opens the picker and sets it, and the next
            // tap only clears it.
            if (picker.Tag != null)
            {
                picker.Tag = null;
            }
            else
            {
                picker.Tag = true;
                picker.Open();
            }
        }
        #endregion

        #region ControlsEvents

        /// <summary>
        /// Анимация нажатия на любой из элементов, если в tag-е задана желаемая анимация 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseDownDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            // Press, release and leave all delegate to Helper; release and leave play the same
            // storyboard.
            Helper.PlayTilePressStoryboard(sender as FrameworkElement);
        }

        /// <summary>
        /// Анимация отпускания на любой из элементов, если в tag-е задана желаемая анимация 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseUpDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        /// <summary>
        /// Анимация выхода из любого из элементов, если в tag-е задана желаемая анимация 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseLeaveDefaultAnimation(object sender, MouseEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        #region действия для контролов по фокусировке
        private void FriendlyName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus switches the text box to the new theme and losing focus restores the old one,
            // so these two handlers work as a pair.
            Helper.RefreshControlToNewTheme(sender as Control);
        }

        private void FriendlyName_LostFocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToOldTheme(sender as Control);
        }
        #endregion
        #endregion
    }
}
