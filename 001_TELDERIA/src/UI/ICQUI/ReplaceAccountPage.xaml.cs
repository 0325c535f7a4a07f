/*
 * Lets the user replace the login and password of a stored Wim profile. OnNavigatedTo looks up the
 * profile by the Login passed in the query string, and goes back unless that profile is online and
 * has an auto-created phone registration context. Pressing Enter in the password box or tapping
 * the app bar button runs ApplyNewTestateAsync. That method validates the input, locks the form
 * and calls UpdateAccountAsync. Both callbacks return to the UI thread through the Dispatcher. On
 * status 200 the old profile is reset and replaced in AppData by a new one that keeps the old
 * status, the profiles are saved, and the app goes to the main page.
 */
namespace TELDERIA.UI.ICQUI
{
    using System;
    using System.Linq;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using TELDERIA.Data;
    using TELDERIA.Server;
    using static TELDERIA.Server.Statuses;
    using TELDERIA.Server.Wim;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;

    public partial class ReplaceAccountPage : PhoneApplicationPage
    {
        /// <summary>
        /// Resolved in OnNavigatedTo; ApplyNewTestateAsync reads its State and Status and passes it
        /// to the profile list.
        /// </summary>
        private WimProfile _Profile;

        public ReplaceAccountPage()
        {
            InitializeComponent();
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = Localization.UI.ContinueButton;
            LoginEmpty.Content = Localization.UI.AuthPage_EmptyLogin;
            PasswordEmpty.Content = Localization.UI.AuthPage_EmptyPass;
            ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
            ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;
        }

        public class Parameters
        {
            /// <summary>
            /// Query string key holding the Login of the profile to edit. OnNavigatedTo indexes
            /// QueryString with it directly, so navigating here without this key throws
            /// KeyNotFoundException.
            /// </summary>
            public const string PROFILE = "profile";
        }

        private void ApplyNewTestateAsync()
        {
            // Online state is checked again on submit, since it can change after the page was
            // opened.
            if (_Profile.State != ClientState.Online)
            {
                MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
                return;
            }

            // Only one hint shows per attempt: an empty login is reported before the password is
            // checked. TextChanged and PasswordChanged hide these hints again.
            if (string.IsNullOrEmpty(textBox1.Text))
            {
                LoginEmpty.Visibility = Visibility.Visible;
                return;
            }

            if (string.IsNullOrEmpty(passwordBox1.Password))
            {
                PasswordEmpty.Visibility = Visibility.Visible;
                return;
            }

            // Locks the inputs and hides the app bar so no second request can start while one is
            // pending. Both callbacks undo this.
            textBox1.IsEnabled = false;
            passwordBox1.IsEnabled = false;
            this.ApplicationBar.IsVisible = false;
            _Profile.UpdateAccountAsync(
                textBox1.Text,
                passwordBox1.Password,
                (o, x) =>
                {
                    // Controls are touched only inside BeginInvoke, because the callback may run
                    // off the UI thread.
                    Dispatcher.BeginInvoke(() =>
                        {
                            switch (x.Data.statusCode)
                            {
                                case 200:
                                    // Successful replacing account.
                                    ClientStatusGeneral status = _Profile.Status;
                                    _Profile.Reset();
                                    var profile = new WimProfile
                                    {
                                        Login = textBox1.Text,
                                        Password = passwordBox1.Password,
                                        Status = status
                                    };
                                    try
                                    {
                                        // The new profile is appended at the end, so its position
                                        // in the list can differ from the old one.
                                        if (TELDERIA.Data.AppData.Instance.Profiles.Contains(_Profile))
                                        {
                                            TELDERIA.Data.AppData.Instance.Profiles.Remove(_Profile);
                                        }
                                        TELDERIA.Data.AppData.Instance.Profiles.Add(profile);
                                        // Saves only the Profiles part of the application state.
                                        AppData.SaveAppState(AppDataElement.Profiles, null);
                                    }
                                    catch (ArgumentOutOfRangeException) { }

                                    Helper.Navigate.MainPage(this);
                                    break;

                                default:
                                    // Replacing account context failed.
                                    MessageBox.Show(string.Format(Localization.UI.ReplaceAccountFailedMessage, x.Data.statusText));
                                    break;
                            }
                            // Runs in both cases, including after navigating to the main page on
                            // success.
                            textBox1.IsEnabled = true;
                            passwordBox1.IsEnabled = true;
                            this.ApplicationBar.IsVisible = true;
                        });
                },
                (o, x) =>
                {
                    // Any failure of the request is shown to the user as an invalid password.
                    Dispatcher.BeginInvoke(() =>
                        {
                            textBox1.IsEnabled = true;
                            passwordBox1.IsEnabled = true;
                            InvalidPassword.Visibility = Visibility.Visible;
                            this.ApplicationBar.IsVisible = true;
                        });
                });
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string page = NavigationContext.QueryString[Parameters.PROFILE];
            // Only WimProfile entries are searched, and the first one whose Login equals the
            // parameter is used; if none matches, the result is null.
            _Profile = AppData.Instance.Profiles.OfType<WimProfile>().FirstOrDefault((a) => a.Login == page);

            if (_Profile == null)
            {
                NavigationService.GoBack();
                return;
            }

            if (_Profile.State != ClientState.Online)
            {
                MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
                NavigationService.GoBack();
                return;
            }

            // Replacement is offered only when the phone registration context exists and was
            // auto-created.
            if (_Profile.PhoneRegistrationContext == null || !_Profile.PhoneRegistrationContext.AutoCreated)
            {
                MessageBox.Show(Localization.UI.ReplaceAccountNotAvailable);
                NavigationService.GoBack();
                return;
            }

            // The base handler runs only after every check has passed.
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Got focus on the textbox
        /// </summary>
        private void textbox_GotFocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToNewTheme(sender as Control);
        }

        private void textbox_Lostfocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToOldTheme(sender as Control);
        }

        /// <summary>
        /// EventHandler for the key event of the login textbox
        /// When the Enter key is pressed the focus moves to the password box
        /// </summary>
        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.PlatformKeyCode == 10) // PlatformKeyCode for Enter Key
            {
                // Marks the key as handled and moves focus to the password box instead of
                // submitting from the login field.
                e.Handled = true;
                passwordBox1.Focus();
            }
        }

        private void passwordBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.PlatformKeyCode == 10) // PlatformKeyCode for Enter Key
            {
                e.Handled = true;
                // Enter in the password box submits the same way as the app bar button.
                ApplyNewTestateAsync();
            }
        }

        private void textBox1_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Typing clears both the empty-login hint and any earlier invalid-password message.
            LoginEmpty.Visibility = Visibility.Collapsed;
            InvalidPassword.Visibility = Visibility.Collapsed;
        }

        private void passwordBox1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordEmpty.Visibility = Visibility.Collapsed;
            InvalidPassword.Visibility = Visibility.Collapsed;
        }

        private void ApplicationBarIconButton_Click(object sender, System.EventArgs e)
        {
            ApplyNewTestateAsync();
        }
    }
}
