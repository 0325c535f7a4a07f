/*
 * Copies the first registration step's fields into the TorvonoProfile's RegistrationForm, then
 * calls Helper.Navigate.RegisterNewAccount with 1u.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using TELDERIA.Debug;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;

namespace TELDERIA.UI
{
	public partial class AgentRegStep1Page : PhoneApplicationPage
	{
		/// <summary>
		/// Must be set before Next_Tap runs, which casts it to TorvonoProfile.
		/// </summary>
		public static ProfileBase Profile;
		public AgentRegStep1Page()
		{
			InitializeComponent();
			// The sign-in page's mail domains; the genders as the profile's Sex numbers them (1, 2).
			Domain.ItemsSource = AuthPage.suggests;
			Gender.ItemsSource = new[] { Localization.UI.Agent_ExInfo_Gender_Male, Localization.UI.Agent_ExInfo_Gender_Female };
		}

		private void ListPicker_Tap(object sender, System.Windows.Input.GestureEventArgs e)
		{
			ListPicker listPiker = sender as ListPicker;
			// Tag marks a picker this handler has opened; the next tap clears the mark and returns
			// without calling Open again.
			if (listPiker.Tag != null) { listPiker.Tag = null; return; }
			listPiker.Tag = true;
			listPiker.Open();
		}

		private void Next_Tap(object sender, System.Windows.Input.GestureEventArgs e)
		{
			Dictionary<string, string> form = ((TorvonoProfile)Profile).RegistrationForm;
			form["login"] = textBox1.Text.Trim();
			form["domain"] = (string)Domain.SelectedItem;
			form["first_name"] = textBoxFirName.Text;
			form["last_name"] = textBoxSurName.Text;
			// With no gender chosen, SelectedIndex is -1, which sends "0".
			form["sex"] = (Gender.SelectedIndex + 1).ToString();
			// An unset date still writes the key, with an empty string.
			form["birthday"] = dateBirthday.Value.HasValue ? dateBirthday.Value.Value.ToString("yyyy-MM-dd") : "";
			Helper.Navigate.RegisterNewAccount(this, Profile, 1u);
		}

	}
}
