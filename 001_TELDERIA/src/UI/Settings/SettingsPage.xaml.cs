/*
 * Top-level settings page where each tappable panel leads to one settings group. A panel's Tag
 * text is converted to a SettingsGroup value, which is handed to the shared navigation helper. The
 * press, release and leave handlers play tile animations, so a panel is released even when the
 * finger slides off it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Input;
using TELDERIA.Data;

namespace TELDERIA.UI
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        public SettingsPage()
        {
            InitializeComponent();
            this.ApplicationTitle.Text = TELDERIA.Localization.UI.AppNameAgent.ToUpper();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // This runs on every navigation to the page, so coming back from the themes page shows
            // the newly chosen scheme's name.
            CurrentTheme.Text = AppResources.UiScheme.Name;
            base.OnNavigatedTo(e);
        }

        private void StackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Helper.Navigate.SettingsGroup id = (((sender as StackPanel).Tag).ToString()).ToEnum<Helper.Navigate.SettingsGroup>();
            Helper.Navigate.Settings(this, id);
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTilePressStoryboard(sender as FrameworkElement);
        }

        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }
    }
}
