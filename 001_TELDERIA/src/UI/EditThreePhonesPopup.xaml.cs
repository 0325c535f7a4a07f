/*
 * Shows a popup for editing up to three phone numbers, each split into a country-code element and
 * a local-number text box. Callers set Title, SubTitle, Hint, Phone1 to Phone3, PhonesNumberLimit
 * and OnAccept before the popup is shown. BeforeShow fills the fields and shows only the slots
 * that are allowed, and typing in one slot can reveal the next. Tapping a country code opens a
 * selection page, and the choice is bound when the user navigates back. Accept sets a flag, and
 * BeforeHide then joins each code with its number and hands the list to OnAccept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using TELDERIA.Data;
using TELDERIA.Localization;
using TELDERIA.Server;

namespace TELDERIA.UI
{
	public partial class EditThreePhonesPopup : PopupControlBase
	{
		/// <summary>
		/// Takes the text after the last '-' of the UI culture name ("en-US" gives "US") and
		/// matches it against Country.Id; this stays null when nothing matches.
		/// </summary>
		public Country DefaultCountry = Country.CountryCodes.Where(a => a.Id == System.Globalization.CultureInfo.CurrentUICulture.Name.Split('-').LastOrDefault()).FirstOrDefault();
		public string Title;
		public string SubTitle;
		public string Hint;
		public string Phone1;
		public string Phone2;
		public string Phone3;
		/// <summary>
		/// Slot n can be shown only when this value exceeds n-1, so 0 hides all three slots.
		/// </summary>
		public int PhonesNumberLimit;
		public Action<List<string>> OnAccept;
		/// <summary>
		/// Reset in BeforeShow and set only by the Accept button, so closing in any other way never
		/// calls OnAccept.
		/// </summary>
		bool b_Accept = false;

		public EditThreePhonesPopup() 
		{
			InitializeComponent();
			Phone1Header.Text = Localization.UI.Wim_Profile_Phone1Header;
			Phone2Header.Text = Localization.UI.Wim_Profile_Phone2Header;
			Phone3Header.Text = Localization.UI.Wim_Profile_Phone3Header;
			AcceptButton.Content = Localization.UI.SaveButton;
			CancelButton.Content = Localization.UI.BAR_Cancel;
		}

		public override void BeforeShow()
		{
			b_Accept = false;

			SetProperty(Title, this.PageTitle);
			SetProperty(SubTitle, this.PageSubtitle);
			SetProperty(Hint, this.PageHint);

			// A later slot opens only if the previous phone is non-empty; with a limit of 3, an
			// empty Phone1 and a non-empty Phone2, only slot 1 is shown.
			SetPhonePropertyes(this.Phone1Header, this.CountryCode1Border, this.PhoneNumber1, this.Phone1, PhonesNumberLimit > 0);
			SetPhonePropertyes(this.Phone2Header, this.CountryCode2Border, this.PhoneNumber2, this.Phone2, PhonesNumberLimit > 1 && !string.IsNullOrEmpty(this.Phone1));
			SetPhonePropertyes(this.Phone3Header, this.CountryCode3Border, this.PhoneNumber3, this.Phone3, PhonesNumberLimit > 2 && !string.IsNullOrEmpty(this.Phone2));

			base.BeforeShow();
		}

		private void SetProperty(string text, TextBlock textBlock)
		{
			if (string.IsNullOrEmpty(text))
			{
				textBlock.Visibility = System.Windows.Visibility.Collapsed;
				return;
			}

			textBlock.Visibility = System.Windows.Visibility.Visible;
			textBlock.Text = text;
		}

		/// <summary>
		/// Splits a stored phone into a bound Country and the local digits; an empty phone gets
		/// DefaultCountry and an empty box.
		/// </summary>
		private void SetPhonePropertyes(TextBlock header, FrameworkElement countryCode, TextBox phoneNumber, string phone, bool visible)
		{
			if (visible)
			{
				header.Visibility = System.Windows.Visibility.Visible;

				countryCode.Visibility = phoneNumber.Visibility = System.Windows.Visibility.Visible;

				if (!string.IsNullOrEmpty(phone))
				{
					if (phone[0] == '+')
					{
						// Sorting by code length before taking the first prefix match makes the
						// shortest matching code win.
						Country country = Country.CountryCodes.OrderBy(c => c.CountryCode.Length).Where(c => phone.StartsWith(c.CountryCode)).FirstOrDefault();
						if (country != null)
						{
							countryCode.DataContext = country;
							phoneNumber.Text = phone.Substring(country.CountryCode.Length);
						}
						else
						{
							// No known code matched: a bare "+" entry is bound and the rest of the
							// phone after its "+" stays in the box.
							countryCode.DataContext = new Country("", "", null, "+");
							phoneNumber.Text = phone.Substring(1);
						}
					}
					else
					{
						// A number without a leading '+' keeps the whole text and the default
						// country, whose code is prepended again on accept.
						countryCode.DataContext = this.DefaultCountry;
						phoneNumber.Text = phone;
					}
				}
				else
				{
					countryCode.DataContext = this.DefaultCountry;
					phoneNumber.Text = "";
				}
			}
			else
			{
				header.Visibility = System.Windows.Visibility.Collapsed;

				countryCode.Visibility = System.Windows.Visibility.Collapsed;
				phoneNumber.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		public override void BeforeHide()
		{
			// Empty boxes are skipped, so the list can hold zero to three entries, in slot order.
			if (OnAccept != null)
			{
				if (b_Accept)
				{
					List<string> phones = new List<string>();
					
					if (!string.IsNullOrEmpty(this.PhoneNumber1.Text))
					{
						phones.Add(CodeOf(this.CountryCode1.DataContext) + this.PhoneNumber1.Text);
					}					
					if (!string.IsNullOrEmpty(this.PhoneNumber2.Text))
					{
						phones.Add(CodeOf(this.CountryCode2.DataContext) + this.PhoneNumber2.Text);
					}
					if (!string.IsNullOrEmpty(this.PhoneNumber3.Text))
					{
						phones.Add(CodeOf(this.CountryCode3.DataContext) + this.PhoneNumber3.Text);
					}

					OnAccept(phones);
				}
			}
			
			base.BeforeHide();
		}

		/// <summary>
		/// Returns an empty prefix when the context is not a Country, for example when
		/// DefaultCountry was null.
		/// </summary>
		private static string CodeOf(object dataContext)
		{
			Country country = dataContext as Country;
			return country != null ? country.CountryCode : "";
		}

		private void textbox_GotFocus(object sender, RoutedEventArgs e)
		{
			Helper.RefreshControlToNewTheme(sender as Control);
		}

		private void textbox_Lostfocus(object sender, RoutedEventArgs e)
		{
			Helper.RefreshControlToOldTheme(sender as Control);
		}

		/// <summary>
		/// Keeps the tapped element across the page navigation so the selected country lands on the
		/// right slot.
		/// </summary>
		FrameworkElement changeContryObject;
		private void CountryCode_Tap(object sender, GestureEventArgs e)
		{
			try
			{
				changeContryObject = (FrameworkElement)sender;
				// A DataContext that is not a Country throws here and is swallowed, so no
				// navigation starts.
				Country select = (Country)changeContryObject.DataContext;
				// The handler is subscribed before navigating, and it unsubscribes itself once
				// back on this page.
				this.Page.NavigationService.Navigated += Page_Navigated;
				Helper.Navigate.SelectCountry(this.Page, select, true);
			}
			catch (InvalidCastException)
			{								
			}									
		}

		void Page_Navigated(object sender, NavigationEventArgs e)
		{
			// Other navigations leave the subscription in place until a back navigation returns to
			// this page.
			if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
			{
				if (e.Content == this.Page)
				{
					this.Page.NavigationService.Navigated -= Page_Navigated;

					// If nothing was selected, the current code stays bound.
					if (SelectCountryPage.SelectedCountry != null)
					{
						changeContryObject.DataContext = SelectCountryPage.SelectedCountry;
					}
				}
			}
		}

		/// <summary>
		/// This only reveals slot 2 and never hides it when the box is cleared; revealing reloads
		/// the original Phone2 into the box.
		/// </summary>
		private void PhoneNumber1_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (this.PhoneNumber1.Text != "")
			{
				if (this.PhoneNumber2.Visibility != System.Windows.Visibility.Visible)
				{
					if (this.PhonesNumberLimit > 1)
					{
						SetPhonePropertyes(this.Phone2Header, this.CountryCode2Border, this.PhoneNumber2, this.Phone2, true);
					}
				}
			}
		}

		private void PhoneNumber2_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (this.PhoneNumber2.Text != "")
			{
				if (this.PhoneNumber3.Visibility != System.Windows.Visibility.Visible)
				{
					if (this.PhonesNumberLimit > 2)
					{
						SetPhonePropertyes(this.Phone3Header, this.CountryCode3Border, this.PhoneNumber3, this.Phone3, true);
					}
				}
			}
		}		

		private void AcceptButton_Click(object sender, RoutedEventArgs e)
		{
			// The flag must already be true when BeforeHide runs so the phones get reported.
			b_Accept = true;
			this.Hide();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.Hide();
		}

		#region Animation

		private void MouseDownDefaultAnimation(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Helper.PlayTilePressStoryboard(sender as FrameworkElement);
		}

		private void MouseUpDefaultAnimation(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
		}

		private void MouseLeaveDefaultAnimation(object sender, MouseEventArgs e)
		{
			Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
		}
		#endregion
	}
}
