/*
 * Lets the user choose the app language and an auto-download mode, both kept in AppData settings.
 * On navigation to the page, the stored values select the matching items in two list pickers.
 * Leaving by back navigation writes the selections back and saves them, unless the Save or Cancel
 * button has already set skipApplyOnBack. Save applies the changes itself before going back, while
 * Cancel goes back without applying them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using TELDERIA.Localization;
using TELDERIA.Server;

namespace TELDERIA.UI.Settings
{
    public partial class SettingsGeneralPage : PhoneApplicationPage
    {
        /// <summary>
        /// Stops the back navigation started by Save or Cancel from applying the selections again,
        /// so Cancel discards them and Save does not save twice.
        /// </summary>
        private bool skipApplyOnBack;

        public SettingsGeneralPage()
        {
            InitializeComponent();
            pickerLanguage.ItemCountThreshold = 8;
            // Only some languages are offered
            langBG.Visibility = Visibility.Collapsed;
            langBR.Visibility = Visibility.Collapsed;
            langCZ.Visibility = Visibility.Collapsed;
            langDe.Visibility = Visibility.Collapsed;
            langEn.Visibility = Visibility.Visible;
            langRu.Visibility = Visibility.Visible;
            langUk.Visibility = Visibility.Collapsed;
            // Update header
            LanguageHeader.Text = string.Format("{0} ({1})", Localization.UI.UI_Settings_General_Language, Localization.UI.UI_Settings_Needs_Restart);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Set proper language selection
            IEnumerable<ListPickerItem> allLanguages = pickerLanguage.Items.OfType<ListPickerItem>();
            // Matches on each item's Tag; if no tag equals the stored language, the picker keeps
            // its default selection.
            ListPickerItem lStart = allLanguages.FirstOrDefault(pi => AppData.Instance.Settings.Language.Equals(pi.Tag));
            if (lStart != null)
            {
                pickerLanguage.SelectedItem = lStart;
            }

            // Set proper AD selection
            IEnumerable<ListPickerItem> allAutoDLItems = pickerAutoDownloadFiles.Items.OfType<ListPickerItem>();
            // Compares the tag with the enum value's ToString name, so the tags must spell the
            // enum member names.
            ListPickerItem aStart = allAutoDLItems.FirstOrDefault(pi => (string)pi.Tag == AppData.Instance.Settings.AutoDownloadFiles.ToString());
            if (aStart != null)
            {
                pickerAutoDownloadFiles.SelectedItem = aStart;
            }
            base.OnNavigatedTo(e);
        }

        private void ApplyChanges()
        {
            // Lang
            AppSettings s = AppData.Instance.Settings;
            // Assumes both pickers have a selection; the auto-download tag is later parsed back
            // into the enum, ignoring case.
            string tag = ((ListPickerItem)pickerLanguage.SelectedItem).Tag.ToString();
            s.Language = tag;
            // Auto-download files
            AppData.Instance.Settings.AutoDownloadFiles = (AutoDownloadFilesSettings)Enum.Parse(typeof(AutoDownloadFilesSettings), (string)((ListPickerItem)pickerAutoDownloadFiles.SelectedItem).Tag, true);
            // Save changes
            AppData.SaveAppState(AppDataElement.Settings);
        }
        /// <summary>
        /// Only back navigation applies changes here.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Save changes
            if (NavigationMode.Back == e.NavigationMode && !skipApplyOnBack) ApplyChanges();
            base.OnNavigatedFrom(e);
        }

        private void ListPicker_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Open on one 'tap' event, skip the following one
            ListPicker lp = sender as ListPicker;
            // A non-null Tag means the previous tap opened the picker, so this tap only clears the
            // flag and taps alternate between opening and being ignored.
            if (lp.Tag != null)
            {
                lp.Tag = null;
                return;
            }
            lp.Tag = true;
            lp.Open();
        }

        private void Btn_Save_Click(object sender, EventArgs e)
        {
            ApplyChanges();
            // Set before GoBack because GoBack leads to OnNavigatedFrom, which reads this flag.
            skipApplyOnBack = true;
            NavigationService.GoBack();
        }

        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            skipApplyOnBack = true;
            NavigationService.GoBack();
        }

        private void Logic_Changed()
        {
        }
    }
}
