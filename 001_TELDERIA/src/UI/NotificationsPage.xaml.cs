/*
 * Lists AppData.Instance.Notifications, opens a notification when its item is tapped, and clears
 * all of them through the notification manager.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace TELDERIA.UI
{
    /// <summary>
    /// The pending notifications (AppData.Instance.Notifications), each shown with the template
    /// that NotificationItemTemplateConverter picks for its type; a tap opens it.
    /// </summary>
    public partial class NotificationsPage : PhoneApplicationPage
    {
        public NotificationsPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // The source is set again on every arrival, including a return by back navigation.
            NotificationsList.ItemsSource = AppData.Instance.Notifications;
        }

        private void Notification_Tap(object sender, GestureEventArgs e)
        {
            // The tapped element's DataContext is its item; anything that is not a Notification is
            // ignored.
            var notification = ((FrameworkElement)sender).DataContext as Notification;
            if (notification != null)
                notification.Invoke();
        }

        private void Clear_Click(object sender, EventArgs e)
        {
            Helper.NotificationManager.NotificationsDeleteAll();
        }
    }
}
