/*
 * Asks for a first and last name for the Wim profile and saves them. Both boxes are cleared each
 * time the page is shown. Enter in the first box moves to the second; Enter there, or the
 * application bar button, calls Auth. Auth passes the names to UpdateProfile, replaces a display
 * name that looks generated, and leaves the page. Profile must be set before the page is used.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using TELDERIA.Server.Wim;
using TELDERIA.Data;
using TELDERIA.Localization;

namespace TELDERIA.UI
{
    public partial class AskNamePage : PhoneApplicationPage
    {
        public static WimProfile Profile;

        public AskNamePage()
        {
            InitializeComponent();
            // The bar takes its colors from the current UI scheme, and its first button gets the
            // localized continue label.
            ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
            ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;

            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = Localization.UI.ContinueButton;
        }

        /// <summary>
        /// Names are passed as typed, so empty boxes send empty strings. The display name is
        /// replaced only when it is empty or matches the login or the registration MSISDN or phone
        /// number; "Ann" and "Lee" then give "Ann Lee".
        /// </summary>
        void Auth()
        {
            Profile.UpdateProfile(new Dictionary<string, string> { { "firstName", textBox1.Text }, { "lastName", textBox2.Text } });

            // if current DisplayName and Login matches then it is generated name
            if (string.IsNullOrEmpty(Profile.DisplayName) || Profile.DisplayName == Profile.Login || (Profile.PhoneRegistrationContext != null &&
                (Profile.PhoneRegistrationContext.MSISDN == Profile.DisplayName || Profile.PhoneRegistrationContext.PhoneNumber == Profile.DisplayName)))
                Profile.DisplayName = String.Format("{0} {1}", textBox1.Text, textBox2.Text);

            // Returns to the previous page if there is one, otherwise opens the main page.
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
            else
                Helper.Navigate.MainPage(this);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Cleared on every visit, so names from an earlier visit are not shown again.
            textBox1.Text = textBox2.Text = "";
            base.OnNavigatedTo(e);
        }

        // Animation of the entering
        private void textBox2_GotFocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToNewTheme(sender as Control);
        }
        // Animation of the leaving
        private void textBox2_LostFocus(object sender, RoutedEventArgs e)
        {
            Helper.RefreshControlToOldTheme(sender as Control);
        }

        /// <summary>
        /// Enter, or platform key code 10, moves focus to the last-name box.
        /// </summary>
        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    textBox2.Focus();
                    break;
                default:
                    if (e.PlatformKeyCode == 10)
                        textBox2.Focus();
                    break;
            }
        }

        /// <summary>
        /// Enter, or platform key code 10, submits the names, the same as the application bar
        /// button.
        /// </summary>
        private void textBox2_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    Auth();
                    break;
                default:
                    if (e.PlatformKeyCode == 10)
                        Auth();
                    break;
            }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            Auth();
        }
    }
}
