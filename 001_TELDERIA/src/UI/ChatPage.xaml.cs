using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using TELDERIA.Server;
using TELDERIA.Server.Wim;

namespace TELDERIA.UI
{
    /// <summary>
    /// Open chats, one pivot item per contact of AppData.Instance.OpenChats, in the same order.
    /// Query: type, src (contact id), dst (login of the contact's profile).
    /// </summary>
    public partial class ChatPage : PhoneApplicationPage
    {
        public ChatPage()
        {
            InitializeComponent();

            ApplicationBar.BackgroundColor = Data.AppResources.UiScheme.AppBarBackgroundColor;
            ApplicationBar.ForegroundColor = Data.AppResources.UiScheme.AppBarForegroundColor;
            SmilesList.DataContext = Data.AppResources.Instance;
        }

        /// <summary>
        /// Each open chat's typing state (userTyping, inputUpdateTimer, currentUserTypingCondition).
        /// </summary>
        readonly Dictionary<ContactBase, Chat> chats = new Dictionary<ContactBase, Chat>();

        /// <summary>
        /// Typing is told again while it goes on, before the other side's watchdog (5 s) ends it.
        /// </summary>
        const int TypingRepeatMilliseconds = 3000;

        /// <summary>
        /// The pivot item shown; its DataContext is the contact.
        /// </summary>
        public PivotItem CurrentPage
        {
            get { return PivotContainer.SelectedItem as PivotItem; }
        }

        public ContactBase CurrentContact
        {
            get { return CurrentPage == null ? null : CurrentPage.DataContext as ContactBase; }
        }

        bool returning;

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            ContactBase contact = null;
            if (e.NavigationMode == NavigationMode.Back)
            {
                contact = CurrentContact;
            }
            else
            {
                string src, dst;
                if (NavigationContext.QueryString.TryGetValue("src", out src) && NavigationContext.QueryString.TryGetValue("dst", out dst))
                {
                    ProfileBase profile = AppData.Instance.Profiles.FirstOrDefault(p => p.Login == dst);
                    if (profile != null)
                        contact = profile.GetContactById(src, true);
                }
                int open = contact == null ? -1 : AppData.Instance.OpenChats.IndexOf(contact);
                if (contact != null && open < 0)
                    AppData.Instance.OpenChats.Add(contact);
                // One opened from elsewhere (a search result) gives its place to the list's own contact.
                else if (open >= 0 && !ReferenceEquals(AppData.Instance.OpenChats[open], contact))
                    AppData.Instance.OpenChats[open] = contact;
            }

            // Back from the authorisation page shows the chat: it does not open that page again.
            returning = e.NavigationMode == NavigationMode.Back;
            FillPivot(contact);
            returning = false;
            AppData.Instance.OpenChats.CollectionChanged += OpenChats_CollectionChanged;

            // Nothing to show: the page leaves.
            if (PivotContainer.Items.Count == 0)
            {
                if (this.NavigationService.CanGoBack)
                    this.NavigationService.GoBack();
                else
                    Helper.Navigate.MainPage(this);
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Leaving the chat ends the typing told to its contacts.
            foreach (Chat chat in chats.Values.Where(c => c.userTyping).ToList())
                SetTyping(chat.Contact, TypingStatus.None);
            AppData.Instance.OpenChats.CollectionChanged -= OpenChats_CollectionChanged;
            base.OnNavigatedFrom(e);
        }

        void OpenChats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FillPivot(CurrentContact);
        }

        /// <summary>
        /// Rebuilds the pivot from OpenChats and selects the given contact when it is open.
        /// </summary>
        void FillPivot(ContactBase selected)
        {
            PivotContainer.Items.Clear();
            foreach (ContactBase contact in AppData.Instance.OpenChats)
            {
                var chat = (FrameworkElement)((DataTemplate)Resources["ChatTemplate"]).LoadContent();
                PivotContainer.Items.Add(new PivotItem { Header = contact.DisplayName, DataContext = contact, Content = chat });
            }
            int index = selected == null ? -1 : AppData.Instance.OpenChats.IndexOf(selected);
            if (index >= 0)
                PivotContainer.SelectedIndex = index;
            OnChatShown();
        }

