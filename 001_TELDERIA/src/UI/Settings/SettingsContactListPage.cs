/*
 * Edits three contact list settings: showing offline contacts, avatars and groups. Init copies the
 * stored values into the toggles, both in the constructor and on every navigation to the page, so
 * returning to it shows the current settings. Navigating away runs Save, which writes all three
 * toggles back and persists the settings section. Each toggle handler switches its label between
 * an on text and an off text.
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

    public class SettingsContactListPage : PhoneApplicationPage
    {
        internal Grid LayoutRoot;
        internal StackPanel TitlePanel;
        internal TextBlock ApplicationTitle;
        internal TextBlock PageTitle;
        internal Grid ContentPanel;
        internal TextBlock textBlockShowOffline;
        internal ToggleSwitchButton toggleBtnShowOffline;
        internal TextBlock textBlockShowAvatars;
        internal ToggleSwitchButton toggleBtnShowAvatars;
        internal TextBlock textBlockShowGroups;
        internal ToggleSwitchButton toggleBtnShowGroups;
        private bool _contentLoaded;

        public SettingsContactListPage()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, since the toggle fields are null until the XAML
            // lookups have run.
            this.Init();
        }

        private void Init()
        {
            this.toggleBtnShowOffline.IsChecked = new bool?(AppData.Instance.Settings.ShowOffline);
            this.toggleBtnShowAvatars.IsChecked = new bool?(AppData.Instance.Settings.ShowAvatars);
            this.toggleBtnShowGroups.IsChecked = new bool?(AppData.Instance.Settings.ShowGroups);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Reloading here shows setting values that changed while the page was out of view, and
            // it runs on back navigation too.
            this.Init();
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Saving on every navigation away, including the back button, means any toggle change
            // is kept without a confirm step.
            this.Save();
            base.OnNavigatedFrom(e);
        }

        private void ListPicker_Tap(object sender, GestureEventArgs e)
        {
            // Tag works as a flag. A tap with no Tag sets it and opens the picker, and the
            // following tap clears it without opening, so taps alternate.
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
            // Each IsChecked.Value throws if the value is null. Init always assigns non-null
            // values from the stored booleans.
            AppData.Instance.Settings.ShowOffline = this.toggleBtnShowOffline.IsChecked.Value;
            AppData.Instance.Settings.ShowAvatars = this.toggleBtnShowAvatars.IsChecked.Value;
            AppData.Instance.Settings.ShowGroups = this.toggleBtnShowGroups.IsChecked.Value;
            // All three values are written before this call, so they are persisted together in one
            // settings save.
            AppData.SaveAppState(AppDataElement.Settings, null);
        }

        private void toggleBtnShowAvatars_Checked(object sender, RoutedEventArgs e)
        {
            // The null checks cover calls that arrive before the fields are assigned, such as
            // during XAML loading. Init's assignment of IsChecked then sets the correct label.
            if ((this.toggleBtnShowAvatars != null) && (this.textBlockShowAvatars != null))
            {
                // Comparing with true makes false and null both show the off label.
                if (this.toggleBtnShowAvatars.IsChecked == true)
                {
                    this.textBlockShowAvatars.Text = UI.UI_Settings_ContactList_Show_Avatars_On;
                }
                else
                {
                    this.textBlockShowAvatars.Text = UI.UI_Settings_ContactList_Show_Avatars_Off;
                }
            }
        }

        private void toggleBtnShowGroups_Checked(object sender, RoutedEventArgs e)
        {
            // Guarded the same way as the avatars handler, against fields that are still
            // unassigned.
            if ((this.toggleBtnShowGroups != null) && (this.textBlockShowGroups != null))
            {
                if (this.toggleBtnShowGroups.IsChecked == true)
                {
                    this.textBlockShowGroups.Text = UI.UI_Settings_ContactList_Show_Groups_On;
                }
                else
                {
                    this.textBlockShowGroups.Text = UI.UI_Settings_ContactList_Show_Groups_Off;
                }
            }
        }

        private void toggleBtnShowOffline_Checked(object sender, RoutedEventArgs e)
        {
            if ((this.toggleBtnShowOffline != null) && (this.textBlockShowOffline != null))
            {
                // Comparing with true makes false and null both show the off label.
                if (this.toggleBtnShowOffline.IsChecked == true)
                {
                    this.textBlockShowOffline.Text = UI.UI_Settings_ContactList_Show_Offline_On;
                }
                else
                {
                    this.textBlockShowOffline.Text = UI.UI_Settings_ContactList_Show_Offline_Off;
                }
            }
        }

        /// <summary>
        /// The _contentLoaded guard keeps the XAML from loading twice. Each named element is then
        /// fetched into its field, and these fields stay null until this method runs.
        /// </summary>
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Application.LoadComponent(this, new Uri("/Core;component/UI/Settings/SettingsContactListPage.xaml", UriKind.Relative));
                this.LayoutRoot = (Grid) base.FindName("LayoutRoot");
                this.TitlePanel = (StackPanel) base.FindName("TitlePanel");
                this.ApplicationTitle = (TextBlock) base.FindName("ApplicationTitle");
                this.PageTitle = (TextBlock) base.FindName("PageTitle");
                this.ContentPanel = (Grid) base.FindName("ContentPanel");
                this.textBlockShowOffline = (TextBlock) base.FindName("textBlockShowOffline");
                this.toggleBtnShowOffline = (ToggleSwitchButton) base.FindName("toggleBtnShowOffline");
                this.textBlockShowAvatars = (TextBlock) base.FindName("textBlockShowAvatars");
                this.toggleBtnShowAvatars = (ToggleSwitchButton) base.FindName("toggleBtnShowAvatars");
                this.textBlockShowGroups = (TextBlock) base.FindName("textBlockShowGroups");
                this.toggleBtnShowGroups = (ToggleSwitchButton) base.FindName("toggleBtnShowGroups");
            }
        }
    }
}
