/*
 * Second step of the phone sign-in: it takes the SMS code for the number in phoneState and, once
 * the code is accepted, stores the registration on wimProfile and brings that profile online.
 * Control runs from Confirm to ConfirmSms, then to one of three static events of
 * PhoneRegistrationController, then through the Dispatcher to SignIn, and finally to
 * wimProfile_PropertyChanged. There, Online adds and saves the profile and opens the main page,
 * while Offline reports a network error. A visible SendingPanel marks a request in flight, and the
 * back key then offers to abandon the profile.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using TELDERIA.Data;
using TELDERIA.Server;
using static TELDERIA.Server.Statuses;
using TELDERIA.Server.Wim;
using IcqProvider = PhoneRegistrationController;

namespace TELDERIA.UI
{
	public partial class WimPhoneAuthStep2Page : PhoneApplicationPage
	{
		/// <summary>
		/// Static handoff slots, set by WimPhoneAuthStep1Page.GoToSecondStep before navigating here.
		/// </summary>
		internal static WimProfile wimProfile;
		internal static PhoneRegistrationState phoneState;

		public WimPhoneAuthStep2Page()
		{
			this.InitializeComponent();

			((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = Localization.UI.ContinueButton;

			ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
			ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			// Without the handoff from step one there is nothing to confirm.
			if (wimProfile == null || phoneState == null)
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

			// The leading plus is added to MSISDN here only for display; ConfirmSms gets
			// phoneState unchanged.
			this.SmsInfo.Text = string.Format(Localization.UI.WaitingSMSCode, "+" + phoneState.MSISDN);

			base.OnNavigatedTo(e);
		}

		protected override void OnBackKeyPress(CancelEventArgs e)
		{
			// While a request runs, the back key never leaves at once; on Cancel the request goes
			// on, and the page stays.
			if (this.SendingPanel.Visibility == Visibility.Visible)
			{
				e.Cancel = true;

				if (MessageBox.Show(Localization.UI.CancelAddingProfile, AppData.AppName, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
				{
					// Handlers come off first, so a late reply or the Offline change below is ignored.
					DetachProvider();
					wimProfile.PropertyChanged -= wimProfile_PropertyChanged;

					if (wimProfile.State != ClientState.Offline)
					{
						wimProfile.Status = ClientStatusGeneral.Offline;
					}

					HideSending();
				}
			}

			// e.Cancel is still true here, so the page stays even after OK; with the panel hidden,
			// the next back press leaves.
			base.OnBackKeyPress(e);
		}

		private void Confirm()
		{
			// Focusing the page takes focus from the code box, so textbox_Lostfocus runs before
			// sending.
			this.Focus();

			// An empty code does nothing and shows no message.
			if (!DeviceNetworkInformation.IsNetworkAvailable)
			{
				MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
			}
			else if (!string.IsNullOrEmpty(this.SmsCode.Text))
			{
				this.SendingPanel.Visibility = Visibility.Visible;
				this.ProgressBar.IsIndeterminate = true;

				this.ApplicationBar.IsVisible = false;

				// Whichever outcome fires first detaches all three handlers.
				IcqProvider.LoginCompleted += new EventHandler<DataEventArgs<PhoneRegistrationState>>(Provider_LoginCompleted);
				IcqProvider.Failed += new EventHandler<DataEventArgs<string>>(Provider_Failed);
				IcqProvider.RestartRequired += new EventHandler(Provider_RestartRequired);

				// The outcome arrives only through the three events above.
				IcqProvider.ConfirmSms(phoneState, this.SmsCode.Text);
			}
		}

		private void DetachProvider()
		{
			// New delegates with the same target and method match the ones added, and removing an
			// absent handler does nothing, so detaching twice is harmless.
			IcqProvider.LoginCompleted -= new EventHandler<DataEventArgs<PhoneRegistrationState>>(Provider_LoginCompleted);
			IcqProvider.Failed -= new EventHandler<DataEventArgs<string>>(Provider_Failed);
			IcqProvider.RestartRequired -= new EventHandler(Provider_RestartRequired);
		}

		private void HideSending()
		{
			this.SendingPanel.Visibility = Visibility.Collapsed;
			this.ProgressBar.IsIndeterminate = false;

			this.ApplicationBar.IsVisible = true;
		}

		void Provider_LoginCompleted(object sender, DataEventArgs<PhoneRegistrationState> e)
		{
			DetachProvider();

			// The provider's events may be raised off the UI thread, so page work goes through the
			// Dispatcher.
			this.Dispatcher.BeginInvoke(() => SignIn(e.Data));
		}

		void Provider_Failed(object sender, DataEventArgs<string> e)
		{
			DetachProvider();

			this.Dispatcher.BeginInvoke(() =>
			{
				Helper.NotificationManager.ShowError(Localization.UI.CommonNetworkError, Localization.UI.ErrorMessageHeader);
				HideSending();
			});
		}

		void Provider_RestartRequired(object sender, EventArgs e)
		{
			DetachProvider();

			// A code mismatch ends this transaction, so the flow starts again from step one.
			this.Dispatcher.BeginInvoke(() =>
			{
				HideSending();
				MessageBox.Show(Localization.UI.IncorrectSMSCode, AppData.AppName, MessageBoxButton.OK);

				if (NavigationService.CanGoBack)
				{
					NavigationService.GoBack();
				}
			});
		}

		private void SignIn(PhoneRegistrationState state)
		{
			// Logins are compared without regard to case. Another profile with the same login
			// stops the sign-in, but the same instance is allowed through.
			WimProfile existsProfile = AppData.Instance.Profiles.OfType<WimProfile>().FirstOrDefault(a => string.Equals(a.Login, state.LoginId, StringComparison.InvariantCultureIgnoreCase));
			if (existsProfile != null && existsProfile != wimProfile)
			{
				HideSending();
				MessageBox.Show(string.Format(Localization.UI.AuthPage_ProfileAlreadyExists, state.LoginId));
				return;
			}

			// The stored registration lets the profile log in without a password; the number is
			// the display name until the user picks one.
			wimProfile.PhoneRegistrationContext = state;
			wimProfile.Login = state.LoginId;
			if (string.IsNullOrEmpty(wimProfile.DisplayName))
			{
				wimProfile.DisplayName = state.MSISDN;
			}

			// A profile that is not offline is reset so that the login starts over with the new
			// context.
			if (wimProfile.State != ClientState.Offline)
			{
				wimProfile.Reset();
			}

			// The handler is attached before Status is set, so the resulting State change is not
			// missed.
			wimProfile.PropertyChanged += wimProfile_PropertyChanged;
			wimProfile.Status = ClientStatusGeneral.Online;
		}

		void wimProfile_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// States other than Online and Offline are ignored, and the sending panel stays up.
			if (sender == wimProfile && e.PropertyName == "State")
			{
				switch (wimProfile.State)
				{
					case ClientState.Online:
						wimProfile.PropertyChanged -= wimProfile_PropertyChanged;

						if (!AppData.Instance.Profiles.Contains(wimProfile))
						{
							AppData.Instance.Profiles.Add(wimProfile);
						}
						AppData.SaveAppState(AppDataElement.Profiles, null);

						Helper.Navigate.MainPage(this);
						// MainPage reads this index in OnNavigatedTo to select the new profile, or
						// to ask it for a name.
						MainPage.StartProfileSelectedIndex = AppData.Instance.Profiles.IndexOf(wimProfile);

						HideSending();
						break;
					case ClientState.Offline:
						wimProfile.PropertyChanged -= wimProfile_PropertyChanged;

						Helper.NotificationManager.ShowError(Localization.UI.CommonNetworkError, Localization.UI.ErrorMessageHeader);
						HideSending();
						break;
				}
			}
		}

		private void ApplicationBarIconButton_Click(object sender, EventArgs e)
		{
			this.Confirm();
		}

		private void SmsCode_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter || e.PlatformKeyCode == 10)
			{
				e.Handled = true;
				this.Confirm();
			}
		}

		private void textbox_GotFocus(object sender, RoutedEventArgs e)
		{
			Helper.RefreshControlToNewTheme(sender as Control);
		}

		private void textbox_Lostfocus(object sender, RoutedEventArgs e)
		{
			Helper.RefreshControlToOldTheme(sender as Control);
		}
	}
}
