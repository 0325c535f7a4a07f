using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using TELDERIA.Data;
using TELDERIA.Server.FilesTeldeRia;

namespace TELDERIA.Server
{
    /// <summary>
    /// Учетная запись (профиль) одного сервиса: логин, статус, контакт-лист и поток сообщений.
    /// Работа с сервером (вход, отправка, изменения контакт-листа) - в наследниках.
    /// </summary>
    [DataContract]
    public abstract class ProfileBase : INotifyPropertyChanged
    {
        #region Persisted state
        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public string _s_Password;

        [DataMember]
        public uint _s_StatLoginNumber;

        [DataMember]
        public uint _s_StatRecvNumber;

        [DataMember]
        public uint _s_StatSendNumber;

        /// <summary>
        /// Статус, выбранный пользователем; его восстанавливает повторное подключение.
        /// </summary>
        [DataMember]
        public Statuses.ClientStatusGeneral _s_Status;

        /// <summary>
        /// Подключаться с сохраненным статусом после загрузки (новый профиль подключается).
        /// </summary>
        [DataMember]
        public bool AutoConnect = true;

        [DataMember]
        public bool InvisibleLogin;
        #endregion

        string m_DisplayName;
        BitmapImage m_StateIcon;
        BitmapImage m_AvatarIcon;
        GroupsCollection m_Groups;
        object m_InternalSync;
        bool m_ListLoading;
        bool m_ListLoaded;
        bool m_WasOnline;
        ManualResetEvent m_ClosedEvent;

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An incoming message has been put into its contact's history.
        /// </summary>
        public event EventHandler MessageReceived;

        // The static events are shared by all profiles; the sender is the profile.
        public static event EventHandler Connected;
        public static event EventHandler OnListUpdated;
        public static event EventHandler GroupsChanged;
        public static event EventHandler CreateGroupWidthNameCompleted;
        public static event EventHandler ProfileModified;
        public static event EventHandler ProfileUpdated;
        public static event EventHandler<DataEventArgs<bool>> BuddyAdded;
        public static event EventHandler<DataEventArgs<IContactCommonInfo>> ContactCommonInfoArrived;
        public static event EventHandler<DataEventArgs<IContactCommonInfo>> OnAnyBuddyListChange;
        #endregion

        [IgnoreDataMember]
        public string Password
        {
            get { return _s_Password; }
            set { _s_Password = value; }
        }

