/*
 * Edits the setting that controls whether smileys are animated. The constructor loads the XAML and
 * then copies AnimateSmiles into the toggle. Leaving the page writes the toggle back and saves the
 * settings section. ListPicker_Tap uses the picker's Tag as a flag so that taps alternate between
 * opening the picker and doing nothing.
 */
namespace TELDERIA.UI.Settings
{
    using TELDERIA;
    using TELDERIA.Data;
    using TELDERIA.Localization;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Controls.Primitives;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using GestureEventArgs = System.Windows.Input.GestureEventArgs;

    public class SettingsAppearancePage : PhoneApplicationPage
    {
        internal Grid LayoutRoot;
        internal StackPanel TitlePanel;
        internal TextBlock ApplicationTitle;
        internal TextBlock PageTitle;
        internal Grid ContentPanel;
        internal ListPicker Domain;
        internal TextBlock textBlockAnimation;
        internal ToggleSwitchButton toggleBtnAnimation;
        private bool _contentLoaded;

        public SettingsAppearancePage()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because the toggle field is null until the XAML
            // lookups run.
            this.Init();
        }

        /// <summary>
        /// Saves on every navigation away, including the back button, so there is no separate
        /// confirm step.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.Save();
            base.OnNavigatedFrom(e);
        }

        private void Init()
        {
            this.toggleBtnAnimation.IsChecked = new bool?(AppData.Instance.Settings.AnimateSmiles);
        }

        private void ListPicker_Tap(object sender, GestureEventArgs e)
        {
            // The first tap sets Tag and opens the picker. The next tap only clears Tag, so the
            // picker opens on every other tap.
            if ((sender as ListPicker).Tag == null)
            {
                (sender as ListPicker).Tag = true;
                (sender as ListPicker).Open();
            }
            else
            {
                (sender as ListPicker).Tag = null;
            }
        }

        private void Save()
        {
            // IsChecked.Value throws if IsChecked is null. Init always assigns a non-null value.
            AppData.Instance.Settings.AnimateSmiles = this.toggleBtnAnimation.IsChecked.Value;
            AppData.SaveAppState(AppDataElement.Settings, null);
        }

        private void toggleBtnAnimation_Checked(object sender, RoutedEventArgs e)
        {
            // The handler can fire before the fields are assigned, for example while the XAML
            // loads. The null checks skip those calls. Once Init sets IsChecked, the label is
            // updated.
            if ((this.toggleBtnAnimation != null) && (this.textBlockAnimation != null))
            {
                // Comparing with true treats both false and null as off, so the else branch shows
                // the off label.
                if (this.toggleBtnAnimation.IsChecked == true)
                {
                    this.textBlockAnimation.Text = UI.UI_Settings_Appearance_Smiles_On;
                }
                else
                {
                    this.textBlockAnimation.Text = UI.UI_Settings_Appearance_Smiles_Off;
                }
            }
        }

        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Application.LoadComponent(this, new Uri("/Core;component/UI/Settings/SettingsAppearancePage.xaml", UriKind.Relative));
                this.LayoutRoot = (Grid) base.FindName("LayoutRoot");
                this.TitlePanel = (StackPanel) base.FindName("TitlePanel");
                this.ApplicationTitle = (TextBlock) base.FindName("ApplicationTitle");
                this.PageTitle = (TextBlock) base.FindName("PageTitle");
                this.ContentPanel = (Grid) base.FindName("ContentPanel");
                this.Domain = (ListPicker) base.FindName("Domain");
                this.textBlockAnimation = (TextBlock) base.FindName("textBlockAnimation");
                this.toggleBtnAnimation = (ToggleSwitchButton) base.FindName("toggleBtnAnimation");
            }
        }
    }
}
