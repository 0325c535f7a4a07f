/*
 * Keeps the application's shared state in static fields, exposes it through one singleton, and
 * reads and writes it as DataContract files in isolated storage. Loading happens in three stages
 * that must run in order: the first construction reads settings and statistics, AfterLoading reads
 * the profile list and creates the open-chat and notification collections, and LoadSessionState
 * later fills those collections once every profile's contact list has finished loading.
 * SaveAppState writes any subset chosen by AppDataElement flags. Collection-changed handlers keep
 * profile status, open chats, notifications and per-contact unread counters consistent, and the
 * handlers that touch bound collections run on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using System.IO;
using TELDERIA.Server;
using static TELDERIA.Server.Statuses;
using TELDERIA.UI;
using TELDERIA.Localization;
using TELDERIA.Utils.Runtime;
using System.Text;
using TELDERIA.Server.Torvono;
using TELDERIA.Server.Wim;

namespace TELDERIA.Data
{
    /// <summary>
    /// Данные приложения.
    /// </summary>
    public class AppData
    {
        /// <summary>
        /// Instance fields are set when an object is built; the singleton is built in the static
        /// constructor, so on Instance AppStartTime holds the moment the class was first used.
        /// </summary>
        public bool Exit;
        public DateTime AppStartTime = DateTime.Now;

        private const string AppSettingsStorage = "Settings.dat";
        private const string AppStatisticsStorage = "Statistics.dat";
        private const string ProfilesStorage = "Profiles.dat";
        private const string OpenChatsStorage = "OpenChats.dat";
        private const string NotificationsStorage = "Notifications.dat";

        /// <summary>
        /// Reads and writes both the profile list and each profile's GroupsCollection file; the
        /// known types let the concrete Wim and Torvono profiles, groups and contacts round-trip
        /// behind their base types.
        /// </summary>
        private static readonly DataContractSerializer Serializer =
            new DataContractSerializer(typeof(ProfilesCollection),
                new[] { typeof(GroupsCollection), typeof(WimProfile), typeof(WimGroup), typeof(WimContact), typeof(PendingWimContact), typeof(TorvonoProfile), typeof(torvonoGroup), typeof(torvonoContact), typeof(torvonoICQContact) });

        private static readonly DataContractSerializer AppSettingsSerializer =
            new DataContractSerializer(typeof(AppSettings), new[] { typeof(List<string>) });

        private static readonly DataContractSerializer AppStatisticsSerializer =
            new DataContractSerializer(typeof(AppStatistics), new Type[] { });

        /// <summary>
        /// The known types let each concrete notification kind in the list keep its type through a
        /// save and load.
        /// </summary>
        private static readonly DataContractSerializer AppNotificationsSerializer =
            new DataContractSerializer(typeof(List<Notification>), new[] { typeof(ImNotification), typeof(IncomingAuthorizationNotification), typeof(NewMailNotification) });

        /// <summary>
        /// One comparer shared by every AppData object through ContactComparer.
        /// </summary>
        private static readonly UiContactComparer comparer;

        internal static bool IsAppDataLoaded;
        internal static bool NotificationsLoaded;

        /// <summary>
        /// Serialises first-time loading in the constructor, so two objects built at once cannot
        /// both read the settings files.
        /// </summary>
        private static readonly object loadLock;

        /// <summary>
        /// These collections stay null until AfterLoading (profiles, chats, notifications) or
        /// DisableProfile (disabled profiles) creates them, so the matching properties can return
        /// null before then.
        /// </summary>
        private static ProfilesCollection appDataProfilesCollection;
        private static ProfilesCollection appDataDisabledProfiles;
        private static ObservableCollection<ContactBase> appDataOpenChats;
        private static AppSettings appDataSettings;
        private static ObservableCollection<Notification> appDataNotifications;
        private static AppStatistics appDataStatistics;

        private static readonly AppData instance;

        public static ContactBase SelectedContact { get; set; }
        /// <summary>
        /// True whenever SelectedContact is set.
        /// </summary>
        public static bool IsSelectedContact { get { return SelectedContact != null; } }

        public UiContactComparer ContactComparer { get { return comparer; } }

        /// <summary>
        /// Any later AppData built with this public constructor finds IsAppDataLoaded already set
        /// and reads nothing; every object shares the static state.
        /// </summary>
        public AppData()
        {
            lock (loadLock)
            {
                if (!IsAppDataLoaded)
                {
                    // The flag is set before the read, so a failed read is not retried; settings
                    // and statistics then start from their defaults, as when the files are missing.
                    IsAppDataLoaded = true;
                    // Runs once, before the first read from storage.
                    AppStorage.Initialize();
                    try
                    {
                        using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            using (var reader = storage.SerializedReader(AppSettingsStorage, AppSettingsSerializer))
                            {
                                appDataSettings = (AppSettings)reader.Read();
                            }
                            // Statistics are read only after settings succeed; if the settings
                            // read throws, statistics fall back to defaults too.
                            using (var reader = storage.SerializedReader(AppStatisticsStorage, AppStatisticsSerializer))
                            {
                                appDataStatistics = (AppStatistics)reader.Read();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The null-coalescing keeps whatever was read before the failure: if
                        // settings loaded and statistics threw, the loaded settings stay and only
                        // statistics become new.
                        appDataSettings = appDataSettings ?? new AppSettings { ColorScheme = AppScheme.Schemes.Default };
                        appDataStatistics = appDataStatistics ?? new AppStatistics();
                    }
                }
            }
        }

        /// <summary>
        /// Static field initialisers, including the serializers, run before this body; loadLock
        /// must be assigned before the instance is built, because the constructor locks on it.
        /// </summary>
        static AppData()
        {
            comparer = new UiContactComparer();
            IsAppDataLoaded = false;
            NotificationsLoaded = false;
            loadLock = new object();
            instance = new AppData();
        }

        /// <summary>
        /// Событие генерится после первой загрузки списка уведомлений.
        /// </summary>
        internal static event EventHandler NotificationsLoadedEvent;

        /// <summary>
        /// A failure anywhere in the try, such as an unreadable profiles file, is swallowed, and
        /// the steps after it are skipped; for example, a failed profile read leaves Profiles,
        /// OpenChats and Notifications null.
        /// </summary>
        public void AfterLoading()
        {
            try
            {
                using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Profiles are read only while the list is still null, so a repeated call
                    // keeps the list already in memory.
                    if (appDataProfilesCollection == null)
                    {
                        using (var reader = storage.SerializedReader(ProfilesStorage, Serializer))
                        {
                            appDataProfilesCollection = (ProfilesCollection)reader.Read();
                        }
                        // The file-system update runs only on the pass that reads the profile list
                        // from storage, and only while settings say it has not been done.
                        if (!appDataSettings.FsUpdated)
                            FileSystem.UpdateFs(storage);
                    }

                    // From here on, removing a profile (DisableProfile included) runs
                    // OnAppCollectionChanged.
                    appDataProfilesCollection.CollectionChanged += OnAppCollectionChanged;

                    if (appDataOpenChats == null)
                        appDataOpenChats = new ObservableCollection<ContactBase>();
                    if (appDataNotifications == null)
                    {
                        appDataNotifications = new ObservableCollection<Notification>();
                        // The unread-counter handler is attached only when the collection is
                        // created, so it is attached once.
                        appDataNotifications.CollectionChanged += OnNotificationsCollectionChanged;
                    }
                }

                // Statistics go out through their own login only when there are profiles and none of
                // them is a Torvono profile (a Torvono login carries them otherwise).
                if (Profiles.Count > 0 && Profiles.OfType<TorvonoProfile>().FirstOrDefault() == null)
                    AppStatistics.Save();

                // Unscheduling first means a repeated AfterLoading replaces the periodic save job
                // rather than registering a second one; the media-cache job below is handled the
                // same way.
                Scheduler.Instance.Unschedule(AppStateSaver.JobName);
                Scheduler.Instance.Schedule(15000, AppStateSaver.Run, AppStateSaver.JobName);

                Scheduler.Instance.Unschedule(MediaCacheCleaner.JobName);
                Scheduler.Instance.Schedule(15000, MediaCacheCleaner.Run, MediaCacheCleaner.JobName);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Действия при изменении списка OpenChats.
        /// </summary>
        private void OnOpenChatsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Contacts added with a null Id get an empty one; SaveAppState skips chats whose Id is
            // null or empty when it writes the open-chats file.
            var msg = new StringBuilder();
            if (e.NewItems != null)
            {
                foreach (ContactBase ct in e.NewItems)
                {
                    msg.Append("OpenChats.Add ").Append(ct.Id);
                    if (ct.Id == null)
                        ct.Id = "";
                }
            }
            if (e.OldItems != null)
            {
                foreach (ContactBase ct in e.OldItems)
                    msg.Append("OpenChats.Remove ").Append(ct.Id);
            }
        }

        /// <summary>
        /// Загружает открытые чаты и уведомления в фоне.
        /// </summary>
        internal static void LoadSessionState()
        {
            // Only queues the work; the actual check and load happen later on the task queue.
            TaskQueue.Default.Enqueue(new QueuedAction(LoadSessionState_Static));
        }

        /// <summary>
        /// Загружает открытые чаты и уведомления, когда списки контактов всех профилей загружены.
        /// </summary>
        private static void LoadSessionState_Static()
        {
            // Nothing is loaded before AfterLoading has read the profiles.
            if (appDataProfilesCollection == null)
                return;

            // If any profile still shows its contact-list loading indicator, the call returns
            // without loading anything and queues nothing, so open chats and notifications are
            // restored only by a call made after every list has loaded.
            if (appDataProfilesCollection.FirstOrDefault(a => a.IsContactListLoading == Visibility.Visible) != null)
                return;

            // The rest runs on the UI dispatcher because it changes the shared
            // ObservableCollections and contact counters.
            Deployment.Current.Dispatcher.BeginInvoke(LoadSessionState_Static_Ui);
        }

        private static void LoadSessionState_Static_Ui()
        {
            List<string> openChats;
            Notification[] notifications;
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // This reader uses the settings serializer, whose known types include
                // List<string>, the form in which SaveAppState writes open chats.
                using (var reader = storage.SerializedReader(OpenChatsStorage, AppSettingsSerializer))
                {
                    openChats = (List<string>)reader.Read();
                }
                using (var reader = storage.SerializedReader(NotificationsStorage, AppNotificationsSerializer))
                {
                    notifications = (Notification[])reader.Read();
                }
            }

            // Lines whose profile or contact cannot be resolved become null and are dropped; a
            // chat already open is not added twice.
            foreach (var ct in openChats.Select(FindOpenChatContact).Where(a => a != null))
            {
                if (!appDataOpenChats.Contains(ct))
                    appDataOpenChats.Add(ct);
            }

            // The counter handler is detached while restoring, so adding each notification does
            // not raise counters one by one; the counters are set in a single pass below instead.
            appDataNotifications.CollectionChanged -= OnNotificationsCollectionChanged;
            foreach (var notification in notifications)
            {
                var im = notification as ImNotification;
                // Only instant-message notifications that still have a contact are restored; every
                // other notification kind in the file is dropped.
                if (im != null && im.Contact != null)
                    appDataNotifications.Add(im);
            }
            appDataNotifications.CollectionChanged += OnNotificationsCollectionChanged;

            // Counters are assigned, not added: three restored notifications for one contact set
            // its counter to 3, whatever it held before.
            foreach (var g in appDataNotifications.OfType<ImNotification>().GroupBy(a => a.Contact))
            {
                var ct = g.Key;
                if (ct != null)
                {
                    ct.UnreadMessagesCounter = g.Count();
                    ct.UpdateUnreadMessagesCounter();
                }
            }

            // Set before the event is raised, so handlers and later readers of NotificationsLoaded
            // see true.
            NotificationsLoaded = true;
            var handler = NotificationsLoadedEvent;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }

        /// <summary>
        /// Находит контакт по строке "логин профиля\nid контакта".
        /// </summary>
        private static ContactBase FindOpenChatContact(string line)
        {
            try
            {
                // The line has the form SaveAppState writes: "L\nX" splits into login L and
                // contact id X. A line without '\n' makes parts[1] throw, and the catch turns that
                // into null.
                var parts = line.Split('\n');
                var profile = appDataProfilesCollection.FirstOrDefault(p => p.Login == parts[0]);
                if (profile == null)
                    return null;
                return profile.GetContactById(parts[1], true);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Обновляет счетчики непрочитанных сообщений в контактах.
        /// </summary>
        private static void OnNotificationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Notifications are grouped by contact so each contact's counter changes once per
            // event: removing two notifications of one contact lowers its counter by 2 and calls
            // UpdateUnreadMessagesCounter once.
            if (e.OldItems != null)
                foreach (var g in e.OldItems.OfType<ImNotification>().GroupBy(a => a.Contact))
                {
                    var ct = g.Key;
                    ct.UnreadMessagesCounter -= g.Count();
                    ct.UpdateUnreadMessagesCounter();
                }

            if (e.NewItems != null)
                foreach (var g in e.NewItems.OfType<ImNotification>().GroupBy(a => a.Contact))
                {
                    var ct = g.Key;
                    ct.UnreadMessagesCounter += g.Count();
                    ct.UpdateUnreadMessagesCounter();
                }
        }

        /// <summary>
        /// Загружает список групп профиля.
        /// </summary>
        internal static GroupsCollection LoadGroups(ProfileBase profile)
        {
            GroupsCollection groups;
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The directory is created before reading, so the file path under it exists.
                var contactListFileName = FileSystem.GetContactListFileName(profile);
                var loadDir = Path.GetDirectoryName(contactListFileName);
                if (!storage.DirectoryExists(loadDir))
                    storage.CreateDirectory(loadDir);
                using (var reader = storage.SerializedReader(contactListFileName, Serializer))
                {
                    groups = (GroupsCollection)reader.Read();
                }
            }
            return groups;
        }

        internal static void SaveProfiles()
        {
            // Writes only the profile list, not each profile's contact-list file.
            SaveAppState(AppDataElement.Profiles);
        }

        /// <summary>
        /// Сохраняет состояние приложения.
        /// </summary>
        public static void SaveAppState()
        {
            // A full save leaves out ContactList and PushKnownUrls; those are written only when a
            // caller passes their flags.
            SaveAppState(AppDataElement.Settings | AppDataElement.Statistics |
                AppDataElement.Profiles | AppDataElement.OpenChats | AppDataElement.Notifications);
        }

        /// <summary>
        /// Сохраняет указанную подмножества AppData.
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="updatedProfile">Сохранять список контактов только этого профиля, если нужно.</param>
        internal static void SaveAppState(AppDataElement flags, ProfileBase updatedProfile = null)
        {
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Each flag is checked on its own, so any combination can be saved in one call
                // within one storage handle.
                if ((flags & AppDataElement.Settings) == AppDataElement.Settings)
                {
                    using (var writer = new AppDataWriter(storage, AppSettingsStorage))
                        writer.Write(appDataSettings);
                }

                if ((flags & AppDataElement.Statistics) == AppDataElement.Statistics)
                {
                    using (var writer = new AppDataWriter(storage, AppStatisticsStorage))
                        writer.Write(appDataStatistics);
                }

                if ((flags & AppDataElement.Profiles) == AppDataElement.Profiles)
                {
                    using (var writer = new AppDataWriter(storage, ProfilesStorage))
                        writer.Write(Instance.Profiles);
                }

                // With no updatedProfile every profile's groups go to its own file; with one, only
                // that profile's file is rewritten.
                if ((flags & AppDataElement.ContactList) == AppDataElement.ContactList)
                {
                    // сохранение списков каждого профиля в отдельный файл
                    if (updatedProfile == null)
                    {
                        foreach (var profile in Instance.Profiles)
                        {
                            var saveFile = FileSystem.GetContactListFileName(profile);
                            var saveDir = Path.GetDirectoryName(saveFile);
                            if (!storage.DirectoryExists(saveDir))
                                storage.CreateDirectory(saveDir);
                            using (var profilewriter = new AppDataWriter(storage, saveFile))
                                profilewriter.Write(profile.Groups);
                        }
                    }
                    else
                    {
                        var saveFile = FileSystem.GetContactListFileName(updatedProfile);
                        var saveDir = Path.GetDirectoryName(saveFile);
                        if (!storage.DirectoryExists(saveDir))
                            storage.CreateDirectory(saveDir);
                        using (var profilewriter = new AppDataWriter(storage, saveFile))
                            profilewriter.Write(updatedProfile.Groups);
                    }
                }
                if ((flags & AppDataElement.OpenChats) == AppDataElement.OpenChats)
                {
                    // Each open chat becomes "login\nid", the format FindOpenChatContact splits
                    // when reading it back.
                    using (var writer = new AppDataWriter(storage, OpenChatsStorage))
                        writer.Write(appDataOpenChats.Where(a => a != null && !string.IsNullOrEmpty(a.Id))
                            .Select(a => string.Format("{0}\n{1}", a.Profile.Login, a.Id)).ToList());
                }
                if ((flags & AppDataElement.Notifications) == AppDataElement.Notifications)
                {
                    using (var writer = new AppDataWriter(storage, NotificationsStorage))
                        writer.Write(appDataNotifications);
                }
                // The setter of KnownTileUrls writes the list to its own file.
                if ((flags & AppDataElement.PushKnownUrls) == AppDataElement.PushKnownUrls)
                    PushService.KnownTileUrls = PushService.KnownTileUrls;
            }
        }

        /// <summary>
        /// On Remove or Reset with old items, the departing profiles go offline and their contacts
        /// are cleared from chats and notifications; whatever the action, every remaining profile
        /// then gets OnSettingsChanged.
        /// </summary>
        private void OnAppCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    if (e.OldItems != null)
                    {
                        // сбрасываем состояния уходящих профилей
                        foreach (ProfileBase p in e.OldItems)
                        {
                            p.Status = ClientStatusGeneral.Offline;
                            foreach (GroupBase g in p.Groups)
                                OnGroupRemoved(g);
                        }
                    }
                    break;
            }

            foreach (var p in appDataProfilesCollection)
            {
                p.OnSettingsChanged();
            }
        }

        /// <summary>
        /// Runs OnContactRemoved for each contact of the group, so each one queues its own
        /// dispatcher callback.
        /// </summary>
        internal void OnGroupRemoved(GroupBase group)
        {
            foreach (ContactBase contact in group.Contacts)
            {
                OnContactRemoved(contact);
            }
        }

        /// <summary>
        /// Убирает открытый чат и уведомления удаленного контакта.
        /// </summary>
        internal void OnContactRemoved(ContactBase contact)
        {
            // The work is posted to the UI dispatcher, so it runs after this method returns.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (Instance.OpenChats.Contains(contact))
                    Instance.OpenChats.Remove(contact);
                // ToArray collects the matches before removing any, so Notifications is not
                // changed while it is being enumerated; each removal then lowers the contact's
                // counter through the notifications handler.
                var related = Instance.Notifications.Where(n =>
                    (n.RelatedContact != null && n.RelatedContact.Equals(contact)) ||
                    (n is ImNotification &&
                     (((ImNotification)n).IM.Contact.Equals(contact) || ((ImNotification)n).IM.Sender.Equals(contact))))
                    .ToArray();
                foreach (var n in related)
                    Instance.Notifications.Remove(n);
            });
        }

        /// <summary>
        /// Заменяет контакт в открытых чатах и уведомлениях.
        /// </summary>
        internal void ReplaceContact(ContactBase oldContact, ContactBase newContact)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // Assigning by index keeps the chat at the same position in the list instead of
                // removing it and adding again.
                int index = OpenChats.IndexOf(oldContact);
                if (index >= 0)
                    OpenChats[index] = newContact;
                // Notifications are changed field by field; the collection itself is untouched, so
                // unread counters are not recalculated.
                foreach (var n in Notifications)
                {
                    if (n.RelatedContact != null && n.RelatedContact.Equals(oldContact))
                        n.RelatedContact = newContact;
                    var im = n as ImNotification;
                    if (im != null)
                    {
                        if (im.IM.Contact.Equals(oldContact))
                            im.IM.Contact = newContact;
                        if (im.IM.Sender.Equals(oldContact))
                            im.IM.Sender = newContact;
                    }
                }
            });
        }

        /// <summary>
        /// Reset runs first, then the profile moves from the active list to the disabled list;
        /// removing it from the active list runs OnAppCollectionChanged, which takes it offline and
        /// clears its contacts' chats and notifications.
        /// </summary>
        internal static void DisableProfile(ProfileBase profile)
        {
            if (profile == null)
                return;

            profile.Reset();
            if (appDataDisabledProfiles == null)
                appDataDisabledProfiles = new ProfilesCollection();
            if (!appDataDisabledProfiles.Contains(profile))
                appDataDisabledProfiles.Add(profile);
            if (appDataProfilesCollection.Contains(profile))
                appDataProfilesCollection.Remove(profile);
        }

        /// <summary>
        /// Обратная операция для DisableProfile()
        /// </summary>
        /// <param name="profile"></param>
        internal static void EnableProfile(ProfileBase profile)
        {
            if (profile == null)
                return;
            // If no profile was ever disabled the list does not exist and the method returns
            // without adding the profile to the active list.
            if (appDataDisabledProfiles == null)
                return;
            if (appDataDisabledProfiles.Contains(profile))
                appDataDisabledProfiles.Remove(profile);
            // Adding to the active list fires OnAppCollectionChanged, so every profile gets
            // OnSettingsChanged.
            if (!appDataProfilesCollection.Contains(profile))
                appDataProfilesCollection.Add(profile);
        }

        /// <summary>
        /// The profile sends the text and returns the message object, which the contact then
        /// records through OnMessageSent.
        /// </summary>
        internal static void SendMessage(ContactBase contact, String message)
        {
            ProfileBase profile = contact.GetProfile();
            InstantMessage msg = profile.SendMessage(contact, message);
            contact.OnMessageSent(msg);
        }

        internal static void MessageLocked(ContactBase contact)
        {
            // Only Torvono contacts that belong to a Torvono profile get this; for any other contact the
            // call quietly does nothing.
            torvonoContact mrContact = contact as torvonoContact;
            if (mrContact == null)
                return;
            TorvonoProfile mrProfile = contact.GetProfile() as TorvonoProfile;
            if (mrProfile == null)
                return;
            InstantMessage msg = mrProfile.messageLocked(contact);
            contact.OnMessageSent(msg);
        }

        /// <summary>
        /// Uses the same guards as MessageLocked: for any contact or profile that is not Torvono
        /// the call does nothing.
        /// </summary>
        internal static void MessageWithOptions(ContactBase contact, string message, string options)
        {
            torvonoContact mrContact = contact as torvonoContact;
            if (mrContact == null)
                return;
            TorvonoProfile mrProfile = contact.GetProfile() as TorvonoProfile;
            if (mrProfile == null)
                return;
            InstantMessage msg = mrProfile.optionMessage(contact as TELDERIA.Server.Torvono.torvonoContact, message, options);
            contact.OnMessageSent(msg);
        }

        /// <summary>
        /// Names and streams are passed on as given; a contact without a profile sends nothing.
        /// </summary>
        internal static void SendFiles(ContactBase contact, string[] fNames, System.IO.Stream[] fStreams)
        {
            ProfileBase profile = contact.GetProfile();
            if (profile != null)
            {
                profile.SendFile(contact, fNames, fStreams);
            }
        }

        /// <summary>
        /// для получения аттрибутов манифеста
        /// пример: GetAppAttribute("ProductID")
        /// </summary>
        internal static string GetAppAttribute(string appAttributeName)
        {
            // The empty string is returned whenever the value cannot be read: missing manifest,
            // several App elements (SingleOrDefault throws) or a missing attribute (Attribute
            // returns null, so reading Value throws).
            string attrValue = string.Empty;
            try
            {
                System.Xml.Linq.XElement xDoc = System.Xml.Linq.XElement.Load("WMAppManifest.xml");
                System.Xml.Linq.XElement appElement =
                    xDoc.Descendants("App").Select(a => a).SingleOrDefault();
                if (appElement != null)
                {
                    attrValue = appElement.Attribute(appAttributeName).Value;
                }
            }
            catch { }
            return attrValue;
        }

        /// <summary>
        /// These return the shared static collections, so every AppData object sees the same lists.
        /// </summary>
        public ObservableCollection<Notification> Notifications { get { return appDataNotifications; } }
        public ProfilesCollection Profiles { get { return appDataProfilesCollection; } }
        public ProfilesCollection DisabledProfiles { get { return appDataDisabledProfiles; } }
        public ObservableCollection<ContactBase> OpenChats { get { return appDataOpenChats; } }
        public AppSettings Settings { get { return appDataSettings; } }
        public AppStatistics Statistics { get { return appDataStatistics; } }

        public static string AppName
        {
            get
            {
                return Localization.UI.AppNameAgent;
            }
        }

        public static Version AppVersion
        {
            get
            {
                // When the attribute cannot be read, GetAppAttribute gives an empty string and
                // Version.Parse throws on it.
                return Version.Parse(GetAppAttribute("Version"));
            }
        }

        public AppResources Resources { get { return AppResources.Instance; } }
        /// <summary>
        /// The singleton instance of the AppData class.
        /// </summary>
        public static AppData Instance { get { return instance; } }
    }
}