        [DataMember]
        public string DisplayName
        {
            get { return m_DisplayName; }
            set
            {
                if (m_DisplayName == value)
                    return;
                m_DisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public string Id
        {
            get { return Login; }
        }

        /// <summary>
        /// Состояние соединения с сервером.
        /// </summary>
        public abstract ClientState State { get; }

        /// <summary>
        /// Статус пользователя; установка статуса выше Offline подключает профиль, Offline - отключает.
        /// </summary>
        public abstract Statuses.ClientStatusGeneral Status { get; set; }

        public abstract IEnumerable AcceptableStatuses { get; }

        [IgnoreDataMember]
        public virtual BitmapImage StateIcon
        {
            get { return m_StateIcon; }
            protected set
            {
                m_StateIcon = value;
                OnPropertyChanged("StateIcon");
            }
        }

        [IgnoreDataMember]
        public virtual BitmapImage AvatarIcon
        {
            get { return m_AvatarIcon; }
            protected set
            {
                m_AvatarIcon = value;
                OnPropertyChanged("AvatarIcon");
            }
        }

        /// <summary>
        /// Группы контакт-листа. Обновление заменяет коллекцию целиком, поэтому перебор
        /// полученной ссылки не ломается от параллельного обновления.
        /// </summary>
        public GroupsCollection Groups
        {
            get
            {
                if (m_Groups == null)
                    Interlocked.CompareExchange(ref m_Groups, new GroupsCollection(), null);
                return m_Groups;
            }
        }

        /// <summary>
        /// Groups the client makes itself, beside the server's list; none by default.
        /// </summary>
        internal virtual IEnumerable<GroupBase> VirtualGroups
        {
            get { return Enumerable.Empty<GroupBase>(); }
        }

        /// <summary>
        /// Visible while the saved contact list is being read, Collapsed otherwise.
        /// </summary>
        public Visibility IsContactListLoading
        {
            get { return m_ListLoading ? Visibility.Visible : Visibility.Collapsed; }
        }

        internal object InternalSync
        {
            get
            {
                if (m_InternalSync == null)
                    Interlocked.CompareExchange(ref m_InternalSync, new object(), null);
                return m_InternalSync;
            }
        }

        /// <summary>
        /// Set when the profile has finished closing after OnAppClosing; null when there was
        /// nothing to close.
        /// </summary>
        public WaitHandle ClosedEvent
        {
            get { return m_ClosedEvent; }
        }

        #region Statistics
        internal virtual string StatisticProtocolName
        {
            get { return GetType().Name; }
        }

        internal uint LoginCount
        {
            get { return _s_StatLoginNumber; }
        }

        internal uint MessageSentCount
        {
            get { return _s_StatSendNumber; }
        }

        internal uint MessageRecievedCount
        {
            get { return _s_StatRecvNumber; }
        }

        internal void IncLogin()
        {
            _s_StatLoginNumber++;
        }

        internal void StatisticsReset()
        {
            _s_StatLoginNumber = 0;
            _s_StatRecvNumber = 0;
            _s_StatSendNumber = 0;
        }
        #endregion

        #region Loading
        [OnDeserialized]
        public void Init(StreamingContext context)
        {
            OnDeserialized();
        }

        /// <summary>
        /// Runs after the stored fields are set (and from the subclasses' constructors). A profile
        /// with a login reads its saved contact list in the background once the app has loaded.
        /// </summary>
        protected virtual void OnDeserialized()
        {
            if (string.IsNullOrEmpty(Login) || m_ListLoading || m_ListLoaded)
                return;
            // Marked at once, so AppData waits for this list before it restores chats and
            // notifications; the reading starts only after the app has taken the profiles.
            m_ListLoading = true;
            Deployment.Current.Dispatcher.BeginInvoke(() => ThreadPool.QueueUserWorkItem(a => LoadContactList()));
        }

        void LoadContactList()
        {
            GroupsCollection groups = null;
            try
            {
                groups = AppData.LoadGroups(this);
            }
            catch (Exception)
            {
                // no saved list yet
            }
            // The virtual groups come back with the profile's own state: their contacts are tied to it too,
            // as the notifications and chats restored next find them by profile and id.
            foreach (var contact in VirtualGroups.SelectMany(g => g.Contacts))
                contact.Profile = this;
            if (groups != null)
            {
                foreach (var contact in groups.SelectMany(g => g.Contacts))
                    contact.Profile = this;
                lock (InternalSync)
                {
                    // A list that came from the server meanwhile is newer than the saved one.
                    if (Groups.Count == 0)
                        m_Groups = groups;
                }
            }
            m_ListLoading = false;
            m_ListLoaded = true;
            OnPropertyChanged("IsContactListLoading");
            OnPropertyChanged("Groups");
            Raise(OnListUpdated);
            AppData.LoadSessionState();
            // A WIM session restored with the state counts as online while its status is still to be taken up.
            if (AutoConnect && _s_Status > Statuses.ClientStatusGeneral.Offline && (State == ClientState.Offline || Status == Statuses.ClientStatusGeneral.Offline))
                Status = _s_Status;
        }
        #endregion

        #region Contact list
        /// <summary>
        /// A new contact list from the server. Groups and contacts already known keep their
        /// instances (and with them history, unread counters and bindings) and take the new data
        /// through Merge; the new list then replaces Groups.
        /// </summary>
        protected virtual void OnContactListUpdated(IEnumerable<GroupBase> data, bool savechanges = false)
        {
            var incoming = data == null ? new List<GroupBase>() : data.ToList();
            var added = new List<ContactBase>();
            bool newGroup = false;
            lock (InternalSync)
            {
                var oldGroups = Groups;
                var oldContacts = oldGroups.SelectMany(g => g.Contacts).ToList();
                var result = new GroupsCollection(incoming.Count);
                foreach (var group in incoming)
                {
                    var target = oldGroups.FirstOrDefault(g => g.GetType() == group.GetType() &&
                        string.Equals(g.Name, group.Name, StringComparison.OrdinalIgnoreCase));
                    if (target == null)
                    {
                        target = group;
                        newGroup = true;
                    }
                    else
                        target.Merge(group);

                    var contacts = new List<ContactBase>();
                    foreach (var contact in group.Contacts)
                    {
                        var known = oldContacts.FirstOrDefault(c => string.Equals(c.Id, contact.Id, StringComparison.OrdinalIgnoreCase));
                        if (known == null)
                        {
                            contact.Profile = this;
                            known = contact;
                            added.Add(contact);
                        }
                        else
                            known.Merge(contact);
                        contacts.Add(known);
                    }
                    target.Contacts.Clear();
                    foreach (var contact in contacts)
                        target.Contacts.Add(contact);
                    result.Add(target);
                }
                m_Groups = result;
            }

            OnPropertyChanged("Groups");
            Raise(OnListUpdated);
            Raise(GroupsChanged);
            if (newGroup)
                Raise(CreateGroupWidthNameCompleted);
            Raise(ProfileUpdated);
            foreach (var contact in added)
                Raise(OnAnyBuddyListChange, contact);
            if (savechanges)
                AppData.SaveAppState(AppDataElement.ContactList, this);
        }

        /// <summary>
        /// Presence or settings changed what the list shows or its order.
        /// </summary>
        internal void InvalidateContactList()
        {
            OnPropertyChanged("Groups");
        }

        /// <summary>
        /// Info about one contact has arrived: the listed contact takes it, and waiting pages are
        /// told.
        /// </summary>
        protected void OnContactInfoReceived(ContactBase info)
        {
            if (info == null)
                return;
            var known = FindContact(info.Id, true);
            if (known != null && !ReferenceEquals(known, info))
                known.Merge(info);
            var contact = known ?? info;
            Raise(ContactCommonInfoArrived, contact);
            Raise(OnAnyBuddyListChange, contact);
            Raise(ProfileModified);
        }

        /// <summary>
        /// The server has answered an add-contact request; BuddyAdded carries whether adding
        /// failed, as the add-contact page reads it.
        /// </summary>
        protected void OnContactAdded(bool success)
        {
            var handler = BuddyAdded;
            if (handler != null)
                handler(this, new DataEventArgs<bool>(!success));
        }

        ContactBase FindContact(string id, bool includeVirtual)
        {
            if (id == null)
                return null;
            IEnumerable<GroupBase> groups = includeVirtual
                ? Groups.Concat(VirtualGroups)
                : Groups.Where(g => !g.IsVirtual && !g.IsNotInList);
            return groups.SelectMany(g => g.Contacts).FirstOrDefault(c => string.Equals(c.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Ищет контакт во всех группах, включая виртуальные. Создать контакт, которого нет
        /// (create), умеют только наследники: базовый класс тогда возвращает null.
        /// </summary>
        public virtual ContactBase GetContactById(string id, bool create = false)
        {
            return FindContact(id, true);
        }

        /// <summary>
        /// Есть ли контакт в контакт-листе; includeVirtual - считать и виртуальные группы.
        /// </summary>
        public bool HasContact(string id, bool includeVirtual)
        {
            return FindContact(id, includeVirtual) != null;
        }

        public bool HasContact(ContactBase contact, bool includeVirtual)
        {
            return contact != null && HasContact(contact.Id, includeVirtual);
        }

        internal abstract void BeginUpdateContactList();

        internal abstract void AddContact(GroupBase group, string id, string friendlyName, string authMessage);

        internal abstract void RemoveContact(ContactBase contact);

        internal abstract void Rename(ContactBase contact, string newfriendlyname);

        internal abstract void MoveToGroup(ContactBase contact, GroupBase group);

        internal abstract void AddGroup(string name);

        internal abstract void RemoveGroup(GroupBase group);

        internal abstract void RenameGroup(GroupBase group, string name);

        internal abstract void AuthReply(ContactBase contact, bool accept);

        internal abstract void AuthRequest(ContactBase contact, string message);

        /// <summary>
        /// Saves the contact's phones, given as comma-separated digits.
        /// </summary>
        internal abstract void SetContactPhone(ContactBase contact, string phones);

        /// <summary>
        /// Asks the server for a contact's info; the answer comes through OnContactInfoReceived.
        /// </summary>
        internal abstract void RequestContactInfo(string id, string tag);
        #endregion

        #region Messages
        internal abstract InstantMessage SendMessage(ContactBase dst, string message);

        internal abstract InstantMessage SendMessage(ContactBase dst, FileUpload upload);

        internal abstract void SendMessage(IEnumerable<ContactBase> dsts, string message);

        /// <summary>
        /// Uploads the files; each is in the chat from its start (the message's text is the upload's id, which
        /// the chat shows with its progress), and sends its link as a message when it is done.
        /// </summary>
        internal void SendFile(ContactBase contact, string[] names, Stream[] streams)
        {
            for (int i = 0; i < names.Length && i < streams.Length; i++)
            {
                var upload = FileUploader.Start(names[i], contact.Id, Login, streams[i].Length, this);
                OnOutgoingMessage(new InstantMessage(contact, (IContactCommonInfo)this, DateTime.Now, upload.ID.ToString(), InstantMessageFlags.Outgoing | InstantMessageFlags.FileTransfer));
                FileUploader.Finish(upload, streams[i]);
            }
        }

        /// <summary>
        /// Входящее сообщение: в историю контакта и в уведомления, счетчик статистики.
        /// </summary>
        internal void OnIncomingMessage(InstantMessage im)
        {
            if (im == null)
                return;
            _s_StatRecvNumber++;
            var contact = im.Contact as ContactBase;
            if (contact != null)
                contact.ReceiveMessage(im);
            Raise(MessageReceived);
        }

        /// <summary>
        /// Notice of a received file (the file itself is posted separately).
        /// </summary>
        internal void OnIncomingFile(InstantMessage im)
        {
            OnIncomingMessage(im);
        }

        /// <summary>
        /// Сообщение ушло на сервер: в историю получателя, счетчик статистики.
        /// </summary>
        internal void OnOutgoingMessage(InstantMessage im)
        {
            if (im == null)
                return;
            _s_StatSendNumber++;
            var contact = im.Contact as ContactBase;
            if (contact != null)
                contact.OnMessageSent(im);
        }
        #endregion

        #region Application lifecycle
        /// <summary>
        /// Goes offline and forgets the session; the stored settings stay.
        /// </summary>
        internal virtual void Reset()
        {
            Status = Statuses.ClientStatusGeneral.Offline;
            OnPropertyChanged("State");
            OnPropertyChanged("StateIcon");
        }

        public virtual void OnAppActivated()
        {
            Reconnect();
        }

        public virtual void OnAppDeactivated()
        {
            SaveHistory();
        }

        /// <summary>
        /// Записывает историю сообщений каждого контакта в его файл.
        /// </summary>
        internal void SaveHistory()
        {
            foreach (GroupBase group in Groups)
                foreach (ContactBase contact in group.Contacts)
                    contact.SaveHistory();
        }

        public virtual void OnAppObscured()
        {
        }

        public virtual void OnAppUnobscured()
        {
        }

        /// <summary>
        /// Disconnects; ClosedEvent is set once the profile is offline.
        /// </summary>
        public virtual void OnAppClosing()
        {
            SaveHistory();
            if (State == ClientState.Offline)
                return;
            m_ClosedEvent = new ManualResetEvent(false);
            Status = Statuses.ClientStatusGeneral.Offline;
            if (State == ClientState.Offline && !IsEndingSession)
                m_ClosedEvent.Set();
        }

        /// <summary>
        /// The server is still ending the session: the profile is not closed until it has, or the
        /// next start would resume a session that the server keeps.
        /// </summary>
        protected virtual bool IsEndingSession
        {
            get { return false; }
        }

        public virtual void OnNetworkAvailabilityChanged(bool available, bool notWifi)
        {
            OnPropertyChanged("State");
            OnPropertyChanged("StateIcon");
            if (available)
                Reconnect();
        }

        internal virtual void OnSettingsChanged()
        {
            InvalidateContactList();
        }

        /// <summary>
        /// Connects again with the chosen status if the connection was lost.
        /// </summary>
        void Reconnect()
        {
            var status = Status;
            if (status > Statuses.ClientStatusGeneral.Offline && State == ClientState.Offline)
                Status = status;
        }
        #endregion

        /// <summary>
        /// Raised on the UI thread, as pages bind to profiles. A change of "State" also raises
        /// Connected when the profile comes online and completes closing when it goes offline.
        /// </summary>
        protected internal void OnPropertyChanged(string property)
        {
            if (property == "State")
            {
                var state = State;
                bool online = state == ClientState.Online;
                bool connected = online && !m_WasOnline;
                m_WasOnline = online;
                if (connected)
                    Raise(Connected);
                if (state == ClientState.Offline && m_ClosedEvent != null && !IsEndingSession)
                    m_ClosedEvent.Set();
            }
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                Deployment.Current.Dispatcher.BeginInvoke(() => handler(this, new PropertyChangedEventArgs(property)));
        }

        void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        void Raise(EventHandler<DataEventArgs<IContactCommonInfo>> handler, IContactCommonInfo contact)
        {
            if (handler != null)
                handler(this, new DataEventArgs<IContactCommonInfo>(contact));
        }
    }
}
