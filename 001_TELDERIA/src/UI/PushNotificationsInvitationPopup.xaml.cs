/*
 * Shows a push-notification opt-in popup. The constructor sets the localized button text,
 * BeforeShow tints a text block from the app bar foreground colour, and the toggle handler swaps
 * the on/off label. BeforeHide then copies the toggle state into the app settings before the base
 * hide logic runs.
 */
using System.Windows;
using System.Windows.Controls;
using TELDERIA.Data;
using TELDERIA.Localization;

namespace TELDERIA.UI
{
    public partial class PushNotificationsInvitationPopup : PopupControlBase
    {
        public PushNotificationsInvitationPopup()
        {
            this.InitializeComponent();
            button1.Content = Localization.UI.ContinueButton;
        }

        public override void BeforeShow()
        {
            var aobColor = AppResources.UiScheme.AppBarForegroundColor;
            // Alpha 153 of 255 keeps the app bar hue at about 60% opacity.
            textBlock3.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(153, aobColor.R, aobColor.G, aobColor.B));

            base.BeforeShow();
        }

        public override void BeforeHide()
        {
            // A toggle in the null (indeterminate) state is saved as off.
            AppData.Instance.Settings.PushNotificationsOn = toggleSwitch.IsChecked ?? false;

            base.BeforeHide();
        }

        private void toggleSwitchButton1_Checked(object sender, RoutedEventArgs e)
        {
            // Either field can still be null if the event fires before InitializeComponent has
            // assigned both controls.
            if (toggleSwitch != null && toggleText != null)
            {
                toggleText.Text = toggleSwitch.IsChecked ?? false ? Localization.UI.UI_Settings_Notifications_Push_On : Localization.UI.UI_Settings_Notifications_Push_Off;
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }
    }
}
