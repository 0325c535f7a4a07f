/*
 * Base control for full-page popups hosted in a Popup, which flip in and out. Show saves the app
 * bar visibility, the system tray visibility and the page orientations, hides the bar and tray,
 * locks the page to portrait, opens the parent Popup and keeps it sized to the page on every
 * layout pass. It then flips in the first child of the content Grid. Hide can pass a result to
 * OnAccept, detaches the page handlers, removes the popup from PopupManager and flips the child
 * out. When that animation completes, the saved state is restored and the Popup is detached. Page
 * must be set before Show.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TELDERIA.Management;

namespace TELDERIA.UI
{
	/// <summary>
	/// Basic popup control
	/// </summary>
	public class PopupControlBase : UserControl
	{
		#region Fields

		/// <summary>
		/// Holds the app bar's IsVisible value from Show, which is restored on release.
		/// </summary>
		bool menuOpacity;
		bool menuVisibility;
		SupportedPageOrientation menuSupportedOrientationOld;
		/// <summary>
		/// Hide calls this only when it is given a non-null result.
		/// </summary>
		public System.Action<string> OnAccept;
		Storyboard storyboardFlipOpen;
		Storyboard storyboardBackgroundFlipOpen;
		Storyboard storyboardFlipClose;
		Storyboard storyboardFlipRelease;
		/// <summary>
		/// Timing: the open flip runs over 0 to 400 ms, the background fade-in over 1000 ms, and
		/// the close flip and fade-out over 300 ms.
		/// </summary>
		static readonly KeyTime keyTimeFlipStart = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0));
		static readonly KeyTime keyTimeFlipEnd = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(400));
		static readonly KeyTime keyTimeFlipFinalBackground = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1000));
		static readonly KeyTime keyTimeFlipReleaseBackgroundEnd = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300));
		PhoneApplicationPage page;

		#endregion		


		#region Properties

		public PhoneApplicationPage Page
		{
			get { return page; }
			set { page = value; }
		}


		/// <summary>
		/// Subclasses may override this to refuse closing; the base class always allows it.
		/// </summary>
		public virtual bool CanClose
		{
			get { return true; }
		}

		#endregion


		#region Methodes

		public void Show()
		{
			if (Page.ApplicationBar != null)
			{
				this.menuOpacity = Page.ApplicationBar.IsVisible;
				Page.ApplicationBar.IsVisible = false;
			}
			this.menuVisibility = SystemTray.IsVisible;
			this.menuSupportedOrientationOld = Page.SupportedOrientations;
			// Portrait is enforced while the popup is open; ReleaseFlipAnimation restores the
			// saved orientations.
			Page.SupportedOrientations = SupportedPageOrientation.Portrait;
			Page.Focus();

			SystemTray.IsVisible = false;
			if (this.Parent is System.Windows.Controls.Primitives.Popup)
				((System.Windows.Controls.Primitives.Popup)this.Parent).IsOpen = true;
			this.CenterInPage();
			// Re-centering on each layout pass keeps the overlay matching the page size; Hide
			// detaches this handler.
			this.Page.LayoutUpdated += page_LayoutUpdated;
			Page.NavigationService.Navigated += NavigationService_Navigated;
			this.BeforeShow();
			this.StartFlipAnimation();
		}

		void NavigationService_Navigated(object sender, NavigationEventArgs e)
		{
			// After a back navigation the parent Popup is opened again; this cast assumes the
			// parent is a Popup.
			if (e.NavigationMode == NavigationMode.Back)
				((System.Windows.Controls.Primitives.Popup)this.Parent).IsOpen = true;
		}

		public virtual void BeforeShow()
		{
		}

		public virtual void AfterShow()
		{
		}

		void page_LayoutUpdated(object sender, EventArgs e)
		{
			this.CenterInPage();
		}

		/// <summary>
		/// The Popup and the control both take the page's actual size, so the overlay covers the
		/// whole page.
		/// </summary>
		void CenterInPage()
		{
			if (this.Parent is System.Windows.Controls.Primitives.Popup)
			{
				((System.Windows.Controls.Primitives.Popup)this.Parent).Width = Page.ActualWidth;
				((System.Windows.Controls.Primitives.Popup)this.Parent).Height = Page.ActualHeight;
			}
			this.Width = Page.ActualWidth;
			this.Height = Page.ActualHeight;
		}

		public void Hide(string result = null)
		{
			// OnAccept runs before any teardown, and only when a result is given; Hide() with no
			// argument closes without notifying.
			if (result != null)
				if (this.OnAccept != null)
					OnAccept(result);
			Page.LayoutUpdated -= page_LayoutUpdated;
			Page.NavigationService.Navigated -= NavigationService_Navigated;

			Helper.PopupManager.Remove(this);
			this.BeforeHide();
			this.StartFlipReleaseAnimation();
		}

		public virtual void BeforeHide()
		{
		}

		/// <summary>
		/// Final teardown, run after the close animation or at once when there is nothing to
		/// animate. It closes the Popup, removes it from a Grid parent, clears its Child so this
		/// control is detached, and restores the bar, tray and orientation that Show saved.
		/// </summary>
		void ReleaseFlipAnimation()
		{
			if (this.Parent is Popup)
			{
				Popup parent = this.Parent as Popup;
				parent.IsOpen = false;
				if (parent.Parent is Grid)
				{
					(parent.Parent as Grid).Children.Remove(parent);
				}
				parent.Child = null;
			}

			if (Page.ApplicationBar != null)
			{
				Page.ApplicationBar.IsVisible = menuOpacity;
			}
			SystemTray.IsVisible = menuVisibility;
			Page.SupportedOrientations = menuSupportedOrientationOld;
		}

		void StartFlipAnimation()
		{
			// Only the first child of the content Grid is animated; if the content is not a Grid
			// or has no children, no storyboard starts, and AfterShow is never called.
			UIElement content = null;
			if(this.Content is Grid)
				foreach (UIElement control in ((Grid)this.Content).Children)
				{
					content = control;
					break;
				}

			if (content != null)
			{
				// The projection is created once, with its rotation centre at half height, so the
				// flip turns around the horizontal middle.
				if (content.Projection == null)
				{
					content.Projection = new PlaneProjection();
					((PlaneProjection)content.Projection).CenterOfRotationY = 0.5;
				}

				if (storyboardFlipOpen == null)
				{
					storyboardFlipOpen = new Storyboard();
					DoubleAnimationUsingKeyFrames animationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
					// RotationX goes from 90 degrees (edge-on) at 0 ms to 0 (flat) at 400 ms.
					animationUsingKeyFrames.KeyFrames.Add(new SplineDoubleKeyFrame()
					{
						KeyTime = keyTimeFlipStart,
						Value = 90
					});
					animationUsingKeyFrames.KeyFrames.Add(new SplineDoubleKeyFrame()
					{
						KeyTime = keyTimeFlipEnd,
						Value = 0
					});
					storyboardFlipOpen.Children.Add(animationUsingKeyFrames);
				}

				if (storyboardBackgroundFlipOpen == null)
				{
					storyboardBackgroundFlipOpen = new Storyboard();

					// With only From set, the colour animates from transparent to the brush's own
					// base colour; this needs the content Grid's background to be a
					// SolidColorBrush.
					ColorAnimation animation = new ColorAnimation()
					{
						From = Colors.Transparent,
						Duration = new Duration(keyTimeFlipFinalBackground.TimeSpan),
					};
					storyboardBackgroundFlipOpen.Children.Add(animation);
				}

				// The storyboards are cached across shows, so their targets are set again each
				// time.
				foreach (Timeline timeline in storyboardFlipOpen.Children)
				{
					Storyboard.SetTarget(timeline, content);
					Storyboard.SetTargetProperty(timeline, new PropertyPath("(UIElement.Projection).(PlaneProjection.RotationX)"));
				}

				foreach (Timeline timeline in storyboardBackgroundFlipOpen.Children)
				{
					Storyboard.SetTarget(timeline, Content);
					Storyboard.SetTargetProperty(timeline, new PropertyPath("(UIElement.Background).(SolidColorBrush.Color)"));
				}
			}
			if (content != null)
			{
				storyboardFlipOpen.Completed += storyboardFlip_Completed;
				// Storing the open storyboard here lets Hide stop a flip-in that is still running.
				storyboardFlipClose = storyboardFlipOpen;
				storyboardFlipOpen.Begin();
				storyboardBackgroundFlipOpen.Completed += storyboardBackgroundFlipOpen_Completed;
				storyboardBackgroundFlipOpen.Begin();
			}
		}

		void StartFlipReleaseAnimation()
		{
			if (storyboardFlipClose != null)
				storyboardFlipClose.Stop();

			UIElement content = null;
			// Without a first child no close animation runs, so the popup is released at once.
			if (Content is Grid && ((Grid)Content).Children.Count > 0)
			{
				if (this.Content is Grid)
					foreach (UIElement control in ((Grid)this.Content).Children)
					{
						content = control;
						break;
					}

				if (content.Projection == null)
				{
					content.Projection = new PlaneProjection();
					((PlaneProjection)content.Projection).CenterOfRotationY = 0.5;
				}

				if (storyboardFlipRelease == null)
				{
					storyboardFlipRelease = new Storyboard();
					DoubleAnimationUsingKeyFrames animationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
					// The close flip turns RotationX from 0 to 90 degrees over 300 ms, while the
					// background fades to transparent over the same 300 ms.
					animationUsingKeyFrames.KeyFrames.Add(new SplineDoubleKeyFrame()
					{
						KeyTime = keyTimeFlipStart,
						Value = 0
					});
					animationUsingKeyFrames.KeyFrames.Add(new SplineDoubleKeyFrame()
					{
						KeyTime = keyTimeFlipReleaseBackgroundEnd,
						Value = 90
					});
					storyboardFlipRelease.Children.Add(animationUsingKeyFrames);

					ColorAnimation animation = new ColorAnimation()
					{
						To = Colors.Transparent,
						Duration = new Duration(keyTimeFlipReleaseBackgroundEnd.TimeSpan)
					};
					storyboardFlipRelease.Children.Add(animation);
				}

				// Stopped before retargeting, since the cached storyboard may have run before.
				storyboardFlipRelease.Stop();

				foreach (Timeline timeline in storyboardFlipRelease.Children)
				{
					if (timeline is DoubleAnimationUsingKeyFrames)
					{
						Storyboard.SetTarget(timeline, content);
						Storyboard.SetTargetProperty(timeline, new PropertyPath("(UIElement.Projection).(PlaneProjection.RotationX)"));
					}
					else if (timeline is ColorAnimation)
					{
						Storyboard.SetTarget(timeline, Content);
						Storyboard.SetTargetProperty(timeline, new PropertyPath("(UIElement.Background).(SolidColorBrush.Color)"));
					}
				}
			}

			if (content != null)
			{
				// When this completes, storyboardFlipClose_Completed calls ReleaseFlipAnimation.
				storyboardFlipRelease.Completed += storyboardFlipClose_Completed;
				storyboardFlipRelease.Begin();
			}
			else
				this.ReleaseFlipAnimation();
		}

		/// <summary>
		/// Detaching here matters because the same storyboard is begun again on the next Show.
		/// </summary>
		void storyboardFlip_Completed(object sender, EventArgs e)
		{
			(sender as Storyboard).Completed -= storyboardFlip_Completed;
			(sender as Storyboard).Stop();
			this.AfterShow();
		}

		void storyboardFlipClose_Completed(object sender, EventArgs e)
		{
			(sender as Storyboard).Completed -= storyboardFlipClose_Completed;
			(sender as Storyboard).Stop();
			this.ReleaseFlipAnimation();
		}

		void storyboardBackgroundFlipOpen_Completed(object sender, EventArgs e)
		{
			(sender as Storyboard).Completed -= storyboardBackgroundFlipOpen_Completed;
			(sender as Storyboard).Stop();
		}
		#endregion


	}
}
