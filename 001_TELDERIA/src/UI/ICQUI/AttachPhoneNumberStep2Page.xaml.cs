/*
 * Takes the SMS code for the phone attach started on step 1, which sets the static profile and
 * phoneRegistrationState before navigating here. Continue calls attachPhoneNumber on the profile
 * and waits for its PhoneNumberAttached event; a result other than None is stored in
 * AttachPhoneNumberStep1Page.Step2Result and the page goes back so step 1 reports it. A one-shot
 * timer, started for 240 seconds on arrival and 60 seconds after each resend, reveals the resend
 * control, which asks PhoneRegistrationController for a new code and replaces the shared state.
 * The timer is stopped when the page is left.
 */
namespace TELDERIA.UI
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Net.NetworkInformation;
    using Microsoft.Phone.Shell;
    using Localization;
    using Data;
    using Server.Wim;

    /// <summary>
    /// AttachPhoneNumberStep2Page
    /// </summary>
    public partial class AttachPhoneNumberStep2Page : PhoneApplicationPage
    {
        /// <summary>
        /// timer
        /// </summary>
        private System.Threading.Timer timer;

        /// <summary>
        /// profile
        /// </summary>
        internal static WimProfile profile;

        /// <summary>
        /// phoneRegistrationState
        /// </summary>
        internal static PhoneRegistrationState phoneRegistrationState;

        /// <summary>
        /// AttachPhoneNumberStep2Page constructor
        /// </summary>
        public AttachPhoneNumberStep2Page()
        {
            InitializeComponent();

            ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).Text = UI.ContinueButton;
            // Created with only a callback, the timer stays disabled until OnNavigatedTo sets a
            // due time through Change.
            this.timer = new System.Threading.Timer(this.ActivityDetected);

            this.ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
            this.ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;
        }

        /// <summary>
        /// ActivityDetected
        /// </summary>
        /// <param name="state">state</param>
        private void ActivityDetected(object state)
        {
            // The timer callback runs on a thread-pool thread, so the UI is touched through the
            // Dispatcher; Change(-1, -1) disables the timer so it fires once per start.
            this.Dispatcher.BeginInvoke(() =>
            {
                this.RequerySMS.Visibility = Visibility.Visible;
                this.timer.Change(-1, -1);
            });
        }

        /// <summary>
        /// OnNavigatedTo
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // phoneRegistrationState must already be set, as step 1 does before navigating; its
            // MSISDN is shown with a "+" prefix.
            this.RequerySMSInfo.Text = string.Format(UI.WaitingSMSCode, "+" + AttachPhoneNumberStep2Page.phoneRegistrationState.MSISDN);
            this.RequerySMS.Visibility = Visibility.Collapsed;
            // 240 * 1000 ms is four minutes before resend is offered, and a period of -1 makes it
            // one-shot.
            this.timer.Change(240 * 1000, -1);
        }

        /// <summary>
        /// OnNavigatedFrom
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Stopping the timer here keeps the callback from showing the resend control while
            // another page is in front.
            this.timer.Change(-1, -1);
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// OnBackKeyPress
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Back while a request runs never leaves the page: OK only restores the input controls
            // and Cancel keeps waiting.
            if (this.SendingPanel.Visibility == Visibility.Visible)
            {
                e.Cancel = true;

                var result = MessageBox.Show(UI.CancelActionCommonMessage, AppData.AppName, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    this.SendingPanel.Visibility = Visibility.Collapsed;
                    this.ProgressBar.IsIndeterminate = false;

                    this.ApplicationBar.IsVisible = true;
                }
            }

            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// ApplicationBarIconButton_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Continue makes no request when offline.
            if (!DeviceNetworkInformation.IsNetworkAvailable)
            {
                MessageBox.Show(string.Format(UI.NotEnableIfOffline, UI.ClientState_Offline));
                return;
            }

            this.SendingPanel.Visibility = Visibility.Visible;
            this.ProgressBar.IsIndeterminate = true;
            this.ApplicationBar.IsVisible = false;

            // The handler is added before the call so that a result raised during the call is not
            // missed.
            AttachPhoneNumberStep2Page.profile.PhoneNumberAttached += this.AttachPhoneResultHandler;
            // The code text is passed exactly as typed, with no empty check on this page.
            AttachPhoneNumberStep2Page.profile.attachPhoneNumber(AttachPhoneNumberStep2Page.phoneRegistrationState, this.SmsCode.Text);
        }

        /// <summary>
        /// AttachPhoneResultHandler
        /// </summary>
        /// <param name="a">a</param>
        /// <param name="d">d</param>
        private void AttachPhoneResultHandler(object a, DataEventArgs<AttachPhoneNumberResult> d)
        {
            // PhoneNumberAttached is subscribed on the shared profile, and only a result whose
            // sender is that profile is handled; other senders are ignored and the handler stays
            // attached.
            if (!AttachPhoneNumberStep2Page.profile.Equals(a))
            {
                return;
            }

            // The handler is removed after the first matching result; each continue adds it again.
            AttachPhoneNumberStep2Page.profile.PhoneNumberAttached -= this.AttachPhoneResultHandler;

            this.Dispatcher.BeginInvoke(() =>
            {
                // Every outcome goes back to step 1, which shows its message (a wrong code or a
                // network error asks there for a new code); no result just re-enables input here.
                if (d.Data != AttachPhoneNumberResult.None)
                {
                    AttachPhoneNumberStep1Page.Step2Result = d.Data;
                    this.NavigationService.GoBack();
                }
                else
                {
                    this.SendingPanel.Visibility = Visibility.Collapsed;
                    this.ProgressBar.IsIndeterminate = false;

                    this.ApplicationBar.IsVisible = true;
                }
            });
        }

        /// <summary>
        /// RequerySMS_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void RequerySMS_Click(object sender, RoutedEventArgs e)
        {
            // A resend needs the network, like continue.
            if (!DeviceNetworkInformation.IsNetworkAvailable)
            {
                MessageBox.Show(string.Format(UI.NotEnableIfOffline, UI.ClientState_Offline));
                return;
            }

            this.SendingPanel.Visibility = Visibility.Visible;
            this.ProgressBar.IsIndeterminate = true;

            this.ApplicationBar.IsVisible = false;

            // These are the same static events step 1 used; its handlers were already removed when
            // the first code arrived.
            PhoneRegistrationController.Failed += this.ProfileRequestCodeFailedHandler;
            PhoneRegistrationController.SmsRequested += this.ProfileRequestCodeHandler;
            // The resend reuses the country code and number held in the current state rather than
            // asking for them again.
            PhoneRegistrationController.RegisterPhone(AttachPhoneNumberStep2Page.phoneRegistrationState.CountryCode, AttachPhoneNumberStep2Page.phoneRegistrationState.PhoneNumber);
        }

        /// <summary>
        /// ProfileRequestCodeFailedHandler
        /// </summary>
        /// <param name="a">a</param>
        /// <param name="d">d</param>
        private void ProfileRequestCodeFailedHandler(object a, DataEventArgs<string> d)
        {
            PhoneRegistrationController.Failed -= this.ProfileRequestCodeFailedHandler;
            PhoneRegistrationController.SmsRequested -= this.ProfileRequestCodeHandler;

            // Two errors are shown: the text carried by the event, then the common network error,
            // which is shown through the Dispatcher together with unlocking the input.
            Helper.NotificationManager.ShowError(d.Data, UI.ErrorMessageHeader);

            this.Dispatcher.BeginInvoke(() =>
            {
                Helper.NotificationManager.ShowError(UI.CommonNetworkError, UI.ErrorMessageHeader);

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

            this.Dispatcher.BeginInvoke(() =>
            {
                this.SendingPanel.Visibility = Visibility.Collapsed;
                this.ProgressBar.IsIndeterminate = false;
                this.ApplicationBar.IsVisible = true;

                var registrationState = d.Data;
                // The copy keeps the CountryId that step 1 set on the previous state once the new
                // state replaces it.
                registrationState.CountryId = AttachPhoneNumberStep2Page.phoneRegistrationState.CountryId;

                AttachPhoneNumberStep2Page.phoneRegistrationState = registrationState;

                // After a resend the control is hidden again, and 60 * 1000 ms brings it back
                // after one minute.
                this.RequerySMS.Visibility = Visibility.Collapsed;
                this.timer.Change(60 * 1000, -1);
            });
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
    }
}
