/*
 * Sets the page's title and version text from localized strings and app data, and its tap handlers
 * open a support page in the browser, the store review screen or the tutorial.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace TELDERIA.UI
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();

            this.ApplicationTitle.Text = Localization.UI.AppNameAgent.ToUpper();

            this.ApplicationTitle2.Text = Localization.UI.AppNameAgent;

            // The localized Version string is a format pattern whose placeholder receives the app
            // version text.
            this.textVersion.Text = string.Format(Localization.UI.Version, Data.AppData.AppVersion.ToString());
        }

        private void textSupport_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Helper.Navigate.OpenBrowser(this, "http://support.example/agent_support/mobileagent/general_mobile");
        }

        private void buttonRate_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            MarketplaceReviewTask review = new MarketplaceReviewTask();
            // Any exception thrown by Show is caught and ignored, so the tap leaves the page
            // unchanged.
            try
            {
                review.Show();
            }
            catch (System.Exception) { }
        }

        private void buttonTutorial_Click(object sender, RoutedEventArgs e)
        {
            Helper.Navigate.ShowTutorial(this);
        }
    }
}
