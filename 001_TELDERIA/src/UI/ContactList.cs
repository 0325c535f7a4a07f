/*
 * Shows contacts under group headers in a ListBox and adds a full-screen popup for jumping to a
 * group. PrepareContainerForItemOverride builds or reuses a Border header for each UiGroup and a
 * ContactListItem for each ContactBase, and ClearContainerForItemOverride returns them to
 * last-in-first-out caches. OnApplyTemplate binds a private dependency property to the template
 * ScrollViewer's VerticalOffset, so every offset change restarts a timer whose tick ends the
 * scrolling state and raises IsScrollingChanged. Tapping a header opens the popup, hides the
 * system tray and application bar, and hooks page events that HidePopup restores and unhooks.
 */
namespace TELDERIA.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Localization;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Info;
    using Microsoft.Phone.Shell;
    using TELDERIA.Data;
    using TELDERIA.Server;

    /// <summary>
    /// Список контактов с заголовками групп и всплывающим окном для быстрого перехода к группе.
    /// </summary>
    public class ContactList : ListBox
    {
        /// <summary>
        /// Bound in OnApplyTemplate to the ScrollViewer's VerticalOffset, so offset changes reach
        /// this control through the change callback. The default of -1 marks "no real offset yet",
        /// since a real offset is never negative.
        /// </summary>
        private static readonly DependencyProperty VerticalOffsetShadowProperty =
            DependencyProperty.Register("VerticalOffsetShadow",
                                        typeof(double),
                                        typeof(ContactList),
                                        new PropertyMetadata(-1.0, VerticalOffsetShadowChanged));

        /// <summary>
        /// Кэш элементов <see cref="ContactListItem"/> для повторного использования.
        /// </summary>
        private readonly List<ContactListItem> contactItemCache = new List<ContactListItem>();

        /// <summary>
        /// Кэш заголовков групп (<see cref="UiGroup"/>) для повторного использования.
        /// </summary>
        private readonly List<Border> groupHeaderCache = new List<Border>();

        /// <summary>
        /// Таймер, по срабатыванию которого прокрутка считается завершённой.
        /// </summary>
        private DispatcherTimer scrollTimer;

        /// <summary>
        /// Прокручивается ли в данный момент <see cref="ContactList"/>.
        /// </summary>
        private bool isScrolling;

        /// <summary>
        /// Была ли видна системная область уведомлений до показа всплывающего окна <see cref="groupsPopup"/>.
        /// </summary>
        private bool wasSystemTrayVisible;

        /// <summary>
        /// Был ли виден <see cref="ApplicationBar"/> (нижний бар с кнопками) страницы до показа всплывающего окна <see cref="groupsPopup"/>.
        /// </summary>
        private bool wasApplicationBarVisible;

        /// <summary>
        /// Всплывающее окно со списком групп.
        /// </summary>
        private Popup groupsPopup;

        /// <summary>
        /// Корневой контейнер всплывающего окна <see cref="groupsPopup"/>.
        /// </summary>
        private Grid groupsPopupRoot;

        /// <summary>
        /// Список групп в <see cref="groupsPopup"/>.
        /// </summary>
        private StackPanel groupsPanel;

        /// <summary>
        /// Инициализирует новый элемент управления <see cref="ContactList"/>.
        /// </summary>
        public ContactList()
        {
        }

        private static void VerticalOffsetShadowChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Skips the first value after ClearValue or a new binding, when the old value is still
            // -1. Example: the binding delivers 0 (old -1) and nothing happens; the user then
            // scrolls to 120 (old 0) and the scroll timer restarts.
            if ((double)e.OldValue < 0)
            {
                return;
            }

            ((ContactList)dependencyObject).OnVerticalOffsetShadowChanged((double)e.NewValue);
        }

        /// <summary>
        /// Debounces scrolling: each offset change marks the list as scrolling and restarts the
        /// timer. Scrolling counts as finished only after no change arrives for one full interval.
        /// </summary>
        private void OnVerticalOffsetShadowChanged(double offset)
        {
            isScrolling = true;
            // Stopping before Start resets the countdown, so a steady stream of offset changes
            // keeps pushing the tick further away.
            if (scrollTimer.IsEnabled)
            {
                scrollTimer.Stop();
            }

            scrollTimer.Start();
        }

        /// <summary>
        /// Tick handler of scrollTimer. It is the only place that sets isScrolling back to false
        /// and raises IsScrollingChanged. The event therefore fires when scrolling ends, not when
        /// it begins.
        /// </summary>
        private void OnTimerEnded(object sender, EventArgs e)
        {
            // A tick with no scrolling in progress changes nothing and raises no event.
            if (!isScrolling)
            {
                return;
            }

            // Stopping makes the timer fire once per burst of scrolling, not repeatedly while the
            // list is idle.
            scrollTimer.Stop();
            isScrolling = false;
            OnIsScrollingChanged();
        }

        /// <summary>
        /// Прокручивается ли в данный момент <see cref="ContactList"/>.
        /// </summary>
        [SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
        public bool IsScrolling
        {
            get
            {
                return isScrolling;
            }
        }

        /// <summary>
        /// Событие изменения значения свойства <see cref="IsScrolling"/>.
        /// </summary>
        public event EventHandler IsScrollingChanged;

        /// <summary>
        /// Возникает, когда изменяется свойство <see cref="IsScrolling"/>.
        /// </summary>
        private void OnIsScrollingChanged()
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            EventHandler eventHandler = IsScrollingChanged;

            if (eventHandler == null)
            {
                return;
            }

            eventHandler(this, EventArgs.Empty);
        }

        /// <summary>When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.</summary>
        [SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
        public override void OnApplyTemplate()
        {
            // The idle interval depends on device memory: more than 268435456 bytes (256 MB) gives
            // 500 ms, and otherwise 750 ms.
            scrollTimer = new DispatcherTimer
                     {
                         Interval = TimeSpan.FromMilliseconds(DeviceStatus.DeviceTotalMemory > 268435456L ? 500 : 750)
                     };

            scrollTimer.Tick += OnTimerEnded;
            // Resets the shadow property to its -1 default before rebinding, so the first offset
            // from the new ScrollViewer is ignored by VerticalOffsetShadowChanged and does not
            // count as scrolling.
            ClearValue(VerticalOffsetShadowProperty);
            isScrolling = false;

            base.OnApplyTemplate();

            // Takes the first ScrollViewer among the elements that Helper.dau returns for this
            // control. Without one, scroll tracking cannot work, so the template is rejected.
            ScrollViewer scrollViewer = Helper.dau(this).OfType<ScrollViewer>().FirstOrDefault();
            if (scrollViewer == null)
            {
                throw new NotSupportedException("Control Template must include a ScrollViewer (wrapping ItemsHost).");
            }

            // Binding to VerticalOffset is what feeds OnVerticalOffsetShadowChanged. The timer and
            // its Tick handler must already exist at this point, because a value delivered after
            // the first one restarts scrollTimer.
            SetBinding(VerticalOffsetShadowProperty, new Binding
                                                         {
                                                             Source = scrollViewer,
                                                             Path = new PropertyPath("VerticalOffset")
                                                         });
            Helper.dbd(scrollViewer);

            // Subscribes to application-wide property changes so that a "Scheme" change recolors
            // headers already on screen.
            AppResources.Instance.PropertyChanged += OnAppPropertyChanged;
        }

        [SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
        private void OnAppPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the color scheme matters here; every other property name is
            // ignored.
            if (e.PropertyName != "Scheme")
            {
                return;
            }

            // параметры элементов ListBox
            foreach (ListBoxItem listBoxItem in Helper.dav(this, element => element is ListBoxItem).Cast<ListBoxItem>())
            {
                // корневой контейнер
                Border border = listBoxItem.Content as Border;
                // Only group headers have a Border as content; contact items are ListBoxItems with
                // a ContactListItem, so they are skipped here.
                if (border == null)
                {
                    continue;
                }

                // The header's child is assumed to be the TextBlock that CreateGroupHeader puts
                // there; the cast throws if it is anything else.
                border.Background = AppResources.UiScheme.GroupBackground;
                ((TextBlock)border.Child).Foreground = AppResources.UiScheme.GroupForeground;
            }

            // параметры всплывающего окна для групп
            if (groupsPopup != null)
            {
                // The popup exists only after the first header tap. Its root gets the new
                // background even while closed, because OnGroupTap reuses the root.
                groupsPopupRoot.Background = AppResources.UiScheme.GroupsPopupBackground;
                // Headers in a closed popup are not recolored, because the next OnGroupTap clears
                // them and builds new ones from the current scheme.
                if (groupsPopup.IsOpen)
                {
                    foreach (Border groupBorder in groupsPanel.Children)
                    {
                        groupBorder.Background = AppResources.UiScheme.GroupBackground;
                        ((TextBlock)groupBorder.Child).Foreground = AppResources.UiScheme.GroupForeground;
                    }
                }
            }

            // Called after every recoloring step, once the scheme name has matched.
            Helper.dbb(this);
        }

        /// <summary>Prepares the specified element to display the specified item. This method is called by the parent <see cref="T:System.Windows.Controls.ItemsControl"/> just before it displays the item.</summary>
        /// <param name="element">Element that should be used to display the specified item.</param><param name="item">Specified item to display.</param>
        [SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // Each item gets content reused from a cache or newly built. Items that are neither
            // UiGroup nor ContactBase get no content, only a DataContext.
            ListBoxItem listBoxItem = (ListBoxItem)element;
            if (item is UiGroup)
            {
                Border border;
                TextBlock tb;
                // Reuses the most recently released header (last in, first out). A reused header
                // keeps the Tap handler and context menu it was given when first created.
                if (groupHeaderCache.Count > 0)
                {
                    border = groupHeaderCache[groupHeaderCache.Count - 1];
                    groupHeaderCache.RemoveAt(groupHeaderCache.Count - 1);
                    tb = (TextBlock)border.Child;
                }
                else
                {
                    // Only a newly created header gets the Tap handler and context menu, so a
                    // recycled header never gets duplicate handlers.
                    CreateGroupHeader(out border, out tb, AppResources.UiScheme.GroupBackground, AppResources.UiScheme.GroupForeground);
                    border.Tap += OnGroupTap;

                    // The context menu starts empty; OnGroupContextMenuOpened fills it on first
                    // opening and updates its enabled state on every opening.
                    var contextMenu = new ContextMenu();
                    contextMenu.Opened += OnGroupContextMenuOpened;
                    contextMenu.IsZoomEnabled = false;

                    ContextMenuService.SetContextMenu(border, contextMenu);
                }

                // The header's DataContext must be the UiGroup: OnGroupContextMenuOpened,
                // OnMenuItemClick and OnGroupItemRename read the group through it.
                border.DataContext = item;
                tb.Text = ((UiGroup)item).Name;
                listBoxItem.Content = border;
            }
            else if (item is ContactBase)
            {
                ContactListItem contactItem;
                // Same last-in-first-out reuse as for headers; a reused ContactListItem only gets
                // its Contact replaced.
                if (contactItemCache.Count > 0)
                {
                    contactItem = contactItemCache[contactItemCache.Count - 1];
                    contactItemCache.RemoveAt(contactItemCache.Count - 1);
                }
                else
                {
                    // The 12-unit margin matches the margin given to group headers in
                    // CreateGroupHeader.
                    contactItem = new ContactListItem
                                   {
                                       Margin = new Thickness(12)
                                   };
                }

                contactItem.Contact = (ContactBase)item;
                listBoxItem.Content = contactItem;
            }

            // Set for every item, including those that got no content above.
            listBoxItem.DataContext = item;
        }

        /// <summary>
        /// Builds one header: a fixed 432 × 50 Border with a 12-unit margin on every side, so it
        /// takes 456 units across, plus a TextBlock styled by the "GroupHeaderStyle" application
        /// resource. Used both for list headers and for the popup's group entries, with different
        /// brushes.
        /// </summary>
        private static void CreateGroupHeader(out Border border, out TextBlock textBlock, Brush background, Brush foreground)
        {
            border = new Border
                    {
                        Background = background,
                        Width = 432,
                        Height = 50,
                        Margin = new Thickness(12),
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
                    };
            // Pressing calls Helper.dbh on the header; releasing or leaving the header calls
            // Helper.dbi, so a press that slides off ends the same way as a release.
            border.MouseLeftButtonDown += (sender, e) => Helper.dbh(sender as FrameworkElement);
            border.MouseLeftButtonUp += (sender, e) => Helper.dbi(sender as FrameworkElement);
            border.MouseLeave += (sender, e) => Helper.dbi(sender as FrameworkElement);

            textBlock = new TextBlock
                    {
                        Foreground = foreground,
                        Style = (Style)Application.Current.Resources["GroupHeaderStyle"],
                        Margin = AppResources.UiScheme.GroupHeaderMargin
                    };
            border.Child = textBlock;
        }

        [SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
        private void OnGroupTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The popup tree is built once, on the first tap, and kept in fields; later taps only
            // empty groupsPanel and refill it.
            if (groupsPopup == null)
            {
                groupsPanel = new StackPanel
                          {
                              VerticalAlignment = VerticalAlignment.Top
                          };

                ScrollViewer scrollViewer = new ScrollViewer();
                scrollViewer.Content = groupsPanel;
                scrollViewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                scrollViewer.VerticalAlignment = VerticalAlignment.Top;
                scrollViewer.Margin = new Thickness(12, 0, 12, 0);

                groupsPopupRoot = new Grid
                          {
                              Background = AppResources.UiScheme.GroupsPopupBackground,
                              HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                              VerticalAlignment = VerticalAlignment.Stretch
                          };
                groupsPopupRoot.Children.Add(scrollViewer);
                // On each layout pass, turns off vertical scrolling when the group list is shorter
                // than the popup and allows it otherwise. Any exception thrown during this check
                // is swallowed.
                groupsPopupRoot.LayoutUpdated += delegate
                                         {
                                             try
                                             {
                                                 if (groupsPanel != null)
                                                 {
                                                     scrollViewer.VerticalScrollBarVisibility = groupsPanel.ActualHeight < groupsPopupRoot.ActualHeight
                                                                                                    ? ScrollBarVisibility.Disabled
                                                                                                    : ScrollBarVisibility.Auto;
                                                 }
                                             }
                                             catch
                                             {
                                             }
                                         };

                // A tap anywhere on the root, including the empty area around the groups, closes
                // the popup.
                groupsPopupRoot.Tap += OnPopupViewerTap;

                groupsPopup = new Popup
                          {
                              Child = groupsPopupRoot,
                              HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                              VerticalAlignment = VerticalAlignment.Stretch
                          };
            }
            else
            {
                // Old entries are dropped so that the panel reflects the groups and scheme current
                // at this tap.
                groupsPanel.Children.Clear();
            }

            // Sizing happens on every opening, because the page orientation may have changed while
            // the popup was closed.
            SetPopUpSize();

            // Entries follow the order of UiGroup items in Items, with popup-specific colors, and
            // each entry carries its group as DataContext for OnPopupGroupTap.
            foreach (var group in Items.OfType<UiGroup>())
            {
                Border element;
                TextBlock tb;
                CreateGroupHeader(out element, out tb, AppResources.UiScheme.PopupGroupBackground, AppResources.UiScheme.PopupGroupForeground);
                element.DataContext = group;
                tb.Text = group.Name;
                element.Tap += OnPopupGroupTap;
                groupsPanel.Children.Add(element);
            }

            // Hides the tray and application bar before opening, so the popup covers them. ShowUI
            // saves their earlier visibility for HidePopup.
            ShowUI(false, false);
            groupsPopup.IsOpen = true;
        }

        /// <summary>
        /// Изменяем размеры <see cref="groupsPopup"/>, в зависимости от ориентации страницы.
        /// </summary>
        private void SetPopUpSize()
        {
            // In landscape the host content's width and height are swapped. For example, if it
            // reports 480 × 800, the popup root becomes 800 × 480.
            if (IsLandscape(GetParentFrameOrientation()))
            {
                groupsPopupRoot.Width = Application.Current.Host.Content.ActualHeight;
                groupsPopupRoot.Height = Application.Current.Host.Content.ActualWidth;
                return;
            }

            groupsPopupRoot.Width = Application.Current.Host.Content.ActualWidth;
            groupsPopupRoot.Height = Application.Current.Host.Content.ActualHeight;
        }

        /// <summary>Происходит, когда пользователь нажимает указатель над объектом <see cref="groupsPopup"/>.</summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Данные о событии.</param>
        private void OnPopupViewerTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // скрываем всплывающее окно при тапе на пустое место
            HidePopup();
        }

        /// <summary>Происходит, когда пользователь нажимает указатель над группой в <see cref="groupsPanel"/>.</summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Данные о событии.</param>
        private void OnPopupGroupTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Closes the popup first, so tray and application bar are back before scrolling. The
            // tap is not marked handled, so it can also reach the root's Tap handler. A second
            // HidePopup only re-applies the same saved values.
            FrameworkElement button = (FrameworkElement)sender;
            HidePopup();

            // The entry's group may no longer be in ItemsSource if the source changed after the
            // popup was filled. In that case the first UiGroup with the same Name is used, and if
            // none matches nothing scrolls.
            UiGroup group = button.DataContext as UiGroup;
            if (group == null)
            {
                return;
            }

            if (ItemsSource.OfType<UiGroup>().Contains(group) == false)
            {
                group = ItemsSource.OfType<UiGroup>().FirstOrDefault(g => g.Name == group.Name);
                if (group == null)
                {
                    return;
                }
            }

            // Scrolls to the last item first, so the next ScrollIntoView moves up to the group
            // from below. UpdateLayout after each call lets the scroll take effect before the next
            // one.
            ScrollIntoView(ItemsSource.Cast<object>().Last());
            UpdateLayout();

            ScrollIntoView(group);
            UpdateLayout();
        }

        /// <summary>
        /// Скрывает всплывающее окно, которое вызывается нажатием на группу.
        /// </summary>
        private void HidePopup()
        {
            // Mirrors ShowUI: the tray is always restored. The application bar and the page event
            // handlers are only dealt with when the root frame holds a page with an application
            // bar, which are the same conditions under which ShowUI hooked them.
            groupsPopup.IsOpen = false;

            // Return to previously used UI
            SystemTray.IsVisible = wasSystemTrayVisible;

            var app = Application.Current.RootVisual as PhoneApplicationFrame;
            if (app == null)
            {
                return;
            }

            var page = app.Content as PhoneApplicationPage;
            if (page == null || page.ApplicationBar == null)
            {
                return;
            }

            page.ApplicationBar.IsVisible = wasApplicationBarVisible;

            // Unhooking stops orientation changes and the back key from acting on the popup once
            // it is closed.
            page.OrientationChanged -= OnPageOrientationChanged;
            page.BackKeyPress -= OnBackKeyPressed;
        }

        /// <summary>
        /// Запоминает и меняет видимость системных элементов интерфейса перед показом всплывающего окна.
        /// </summary>
        /// <param name="showSystemTray">Отображать ли <see cref="SystemTray"/>.</param>
        /// <param name="showApplicationBar">Отображать ли <see cref="ApplicationBar"/>.</param>
        private void ShowUI(bool showSystemTray, bool showApplicationBar)
        {
            // Need to show a UIElement - may need to hide UI
            // Determine if Pop-ups should cover SystemTray
            wasSystemTrayVisible = SystemTray.IsVisible;
            SystemTray.IsVisible = showSystemTray;

            // Determine if Pop-ups should cover page ApplicationBar
            var app = Application.Current.RootVisual as PhoneApplicationFrame;
            if (app != null)
            {
                var page = app.Content as PhoneApplicationPage;
                if (page != null && page.ApplicationBar != null)
                {
                    wasApplicationBarVisible = page.ApplicationBar.IsVisible;
                    page.ApplicationBar.IsVisible = showApplicationBar;

                    // While the popup is open, rotation resizes it and the back key closes it;
                    // HidePopup removes both handlers.
                    page.OrientationChanged += OnPageOrientationChanged;
                    page.BackKeyPress += OnBackKeyPressed;
                }
            }
        }

        /// <summary>Происходит, когда нажимается клавиша "назад", расположенная на устройстве - <see cref="PhoneApplicationPage.OnBackKeyPress"/>.</summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Данные о событии.</param>
        private void OnBackKeyPressed(object sender, CancelEventArgs e)
        {
            // Cancelling the back press keeps the page where it is, so back only closes the popup.
            e.Cancel = true;
            HidePopup();
        }

        /// <summary> Происходит, когда изменяется значение свойства <see cref="PhoneApplicationPage.Orientation"/>.</summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Данные о событии.</param>
        private void OnPageOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            SetPopUpSize();
        }

        /// <summary>
        /// Предоставляет ориентацию <see cref="PhoneApplicationPage"/>, который лежит на <see cref="PhoneApplicationFrame"/>.
        /// </summary>
        /// <returns>Ориентация страницы. Возможные значения: <see cref="PageOrientation.None"/>, <see cref="PageOrientation.Portrait"/>, <see cref="PageOrientation.Landscape"/>, <see cref="PageOrientation.LandscapeLeft"/>, <see cref="PageOrientation.LandscapeRight"/>.</returns>
        private static PageOrientation GetParentFrameOrientation()
        {
            // Returns None when the root visual is not a PhoneApplicationFrame. IsLandscape then
            // gives false, and SetPopUpSize uses the portrait sizing.
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;

            if (frame == null)
            {
                return PageOrientation.None;
            }

            var page = frame.Content as PhoneApplicationPage;
            return page.Orientation;
        }

        /// <summary>Возвращает показатель того, находится ориентация страницы в горизонтальном положении - <see cref="PhoneApplicationPage.Orientation"/>.</summary>
        /// <param name="orientation">Ориентация страницы, для проверки на соответствие.</param>
        /// <returns><see langword="true"/>, если ориентация совпадает с принятой; в противном случае - <see langword="false"/>.</returns>
        private static bool IsLandscape(PageOrientation orientation)
        {
            // Landscape, LandscapeLeft and LandscapeRight count as horizontal; Portrait values and
            // None do not.
            switch (orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    return true;
            }

            return false;
        }

        [SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
        private void OnGroupContextMenuOpened(object sender, RoutedEventArgs e)
        {
            ContextMenu contextMenu = sender as ContextMenu;
            if (contextMenu == null)
            {
                return;
            }

            // The two items, rename and remove, are created on the first opening only; every later
            // opening reuses them and only updates IsEnabled.
            if (contextMenu.Items.Count == 0)
            {
                MenuItem renameItem = new MenuItem
                                          {
                                              Header = UI.MenuItem_Rename,
                                              Name = "RenameGroup"
                                          };
                renameItem.Click += OnGroupItemRename;
                contextMenu.Items.Add(renameItem);
                MenuItem mi = new MenuItem
                                  {
                                      Header = UI.MenuItem_Remove,
                                      Name = "RemoveGroup"
                                  };
                mi.Click += OnMenuItemClick;
                contextMenu.Items.Add(mi);
            }

            // Without a UiGroup carrying both a profile and a server group, the method returns
            // before setting IsEnabled, so the items keep whatever state they had.
            UiGroup group = contextMenu.DataContext as UiGroup;
            if (group == null
                || group.Profile == null
                || group.Group == null)
            {
                return;
            }

            // Both items are enabled only while the profile is online and the group is not a
            // virtual or special one. Localized names are compared exactly, and five fixed "...
            // Friends" names are compared ignoring case. For example, a user group named "Work" on
            // an online profile gets both items enabled.
            bool canAddMenuItems = group.Profile.State == ClientState.Online
                                   && group.Name != UI.Open_Chats
                                   && group.Name != UI.TORVONO_VirtualGroup_NotInList
                                   && group.Name != UI.TORVONO_VirtualGroup_Awaiting
                                   && group.Name != UI.TORVONO_VirtualGroup_Chats
                                   && group.Name != UI.TORVONO_VirtualGroup_Phones
                                   && string.Equals(group.Name, "facebook Friends", StringComparison.InvariantCultureIgnoreCase) == false
                                   && string.Equals(group.Name, "gtalk Friends", StringComparison.InvariantCultureIgnoreCase) == false
                                   && string.Equals(group.Name, "studivz Friends", StringComparison.InvariantCultureIgnoreCase) == false
                                   && string.Equals(group.Name, "odnoklassniki Friends", StringComparison.InvariantCultureIgnoreCase) == false
                                   && string.Equals(group.Name, "vkontakte Friends", StringComparison.InvariantCultureIgnoreCase) == false;
            // One flag drives every item, so rename and remove are always enabled or disabled
            // together.
            foreach (MenuItem item in contextMenu.Items)
            {
                item.IsEnabled = canAddMenuItems;
            }
        }

        [SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }

            // The menu item's DataContext is expected to be the UiGroup of the header the menu
            // belongs to. Any missing link (item, group, profile, server group) ends the click
            // silently.
            UiGroup group = item.DataContext as UiGroup;
            if (group == null)
            {
                return;
            }

            var profile = group.Profile;
            if (profile == null)
            {
                return;
            }

            GroupBase groupBase = group.Group;
            if (groupBase == null)
            {
                return;
            }

            // The removal goes through the profile, with the server-side group object rather than
            // the UiGroup wrapper.
            profile.RemoveGroup(groupBase);
        }

        [SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
        private void OnGroupItemRename(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }

            // Same chain of null checks as OnMenuItemClick; only the final call differs.
            UiGroup group = item.DataContext as UiGroup;
            if (group == null)
            {
                return;
            }

            var profile = group.Profile;
            if (profile == null)
            {
                return;
            }

            GroupBase groupBase = group.Group;
            if (groupBase == null)
            {
                return;
            }

            // Hands the server group and its profile to Helper.PopupManager.Rename; nothing else
            // happens here.
            Helper.PopupManager.Rename(groupBase, profile);
        }

        [SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // Returns a released container's content to the matching cache for
            // PrepareContainerForItemOverride to reuse. Content is set to null first so the
            // element is detached before it is reused in another container.
            ListBoxItem listBoxItem = (ListBoxItem)element;
            // Headers return to groupHeaderCache only when the item is a GroupBase, and contact
            // views return to contactItemCache only for ContactBase items. Any other item's
            // content is not cached.
            if (item is GroupBase)
            {
                Border clearElement = (Border)listBoxItem.Content;
                listBoxItem.Content = null;
                groupHeaderCache.Add(clearElement);
            }
            else if (item is ContactBase)
            {
                ContactListItem clearElement = (ContactListItem)listBoxItem.Content;
                listBoxItem.Content = null;
                contactItemCache.Add(clearElement);
            }

            // The base class cleanup runs for every item, whether or not its content was cached.
            base.ClearContainerForItemOverride(element, item);
        }
    }
}
