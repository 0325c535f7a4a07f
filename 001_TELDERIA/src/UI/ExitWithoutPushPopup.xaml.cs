/*
 * Shows a popup at app exit that either exits straight away or first turns on push notifications.
 * When push is turned on, both buttons are disabled and a countdown is shown, with a progress bar
 * that grows over 4 seconds plus 3 per profile. A one-second timer ticks the count down and exits
 * the app at zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using TELDERIA.Localization;

namespace TELDERIA.UI
{
	public partial class ExitWithoutPushPopup : PopupControlBase
	{
		int showTimeInSec;
		/// <summary>
		/// Backs CanClose; it turns false once push is turned on, so the popup reports it cannot
		/// close during the countdown.
		/// </summary>
		bool b_QuestClose = true;

		public ExitWithoutPushPopup()
		{
			InitializeComponent();

			SubscribingToPushProgress.Visibility = Visibility.Collapsed;
		}

		public override bool CanClose
		{
			get { return b_QuestClose; }
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Hide();
			Helper.Navigate.Exit();
		}

		private void PushOnButton_Click(object sender, RoutedEventArgs e)
		{
			b_QuestClose = false;

			AppSettings settings = AppData.Instance.Settings;
			settings.PushNotificationsOn = true;
			
			CloseButton.IsEnabled = false;
			PushOnButton.IsEnabled = false;

			int accountsSubscribingToPushCount = AppData.Instance.Profiles.Count;

			if (accountsSubscribingToPushCount > 0)
			{
				SubscribingToPushProgress.Visibility = Visibility.Visible;
				// For example, two profiles give 4 + 2*3 = 10 seconds, which is used both for the
				// bar duration and for the tick count.
				showTimeInSec = 4 + (accountsSubscribingToPushCount * 3);

				Storyboard SubscribingToPushStoryboard = new Storyboard();
				DoubleAnimation daWidth = new DoubleAnimation();
				Storyboard.SetTarget(daWidth, ProgressBarRectangle);
				Storyboard.SetTargetProperty(daWidth, new PropertyPath("Width"));
				daWidth.From = 0.0;
				// The bar grows from 0 to the content width minus 48.
				daWidth.To = ContentRoot.ActualWidth - 48;
				daWidth.Duration = new Duration(TimeSpan.FromSeconds(showTimeInSec));
				SubscribingToPushStoryboard.Children.Add(daWidth);

				DispatcherTimer showTimer = new DispatcherTimer();
				showTimer.Interval = TimeSpan.FromMilliseconds(1000);

				showTimer.Tick += (obj, ev) =>
				{
					showTimeInSec--;
					UpdateTimer();
					// At zero the popup hides, the timer stops, and the bar jumps to its end
					// before the app exits.
					if (showTimeInSec == 0)
					{
						this.Hide();
						showTimer.Stop();
						SubscribingToPushStoryboard.SkipToFill();
						SubscribingToPushStoryboard.Stop();
						Helper.Navigate.Exit();
					}
				};
				UpdateTimer();
				showTimer.Start();

				SubscribingToPushStoryboard.Begin();
			}
			else
			{
				// With no profiles there is nothing to wait for, so the app exits immediately.
				this.Hide();
				Helper.Navigate.Exit();
			}
		}

		private void UpdateTimer()
		{
			TimerText.Text = string.Format(Localization.UI.PushOnOnExitTimer, showTimeInSec);
		}

	}
}
