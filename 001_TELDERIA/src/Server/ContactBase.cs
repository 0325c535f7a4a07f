using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;
using TELDERIA.Data;
using TELDERIA.UI;

namespace TELDERIA.Server
{
    /// <summary>
    /// Контакт профиля. Наследники задают протокольные поля и отображение;
    /// здесь общее: идентичность, присутствие, непрочитанные и история переписки.
    /// </summary>
    [DataContract]
    public abstract class ContactBase : INotifyPropertyChanged, IContactCommonInfo, ICanMerge<ContactBase>
    {
        string m_Id;
        string m_DisplayName;
        Statuses.ClientStatusGeneral m_State;
        int m_UnreadMessagesCounter;
        IncomingAuthorizationNotification m_AuthRequest;
        InstantMessagesHistory m_History;

        public event PropertyChangedEventHandler PropertyChanged;

        protected ContactBase()
        {
        }

        protected ContactBase(ProfileBase profile)
        {
            Profile = profile;
        }

        /// <summary>
        /// Профиль, в контакт-листе которого находится контакт.
        /// </summary>
        public ProfileBase Profile { get; set; }

        public virtual string Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public virtual string DisplayName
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

        /// <summary>
        /// Присутствие контакта (онлайн, отошел, ...). Не сохраняется: после загрузки контакт офлайн.
        /// </summary>
        public Statuses.ClientStatusGeneral State
        {
            get { return m_State; }
            set
            {
                if (m_State == value)
                    return;
                m_State = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// Присутствие, которое задает читатель версии 1 (StateReader); оно не сохраняется, поэтому всегда Offline.
        /// </summary>
        internal Statuses.ClientStatusGeneral afc { set { State = value; } }

        public abstract BitmapImage AvatarIcon { get; }

        public abstract BitmapImage StateIcon { get; }

        public abstract string StateMessage { get; }

        /// <summary>
        /// Second line of the contact-list item: the last unread message or the status text.
        /// </summary>
        public abstract string StateMessageEx { get; }

        public virtual bool IsChat
        {
            get { return false; }
        }

        public virtual bool IsPhone
        {
            get { return false; }
        }

        public ContactFlags Flags { get; set; }

        public virtual bool IsVisible
        {
            get { return (Flags & ContactFlags.Visible) == ContactFlags.Visible; }
            set { Flags = value ? Flags | ContactFlags.Visible : Flags & ~ContactFlags.Visible; }
        }

        public virtual bool IsInvisible
        {
            get { return (Flags & ContactFlags.Invisible) == ContactFlags.Invisible; }
            set { Flags = value ? Flags | ContactFlags.Invisible : Flags & ~ContactFlags.Invisible; }
        }

        internal abstract string[] AvailablePhoneNumbers { get; set; }

        protected abstract string[] AvailableEmails { get; }

        /// <summary>
        /// Входящий запрос авторизации от контакта; null, если его нет или он обработан.
        /// </summary>
        public IncomingAuthorizationNotification AuthRequest
        {
            get { return m_AuthRequest; }
            set
            {
                m_AuthRequest = value;
                OnPropertyChanged("AuthRequest");
            }
        }

        /// <summary>
        /// Недописанное сообщение в поле ввода чата.
        /// </summary>
        public string UnsentMessage { get; set; }

        /// <summary>
        /// The contact sits in the profile's "not in list" group, or in no group at all.
        /// </summary>
        public bool IsNotInList
        {
            get
            {
                var group = Profile == null ? null : this.GetGroup(false);
                return group == null || group.IsNotInList;
            }
        }

        public InstantMessagesHistory History
        {
            get
            {
                // При первом обращении история читается из файла контакта (history/{Id}.hist).
                if (m_History == null && System.Threading.Interlocked.CompareExchange(ref m_History, new InstantMessagesHistory(this), null) == null)
                {
                    try
                    {
                        TELDERIA.Data.HistoryFile.Load(this);
                    }
                    catch (TELDERIA.Data.HistoryCorruptedException)
                    {
                    }
                }
                return m_History;
            }
        }

        /// <summary>
        /// Записывает историю в файл контакта, если она была прочитана или пополнена.
        /// </summary>
        internal void SaveHistory()
        {
            if (m_History != null)
                TELDERIA.Data.HistoryFile.Save(this);
        }

        /// <summary>
        /// Число непрочитанных сообщений; ведет AppData по уведомлениям о сообщениях.
        /// </summary>
        public int UnreadMessagesCounter
        {
            get { return m_UnreadMessagesCounter; }
            set
            {
                m_UnreadMessagesCounter = value < 0 ? 0 : value;
                OnPropertyChanged("UnreadMessagesCounter");
            }
        }

        /// <summary>
        /// Counter text for the contact-list badge; empty with nothing unread.
        /// </summary>
        public string Notification
        {
            get { return UnreadMessagesCounter > 0 ? UnreadMessagesCounter.ToString() : string.Empty; }
        }

        /// <summary>
        /// Обновляет то, что зависит от счетчика: значок, последнюю строку и бейдж.
        /// </summary>
        public void UpdateUnreadMessagesCounter()
        {
            UpdateInfo();
            OnPropertyChanged("StateIcon");
            OnPropertyChanged("Notification");
        }

        /// <summary>
        /// Recomputes the display data; the base announces the second line.
        /// </summary>
        internal virtual void UpdateInfo()
        {
            OnPropertyChanged("StateMessageEx");
        }

        internal abstract bool Filter(string filter);

        /// <summary>
        /// Folds a fresher copy of this contact in. The protocol data is merged by the subclasses;
        /// the base only adopts the owner when this copy has none, which is no visible change.
        /// </summary>
        public virtual bool Merge(ContactBase src)
        {
            if (src == null || ReferenceEquals(src, this))
                return false;
            if (Profile == null)
                Profile = src.Profile;
            return false;
        }

        /// <summary>
        /// Входящее сообщение от контакта: в историю, в уведомления (они ведут счетчик непрочитанных).
        /// </summary>
        public void ReceiveMessage(InstantMessage im)
        {
            if (im == null)
                return;
            History.Add(im);
            UI.Helper.NotificationManager.ShowMessage(im);
            UpdateInfo();
        }

        /// <summary>
        /// Сообщение контакту отправлено: в историю.
        /// </summary>
        public void OnMessageSent(InstantMessage im)
        {
            // An upload is in the history from its start: the message its link sends is not added again.
            if (im == null || im.IsFileTransfer && History.SelectMany(g => g).Any(m => m.IsFileTransfer && m.IsOutgoing && m.Text == im.Text))
                return;
            History.Add(im);
            UpdateInfo();
        }

        /// <summary>
        /// "profile login\ncontact id", the same form the open chats are saved in.
        /// </summary>
        public static string GetUniqueId(ContactBase contact)
        {
            if (contact == null || contact.Profile == null)
                return null;
            return contact.Profile.Login + "\n" + contact.Id;
        }

        public static ContactBase GetContactByUniqueId(string uniqueId)
        {
            if (string.IsNullOrEmpty(uniqueId) || AppData.Instance == null || AppData.Instance.Profiles == null)
                return null;
            var parts = uniqueId.Split('\n');
            if (parts.Length < 2)
                return null;
            var profile = AppData.Instance.Profiles.FirstOrDefault(p => p.Login == parts[0]);
            return profile == null ? null : profile.GetContactById(parts[1], true);
        }

        /// <summary>
        /// Один и тот же контакт: тот же профиль и тот же Id без учета регистра.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ContactBase;
            if (other == null)
                return false;
            return ReferenceEquals(Profile, other.Profile) && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.ToLowerInvariant().GetHashCode();
        }

        /// <summary>
        /// Raised on the UI thread, as list items and pages bind to contacts.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                Deployment.Current.Dispatcher.BeginInvoke(() => handler(this, new PropertyChangedEventArgs(property)));
        }
    }
}
