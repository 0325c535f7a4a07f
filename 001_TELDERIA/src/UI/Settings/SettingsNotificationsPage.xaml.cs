#if DEBUG
#endif
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
using System.Windows.Ink;
using TELDERIA.Data;
using TELDERIA.Localization;
using TELDERIA.Server;


namespace TELDERIA.UI.Settings
{
    public partial class SettingsNotificationsPage : PhoneApplicationPage
    {
        private bool prevVal;
        public SettingsNotificationsPage()
        {
            InitializeComponent();
            ApplySettings();
        }

        void ApplySettings()
        {
            toggleBtnSounds.IsChecked = AppData.Instance.Settings.SoundOn;
            toggleBtnVibro.IsChecked = AppData.Instance.Settings.VibrationOn;
            checkBoxNewMail.IsChecked = AppData.Instance.Settings.NewMailOn;
            toggleBtnPush.IsChecked = AppData.Instance.Settings.PushNotificationsOn;
            prevVal = AppData.Instance.Settings.PrivateModeOn;
            toggleBtnPrivate.IsChecked = (prevVal && AppData.Instance.Settings.PushNotificationsOn);
            toggleBtnPrivate.IsEnabled = AppData.Instance.Settings.PushNotificationsOn;
            textBlockPrivate.Foreground = AppData.Instance.Settings.PushNotificationsOn ? (Brush)Application.Current.Resources["PhoneForegroundBrush"] : (Brush)Application.Current.Resources["PhoneDisabledBrush"];
        }

        void ApplyChanges()
        {
            AppData.Instance.Settings.SoundOn = (bool)toggleBtnSounds.IsChecked;
            AppData.Instance.Settings.VibrationOn = (bool)toggleBtnVibro.IsChecked;
            AppData.Instance.Settings.NewMailOn = checkBoxNewMail.IsChecked == true;
            AppData.Instance.Settings.PushNotificationsOn = (bool)toggleBtnPush.IsChecked;
            AppData.Instance.Settings.PrivateModeOn = (AppData.Instance.Settings.PushNotificationsOn ? (bool)toggleBtnPrivate.IsChecked : prevVal);
            AppData.SaveAppState(AppDataElement.Settings);
            foreach (ProfileBase p in AppData.Instance.Profiles)
            {
                p.OnSettingsChanged();
            }
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Save changes
            ApplyChanges();
            base.OnNavigatedFrom(e);
        }

        private void toggleBtnSounds_Checked(object sender, RoutedEventArgs e)
        {
            if (toggleBtnSounds == null || textBlockSounds == null) return;
            textBlockSounds.Text = (toggleBtnSounds.IsChecked == true) ? Localization.UI.UI_Settings_Notifications_Sounds_On : Localization.UI.UI_Settings_Notifications_Sounds_Off;
        }

        private void toggleBtnVibro_Checked(object sender, RoutedEventArgs e)
        {
            if (toggleBtnVibro == null || textBlockVibro == null) return;
            textBlockVibro.Text = (toggleBtnVibro.IsChecked == true) ? Localization.UI.UI_Settings_Notifications_Vibro_On : Localization.UI.UI_Settings_Notifications_Vibro_Off;
        }

        private void toggleBtnPush_Checked(object sender, RoutedEventArgs e)
        {
            if (toggleBtnPush == null || textBlockPush == null) return;
            if (toggleBtnPush.IsChecked == true)
            {
                textBlockPush.Text = Localization.UI.UI_Settings_Notifications_Push_On;
                toggleBtnPrivate.IsEnabled = true;
                toggleBtnPrivate.IsChecked = prevVal;
                textBlockPrivate.Foreground = (Brush)Application.Current.Resources["PhoneForegroundBrush"];
            }
            else
            {
                textBlockPush.Text = Localization.UI.UI_Settings_Notifications_Push_Off;
                toggleBtnPrivate.IsEnabled = false;
                prevVal = (toggleBtnPrivate.IsChecked == true);
                toggleBtnPrivate.IsChecked = false;
                textBlockPrivate.Foreground = (Brush)Application.Current.Resources["PhoneDisabledBrush"];
            }
        }

        private void toggleBtnPrivate_Checked(object sender, RoutedEventArgs e)
        {
            if (toggleBtnPrivate == null || textBlockPrivate == null) return;
            textBlockPrivate.Text = (toggleBtnPrivate.IsChecked == true) ? Localization.UI.UI_Settings_Notifications_Private_Mode_On : Localization.UI.UI_Settings_Notifications_Private_Mode_Off;
        }
    }
}
