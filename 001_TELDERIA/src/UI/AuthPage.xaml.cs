/*
 * Runs the sign-in screen for a profile. The constructor takes the oldest request from PageParams
 * to choose the profile and fill in the fields. Login checks the input, writes the credentials
 * into the profile and sets its status to Online. Profile_OnLogin then waits for the profile's
 * State to reach Online or Offline. On Online the profile joins the saved list and the main page
 * opens; on Offline the wrong-password notice appears unless the user cancelled. While requests
 * remain queued, leaving the page is cancelled and the next request is loaded, and for one profile
 * type the login box offers domain completions from suggests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELDERIA.Data;
using TELDERIA.Localization;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using TELDERIA.Server.Wim;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;

namespace TELDERIA.UI
{
    public partial class AuthPage
    {
        /// <summary>
        /// Request for one sign-in: the profile to edit, whether to drop the previous page from the
        /// back stack after success, and whether to show the wrong-password notice at once.
        /// </summary>
        public class Params
        {
            public ProfileBase Profile;
            public bool SkipIfOk;
            public bool SkipIfCancel;
            public bool IsWrongPass;
            public bool ShowErrorMsg;
        }

        /// <summary>
        /// Callers fill this queue before navigating here. ApplyParams takes entries from the
        /// front, and Profile_OnLogin removes the last entry when it belongs to the profile that
        /// just went Offline.
        /// </summary>
        public static readonly LinkedList<Params> PageParams = new LinkedList<Params>();

        /// <summary>
        /// Order matters: completion and the lost-focus fix-up take the first match, and index 0 is
        /// the fallback domain.
        /// </summary>
        internal static string[] suggests = new string[] { "mbox.example", "ibox.example", "bbox.example", "lbox.example", "corp.mbox.example" };

        /// <summary>
        /// The profile being signed in; ApplyParams replaces it for each request it applies.
        /// </summary>
        ProfileBase profile;
        /// <summary>
        /// Set once the profile reaches Online; together with isSkipIfOk it makes OnNavigatingFrom
        /// remove the previous back-stack entry.
        /// </summary>
        bool connectSucceed;
        /// <summary>
        /// Set when the user aborts via Back, so the Offline state that follows is not shown as a
        /// wrong password.
        /// </summary>
        bool connectCanceled;
        bool isSkipIfOk;
        bool isSkipIfCancel;
        bool isLightTheme;
        /// <summary>
        /// True while the login box has focus; only then do text changes reopen or refilter the
        /// suggestion list.
        /// </summary>
        bool loginFocused;

		public AuthPage()
		{
			InitializeComponent();
            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = Localization.UI.BAR_Done;
            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = Localization.UI.BAR_ForgetPass;

            ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
            ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;

            // Must run after InitializeComponent because it fills named controls, and PageParams
            // must already hold at least one request.
            ApplyParams();
        }

        /// <summary>
        /// Checks the fields, connectivity and duplicates, copies the credentials into profile and
        /// starts connecting; the result arrives later through Profile_OnLogin, not from this
        /// method.
        /// </summary>
        private void Login()
        {
            if (string.IsNullOrWhiteSpace(textBox1.Text))
            {
                MessageBox.Show(Localization.UI.AuthPage_EmptyLogin);
                textBox1.Focus();
                return;
            }
            else if (string.IsNullOrEmpty(passwordBox1.Password))
            {
                MessageBox.Show(Localization.UI.AuthPage_EmptyPass);
                passwordBox1.Focus();
                return;
            }

            Focus();

            if (!DeviceNetworkInformation.IsNetworkAvailable)
            {
                MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
                return;
            }

            var login = textBox1.Text;

            // For this profile type a bare name gets the default domain appended, so the duplicate
            // check below compares the full address.
            if (profile is TorvonoProfile && textBox1.Text.IndexOf('@') < 0)
                login += "@mbox.example";

            // A duplicate is a profile of the same concrete type whose login matches ignoring
            // case; finding the profile being edited is allowed.
            var sameProfile = AppData.Instance.Profiles.FirstOrDefault(x =>
                x.GetType() == profile.GetType() && string.Equals(x.Login, login, StringComparison.InvariantCultureIgnoreCase));

            if (sameProfile != null && sameProfile != profile)
            {
                MessageBox.Show(string.Format(Localization.UI.AuthPage_ProfileAlreadyExists, login));
                return;
            }

            // A changed login also becomes the display name, and an empty display name is filled
            // with the login as well.
            if (profile.Login != login)
                profile.DisplayName = login;

            if (string.IsNullOrWhiteSpace(profile.DisplayName))
                profile.DisplayName = login;
            
            profile.Login = login;
            profile.Password = passwordBox1.Password;

            // A profile that is not Offline is reset before the status change below starts a new
            // attempt.
            if (profile.State != ClientState.Offline)
                profile.Reset();

            connectCanceled = false;
            ConnectingPanel.Visibility = Visibility.Visible;
            ApplicationBar.IsVisible = false;
            ProgressBar.IsIndeterminate = true;
            // Subscribes before setting Status so a State change raised by that assignment is not
            // missed; the handler unsubscribes itself on Online or Offline.
            profile.PropertyChanged += Profile_OnLogin;
            profile.Status = Statuses.ClientStatusGeneral.Online;
        }

        /// <summary>
        /// Reacts only to State changes of the current profile; any other state hits default and
        /// keeps waiting.
        /// </summary>
        void Profile_OnLogin(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender != profile)
                return;
            if (e.PropertyName != "State")
                return;

            switch (profile.State)
            {
                case ClientState.Online:
                    profile.PropertyChanged -= Profile_OnLogin;
                    //create profile and open main page
                    if (!AppData.Instance.Profiles.Contains(profile))
                        AppData.Instance.Profiles.Add(profile);

                    // Saves after adding, so the stored list includes this profile.
                    AppData.SaveAppState(AppDataElement.Profiles, null);

                    connectSucceed = true;

                    Helper.Navigate.MainPage(this);
                    // Index in the saved list, left for MainPage to pick up.
                    MainPage.ShowProfile = AppData.Instance.Profiles.IndexOf(profile);

                    ConnectingPanel.Visibility = Visibility.Collapsed;
                    ApplicationBar.IsVisible = true;
                    ProgressBar.IsIndeterminate = false;
                    return;

                case ClientState.Offline:
                    profile.PropertyChanged -= Profile_OnLogin;
                    // Offline without a cancel is treated as rejected credentials.
                    if (!connectCanceled)
                        InvalidPassword.Visibility = Visibility.Visible;
                    ConnectingPanel.Visibility = Visibility.Collapsed;
                    ApplicationBar.IsVisible = true;
                    ProgressBar.IsIndeterminate = false;
                    break;

                default:
                    return;
            }
            // Reached only in the Offline case. It drops a queued request for this same profile at
            // the tail, so OnNavigatingFrom does not load it again.
            if (PageParams.Count > 0 && PageParams.Last().Profile == profile)
                PageParams.RemoveLast();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            isLightTheme = (Visibility)(Resources["PhoneLightThemeVisibility"]) == Visibility.Visible;

            // The page cannot work without a profile, so it goes back, or to the main page when
            // there is no back entry.
            if (profile == null)
            {
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
                else
                    Helper.Navigate.MainPage(this);
            }
            gridSuggests.Visibility = Visibility.Collapsed;
            // The register link is offered only for profiles not yet in the saved list.
            Register.Visibility = AppData.Instance.Profiles.Contains(profile)
                ? Visibility.Collapsed : Visibility.Visible;

            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// While connecting, Back is cancelled and asks whether to abort. connectCanceled is set
        /// before the status change, so that Profile_OnLogin skips the wrong-password notice if the
        /// profile then reports Offline.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (ConnectingPanel.Visibility == Visibility.Visible)
            {
                e.Cancel = true;

                var res = MessageBox.Show(Localization.UI.CancelAddingProfile, AppData.AppName, MessageBoxButton.OKCancel);

                if (res == MessageBoxResult.OK)
                {
                    connectCanceled = true;
                    profile.Status = Statuses.ClientStatusGeneral.Offline;
                    profile.Reset();

                    ApplicationBar.IsVisible = true;
                }
            }

            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Takes the oldest request off PageParams and loads it into the page. First() throws on an
        /// empty list, so every arrival here needs a queued request.
        /// </summary>
        void ApplyParams()
        {
            var p = PageParams.First();

            PageParams.RemoveFirst();

            profile = p.Profile;

            isSkipIfOk = p.SkipIfOk;
            isSkipIfCancel = p.SkipIfCancel;

            // Logo and title depend on the concrete profile type; other types keep what the markup
            // sets.
            if (profile is TorvonoProfile)
            {
                Logo.Source = AppResources.UiScheme.LogoSet.Agent;
                ApplicationTitle.Text = Localization.UI.ProfileType_AGENT.ToUpper();
            }
            else if (profile is WimProfile)
            {
                Logo.Source = AppResources.UiScheme.LogoSet.Icq;
                ApplicationTitle.Text = Localization.UI.ProfileType_ICQ.ToUpper();
            }

            InvalidPassword.Visibility = p.ShowErrorMsg ? Visibility.Visible : Visibility.Collapsed;

            // A null login or password is shown as an empty field.
            textBox1.Text = profile.Login != null ? profile.Login : "";

            passwordBox1.Password = profile.Password != null ? profile.Password : "";

            // Cleared for each applied request, so success for an earlier profile does not affect
            // the next one.
            connectSucceed = false;
        }

        /// <summary>
        /// Runs on any navigation away, including to the main page after success. After a success
        /// with SkipIfOk it first removes the entry below this page. If requests are still queued,
        /// it then cancels the navigation and reloads the page with the next one.
        /// </summary>
        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (connectSucceed && isSkipIfOk)
            {
                if (NavigationService.CanGoBack)
                    NavigationService.RemoveBackEntry();
            }

            if (PageParams.Count > 0)
            {
                e.Cancel = true;
                ApplyParams();
            }
            else
                base.OnNavigatingFrom(e);
        }

        /// <summary>
        /// Enter moves on to the password box. Otherwise, for one profile type and any key but
        /// Backspace, text with one '@' and a name gets the first suggestion that starts with the
        /// typed domain. The untyped rest is selected, so more typing replaces it and Backspace can
        /// remove it. Example: name "ab", typed domain of 2 characters, suggestion of 12: selection
        /// starts at 5 and covers 10.
        /// </summary>
        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.PlatformKeyCode == 10)
            {
                e.Handled = true;
                HideSuggests();

                passwordBox1.Focus();
                passwordBox1.SelectAll();
            }
            else if (profile is TorvonoProfile && e.Key != Key.Back && textBox1.Text.IndexOf("@") != -1)
            {
                string[] parts = textBox1.Text.Split(new string[] { "@" }, StringSplitOptions.None);
                if (parts.Length == 2 && !string.IsNullOrWhiteSpace(parts[0])
                  && parts[1].Length > 0)
                {
                    foreach (string item in suggests)
                    {
                        // Only the typed side is lowered, because the suggestions are already
                        // lowercase; the length check keeps Substring in range.
                        if (parts[1].Length <= item.Length && parts[1].ToLower() == item.Substring(0, parts[1].Length))
                        {
                            textBox1.Text = parts[0] + "@" + item;
                            textBox1.Select(parts[0].Length + parts[1].Length + 1, item.Length - parts[1].Length);
                            break;
                        }
                    }
                }
            }
        }

        private void passwordBox1_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.PlatformKeyCode == 10)
            {
                Login();
            }
        }

        private void Register_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Helper.Navigate.RegisterNewAccount(this, profile, 0);
        }

        private void Login_Click(object sender, EventArgs e)
        {
            Login();
        }

        /// <summary>
        /// Opens a password-recovery page in the browser, chosen by profile type; other types do
        /// nothing.
        /// </summary>
        private void Forget_Click(object sender, EventArgs e)
        {
            if (profile as TorvonoProfile != null)
            {
                Helper.Navigate.OpenBrowser(this, "http://m.mbox.example/cgi-bin/passremind");
            }
            else if (profile is WimProfile)
            {
                Helper.Navigate.OpenBrowser(this, "https://www.icq.com/password/");
            }
        }

        /// <summary>
        /// Focus on the login box enables and shows suggestions; every text box gets the
        /// focused-theme refresh.
        /// </summary>
        private void textbox_GotFocus(object sender, RoutedEventArgs e)
        {
            Control c = (sender as Control);
            if (c == null)
            {
                return;
            }

            if (c == textBox1)
            {
                loginFocused = true;
                ShowSuggests();
            }

            Helper.RefreshControlToNewTheme(c);
        }

        /// <summary>
        /// For one profile type the login is normalised on leaving the box. With one '@' and a
        /// name, the domain becomes the first suggestion sharing its first letter, or suggests[0]
        /// if none matches or the domain is empty. Without '@', suggests[0] is appended to
        /// non-blank text. Example: "ab@c" becomes "ab@" plus the first suggestion starting with
        /// "c".
        /// </summary>
        private void textbox_Lostfocus(object sender, RoutedEventArgs e)
        {
            Control c = (sender as Control);
            if (c == null)
            {
                return;
            }

            if (profile is TorvonoProfile && c == textBox1)
            {
                loginFocused = false;
                if (textBox1.Text.IndexOf("@") != -1)
                {
                    string[] parts = textBox1.Text.Split(new string[] { "@" }, StringSplitOptions.None);
                    string sufix = suggests[0];
                    if (parts.Length == 2 && !string.IsNullOrWhiteSpace(parts[0]))
                    {
                        if (parts[1].Length > 0)
                        {
                            foreach (var suggest in suggests)
                            {
                                if (parts[1][0].ToString().ToLower() == suggest.Substring(0, 1))
                                {
                                    sufix = suggest;
                                    break;
                                }
                            }
                        }
                        textBox1.Text = parts[0] + "@" + sufix;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(textBox1.Text))
                {
                    textBox1.Text += "@" + suggests[0];
                }

                HideSuggests();
            }

            Helper.RefreshControlToOldTheme(c);
        }

        /// <summary>
        /// Replaces everything after the first '@' with the tapped block's Tag. Split always
        /// returns at least one element, so parts[0] is the name or the whole text.
        /// </summary>
        private void Suggest_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!(profile as TorvonoProfile != null)) return;
            string[] parts = textBox1.Text.Split('@');
            if (parts.Length >= 1)
            {
                textBox1.Text = parts[0] + "@" + (sender as TextBlock).Tag;
            }
            HideSuggests();
            passwordBox1.Focus();
        }

        /// <summary>
        /// Code that rewrites the text after focus has left does not reopen the list.
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (loginFocused)
            {
                ShowSuggests();
            }
        }

        /// <summary>
        /// Blank text hides the list. Otherwise the list shows the single corporate entry when the
        /// domain part starts with "c", and the default four entries in every other case.
        /// </summary>
        private void ShowSuggests()
        {
            if (!(profile as TorvonoProfile != null))return;
            if (string.IsNullOrWhiteSpace(textBox1.Text))
            {
                HideSuggests();
            }
            else
            {
                if (gridSuggests.Visibility == Visibility.Collapsed)
                {
                    ShowDefaultSuggests();
                    gridSuggests.Visibility = Visibility.Visible;
                }

                string[] parts = textBox1.Text.Split(new string[] { "@" }, StringSplitOptions.None);
                if (parts.Length == 2 && !string.IsNullOrWhiteSpace(parts[0])
                    && parts[1].Length >= 1
                    && parts[1].Substring(0, 1).ToLower() == "c")
                {
                    ShowCorpSuggests();
                }
                else
                {
                    ShowDefaultSuggests();
                }
            }
        }

        private void HideSuggests()
        {
            gridSuggests.Visibility = Visibility.Collapsed;
        }

        private void ShowCorpSuggests()
        {
            suggestMail.Visibility = Visibility.Collapsed;
            suggestList.Visibility = Visibility.Collapsed;
            suggestBk.Visibility = Visibility.Collapsed;
            suggestInbox.Visibility = Visibility.Collapsed;
            suggestCorp.Visibility = Visibility.Visible;
        }

        private void ShowDefaultSuggests()
        {
            suggestMail.Visibility = Visibility.Visible;
            suggestList.Visibility = Visibility.Visible;
            suggestBk.Visibility = Visibility.Visible;
            suggestInbox.Visibility = Visibility.Visible;
            suggestCorp.Visibility = Visibility.Collapsed;
        }

        private void ApplicationBar_StateChanged(object sender, ApplicationBarStateChangedEventArgs e)
        {

        }

        /// <summary>
        /// Any edit of the password hides the wrong-password notice.
        /// </summary>
        private void passwordBox1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (InvalidPassword.Visibility == Visibility.Visible)
                InvalidPassword.Visibility = Visibility.Collapsed;
        }
    }
}
