/*
 * Shows notifications from the shared AppData collection as a banner at the top of the page,
 * sliding each new one in and hiding the banner once nothing is fresh. A one-second
 * DispatcherTimer and collection change events both drive UpdateForNextNotification, which chooses
 * what to show and calls SetNotification or ResetNotification. Two NotificationItem controls
 * alternate: the next item is filled below the current one, the layout root slides up, and on
 * completion their roles swap. A short mode, detected from ShortModeItem's visibility, shows a
 * clock, and tapping the clock hides the banner for a while.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using TELDERIA.Data;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;

namespace TELDERIA.UI
{
    public partial class NotificationViewer
    {
        /// <summary>
        /// SkipTime is how long after first display a notification still counts as new. HideTime is
        /// how long a shown notification stays before the banner resets. HideTimeShortMode is how
        /// long the tray stays up after a clock tap.
        /// </summary>
        private static readonly TimeSpan SkipTime = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan HideTime = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan HideTimeShortMode = TimeSpan.FromSeconds(7);

        private Notification displayedNotification;
        private readonly Storyboard showSb;

        private NotificationItem currentNotificationItem;
        private NotificationItem nextNotificationItem;
        private readonly DispatcherTimer timer;
        /// <summary>
        /// Time of the last tap on the short-mode clock; null when no such pause is running.
        /// </summary>
        private DateTime? ignoringTimer;
        private bool lastTickShortMode;

        public NotificationViewer()
        {
            InitializeComponent();

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += TimerOnTick;

            showSb = new Storyboard();

            // Slides the layout root up by 66, the same offset SetNotification gives the incoming
            // item, so the next item lands where the current one was.
            var showAnimation = new DoubleAnimation();
            showAnimation.From = 0;
            showAnimation.To = -66;
            Storyboard.SetTarget(showAnimation, LayoutRoot);
            Storyboard.SetTargetProperty(showAnimation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
            showSb.Children.Add(showAnimation);

            showSb.Duration = new Duration(TimeSpan.FromSeconds(2));
            showSb.Completed += showSb_Completed;

            // Tracks the Y of the root visual's first transform so the popup's offset can counter
            // any vertical shift of the whole app.
            SetBinding(ScreenVerticalOffsetProperty, new Binding
                {
                    Source = (Application.Current.RootVisual.RenderTransform as TransformGroup).Children[0],
                    Path = new PropertyPath("Y")
                });
        }

        public static readonly DependencyProperty ScreenVerticalOffsetProperty =
            DependencyProperty.Register("ScreenVerticalOffset",
            typeof(double), typeof(NotificationViewer), new PropertyMetadata(ScreenVerticalOffsetChanged));

        private static void ScreenVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = d as NotificationViewer;
            if (uc == null) return;
            var popup = uc.Parent as Popup;

            // Negating the root's offset keeps the popup in place on screen; for example, a root
            // shift of -100 gives a popup offset of 100.
            popup.VerticalOffset = -(double)e.NewValue;
        }

        /// <summary>
        /// True while the compact mode row is visible; EnterFullMode collapses it.
        /// </summary>
        private bool isShortMode
        {
            get { return ShortModeItem.Visibility == Visibility.Visible; }
        }

        private PhoneApplicationPage currentPhonePage
        {
            get
            {
                // Walks up the logical parents from the hosting popup to the first
                // PhoneApplicationPage, or returns null if none is found.
                var el = (FrameworkElement)Parent;
                while (el != null)
                {
                    var page = el as PhoneApplicationPage;
                    if (page != null)
                        return (PhoneApplicationPage)el;
                    el = (FrameworkElement)el.Parent;
                }
                return null;
            }
        }


        internal void EnterFullMode()
        {
            Visibility = Visibility.Visible;
            ShortModeItem.Visibility = Visibility.Collapsed;
            if (currentNotificationItem != null)
                currentNotificationItem.Visibility = Visibility.Visible;
            if (nextNotificationItem != null)
                nextNotificationItem.Visibility = Visibility.Collapsed;
            LayoutRoot.Background = AppResources.UiScheme.Notification.Background;
        }

        /// <summary>
        /// Clears the shown notification, hides the viewer and both items, and stops the timer. The
        /// collection subscription stays, so later changes can bring the banner back.
        /// </summary>
        internal void ResetNotification()
        {
            displayedNotification = null;
            Visibility = Visibility.Collapsed;
            notificationItem1.Visibility = Visibility.Collapsed;
            notificationItem2.Visibility = Visibility.Collapsed;

            StopListenToModeSwitch();
        }

        /// <summary>
        /// Besides stopping the timer, this brings back the system tray and cancels any running
        /// clock-tap pause.
        /// </summary>
        internal void StopListenToModeSwitch()
        {
            const bool value = true;
            SystemTray.IsVisible = value;
            timer.Stop();
            ignoringTimer = null;
        }

        internal void StartListenToModeSwitch()
        {
            AppData.Instance.Notifications.CollectionChanged += Notifications_CollectionChanged;
            UpdateForNextNotification();
        }

        internal void StopListenToNotifications()
        {
            AppData.Instance.Notifications.CollectionChanged -= Notifications_CollectionChanged;
        }

        private void UpdateForNextNotification()
        {
            // An empty collection changes nothing, so the banner is left as it is.
            if (AppData.Instance.Notifications.Count == 0) return;

            var dt = DateTime.Now;
            var newNotification = AppData.Instance.Notifications.FirstOrDefault(n =>
                {
                    // With push notifications on, IM notifications for messages older than the app
                    // start are never chosen as new.
                    if (AppData.Instance.Settings.PushNotificationsOn)
                    {
                        var imNotif = n as ImNotification;
                        if (imNotif != null && imNotif.IM.DateTime < AppData.Instance.AppStartTime)
                            return false;
                    }
                    // A notification counts as new if it was never shown or was first shown at
                    // most 2 seconds ago; the first such one in collection order wins.
                    return !n.DisplayedDateTime.HasValue || dt - n.DisplayedDateTime.Value <= SkipTime;
                });

            if (newNotification != null)
            {
                if (displayedNotification != newNotification)
                    SetNotification(newNotification);
                // While a notification is on screen, the timer re-evaluates every second.
                timer.Start();
                return;
            }

            // Example: a notification shown 3 seconds ago with no newer one fails the first query,
            // stays on screen while under 5 seconds, and the banner resets on the first tick past
            // 5 seconds.
            if (displayedNotification != null)
            {
                if (dt - displayedNotification.DisplayedDateTime.Value > HideTime)
                    ResetNotification();
                return;
            }

            // With nothing on screen, this falls back to any notification shown less than 5
            // seconds ago; SetNotification then stamps it with the current time again.
            newNotification = AppData.Instance.Notifications.FirstOrDefault(n => n.DisplayedDateTime != null && (dt - n.DisplayedDateTime) < HideTime);
            if (newNotification != null)
                SetNotification(newNotification);
            else
                ResetNotification();
        }

        private void SetNotification(Notification notification)
        {
            if (displayedNotification == notification)
                return;

            EnterFullMode();

            displayedNotification = notification;
            // The stamp starts both the 2-second new window and the 5-second hide window used by
            // UpdateForNextNotification.
            displayedNotification.DisplayedDateTime = DateTime.Now;
            // The first notification goes straight into the first item without animation; later
            // ones fill the spare item and slide in.
            if (currentNotificationItem == null)
            {
                currentNotificationItem = notificationItem1;
                currentNotificationItem.Visibility = Visibility.Visible;
                SetNotificationItemContent(currentNotificationItem, notification);
                return;
            }
            else
            {
                if (nextNotificationItem == null)
                    nextNotificationItem = notificationItem2;
                SetNotificationItemContent(nextNotificationItem, notification);
            }
            nextNotificationItem.Visibility = Visibility.Visible;
            // Places the incoming item 66 below the current one, so the 66 slide brings it into
            // view.
            nextNotificationItem.Margin = new Thickness(0, 66, 0, 0);
            showSb.Begin();
        }

        private void SetNotificationItemContent(NotificationItem target, Notification notification)
        {
            // IM content is bound to the contact so avatar and name follow later changes, while
            // the message text is copied once. Mail fields are copied as plain values. Any other
            // notification type leaves the item's previous content in place.
            var imNotification = notification as ImNotification;
            if (imNotification != null)
            {
                var imNotif = (ImNotification)notification;
                target.SetBinding(NotificationItem.IconProperty,
                    new Binding {Source = imNotif.IM.Contact, Path = new PropertyPath("AvatarIcon")});
                target.SetBinding(NotificationItem.HeaderTextProperty,
                    new Binding {Source = imNotif.IM.Contact, Path = new PropertyPath("DisplayName")});
                target.MessageText = imNotif.IM.Text;
            }

            if (notification is NewMailNotification)
            {
                var mailNotif = (NewMailNotification)notification;
                target.Icon = mailNotif.Icon;
                target.HeaderText = mailNotif.Author;
                target.MessageText = mailNotif.Subject;
            }
        }

        private void SetNotificationForShortMode(Notification notification)
        {
            if (notification is ImNotification)
            {
                var imNotif = (ImNotification)notification;
                ShortModeHeader.SetBinding(TextBlock.TextProperty, new Binding
                    {
                        Source = imNotif.IM.Contact,
                        Path = new PropertyPath("DisplayName")
                    });
                ShortModeMessage.Text = imNotif.IM.Text;
                return;
            }

            if (notification is NewMailNotification)
            {
                var mailNotif = (NewMailNotification) notification;
                ShortModeHeader.Text = mailNotif.Author;
                ShortModeMessage.Text = mailNotif.Subject;
            }
        }

        /// <summary>
        /// Summarises several notifications by count and leaves the message line empty.
        /// </summary>
        private void SetNotificationForShortMode(int count)
        {
            ShortModeHeader.Text = String.Format(Localization.UI.NotificationsPanelFormat, count);
            ShortModeMessage.Text = "";
        }

        private void ShowNotificationDetails()
        {
            if (isShortMode)
            {
                // In short mode, a single notification is opened directly, while several open the
                // notifications page.
                if (AppData.Instance.Notifications.Count == 1)
                {
                    AppData.Instance.Notifications[0].Invoke();
                    return;
                }
                Helper.Navigate.Notifications(currentPhonePage);
                return;
            }

            var notification = displayedNotification;
            notification.Invoke();
        }

        protected override void OnTap(System.Windows.Input.GestureEventArgs e)
        {
            base.OnTap(e);
            // Taps on the clock are handled by ShortModeTime_Tap and must not also open details.
            if (e.OriginalSource == ShortModeTime) return;
            ShowNotificationDetails();
        }

        /// <summary>
        /// Swaps the two items so the slid-in item becomes current at zero margin and the old one
        /// is hidden for reuse. The transform is then reset so the layout root is at rest for the
        /// next slide.
        /// </summary>
        private void showSb_Completed(object sender, EventArgs e)
        {
            var previousItem = currentNotificationItem;
            currentNotificationItem = nextNotificationItem;
            nextNotificationItem = previousItem;
            currentNotificationItem.Margin = new Thickness();
            nextNotificationItem.Visibility = Visibility.Collapsed;
            showSb.Stop();
            ((TranslateTransform)LayoutRoot.RenderTransform).Y = 0;
        }

        private void Notifications_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateForNextNotification();
        }

        /// <summary>
        /// In short mode, each tick updates the clock. A clock-tap pause longer than 7 seconds
        /// hides the tray, and the following tick shows the layout root again. In full mode, each
        /// tick re-evaluates which notification to show.
        /// </summary>
        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            if (isShortMode)
            {
                var dt = DateTime.Now;
                ShortModeTime.Text = dt.TimeOfDay.ToString("hh\\:mm", System.Globalization.CultureInfo.CurrentUICulture);
                if (ignoringTimer.HasValue && (dt - ignoringTimer.Value > HideTimeShortMode))
                {
                    SystemTray.IsVisible = false;
                    ignoringTimer = null;
                    lastTickShortMode = true;
                    return;
                }

                if (lastTickShortMode)
                {
                    lastTickShortMode = false;
                    LayoutRoot.Visibility = Visibility.Visible;
                }
                return;
            }

            UpdateForNextNotification();
        }

        /// <summary>
        /// Shows the system tray in place of the banner and starts the pause that TimerOnTick ends
        /// after 7 seconds.
        /// </summary>
        private void ShortModeTime_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            const bool value = true;
            SystemTray.IsVisible = value;
            LayoutRoot.Visibility = Visibility.Collapsed;
            ignoringTimer = DateTime.Now;
        }
    }
}
