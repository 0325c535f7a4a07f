using System;
using System.Collections.Generic;
using System.Linq;
using TELDERIA.Data;
using TELDERIA.Server;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using static TELDERIA.Server.Statuses;

namespace TELDERIA.UI
{
    public class ContactListItem : Panel
    {
        internal const double ItemHeight = 50;
        internal const double AvatarWidth = 50;
        internal const double AvatarHeight = 50;
        /// <summary>
        /// This is negative so the name's line box starts above the item, leaving room for the
        /// status text that begins at 32.
        /// </summary>
        internal const double NameTop = -14;
        internal const double NameHeight = 48;
        internal const double StateMessageTop = 32;
        internal const double StateMessageHeight = 24;
        internal const double NameLeftWithAvatar = 58;
        internal const double StateMessageLeftWithAvatar = 58;
        internal const double NameLeftWithoutAvatar = 0;
        internal const double StateMessageLeftWithoutAvatar = 0;

        private static readonly Size StateIconSize = new Size(48, 64);
        internal static readonly Size AvatarSize = new Size(50, 50);
        internal static readonly Rect AvatarRect = new Rect(0, 0, 50, 50);
        public static readonly DependencyProperty ContactProperty = DependencyProperty.Register("Contact", typeof (ContactBase), typeof (ContactListItem), new PropertyMetadata(OnContactChanged));

        private static void OnContactChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as ContactListItem;
            if (item == null) return;
            item.InvalidateMeasure();
            item.SwitchContact(e.OldValue as ContactBase, e.NewValue as ContactBase);
        }

        private void SwitchContact(ContactBase oldContact, ContactBase newContact)
        {
            if (oldContact != null) oldContact.PropertyChanged -= OnContactPropertyChanged;
            if (newContact != null) newContact.PropertyChanged += OnContactPropertyChanged;
        }

