/*
 * Runs the first step of adding a WimProfile, using two Panorama items: sign-in with a login and
 * password, or registration by phone number. The app bar button, Enter in the password box and a
 * loaded event all go through GetSmsCode. It checks the input, then either sets the shared static
 * wimProfile online and watches its State, or subscribes to IcqProvider events and asks for an
 * SMS. The handlers detach themselves and then update the page. A login success saves the profile
 * and opens the main page, while a phone success hands the profile and registration state to
 * WimPhoneAuthStep2Page through its static fields.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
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
	public partial class WimPhoneAuthStep1Page : PhoneApplicationPage
	{
		/// <summary>
		/// Guards the check-and-set of _isScrawled in timer_Tick, so only one tick can claim the
		/// flag.
		/// </summary>
		private object myLocker = new object();

		/// <summary>
		/// The caller must set this before navigating here, and OnNavigatedTo leaves the page when
		/// it is null. GoToSecondStep passes the same object on to WimPhoneAuthStep2Page.
		/// </summary>
		internal static WimProfile wimProfile;
		/// <summary>
		/// Filled by the SmsRequested handler and read later by GoToSecondStep on the UI thread.
		/// </summary>
		private PhoneRegistrationState _phoneRegistrationState;

		/// <summary>
		/// GetSmsCode sets this to false before each login attempt. A confirmed Back press sets it
		/// to true, so the Offline branch of wimProfile_PropertyChanged skips the invalid-password
		/// hint.
		/// </summary>
		private bool _isCancelling = false;

		/// <summary>
		/// Set by Grid_Tap and by a send with no country, so a Back navigation takes SelectCountryPage.SelectedCountry only
		/// when returning from the country picker. OnNavigatedTo clears it on every visit.
		/// </summary>
		private bool _naivigaNewCoutryPage;
		/// <summary>
		/// Set to true by the first timer tick and never cleared here.
		/// </summary>
		private bool _isScrawled;

		/// <summary>
		/// AnimateHyperlink builds this on first use and reuses it for every later hyperlink click.
		/// </summary>
		private Storyboard _colorStoryboard;

		public WimPhoneAuthStep1Page()
		{
			this.InitializeComponent();

			((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = Localization.UI.ContinueButton;
			LicenseText1.Text = string.Format(Localization.UI.ICQ_License_Hint, Localization.UI.ContinueButton);
			LicenseAnd1.Text = Localization.UI.ICQLicense_And;
			IAm13.Text = Localization.UI.IAmOver13;
			LicenseText2.Text = string.Format(Localization.UI.ICQ_License_Hint, Localization.UI.ContinueButton);
			LicenseAnd2.Text = Localization.UI.ICQLicense_And;

			ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
			ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			// With no profile there is nothing to sign in, so the page goes back if it can and
			// otherwise opens the main page.
			if (wimProfile == null)
			{
				if (NavigationService.CanGoBack)
				{
					NavigationService.GoBack();
				}
				else
				{
					Helper.Navigate.MainPage(this);
				}
			}
			else
			{
				// On a Back return the entered fields are left as they were; only the country may
				// change, taken from the picker.
				if (e.NavigationMode == NavigationMode.Back)
				{
					if (_naivigaNewCoutryPage)
					{
						if (SelectCountryPage.SelectedCountry != null)
						{
							this.Country.DataContext = SelectCountryPage.SelectedCountry;
						}
					}
				}
				else
				{
					// On a fresh visit, a profile with no registration context opens the login
					// item prefilled when a login exists. A profile with a context reopens the
					// phone item with its stored country code and number.
					if (wimProfile.PhoneRegistrationContext == null)
					{
						if (!string.IsNullOrEmpty(wimProfile.Login))
						{
							this.textBox1.Text = wimProfile.Login;
							this.passwordBox1.Password = wimProfile.Password;

							this.PanoramaContainer.DefaultItem = ByUinPage;
						}

						// Picks a country from the culture's last segment, e.g. "ru-RU" gives
						// "RU". If no entry has that Id, DataContext becomes null and the send
						// step asks for a country first.
						this.Country.DataContext = Localization.Country.CountryCodes.FirstOrDefault(a => a.Id == CultureInfo.CurrentCulture.Name.Split('-').LastOrDefault());
					}
					else
					{
						this.Country.DataContext = Localization.Country.CountryCodes.FirstOrDefault(a => a.CountryCode == wimProfile.PhoneRegistrationContext.CountryCode);
						this.PhoneNumber.Text = wimProfile.PhoneRegistrationContext.PhoneNumber;

						this.PanoramaContainer.DefaultItem = BySmsPage;
					}
				}

				_naivigaNewCoutryPage = false;

				base.OnNavigatedTo(e);

				// The hyperlink runs are recolored to the current scheme's header color on each
				// visit.
				UpdateHyperlink(EndUserLicenseAgreement1);
				UpdateHyperlink(PrivacyPolicy1);

				UpdateHyperlink(EndUserLicenseAgreement2);
				UpdateHyperlink(PrivacyPolicy2);
			}
		}

		/// <summary>
		/// The first tick claims _isScrawled under the lock, then detaches this handler and stops
		/// its own timer. Any tick that finds the flag already set returns without touching the
		/// timer.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			lock (myLocker)
			{
				if (_isScrawled)
				{
					return;
				}
				else
				{
					_isScrawled = true;
				}
			}

			DispatcherTimer timer = (DispatcherTimer)sender;
			timer.Tick -= new EventHandler(timer_Tick);
			timer.Stop();
		}

		/// <summary>
		/// While either progress panel is showing, Back is cancelled and the user is asked to
		/// confirm. Declining leaves the request running and the page unchanged.
		/// </summary>
		protected override void OnBackKeyPress(CancelEventArgs e)
		{
			#region При регистрации по UIN
			if (this.ConnectingPanel.Visibility == Visibility.Visible)
			{
				e.Cancel = true;

				if (MessageBox.Show(Localization.UI.CancelAddingProfile, AppData.AppName, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
				{
					_isCancelling = true;

					// _isCancelling is already true here, so if the profile later reports Offline,
					// no invalid-password hint appears.
					wimProfile.Status = ClientStatusGeneral.Offline;

					this.ConnectingPanel.Visibility = Visibility.Collapsed;
					this.ProgressBar.IsIndeterminate = false;

					this.ApplicationBar.IsVisible = true;
				}
			}
			#endregion

			#region При регистрации по телефону
			if (this.SendingPanel.Visibility == Visibility.Visible)
			{
				e.Cancel = true;

				if (MessageBox.Show(Localization.UI.CancelAddingProfile, AppData.AppName, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
				{
					// Detaching both handlers means a late reply to RegisterPhone reaches neither
					// handler, so the page stays in its restored state.
					IcqProvider.Failed -= new EventHandler<DataEventArgs<string>>(SetProfileValue_Success);
					IcqProvider.SmsRequested -= new EventHandler<DataEventArgs<PhoneRegistrationState>>(PhoneRegistrationInitializeRequest_Success);

					this.SendingPanel.Visibility = Visibility.Collapsed;
					this.ProgressBar.IsIndeterminate = false;

					this.ApplicationBar.IsVisible = true;
				}
			}
			#endregion

			base.OnBackKeyPress(e);
		}

		/// <summary>
		/// Clears the earlier hints first. Offline devices get a message only; otherwise the
		/// selected Panorama item decides whether the login path or the phone path runs.
		/// </summary>
		private void GetSmsCode()
		{
			#region Регистрация по UIN

			PanoramaContainer.Focus();
			this.LoginEmpty.Visibility = this.PasswordEmpty.Visibility = this.PhoneInvalild.Visibility = Visibility.Collapsed;

			if (!DeviceNetworkInformation.IsNetworkAvailable)
			{
				MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
			}
			else if (PanoramaContainer.SelectedItem == ByUinPage)
			{
				if (string.IsNullOrEmpty(this.textBox1.Text))
				{
					this.LoginEmpty.Visibility = Visibility.Visible;
				}
				else if (string.IsNullOrEmpty(this.passwordBox1.Password))
				{
					this.PasswordEmpty.Visibility = Visibility.Visible;
				}
				else
				{
					// The login comparison ignores case, so "User" and "user" count as one
					// account. Matching the current wimProfile itself is allowed, which lets an
					// existing profile sign in again.
					WimProfile existsProfile = AppData.Instance.Profiles.OfType<WimProfile>().FirstOrDefault(a => string.Equals(a.Login, textBox1.Text, StringComparison.InvariantCultureIgnoreCase));
					if (existsProfile != null && existsProfile != wimProfile)
					{
						MessageBox.Show(string.Format(Localization.UI.AuthPage_ProfileAlreadyExists, this.textBox1.Text));
					}
					else
					{
						// DisplayName is replaced only when the login actually changes, so a name
						// set earlier survives a retry with the same login.
						if (wimProfile.Login != textBox1.Text)
						{
							wimProfile.DisplayName = textBox1.Text;
						}

						wimProfile.Login = this.textBox1.Text;
						wimProfile.Password = passwordBox1.Password;

						// A profile that is not Offline is reset first, so the change to Online
						// starts from a fresh connection.
						if (wimProfile.State != ClientState.Offline)
						{
							wimProfile.Reset();
						}

						this._isCancelling = false;

						this.ConnectingPanel.Visibility = Visibility.Visible;
						this.ApplicationBar.IsVisible = false;

						this.ProgressBar2.IsIndeterminate = true;

						// The handler is attached before Status is set, so a State change raised
						// during that assignment is not missed.
						wimProfile.PropertyChanged += wimProfile_PropertyChanged;
						wimProfile.Status = ClientStatusGeneral.Online;					
					}
				}
			}
			#endregion

			#region Регистрация по номеру
			else if (PanoramaContainer.SelectedItem == BySmsPage)
			{
				if (string.IsNullOrEmpty(this.PhoneNumber.Text))
				{
					this.PhoneEmpty.Visibility = Visibility.Visible;
				}
				else if (Country.DataContext == null)
				{
					this._naivigaNewCoutryPage = true;
					Helper.Navigate.SelectCountry(this, null, true);
				}
				else
				{
					this.SendingPanel.Visibility = Visibility.Visible;
					this.ProgressBar.IsIndeterminate = true;

					this.ApplicationBar.IsVisible = false;

					// Both handlers are attached before RegisterPhone, so whichever reply arrives
					// first ends the request.
					IcqProvider.Failed += new EventHandler<DataEventArgs<string>>(SetProfileValue_Success);
					IcqProvider.SmsRequested += new EventHandler<DataEventArgs<PhoneRegistrationState>>(PhoneRegistrationInitializeRequest_Success);

					// The cast relies on the country check above, so a country is always set here.
					IcqProvider.RegisterPhone(((Localization.Country)Country.DataContext).CountryCode, this.PhoneNumber.Text);
				}
			}
			#endregion
		}

		/// <summary>
		/// Reacts only to State changes of the current profile. Online and Offline end the attempt
		/// and detach the handler; any other state leaves it attached to wait for one of these two.
		/// </summary>
		void wimProfile_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender == wimProfile && e.PropertyName == "State")
			{
				switch (wimProfile.State)
				{
					case ClientState.Online:
						wimProfile.PropertyChanged -= wimProfile_PropertyChanged;

						// Adding only when absent keeps an existing profile that signs in again
						// from being listed twice before the profiles are saved.
						if (!AppData.Instance.Profiles.Contains(wimProfile))
						{
							AppData.Instance.Profiles.Add(wimProfile);
						}
						AppData.SaveAppState(AppDataElement.Profiles, null);

						Helper.Navigate.MainPage(this);
						// Points the main page at this profile's position in the profile list.
						MainPage.StartProfileSelectedIndex = AppData.Instance.Profiles.IndexOf(wimProfile);

						this.ConnectingPanel.Visibility = Visibility.Collapsed;
						this.ProgressBar.IsIndeterminate = false;

						this.ApplicationBar.IsVisible = true;
						break;
					case ClientState.Offline:
						wimProfile.PropertyChanged -= wimProfile_PropertyChanged;

						if (!this._isCancelling)
						{
							this.InvalidPassword.Visibility = Visibility.Visible;
						}

						this.ConnectingPanel.Visibility = Visibility.Collapsed;

						this.ProgressBar.IsIndeterminate = false;

						this.ApplicationBar.IsVisible = true;
						break;
				}
			}
		}

		/// <summary>
		/// Tag toggles between taps: a tap with Tag null sets it and opens the picker, and the next
		/// tap only clears it. For example, taps 1, 2 and 3 open, do nothing and open.
		/// </summary>
		private void ListPicker_Tap(object sender, System.Windows.Input.GestureEventArgs e)
		{
			ListPicker picker = sender as ListPicker;

			if (picker.Tag == null)
			{
				picker.Tag = true;
				picker.Open();
			}
			else
			{
				picker.Tag = null;
			}
		}

		#region При регистрации по телефону

		/// <summary>
		/// Handles IcqProvider.Failed. It detaches both handlers so one reply finishes the request,
		/// then queues InvalidPhone on the page's dispatcher so the controls are changed on the UI
		/// thread.
		/// </summary>
		void SetProfileValue_Success(object sender, DataEventArgs<string> e)
		{
			IcqProvider.Failed -= new EventHandler<DataEventArgs<string>>(SetProfileValue_Success);
			IcqProvider.SmsRequested -= new EventHandler<DataEventArgs<PhoneRegistrationState>>(PhoneRegistrationInitializeRequest_Success);

			this.Dispatcher.BeginInvoke(InvalidPhone);
		}

		/// <summary>
		/// Handles IcqProvider.SmsRequested. It detaches both handlers, keeps the returned state
		/// for GoToSecondStep, then queues that method on the dispatcher.
		/// </summary>
		void PhoneRegistrationInitializeRequest_Success(object sender, DataEventArgs<PhoneRegistrationState> e)
		{
			IcqProvider.SmsRequested -= new EventHandler<DataEventArgs<PhoneRegistrationState>>(PhoneRegistrationInitializeRequest_Success);
			IcqProvider.Failed -= new EventHandler<DataEventArgs<string>>(SetProfileValue_Success);

			_phoneRegistrationState = e.Data;

			this.Dispatcher.BeginInvoke(GoToSecondStep);
		}

		/// <summary>
		/// Shows the generic network error, marks the phone field invalid and brings the input
		/// controls back.
		/// </summary>
		private void InvalidPhone()
		{
			string message = Localization.UI.CommonNetworkError;
			string caption = Localization.UI.ErrorMessageHeader;

			Helper.NotificationManager.ShowError(message, caption);

			this.PhoneInvalild.Visibility = Visibility.Visible;

			this.SendingPanel.Visibility = Visibility.Collapsed;
			this.ProgressBar.IsIndeterminate = false;

			this.ApplicationBar.IsVisible = true;
		}

		/// <summary>
		/// Restores the controls, hands the profile and registration state to step 2 through its
		/// static fields, and records the selected country's Id before navigating. The country cast
		/// relies on the check GetSmsCode made before sending.
		/// </summary>
		private void GoToSecondStep()
		{
			this.SendingPanel.Visibility = Visibility.Collapsed;
			this.ProgressBar.IsIndeterminate = false;

			this.ApplicationBar.IsVisible = true;

			WimPhoneAuthStep2Page.wimProfile = wimProfile;

			WimPhoneAuthStep2Page.phoneState = _phoneRegistrationState;
			_phoneRegistrationState.CountryId = ((Localization.Country)Country.DataContext).Id;

			NavigationService.Navigate(new Uri("/Core;component/UI/ICQUI/WimPhoneAuthStep2Page.xaml", UriKind.Relative));
		}

		#endregion

		private void textBox1_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Either Enter or platform key code 10 moves focus to the password box.
			if (e.Key == Key.Enter || e.PlatformKeyCode == 10)
			{
				e.Handled = true;
				this.passwordBox1.Focus();
			}
		}

		private void passwordBox1_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Enter in the password box submits the same way the app bar button does.
			if (e.Key == Key.Enter || e.PlatformKeyCode == 10)
			{
				e.Handled = true;

				this.GetSmsCode();
			}
		}

		#region Кликаем на ссылочную строку

		private void Hyperlink_RegisterNewAccount(object sender, System.Windows.Input.GestureEventArgs e)
		{
			Helper.Navigate.RegisterNewAccount(this, wimProfile, 0);
		}

		/// <summary>
		/// Raising this event starts a send exactly as the button would.
		/// </summary>
		private void GetSmsCode_Loaded(object sender, EventArgs e)
		{
			GetSmsCode();
		}

		/// <summary>
		/// Opens the password recovery page in the browser.
		/// </summary>
		private void ForgotPinTap(object sender, EventArgs e)
		{
			Helper.Navigate.OpenBrowser(this, "https://www.messenger.example/password/");
		}

		#endregion

		#region Focus/Lostfocus: Проставляем цвет

		/// <summary>
		/// Focus switches the field to the new theme colors, and losing focus in the handler below
		/// switches it back.
		/// </summary>
		private void textbox_GotFocus(object sender, RoutedEventArgs e)
		{
			Helper.RefreshControlToNewTheme(sender as Control);
		}

		private void textbox_Lostfocus(object sender, RoutedEventArgs e)
		{
			Helper.RefreshControlToOldTheme(sender as Control);
		}

		#endregion

		private void ApplicationBarIconButton_Click(object sender, EventArgs e)
		{
			this.GetSmsCode();
		}

		/// <summary>
		/// Opens the country picker with the current country preselected, which may be null. The
		/// flag lets the Back return accept the picked country.
		/// </summary>
		private void Grid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
		{
			this._naivigaNewCoutryPage = true;
			Helper.Navigate.SelectCountry(this, Country.DataContext as Localization.Country, true);
		}

		/// <summary>
		/// Switching between the login and phone items hides the empty and invalid hints left by
		/// the other item.
		/// </summary>
		private void PanoramaContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.LoginEmpty.Visibility = this.PasswordEmpty.Visibility = this.PhoneInvalild.Visibility = Visibility.Collapsed;
			PanoramaContainer.Focus();
		}

		#region Анимация смены цвета

		private void MouseDownDefaultAnimation(object sender, MouseButtonEventArgs e)
		{
			Helper.PlayTilePressStoryboard(sender as FrameworkElement);
		}

		private void MouseUpDefaultAnimation(object sender, MouseButtonEventArgs e)
		{
			Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
		}

		/// <summary>
		/// The release animation also plays when the pointer leaves, so a tile does not stay
		/// pressed if the finger slides off it.
		/// </summary>
		private void MouseLeaveDefaultAnimation(object sender, MouseEventArgs e)
		{
			Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
		}

		#endregion

		/// <summary>
		/// Flashes the first Run of the hyperlink; a null link, an empty link or a non-Run first
		/// inline does nothing. The single animation is retargeted to each clicked run.
		/// </summary>
		private void AnimateHyperlink(Hyperlink hyperlink)
		{
			if (hyperlink == null)
				return;

			if (hyperlink.Inlines.Count == 0)
				return;

			Run run = hyperlink.Inlines[0] as Run;
			if (run == null)
				return;

			ColorAnimation colorAnimation;
			if (_colorStoryboard == null)
			{
				_colorStoryboard = new Storyboard();
				colorAnimation = new ColorAnimation();
				Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(TextElement.Foreground).(SolidColorBrush.Color)"));

				Color color = AppResources.UiScheme.HeaderForeground.Color;
				colorAnimation.From = color;
				// Alpha 127 of 255 makes the target about half as opaque as the header color, and
				// AutoReverse brings it back to full.
				colorAnimation.To = Color.FromArgb(127, color.R, color.G, color.B);

				_colorStoryboard.Children.Add(colorAnimation);
				_colorStoryboard.AutoReverse = true;
				// SpeedRatio 30 makes the storyboard run 30 times faster than its natural
				// timeline, so the flash is brief.
				_colorStoryboard.SpeedRatio = 30.0;
			}
			else
			{
				// Stopping first ends any running flash before the animation is moved to a new
				// run.
				_colorStoryboard.Stop();
				colorAnimation = (ColorAnimation)_colorStoryboard.Children[0];
			}

			Storyboard.SetTarget(colorAnimation, run);
			_colorStoryboard.Begin();
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			AnimateHyperlink(sender as Hyperlink);
			Helper.Navigate.OpenBrowser(this, "http://www.messenger.example/legal/end-user-license.html");
		}

		private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
		{
			AnimateHyperlink(sender as Hyperlink);
			Helper.Navigate.OpenBrowser(this, "http://www.messenger.example/legal/privacy.html");
		}

		/// <summary>
		/// Sets only the first inline's foreground, and only when that inline is a Run; other
		/// inlines keep their color.
		/// </summary>
		private static void UpdateHyperlink(Hyperlink hyperlink)
		{
			if (hyperlink == null)
				return;

			if (hyperlink.Inlines.Count == 0)
				return;

			Run run = hyperlink.Inlines[0] as Run;
			if (run == null)
				return;

			run.Foreground = AppResources.UiScheme.HeaderForeground;
		}

		#region Ввод номера телефона

		/// <summary>
		/// Editing the number hides the empty and invalid hints shown by an earlier send.
		/// </summary>
		private void PhoneNumber_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.PhoneEmpty.Visibility = Visibility.Collapsed;
			this.PhoneInvalild.Visibility = Visibility.Collapsed;
		}

		#endregion

		#region При регистрации по UIN

		/// <summary>
		/// Editing the login or the password hides that field's empty hint and the invalid-password
		/// hint from the last attempt.
		/// </summary>
		private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.LoginEmpty.Visibility = Visibility.Collapsed;
			this.InvalidPassword.Visibility = Visibility.Collapsed;
		}

		private void passwordBox1_PasswordChanged(object sender, RoutedEventArgs e)
		{
			this.PasswordEmpty.Visibility = Visibility.Collapsed;
			this.InvalidPassword.Visibility = Visibility.Collapsed;
		}

		#endregion
	}
}
