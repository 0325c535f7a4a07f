/*
 * Keeps a single popup, hosting a NotificationViewer, attached to the current page of the phone
 * frame while notifications exist. The constructor wires the shared AppData notification
 * collection and frame navigation to Relayout. Relayout detaches the popup from a stale host,
 * re-attaches it to a MainPage or ChatPage when notifications are pending, and sizes it to the
 * page width. Navigation moves the orientation handler to the new page and defers a relayout until
 * that page has loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using System.Collections.Specialized;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using TELDERIA.Data;

namespace TELDERIA.UI
{
    public class NotificationManager
    {
        private readonly Popup popup;
        private readonly NotificationViewer notificationViewer;

        public NotificationManager()
        {
            // The frame must already be the root visual; constructing the manager before that
            // throws.
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            if (rootFrame == null)
                throw new Exception("Application.Current.RootVisual is null or it's type is not PhoneApplicationFrame");
            AppData.Instance.Notifications.CollectionChanged += Notifications_CollectionChanged;
            rootFrame.Navigated += rootFrame_Navigated;
            popup = new Popup();
            popup.Child = notificationViewer = new NotificationViewer();
            Relayout();
        }


        private void Relayout()
        {
            try
            {
                var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                if (rootFrame == null) return;
                var page = rootFrame.Content as PhoneApplicationPage;
                if (page == null) return;
                if (!(page.Content is Panel)) return;
                var parent = popup.Parent;
                // Every path through the body ends in break, so it runs at most once. It detaches
                // the popup unless the popup already sits on this page's panel and notifications
                // remain.
                while (parent != null)
                {
                    if (popup.Parent == page.Content && AppData.Instance.Notifications.Count != 0) break;
                    notificationViewer.StopListenToModeSwitch();
                    notificationViewer.StopListenToNotifications();
                    var parentPanel = (Panel)popup.Parent;
                    // Restores the system tray on the old host page before the popup is removed
                    // from it.
                    SystemTray.SetIsVisible(parentPanel.Parent, true);
                    if (popup.IsOpen)
                        popup.IsOpen = false;
                    parentPanel.Children.Remove(popup);
                    SystemTray.IsVisible = true;                    
                    break;

                }
                if (popup.Parent != page.Content && AppData.Instance.Notifications.Count > 0)
                {
                    // Only these two page types host the popup; on any other page it stays
                    // detached.
                    if (page is MainPage || page is ChatPage)
                    {
                        ((Panel)page.Content).Children.Add(popup);
                        if (!popup.IsOpen)
                        {
                            popup.IsOpen = true;
                            notificationViewer.StartListenToModeSwitch();
                        }
                    }
                }

                // A page not yet laid out reports a width of about 0, so sizing waits for its
                // Loaded event. Otherwise the popup and viewer follow width changes, for example
                // an orientation turn from portrait to landscape.
                if (page.ActualWidth <= 1)
                    page.Loaded += page_LoadedForFirstTime;
                else if (popup.Width != page.ActualWidth)
                {
                    popup.Width = page.ActualWidth;
                    notificationViewer.Width = page.ActualWidth;
                }
            }
            catch (Exception ex)
            {

            }
        }

        void Notifications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Relayout();
        }

        void rootFrame_Navigated(object sender, NavigationEventArgs e)
        {
            var panel = popup.Parent as Panel;
            if (panel != null)
            {
                var page = panel.Parent as PhoneApplicationPage;
                if (page != null)
                {
                    // Unhooks the orientation handler from the page that is losing the popup, so
                    // only the current page triggers relayouts.
                    page.OrientationChanged -= page_OrientationChanged;
                    SystemTray.SetIsVisible(page, true);
                }
            }
            var newPage = e.Content as PhoneApplicationPage;
            if (newPage != null)
            {
                newPage.OrientationChanged += page_OrientationChanged;
                newPage.Loaded += page_LoadedForFirstTime;
            }
        }

        private void page_LoadedForFirstTime(object sender, RoutedEventArgs e)
        {
            var page = sender as PhoneApplicationPage;
            if (page == null) return;
            // Detaches itself so that each subscription causes a single relayout.
            page.Loaded -= page_LoadedForFirstTime;
            Relayout();
        }

        void page_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            Relayout();
        }
    }
}