        /// <summary>
        /// Only properties that already have a created element are pushed straight into it.
        /// Elements not created yet pick up their values on the next measure.
        /// </summary>
        private void OnContactPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AvatarIcon":
                    // Property changes read the current Contact rather than the sender. This
                    // assumes SwitchContact has already moved the subscription to the new contact.
                    if (avatar != null) avatar.Source = Contact.AvatarIcon;
                    break;
                case "DisplayName":
                    if (displayName != null) displayName.Text = Contact.DisplayName;
                    break;
                case "StateMessageEx":
                    if (stateMessage != null) stateMessage.Text = Contact.StateMessageEx;
                    break;
                case "StateIcon":
                    if (stateIcon != null) stateIcon.Source = Contact.StateIcon;
                    break;
                case "Notification":
                    if (notification != null) notification.Text = Contact.Notification;
                    break;
            }
        }

        public ContactBase Contact
        {
            get { return (ContactBase) GetValue(ContactProperty); }
            set { SetValue(ContactProperty, value); }
        }

        private Rect stateIconRect = new Rect(0, 0, StateIconSize.Width, StateIconSize.Height);
        private Image avatar;
        private TextBlock displayName;
        private TextBlock stateMessage;
        private Image stateIcon;
        private TextBlock notification;
        private Microsoft.Phone.Controls.ContextMenu contextMenu;
        private Microsoft.Phone.Controls.MenuItem addContactItem;
        private Microsoft.Phone.Controls.MenuItem requestAuthItem;
        private Microsoft.Phone.Controls.MenuItem closeChatItem;
        private Microsoft.Phone.Controls.MenuItem contactInfoItem;
        private Microsoft.Phone.Controls.MenuItem moveItem;
        private Microsoft.Phone.Controls.MenuItem renameItem;
        private Microsoft.Phone.Controls.MenuItem removeItem;
        private TELDERIA.UI.ContactList contactList;
        private bool isScrolling;

        public ContactListItem()
        {
            displayName = new TextBlock
                          {
                              Style = (Style) Application.Current.Resources["CLDisplayNameTextStyle"],
                              Foreground = AppResources.UiScheme.HeaderForeground,
                              VerticalAlignment = VerticalAlignment.Top
                          };
            MouseLeftButtonDown += (sender, e) => Helper.PlayTilePressStoryboard(this);
            MouseLeftButtonUp += (sender, e) => Helper.PlayTileReleaseStoryboard(this);
            MouseLeave += (sender, e) => Helper.PlayTileReleaseStoryboard(this);
            Tap += OnTap;
            // The settings and resources hold the item only while it is shown; shown again, it
            // takes up the scheme and the avatar setting it may have missed.
            Loaded += (sender, e) =>
            {
                AppData.Instance.Settings.PropertyChanged += OnSettingsPropertyChanged;
                AppResources.Instance.PropertyChanged += OnResourcesPropertyChanged;
                OnResourcesPropertyChanged(this, new PropertyChangedEventArgs("Scheme"));
                InvalidateMeasure();
            };
            Unloaded += (sender, e) =>
            {
                AppData.Instance.Settings.PropertyChanged -= OnSettingsPropertyChanged;
                AppResources.Instance.PropertyChanged -= OnResourcesPropertyChanged;
            };
        }

        private void OnTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var contact = Contact;
            // The new-chat and last-tapped markers are set only for a contact with no unread
            // messages and no open chat. Other contacts just navigate.
            if (contact.UnreadMessagesCounter == 0 && !AppData.Instance.OpenChats.Contains(contact))
            {
                MainPage.NewChatContact = contact;
                MainPage.LastTappedContact = contact;
            }
            Helper.Navigate.Chat(null, contact);
        }

        private void OnResourcesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Scheme")
            {
                if (stateMessage != null) stateMessage.Foreground = AppResources.UiScheme.ActiveTextForeground;
                if (notification != null) notification.Foreground = AppResources.UiScheme.UnreadCounterForeground;
                if (displayName != null) displayName.Foreground = AppResources.UiScheme.HeaderForeground;

                // The avatar source is reassigned on a scheme change, so an icon that depends on
                // the scheme is fetched again.
                if (avatar != null && Contact != null) avatar.Source = Contact.AvatarIcon;
            }
        }


        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Turning avatars on or off changes which children exist and where the text starts, so
            // a full measure is needed.
            if (e.PropertyName == "ShowAvatars") InvalidateMeasure();
        }


        protected override Size MeasureOverride(Size availableSize)
        {
            // Children are rebuilt on every measure, so which elements are present always follows
            // the current contact, the avatar setting and the scrolling state; an element skipped
            // here also drops out of layout.
            Children.Clear();
            // The enclosing ContactList is looked up once and cached. Until it is found, the item
            // keeps only its fixed height and adds no children, and ArrangeOverride returns early
            // on the same check.
            if (contactList == null)
            {
                var parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                while (parent != null && !(parent is ContactList))
                {
                    parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                }
                contactList = parent as ContactList;
                if (contactList == null) return new Size(availableSize.Width, ItemHeight);
                // The scrolling handler is attached only once, when the list is first found, so
                // repeated measures do not stack handlers.
                contactList.IsScrollingChanged += OnIsScrollingChanged;
            }

            var contact = Contact;
            if (contact == null) return new Size(availableSize.Width, ItemHeight);

            displayName.Text = contact.DisplayName;
            Children.Add(displayName);
            // This state is captured during measure and reused by ArrangeOverride, so both passes
            // agree on which children exist. A scrolling change therefore has to invalidate
            // measure, not only arrange.
            isScrolling = contactList.IsScrolling;

            Size textSize;
            if (AppData.Instance.Settings.ShowAvatars)
            {
                // While the list scrolls, only the name is shown. The avatar, status text, status
                // icon, unread count and context menu are left out to keep scrolling layout light.
                if (!isScrolling)
                {
                    if (avatar == null) avatar = new Image {Style = (Style) Application.Current.Resources["AvatarImageStyle"], Stretch = Stretch.Uniform};
                    avatar.Source = contact.AvatarIcon;
                    Children.Add(avatar);
                }

                // The text width leaves room for the avatar column and the status icon column. For
                // example, a 480 wide item gives 480 - 50 - 48 = 382 for text.
                textSize = new Size(availableSize.Width - AvatarRect.Width - StateIconSize.Width, availableSize.Height);
            }
            else
            {
                textSize = new Size(availableSize.Width - StateIconSize.Width, availableSize.Height);
            }
            if (!isScrolling)
            {
                if (contextMenu == null)
                {
                    contextMenu = new Microsoft.Phone.Controls.ContextMenu();
                    contextMenu.Opened += OnContextMenuOpened;
                    contextMenu.IsZoomEnabled = false;
                    ContextMenuService.SetContextMenu(this, contextMenu);
                }
                if (stateMessage == null)
                {
                    stateMessage = new TextBlock
                                   {
                                       Style = (Style) Application.Current.Resources["CLStateMessageExTextStyle"],
                                       Foreground = AppResources.UiScheme.ActiveTextForeground
                                   };
                }
                stateMessage.Text = contact.StateMessageEx;
                Children.Add(stateMessage);

                if (stateIcon == null)
                {
                    stateIcon = new Image {VerticalAlignment = VerticalAlignment.Top, Stretch = Stretch.Uniform, Width = StateIconSize.Width};
                }
                stateIcon.Source = contact.StateIcon;
                Children.Add(stateIcon);

                if (contact.UnreadMessagesCounter > 0)
                {
                    if (notification == null)
                    {
                        notification = new TextBlock {Foreground = AppResources.UiScheme.UnreadCounterForeground, Style = (Style) Application.Current.Resources["CLNotificationTextBlockStyle"]};
                    }
                    notification.Text = contact.Notification;
                    Children.Add(notification);
                }
            }
            // This relies on the block above having run in the same pass. The status icon and
            // status text are created and added there, and the notification exists whenever the
            // unread counter is positive.
            if (!isScrolling)
            {
                stateIcon.Measure(StateIconSize);
                stateMessage.Measure(textSize);
                if (contact.UnreadMessagesCounter > 0)
                {
                    notification.Measure(StateIconSize);
                }
            }
            displayName.Measure(textSize);

            base.MeasureOverride(availableSize);

            return new Size(availableSize.Width, ItemHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Measure adds no children until the list is found and a contact is set.
            if (contactList == null || Contact == null) return new Size(finalSize.Width, ItemHeight);

            // When the isScrolling value cached by measure is true, these children were not added,
            // and some may never have been created. Arranging them would fail.
            if (!isScrolling)
            {
                // The status icon is pinned to the right edge. For example, a 480 wide item places
                // it at x = 432.
                stateIconRect.X = finalSize.Width - StateIconSize.Width;
                stateIcon.Arrange(stateIconRect);
                if (Contact.UnreadMessagesCounter > 0)
                {
                    // The count is centred in the icon's column. The vertical offset uses the
                    // rect's width (48), not its height (64), so the count sits centred in the top
                    // 48 units rather than over the full icon box.
                    notification.Arrange(new Rect(
                            stateIconRect.X + ((stateIconRect.Width - notification.DesiredSize.Width)/2d),
                            stateIconRect.Y + ((stateIconRect.Width - notification.DesiredSize.Height)/2d),
                            notification.DesiredSize.Width,
                            notification.DesiredSize.Height
                        )
                    );
                }

                if (AppData.Instance.Settings.ShowAvatars)
                {
                    // The width subtracts the left offset, the status icon column and an 8 unit
                    // gap. For example, 480 - 58 - 48 - 8 = 366.
                    stateMessage.Arrange(new Rect(StateMessageLeftWithAvatar, StateMessageTop, finalSize.Width - StateMessageLeftWithAvatar - StateIconSize.Width - 8, StateMessageHeight));
                    avatar.Arrange(AvatarRect);
                }
                else
                {
                    stateMessage.Arrange(new Rect(StateMessageLeftWithoutAvatar, StateMessageTop, finalSize.Width - StateMessageLeftWithoutAvatar - StateIconSize.Width - 8, StateMessageHeight));
                }
            }

            if (AppData.Instance.Settings.ShowAvatars)
            {
                displayName.Arrange(new Rect(NameLeftWithAvatar, NameTop, finalSize.Width - NameLeftWithAvatar - StateIconSize.Width - 8, NameHeight));
            }
            else
            {
                displayName.Arrange(new Rect(NameLeftWithoutAvatar, NameTop, finalSize.Width - NameLeftWithoutAvatar - StateIconSize.Width - 8, NameHeight));
            }
            return new Size(finalSize.Width, ItemHeight);
        }

        /// <summary>
        /// Both passes are invalidated because measure decides the children, and arrange positions
        /// them from the cached state.
        /// </summary>
        private void OnIsScrollingChanged(object sender, EventArgs e)
        {
            InvalidateMeasure();
            InvalidateArrange();
        }

        private void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // The menu items are built lazily on first open and then reused. Only their visibility
            // and enabled state are refreshed on each open.
            if (contextMenu.Items.Count == 0)
            {
                addContactItem = new Microsoft.Phone.Controls.MenuItem {Header = TELDERIA.Localization.UI.MenuItem_AddContact};
                addContactItem.Click += OnAddContactClick;

                requestAuthItem = new Microsoft.Phone.Controls.MenuItem {Header = TELDERIA.Localization.UI.MenuItem_RequestAuth};
                requestAuthItem.Click += OnRequestAuthClick;

                closeChatItem = new Microsoft.Phone.Controls.MenuItem {Header = TELDERIA.Localization.UI.MenuItem_CloseChat};
                closeChatItem.Click += (clickSender, clickArgs) =>
                             {
                                 try
                                 {
                                     while (AppData.Instance.OpenChats.Contains(Contact)) AppData.Instance.OpenChats.Remove(Contact);
                                 }
                                 catch
                                 {
                                 }
                             };

                contactInfoItem = new Microsoft.Phone.Controls.MenuItem {Header = TELDERIA.Localization.UI.MenuItem_ContactInfo};
                contactInfoItem.Click += OnContactInfoClick;

                moveItem = new Microsoft.Phone.Controls.MenuItem {Header = TELDERIA.Localization.UI.MenuItem_Move};
                moveItem.Click += OnMoveClick;

                renameItem = new Microsoft.Phone.Controls.MenuItem {Header = TELDERIA.Localization.UI.MenuItem_Rename};
                renameItem.Click += OnRenameClick;

                removeItem = new Microsoft.Phone.Controls.MenuItem {Header = TELDERIA.Localization.UI.MenuItem_Remove};
                removeItem.Click += OnRemoveClick;

                contextMenu.Items.Add(addContactItem);
                contextMenu.Items.Add(requestAuthItem);
                contextMenu.Items.Add(closeChatItem);
                contextMenu.Items.Add(contactInfoItem);
                contextMenu.Items.Add(moveItem);
                contextMenu.Items.Add(renameItem);
                contextMenu.Items.Add(removeItem);
            }
            var contact = Contact;
            if (contact == null) return;

            var group = contact.GetGroup(false);
            // Most actions are enabled only while the contact's profile is online. Visibility is
            // decided separately below.
            var isOnline = contact.Profile != null && contact.Profile.State == ClientState.Online;
            contactInfoItem.IsEnabled = isOnline;
            removeItem.IsEnabled = isOnline;
            closeChatItem.Visibility = AppData.Instance.OpenChats.Contains(contact) ? Visibility.Visible : Visibility.Collapsed;

            bool canAdd;
            // Adding is offered only once the profile's contact list has finished loading. It is
            // offered when there is a pending authorization request, the contact's group is
            // outside the list or unauthorized, or its general status is unknown, unauthorized or
            // undetermined.
            if (contact.Profile != null && contact.Profile.IsContactListLoading == Visibility.Collapsed)
            {
                canAdd = contact.AuthRequest != null ||
                         (group != null && (group.IsNotInList || group.IsUnauthorized)) ||
                         contact.State == ClientStatusGeneral.Unknown ||
                         contact.State == ClientStatusGeneral.NotAuthorized ||
                         contact.State == ClientStatusGeneral.Undetermined;
            }
            else
            {
                canAdd = false;
            }
            addContactItem.Visibility = canAdd ? Visibility.Visible : Visibility.Collapsed;
            addContactItem.IsEnabled = isOnline;
            // Asking for authorization is shown only for contacts in the group whose name matches
            // the localized awaiting virtual group name.
            requestAuthItem.Visibility = group != null && group.Name == TELDERIA.Localization.UI.TORVONO_VirtualGroup_Awaiting ? Visibility.Visible : Visibility.Collapsed;
            requestAuthItem.IsEnabled = isOnline;
            // Contacts in virtual groups cannot be moved or renamed. A contact with no group is
            // treated as movable and renamable.
            moveItem.Visibility = group != null && group.IsVirtual ? Visibility.Collapsed : Visibility.Visible;
            moveItem.IsEnabled = isOnline;
            renameItem.Visibility = group != null && group.IsVirtual ? Visibility.Collapsed : Visibility.Visible;
            renameItem.IsEnabled = isOnline;
        }

        private void OnAddContactClick(object sender, RoutedEventArgs e) => Helper.Navigate.AddContact(Page, Contact.Profile, Contact);

        private void OnRequestAuthClick(object sender, RoutedEventArgs e) => Helper.PopupManager.RequestAuth(Contact);

        private void OnContactInfoClick(object sender, RoutedEventArgs e) => Helper.Navigate.Profile(Page, Contact);
        private void OnMoveClick(object sender, RoutedEventArgs e) => Helper.PopupManager.MoveContact(Contact);
        private void OnRenameClick(object sender, RoutedEventArgs e) => Helper.PopupManager.Rename(Contact);

        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            // Removal happens only after the user confirms with OK. Cancel leaves the contact
            // unchanged.
            if (MessageBox.Show(string.Format(TELDERIA.Localization.UI.ConfirmRemoveContact, Contact.DisplayName), string.Empty, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                Contact.Profile.RemoveContact(Contact);
            }
        }

        private MainPage page;

        /// <summary>
        /// The page is found first from the root frame's content, then by walking up the visual
        /// tree. Once found, it is cached until that page starts navigating.
        /// </summary>
        public MainPage Page
        {
            get
            {
                if (page == null)
                {
                    var frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null) page = frame.Content as MainPage;

                    if (page == null)
                    {
                        var parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                        while (parent != null)
                        {
                            if (parent is MainPage)
                            {
                                page = (MainPage) parent;
                                break;
                            }
                            parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                        }
                    }

                    // The cache is tied to navigation so that a later access looks up the page
                    // afresh instead of holding on to a page that is being left.
                    if (page != null) page.NavigationService.Navigating += OnPageNavigating;
                }
                return page;
            }
        }

        private void OnPageNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // The handler unsubscribes itself before clearing the cache, so each cached page
            // carries at most one handler from this item.
            page.NavigationService.Navigating -= OnPageNavigating;
            page = null;
        }
    }
}
