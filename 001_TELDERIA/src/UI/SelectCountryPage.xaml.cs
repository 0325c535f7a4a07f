/*
 * Country picker page that lists Country.CodeCodes, filters them by the search box and hands the
 * tapped country back through the static SelectedCountry field. A country left in SelectedCountry
 * before navigation preselects its row; OnNavigatedTo then clears it, and a tap sets it again and
 * navigates back. The updateCountrySilently flag mutes the selection handler while code changes
 * the selection or the ItemsSource. Only user taps navigate back. Pressing Back leaves
 * SelectedCountry null, meaning nothing was chosen.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using TELDERIA.Data;
using TELDERIA.Localization;
using Microsoft.Phone.Controls;

namespace TELDERIA.UI
{
	public partial class SelectCountryPage : PhoneApplicationPage
	{
		public static readonly DependencyProperty ShowCodesProperty = DependencyProperty.Register("ShowCodes", typeof(Visibility),
			typeof(SelectCountryPage), new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Static so the value outlives this page and can be read by the page navigated back to;
		/// null means no choice.
		/// </summary>
		public static Country SelectedCountry;

		/// <summary>
		/// True while code changes the selection, so CountryCodesList_SelectionChanged ignores the
		/// change instead of navigating back.
		/// </summary>
		private bool updateCountrySilently;

		public SelectCountryPage()
		{
			InitializeComponent();
			// Whenever the app resources raise PropertyChanged, the search box is reset to its
			// unfocused theme.
			AppData.Instance.Resources.PropertyChanged += (a, e) => Helper.RefreshControlToOldTheme(SearchText);
		}

		public Visibility ShowCodes
		{
			get { return (Visibility)GetValue(ShowCodesProperty); }
			set { SetValue(ShowCodesProperty, value); }
		}

		#region Events

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			// Assigned only when empty, so a filtered list left from an earlier visit to this
			// instance stays as it was.
			if (CountryCodesList.ItemsSource == null)
				CountryCodesList.ItemsSource = Country.CountryCodes;

			try
			{
				// bool.Parse ignores case. A missing key or an unparsable value throws, and the
				// empty catch keeps the current ShowCodes, which is Visible by default.
				ShowCodes = bool.Parse(NavigationContext.QueryString["showcodes"]) ? Visibility.Visible : Visibility.Collapsed;
			}
			catch { }

			// Without the flag, preselecting the row would raise SelectionChanged and immediately
			// navigate back.
			updateCountrySilently = true;
			CountryCodesList.SelectedItem = SelectedCountry;
			updateCountrySilently = false;
			SelectedCountry = null;
			CountryCodesList.ScrollIntoView(CountryCodesList.SelectedItem);
			// Layout is forced and the scroll repeated, since the first ScrollIntoView may run
			// before the list has laid out its items.
			CountryCodesList.UpdateLayout();

			CountryCodesList.ScrollIntoView(CountryCodesList.SelectedItem);

			base.OnNavigatedTo(e);
		}

		private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Replacing ItemsSource can clear the selection and raise SelectionChanged, so the
			// flag keeps that from navigating back. Typing "ger" keeps every country whose name or
			// code contains it in any case, such as "Germany".
			updateCountrySilently = true;
			if (string.IsNullOrEmpty(SearchText.Text))
				CountryCodesList.ItemsSource = Country.CountryCodes;
			else
				CountryCodesList.ItemsSource = Country.CountryCodes
					.Where(c => c.Name.IndexOf(SearchText.Text, System.StringComparison.InvariantCultureIgnoreCase) >= 0
						|| (c.CountryCode.IndexOf(SearchText.Text, System.StringComparison.InvariantCultureIgnoreCase) >= 0)
						|| c.CountryCode.IndexOf(SearchText.Text) >= 0).ToArray();
			updateCountrySilently = false;
		}

		private void textbox_GotFocus(object sender, RoutedEventArgs e)
		{
			Helper.RefreshControlToNewTheme(sender as Control);
		}

		private void SearchText_LostFocus(object sender, RoutedEventArgs e)
		{
			Helper.RefreshControlToOldTheme(sender as Control);
		}

		private void CountryCodesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (updateCountrySilently) return;
			SelectedCountry = CountryCodesList.SelectedItem as Country;
			NavigationService.GoBack();
		}
		
		protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
		{
			// Back without a tap must report no selection to the previous page.
			SelectedCountry = null;
			base.OnBackKeyPress(e);
		}
		#endregion

		private void MouseDownDefaultAnimation(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Helper.PlayTilePressStoryboard(sender as FrameworkElement);
		}

		private void MouseUpDefaultAnimation(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
		}

		private void MouseLeaveDefaultAnimation(object sender, System.Windows.Input.MouseEventArgs e)
		{
			Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
		}
	}
}