        private void PivotContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnChatShown();
        }

        /// <summary>
        /// The unread counter follows the contact's message notifications, so they are removed.
        /// </summary>
        void OnChatShown()
        {
            ContactBase contact = CurrentContact;
            if (contact == null)
                return;
            // A contact that asks for authorisation is answered before the chat.
            if (contact.AuthRequest != null && !returning)
                Helper.Navigate.IncomingAuthRequest(this, contact, contact.AuthRequest.Message, contact.AuthRequest.respond);
            foreach (ImNotification n in AppData.Instance.Notifications.OfType<ImNotification>().Where(a => contact.Equals(a.Contact)).ToList())
                AppData.Instance.Notifications.Remove(n);
            if (contact.UnreadMessagesCounter != 0)
            {
                contact.UnreadMessagesCounter = 0;
                contact.UpdateUnreadMessagesCounter();
            }
            Track();
        }

        /// <summary>
        /// Scrolls the shown chat to its last message group.
        /// </summary>
        public void Track()
        {
            ContactBase contact = CurrentContact;
            ListBox history = CurrentPage == null ? null : Helper.FindChild<ListBox>(CurrentPage);
            if (contact == null || history == null || contact.History.Count == 0)
                return;
            history.ScrollIntoView(contact.History[contact.History.Count - 1]);
        }

        /// <summary>
        /// A message changed its height.
        /// </summary>
        public void RelayoutPage()
        {
            LayoutRoot.UpdateLayout();
            Track();
        }

        /// <summary>
        /// Files picked on CollectTransferFilesPage go to the shown contact.
        /// </summary>
        public void OnFilesSelected(List<CollectTransferFilesPage.FTItem> files)
        {
            ContactBase contact = CurrentContact;
            if (contact == null || files == null || files.Count == 0)
                return;
            AppData.SendFiles(contact, files.Select(a => a.Name).ToArray(), files.Select(a => a.stream).ToArray());
        }

        private void AttachButton_Click(object sender, EventArgs e)
        {
            if (CurrentContact != null)
                Helper.Navigate.CollectTransferFiles(this, CurrentContact);
        }

        private void SendButton_Click(object sender, EventArgs e)
        {
            ContactBase contact = CurrentContact;
            string text = MessageText.Text;
            if (contact == null || string.IsNullOrEmpty(text) || text.Trim().Length == 0)
                return;
            AppData.SendMessage(contact, text);
            // Sending ends typing (the profile tells it with the message).
            ChatOf(contact).userTyping = false;
            MessageText.Text = string.Empty;
        }

        Chat ChatOf(ContactBase contact)
        {
            Chat chat;
            if (!chats.TryGetValue(contact, out chat))
                chats[contact] = chat = new Chat { Contact = contact };
            return chat;
        }

        /// <summary>
        /// Tells the contact whether the user types to it; WIM has typing, Torvono none.
        /// </summary>
        void SetTyping(ContactBase contact, TypingStatus status)
        {
            WimProfile profile = contact.Profile as WimProfile;
            if (profile == null)
                return;
            Chat chat = ChatOf(contact);
            chat.userTyping = status == TypingStatus.Typing;
            chat.currentUserTypingCondition = (int)status;
            chat.inputUpdateTimer = Environment.TickCount;
            profile.SetTyping(contact, status);
        }

        private void MessageText_TextChanged(object sender, TextChangedEventArgs e)
        {
            ContactBase contact = CurrentContact;
            if (contact == null)
                return;
            Chat chat = ChatOf(contact);
            if (string.IsNullOrEmpty(MessageText.Text))
            {
                if (chat.userTyping)
                    SetTyping(contact, TypingStatus.None);
            }
            else if (!chat.userTyping || Environment.TickCount - chat.inputUpdateTimer > TypingRepeatMilliseconds)
                SetTyping(contact, TypingStatus.Typing);
        }

        private void SmilesButton_Click(object sender, EventArgs e)
        {
            SmilesPopup.IsOpen = !SmilesPopup.IsOpen;
        }

        /// <summary>
        /// A smile chosen from the list goes into the message as its text.
        /// </summary>
        private void Smile_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            SmilesPopup.IsOpen = false;
            MessageText.Text += ((SmileElement)sender).SmileData.Alt;
        }
    }
}
