/*
 * Composes a microblog post and sends it through the shared static Profile. When the page is
 * opened it leaves at once if no profile was set, then fills in the bar button text and the
 * titles. The Post button checks that the profile is online and calls Post, which starts the
 * progress bar, subscribes to the profile's completion event and starts sending. The completion
 * handler unsubscribes and stops the progress bar, then goes back on success, opens the auth page
 * on a wrong password, or shows a failure text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TELDERIA.Server.Torvono;
using TELDERIA.Data;

namespace TELDERIA.UI
{
	public partial class PostMicroblogPage : PhoneApplicationPage
	{
		#region Fields

		/// <summary>
		/// Callers set this before navigating here, and every step of the page reads it; a null
		/// value makes OnNavigatedTo leave the page.
		/// </summary>
		internal static TorvonoProfile Profile;

		public PostMicroblogPage()
		{
			InitializeComponent();
			// Once the page has loaded, the box gets focus and its existing text is selected, so
			// typing replaces it.
			this.Loaded += (sender, e) =>
			{
				this.textboxMicroblog.Focus();
			textboxMicroblog.SelectAll();
			};

			ApplicationBar.BackgroundColor = AppResources.UiScheme.AppBarBackgroundColor;
			ApplicationBar.ForegroundColor = AppResources.UiScheme.AppBarForegroundColor;
		}
		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			// Without a profile the page goes back, or to the main page when there is no back
			// entry; the method still runs on, which is why the title is set only after a second
			// null check.
			if (Profile == null)
				if (NavigationService.CanGoBack)
					NavigationService.GoBack();
				else
					Helper.Navigate.MainPage(this);
			((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = Localization.UI.BAR_Micropost_Post;
			PageTitle.Text = Localization.UI.BAR_Micropost;
			if (Profile != null)
				ApplicationTitle.Text = Profile.DisplayName.ToUpper();
			base.OnNavigatedTo(e);
		}
		#endregion

		private void ApplicationBarIconButton_Cancel_Click(object sender, EventArgs e)
		{ 
			// Cancel reuses the posting path with an empty message, so it also waits for the
			// completion event before the page is left.
			this.Post("");
		}

		private void ApplicationBarIconButton_Post_Click(object sender, EventArgs e)
		{
			// An offline profile gets a message instead, and nothing is sent.
			if (Profile.State != Server.ClientState.Online)
			{
				MessageBox.Show(String.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
				return;
			}
			this.Post(textboxMicroblog.Text);
		}

		private void Post(string message)
		{
			this.Dispatcher.BeginInvoke(new Action(BarIndeterminate));
			// Subscribed on each call and removed in the handler, so each post produces exactly
			// one callback here.
			Profile.PostMicroblogComplete += new EventHandler<DataEventArgs<TorvonoProfile.PostMicroblogResult>>(profile_PostMicroblogComplete);
			Profile.PostMicroblog(message,true);
			
		}


		void profile_PostMicroblogComplete(object sender, DataEventArgs<TorvonoProfile.PostMicroblogResult> e)
		{
			// Unsubscribing first keeps a later post from running this handler twice.
			Profile.PostMicroblogComplete -= profile_PostMicroblogComplete;
			this.Dispatcher.BeginInvoke(new Action(BarIndeterminateCancel));
			// Success goes back; WrongPass opens the auth page for this profile; any other result
			// stays on the page and writes the failure text into the counter block.
			if (e.Data == TorvonoProfile.PostMicroblogResult.Success)
				this.Dispatcher.BeginInvoke(new Action(Microblog));
			else
				if (e.Data == TorvonoProfile.PostMicroblogResult.WrongPass)
				{
					Helper.Navigate.Auth(this, Profile, false,false,false,false);
				}
				else
					this.Dispatcher.BeginInvoke(new Action(() => { textblockCounter.Text = Localization.UI.Agent_Micropost_Failed; }));
		}

		#region Dispatcher visual

		private void BarIndeterminate()
		{
			this.performanceProgressBar1.IsIndeterminate = true;
		}

		private void BarIndeterminateCancel()
		{
			this.performanceProgressBar1.IsIndeterminate = false;
		}

		private void Microblog()
		{
			NavigationService.GoBack();
		}

		#endregion

		#region Input

		/// <summary>
		/// While the box has focus its background and border are transparent, and its text and
		/// caret take the scheme's microblog colours.
		/// </summary>
		private void textboxMicroblog_GotFocus(object sender, RoutedEventArgs e)
		{
			if (sender is TextBox)
				if (sender as TextBox != null)
				{
					((TextBox)sender).Background = new SolidColorBrush(Colors.Transparent);
					((TextBox)sender).BorderBrush = new SolidColorBrush(Colors.Transparent);
					((TextBox)sender).Foreground = AppResources.UiScheme.MicroblogForeground;
					((TextBox)sender).CaretBrush = new SolidColorBrush(AppResources.UiScheme.MicroblogForegroundColor);
				}
		}

		/// <summary>
		/// The first bar button (Post) is enabled only while the box holds at least one character.
		/// </summary>
		private void textboxMicroblog_TextChanged(object sender, TextChangedEventArgs e)
		{
			((ApplicationBarIconButton)ApplicationBar.Buttons[0]).IsEnabled = !(textboxMicroblog.Text.Length == 0);
		}

		#endregion
    }

}
