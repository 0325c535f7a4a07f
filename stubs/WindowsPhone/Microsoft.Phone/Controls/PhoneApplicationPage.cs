// Stand-in of the Windows Phone 7 platform: the phone page and the root frame.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation) { Orientation = orientation; }
        public PageOrientation Orientation { get; private set; }
    }

    public sealed class ObscuredEventArgs : EventArgs
    {
        public ObscuredEventArgs(bool isLocked) { IsLocked = isLocked; }
        public bool IsLocked { get; private set; }
    }

    public class PhoneApplicationPage : UserControl
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(PageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(PageOrientation.Portrait));
        public static readonly DependencyProperty SupportedOrientationsProperty = DependencyProperty.Register("SupportedOrientations", typeof(SupportedPageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(SupportedPageOrientation.Portrait));

        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public IApplicationBar ApplicationBar { get; set; }
        public PageOrientation Orientation { get { return (PageOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public SupportedPageOrientation SupportedOrientations { get { return (SupportedPageOrientation)GetValue(SupportedOrientationsProperty); } set { SetValue(SupportedOrientationsProperty, value); } }

        public event EventHandler<CancelEventArgs> BackKeyPress;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void InternalNavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void InternalNavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void InternalNavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }

        /// <summary>The back key: the page's BackKeyPress handlers (an open popup closes there), then the page's own override.</summary>
        internal void InternalBackKeyPress(CancelEventArgs e)
        {
            if (BackKeyPress != null) BackKeyPress(this, e);
            OnBackKeyPress(e);
        }

        internal void InternalOrientationChanged(PageOrientation orientation)
        {
            Orientation = orientation;
            if (OrientationChanged != null) OrientationChanged(this, new OrientationChangedEventArgs(orientation));
        }
    }

    /// <summary>The root frame: navigation (see NavigationService), the back key and the host's hooks.</summary>
    public class PhoneApplicationFrame : ContentControl
    {
        readonly NavigationService navigation;

        /// <summary>As on the phone, the frame's transform is a group whose first child shifts the page (for the keyboard).</summary>
        public PhoneApplicationFrame()
        {
            navigation = new NavigationService(this);
            TransformGroup shift = new TransformGroup();
            shift.Children.Add(new TranslateTransform());
            RenderTransform = shift;
        }

        public Uri CurrentSource { get { return navigation.CurrentSource; } }
        public bool CanGoBack { get { return navigation.CanGoBack; } }
        public IEnumerable<JournalEntry> BackStack { get { return navigation.BackStack; } }
        public PageOrientation Orientation { get; private set; } = PageOrientation.PortraitUp;

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;
        public event EventHandler<ObscuredEventArgs> Obscured;
        public event EventHandler Unobscured;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        /// <summary>For the host: the app asks to end (back key on the first page, or Game.Exit).</summary>
        public event EventHandler ExitRequested;

        public bool Navigate(Uri source) { return navigation.Navigate(source); }
        public void GoBack() { navigation.GoBack(); }
        public JournalEntry RemoveBackEntry() { return navigation.RemoveBackEntry(); }

        /// <summary>For the host: the hardware back key. The page may cancel; else back, or exit when no back entry.</summary>
        public void GoBackKey()
        {
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CancelEventArgs e = new CancelEventArgs();
                PhoneApplicationPage page = Content as PhoneApplicationPage;
                if (page != null) page.InternalBackKeyPress(e);
                if (e.Cancel) return;
                // When no back entry remains, the phone itself closes the app; this stub only
                // raises ExitRequested and leaves it to the host to end the process.
                if (CanGoBack) GoBack();
                else RaiseExitRequested();
            }));
        }

        /// <summary>For the host: the lock screen or a call covers the app.</summary>
        public void RaiseObscured(bool isLocked) { if (Obscured != null) Obscured(this, new ObscuredEventArgs(isLocked)); }

        public void RaiseUnobscured() { if (Unobscured != null) Unobscured(this, EventArgs.Empty); }

        /// <summary>For the host: the device turns; the frame and the current page report the new orientation.</summary>
        public void ChangeOrientation(PageOrientation orientation)
        {
            Orientation = orientation;
            PhoneApplicationPage page = Content as PhoneApplicationPage;
            if (page != null) page.InternalOrientationChanged(orientation);
            if (OrientationChanged != null) OrientationChanged(this, new OrientationChangedEventArgs(orientation));
        }

        internal void RaiseExitRequested() { if (ExitRequested != null) ExitRequested(this, EventArgs.Empty); }
        internal void RaiseNavigating(NavigatingCancelEventArgs e) { if (Navigating != null) Navigating(this, e); }
        internal void RaiseNavigated(NavigationEventArgs e) { if (Navigated != null) Navigated(this, e); }
        internal void RaiseNavigationFailed(NavigationFailedEventArgs e) { if (NavigationFailed != null) NavigationFailed(this, e); }
    }
}
