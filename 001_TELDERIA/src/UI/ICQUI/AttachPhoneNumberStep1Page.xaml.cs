/*
 * Collects a phone number and a country for the profile whose login arrives in the "profile" query
 * string, asks PhoneRegistrationController to send an SMS code, and passes the returned
 * registration state and the profile to the step 2 page through its static fields before
 * navigating there. Step 2 reports its outcome through the static Step2Result, which this page
 * reads when navigated back to and turns into a message; a success also navigates to the main page
 * and calls bye on the profile. The countrySelecting flag marks a trip to the country selection
 * page, so that on return the page takes SelectCountryPage.SelectedCountry. Controller handlers
 * are added for each send and both are removed by whichever event fires first.
 */
namespace TELDERIA.UI
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Net.NetworkInformation;
    using Microsoft.Phone.Shell;
    using Localization;
    using Data;
    using UI.Controls;
    using Country = Localization.Country;
    using TELDERIA.Server.Wim;

    /// <summary>
    /// AttachPhoneNumberStep1Page
    /// </summary>
    public partial class AttachPhoneNumberStep1Page : PhoneApplicationPage
    {
        /// <summary>
        /// Set while the country selection page is open
        /// </summary>
        private bool countrySelecting = false;

        /// <summary>
        /// Profile
        /// </summary>
        private WimProfile profile;

        /// <summary>
        /// registrationState
        /// </summary>
        private PhoneRegistrationState registrationState;

        /// <summary>
        /// Step2Result
        /// </summary>
        public static AttachPhoneNumberResult Step2Result;

        /// <summary>
        /// AttachPhoneNumberStep1Page constructor
        /// </summary>
        public AttachPhoneNumberStep1Page()
        {
            InitializeComponent();

            ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).Text = UI.ContinueButton;

            this.ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
            this.ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;
        }

        /// <summary>
        /// OnNavigatedTo
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The page must be opened with a "profile" parameter, since the query string indexer
            // throws when the key is missing.
            var from = NavigationContext.QueryString["profile"];

            // Only WimProfile instances are searched, and the first whose Login matches wins; with
            // no match the result is null.
            var profile = (from p in AppData.Instance.Profiles.OfType<WimProfile>() where p.Login == @from select p).FirstOrDefault();
            this.profile = profile;

            // With no matching profile the page leaves, going back when there is history and
            // otherwise to the main page.
            if (this.profile == null)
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

            // A back navigation here is a return either from country selection or from step 2; the
            // flag and Step2Result tell the two apart.
            if (e.NavigationMode == NavigationMode.Back)
            {
                // The selection is taken only when this page opened the selection page and a
                // country came back, so a cancelled selection keeps the current country.
                if (this.countrySelecting && SelectCountryPage.SelectedCountry != null)
                {
                    this.Country.DataContext = SelectCountryPage.SelectedCountry;
                }

                // None, the value set on forward navigation, matches no case and shows nothing.
                switch (AttachPhoneNumberStep1Page.Step2Result)
                {
                    // A wrong code and a network error both leave the user here, so continuing
                    // again requests a fresh code.
                    case AttachPhoneNumberResult.SmsError:
                        MessageBox.Show(UI.IncorrectSMSCode, AppData.AppName, MessageBoxButton.OK);
                        break;

                    case AttachPhoneNumberResult.Success:
                        // The message is formatted with the attached number as the first argument
                        // and the AimId as the second, both read from the profile's session data.
                        var message = string.Format(UI.AttachPhoneNumberSuccessMessage, this.profile.SessionState.data.myInfo.AttachedPhoneNumber, this.profile.SessionState.data.myInfo.AimId);

                        MessageBox.Show(message, AppData.AppName, MessageBoxButton.OK);
                        Helper.Navigate.MainPage(this);

                        // bye is called on the profile after navigation to the main page has been
                        // requested.
                        this.profile.bye();
                        break;

                    case AttachPhoneNumberResult.AlreadyAttached:
                        MessageBox.Show(UI.PhoneNumberAlreadyAttached, AppData.AppName, MessageBoxButton.OK);
                        Helper.Navigate.MainPage(this);
                        break;

                    case AttachPhoneNumberResult.NetworkError:
                        MessageBox.Show(UI.CommonNetworkError, AppData.AppName, MessageBoxButton.OK);
                        break;
                }
            }
            else
            {
                // Clearing the static result on forward navigation stops an outcome from an
                // earlier attach attempt from being shown again.
                AttachPhoneNumberStep1Page.Step2Result = AttachPhoneNumberResult.None;

                // The default country is matched on the region part of the current culture name,
                // for example "US" from "en-US"; with no match the DataContext is null and the
                // send step asks for a country first.
                this.Country.DataContext = Localization.Country.CountryCodes.Where(country => country.Id == CultureInfo.CurrentCulture.Name.Split('-').LastOrDefault()).FirstOrDefault();
            }

            // Cleared on every arrival, so only the return that directly follows a country
            // selection applies SelectedCountry.
            this.countrySelecting = false;
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Called when the textbox gets focus
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The event data</param>
        private void textbox_GotFocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToNewTheme(sender as Control);
        }

        /// <summary>
        /// Called when the textbox loses focus
        /// </summary>
        /// <param name="sender">The object raising the event</param>
        /// <param name="e">The event data</param>
        private void textbox_Lostfocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToOldTheme(sender as Control);
        }

        /// <summary>
        /// PhoneNumber_TextChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void PhoneNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit hides both validation messages until the next send attempt.
            this.PhoneEmpty.Visibility = Visibility.Collapsed;
            this.PhoneInvalild.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// MouseDownDefaultAnimation
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MouseDownDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTilePressStoryboard(sender as FrameworkElement);
        }

        /// <summary>
        /// MouseUpDefaultAnimation
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MouseUpDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        /// <summary>
        /// MouseLeaveDefaultAnimation
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MouseLeaveDefaultAnimation(object sender, MouseEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        /// <summary>
        /// Grid_Tap
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Grid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The flag is set before leaving so that OnNavigatedTo applies the chosen country on
            // return; the current country is passed as the starting selection.
            this.countrySelecting = true;
            Helper.Navigate.SelectCountry(this, this.Country.DataContext as Country, true);
        }

        /// <summary>
        /// ApplicationBarIconButton_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Checks run in order (network, empty number, country) and the first failing one ends
            // the click without a request.
            if (!DeviceNetworkInformation.IsNetworkAvailable)
            {
                MessageBox.Show(string.Format(UI.NotEnableIfOffline, UI.ClientState_Offline));
                return;
            }

            // Only emptiness is checked here; no format check is made, and a failed request shows
            // PhoneInvalild in the failure handler.
            if (string.IsNullOrEmpty(this.PhoneNumber.Text))
            {
                this.PhoneEmpty.Visibility = Visibility.Visible;
                return;
            }

            // With no country set the selection page opens with nothing preselected; the user must
            // press continue again after choosing.
            if (this.Country.DataContext == null)
            {
                this.countrySelecting = true;
                Helper.Navigate.SelectCountry(this, null, true);
                return;
            }

            // Input is locked by showing the sending panel and hiding the app bar until one of the
            // two handlers restores it.
            this.SendingPanel.Visibility = Visibility.Visible;
            this.ProgressBar.IsIndeterminate = true;

            this.ApplicationBar.IsVisible = false;

            // Both handlers are added before the request so that an event raised during the call
            // is not missed.
            PhoneRegistrationController.Failed += this.ProfileRequestCodeFailedHandler;
            PhoneRegistrationController.SmsRequested += this.ProfileRequestCodeHandler;

            // The cast relies on the country check above, so a country is always set here.
            PhoneRegistrationController.RegisterPhone(((Country)this.Country.DataContext).CountryCode, this.PhoneNumber.Text);
        }

        /// <summary>
        /// ProfileRequestCodeFailedHandler
        /// </summary>
        /// <param name="a">a</param>
        /// <param name="d">d</param>
        private void ProfileRequestCodeFailedHandler(object a, DataEventArgs<string> d)
        {
            // Both handlers are removed together, since only one of the two events is awaited per
            // request; left on the static events, a later request such as a resend from step 2
            // would also reach this page.
            PhoneRegistrationController.Failed -= this.ProfileRequestCodeFailedHandler;
            PhoneRegistrationController.SmsRequested -= this.ProfileRequestCodeHandler;

            // UI changes go through the Dispatcher because the event can be raised off the UI
            // thread.
            this.Dispatcher.BeginInvoke(() =>
            {
                Helper.NotificationManager.ShowError(UI.CommonNetworkError, UI.ErrorMessageHeader);

                // The invalid-number hint stays visible until the number is edited.
                this.PhoneInvalild.Visibility = Visibility.Visible;

                this.SendingPanel.Visibility = Visibility.Collapsed;
                this.ProgressBar.IsIndeterminate = false;
                this.ApplicationBar.IsVisible = true;
            });
        }

        /// <summary>
        /// ProfileRequestCodeHandler
        /// </summary>
        /// <param name="a">a</param>
        /// <param name="d">d</param>
        private void ProfileRequestCodeHandler(object a, DataEventArgs<PhoneRegistrationState> d)
        {
            PhoneRegistrationController.SmsRequested -= this.ProfileRequestCodeHandler;
            PhoneRegistrationController.Failed -= this.ProfileRequestCodeFailedHandler;

            // The state is kept in a field so the dispatched callback below can hand it to step 2.
            this.registrationState = d.Data;

            this.Dispatcher.BeginInvoke(() =>
            {
                this.SendingPanel.Visibility = Visibility.Collapsed;
                this.ProgressBar.IsIndeterminate = false;

                this.ApplicationBar.IsVisible = true;

                // Step 2 reads these static fields in its OnNavigatedTo, so they must be set
                // before Navigate; the CountryId is copied from the chosen country so step 2 can
                // carry it across resends.
                AttachPhoneNumberStep2Page.profile = this.profile;
                AttachPhoneNumberStep2Page.phoneRegistrationState = this.registrationState;
                AttachPhoneNumberStep2Page.phoneRegistrationState.CountryId = ((Country)this.Country.DataContext).Id;

                this.NavigationService.Navigate(new Uri("/Core;component/UI/ICQUI/AttachPhoneNumberStep2Page.xaml", UriKind.Relative));
            });
        }
    }
}
