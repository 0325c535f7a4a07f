/*
 * Opens the URL-decoded address from the page's "src" query value in an embedded browser, and goes
 * back with an error notice if that fails. The progress bar spins until the browser reports
 * navigation done or failed. The app bar button stops the spinner and passes Helper.Navigate.dco
 * the current page address, or the original "src" address when the browser has none or shows
 * about:blank.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using TELDERIA.Data;
using TELDERIA.Localization;
using System.Net;

namespace TELDERIA.UI
{
	public partial class BrowserPage : PhoneApplicationPage
	{
		#region Constructor and Initializes

		public BrowserPage()
		{
			InitializeComponent();

			ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
			ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;
		} 

		#endregion

		#region Navigate

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			try
			{
				// A missing "src" key or a value that is not an absolute URI throws here, so the
				// catch below handles it.
				webBrowser1.Navigate(new Uri(HttpUtility.UrlDecode(NavigationContext.QueryString["src"])));
				performanceProgressBar1.IsIndeterminate = true;
			}
			catch (Exception)
			{
				Helper.NotificationManager.ShowError(Localization.UI.CantOpenUrl, Localization.UI.ErrorMessageHeader);
				NavigationService.GoBack();
			}
			
			base.OnNavigatedTo(e);
		}

		#endregion

		#region Web Control

		private void webBrowser1_Navigated(object sender, NavigationEventArgs e)
		{
			performanceProgressBar1.IsIndeterminate = false;
		}

		private void webBrowser1_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
			performanceProgressBar1.IsIndeterminate = false;
		}

		#endregion

		#region AppBar

		private void ApplicationBarIconButton_Click(object sender, EventArgs e)
		{
			performanceProgressBar1.IsIndeterminate = false;

			Uri url = (webBrowser1.Source != null
			           && !String.IsNullOrEmpty(webBrowser1.Source.ToString())
			           && webBrowser1.Source.ToString() != "about:blank")
				          ? webBrowser1.Source
				          : new Uri(HttpUtility.UrlDecode(NavigationContext.QueryString["src"]));
			Helper.Navigate.dco(this, url);
		}

		#endregion
	}
}
