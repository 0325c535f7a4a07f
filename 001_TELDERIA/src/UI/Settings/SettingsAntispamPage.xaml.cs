/*
 * Edits the anti-spam and authorization-request settings in AppData.Instance.Settings. Each
 * navigation to the page reloads the stored values into the controls, so edits dropped with Cancel
 * don't come back. Done writes every control back, saves the settings element and goes back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using TELDERIA.Localization;
using Microsoft.Phone.Shell;
using TELDERIA.UI.Settings;


namespace TELDERIA.UI.Settings
{
	public partial class SettingsAntispamPage : PhoneApplicationPage
	{
		public SettingsAntispamPage()
		{
			InitializeComponent();
		}

		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = Localization.UI.BAR_Done;
			((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = Localization.UI.BAR_Cancel;
			InitFields();
			base.OnNavigatedTo(e);
		}

		private void InitFields()
		{
			// Each picker item has the enum name as a string Tag. The item whose Tag equals the
			// stored value's ToString() is selected; if none matches, the picker keeps its current
			// selection.
			var item = pickerAllowAuth.Items.FirstOrDefault(c => (string)((ListPickerItem)c).Tag == AppData.Instance.Settings.AllowAuthRequest.ToString()) as ListPickerItem;
			if (item != null)
				pickerAllowAuth.SelectedItem = item;
			toggleBtnAntispam.IsChecked = AppData.Instance.Settings.AntispamOn;
			textBoxASQuestion.Text = AppData.Instance.Settings.AntispamQestion;
			textBoxASAnswer.Text = AppData.Instance.Settings.AntispamAnswer;
			textBoxASMessage.Text = AppData.Instance.Settings.AntispamMessage;
		}

		private void SaveSets()
		{
			var item = (pickerAllowAuth.SelectedItem as ListPickerItem);
			// Parsing ignores case, so a Tag that differs from an AuthRequestType name only in
			// letter case still maps to that name.
			AppData.Instance.Settings.AllowAuthRequest = (AppSettings.AuthRequestType)Enum.Parse(typeof(AppSettings.AuthRequestType), item.Tag.ToString(), true);
			AppData.Instance.Settings.AntispamOn = toggleBtnAntispam.IsChecked.Value;
			AppData.Instance.Settings.AntispamQestion = textBoxASQuestion.Text;
			AppData.Instance.Settings.AntispamAnswer = textBoxASAnswer.Text;
			AppData.Instance.Settings.AntispamMessage = textBoxASMessage.Text;
			AppData.SaveAppState(AppDataElement.Settings);
		}

		private void toggleBtnAntispam_Checked(object sender, RoutedEventArgs e)
		{
			// These fields are null until InitializeComponent has assigned them, so a call that
			// comes earlier does nothing.
			if (toggleBtnAntispam == null || textBlockAntispam == null)
				return;
			textBlockAntispam.Text = toggleBtnAntispam.IsChecked != null && toggleBtnAntispam.IsChecked.Value ? Localization.UI.UI_Settings_Antispam_Enabled_On : Localization.UI.UI_Settings_Antispam_Enabled_Off;
			stackPanelAntiSpam.Visibility = toggleBtnAntispam.IsChecked != null && toggleBtnAntispam.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
		}

		private void ListPicker_Tap(object sender, System.Windows.Input.GestureEventArgs e)
		{
			var picker = sender as ListPicker;
			// Tag acts as a toggle. A tap while Tag is null marks the picker and opens it, and the
			// next tap only clears the mark, so every other tap opens it.
			if (picker.Tag == null)
			{
				picker.Tag = true;
				picker.Open();
			}
			else
				picker.Tag = null;
		}

		private void ApplicationBarIconButtonDone_Click(object sender, EventArgs e)
		{
			SaveSets();
			NavigationService.GoBack();
		}

		private void ApplicationBarIconButtonCancel_Click(object sender, EventArgs e)
		{
			NavigationService.GoBack();
		}
	}
}
