/*
 * Loads the application's saved state from isolated storage and decodes it from a custom binary
 * layout. CreateExtBinaryReader reads the whole file into memory and inspects its first byte.
 * Based on that byte it hands the data to StateReader, keeps this reader, or reopens the file for
 * PersistanceV2iso; a missing or empty file gives a reader over a zeroed buffer instead. The
 * public Read methods pull settings, statistics, profiles, groups, contacts, uploads and messages
 * straight from one sequential stream, so callers must invoke them in the same order the data was
 * written. Most sections start with a presence flag byte, nested readers are composed through
 * ReadOptional and ReadArray, and every string carries its own presence byte through the
 * ReadString override.
 */
using System;
using System.Windows;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace TELDERIA.Data
{
    /// <summary>
    /// A BinaryReader subclass whose instances come only from CreateExtBinaryReader; the other
    /// members decode fixed field sequences, so the order of reads inside each method is the
    /// on-disk layout.
    /// </summary>
    internal class Storage : BinaryReader, IDisposable, IStorage {
        /// <summary>
        /// Values of the first byte of a stored file, checked by CreateExtBinaryReader; any other
        /// value selects PersistanceV2iso.
        /// </summary>
        private const byte OBJECT_BINARY = 1;
        private const byte OBJECT_XML = 2;

        /// <summary>
        /// Type tags written after a contact's presence flag and dispatched in ReadContact.
        /// ReadProfiles and ReadGroups use the literal values 1 and 2 for their own tags.
        /// </summary>
        private const byte CONTACT_WIM = 1;
        private const byte CONTACT_TORVONO = 2;
        private const byte CONTACT_ICQ = 3;

        /// <summary>
        /// Shared default StreamingContext passed to the Init call of every WIM and TORVONO profile
        /// read here.
        /// </summary>
        static StreamingContext sc = new StreamingContext();

        /// <summary>
        /// Strings decoded by base.ReadString use UTF-8.
        /// </summary>
        private Storage(Stream stream) : base(stream, Encoding.UTF8) {
        }

        /// <summary>
        /// Returns StateReader, this Storage, PersistanceV2iso or an empty-looking Storage, chosen
        /// by whether the file exists, whether it is empty and its first byte.
        /// </summary>
        internal static IStorage CreateExtBinaryReader(IsolatedStorageFile f, string filename, DataContractSerializer s) {
            // A file left only under the name with ".new" appended is renamed here before the
            // check succeeds.
            if (fileExists(f, filename)) {
                MemoryStream m;
                // The file is copied fully into memory so its handle is closed before any decoding
                // starts; the buffer is sized from the file length and rewound afterwards.
                using (Stream stm = f.OpenFile(filename, FileMode.Open, FileAccess.Read)) {
                    m = new MemoryStream((int)stm.Length);
                    stm.CopyTo(m);
                    m.Seek(0, SeekOrigin.Begin);
                }
                Storage r = new Storage(m);
                // A zero-length file skips the tag check and falls through to the fallback reader
                // at the end.
                if (r.BaseStream.Length > 0) {
                    switch (r.ReadByte()) {
                        case OBJECT_BINARY:
                            // Dispose(false) releases this reader without closing the
                            // MemoryStream, which StateReader then receives positioned just past
                            // the tag byte.
                            r.Dispose(false);
                            return new StateReader(m);
                        case OBJECT_XML:
                            // This reader is returned positioned after the tag byte, so the next
                            // Read call starts at the first section.
                            return r;
                        default:
                            // The in-memory copy is disposed and the file is reopened from its
                            // start, so PersistanceV2iso sees the first byte as well, together
                            // with the serializer s.
                            r.Dispose();
                            return new PersistanceV2iso(f.OpenFile(filename, FileMode.Open, FileAccess.Read), s);
                    }
                }
            }

            // Every presence flag in a zeroed buffer reads as false, so the Read methods return
            // their empty or default results; for example ReadSettings reads 0 and only sets the
            // default colour scheme.
            return new Storage(new MemoryStream(new byte[100]));
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns true when fileName exists, or after moving fileName + ".new" onto fileName when
        /// only that copy exists; false when neither is present.
        /// </summary>
        private static bool fileExists(IsolatedStorageFile f, string fileName) {
            if (f.FileExists(fileName))
                return true;
            if (f.FileExists(fileName + ".new")) {
                f.MoveFile(fileName + ".new", fileName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads one presence bool; when it is true the value is produced by read, otherwise null.
        /// The while body returns, so it runs at most once and acts as an if.
        /// </summary>
        private T ReadOptional<T>(Func<T> read) where T : class, new() {
            while (ReadBoolean()) return read();
            return null;
        }

        /// <summary>
        /// Layout: presence bool, Int32 count, then count elements, each behind its own presence
        /// bool through ReadOptional. Elements can be null, and an absent array yields null rather
        /// than an empty array.
        /// </summary>
        private T[] ReadArray<T>(Func<T> read) where T : class, new() {
            while (ReadBoolean()) {
                T[] d = new T[ReadInt32()];
                for (int i = 0; i < d.Length; i++)
                    d[i] = ReadOptional(read);
                return d;
            }
            return default(T[]);
        }

        /// <summary>
        /// An absent list gives an empty List, not null. Each item goes through the ReadString
        /// override and can therefore be null.
        /// </summary>
        public List<string> ReadStringList() {
            while (ReadBoolean()) {
                int c = ReadInt32();
                List<string> r = new List<string>(c);
                for (int i = 0; i < c; i++)
                    r.Add(ReadString());
                return r;
            }
            return new List<string>();
        }

        /// <summary>
        /// Читает строку,возвращая null при исключении
        /// </summary>
        /// <returns>строка или null</returns>
        public override string ReadString() {
            try {
                // Any nonzero leading byte means a length-prefixed UTF-8 string follows; zero
                // yields null. Any exception, for example hitting the end of the stream, also
                // yields null instead of propagating.
                return Convert.ToBoolean(ReadByte()) ? base.ReadString() : default(string);
            }
            catch (Exception) {
                return default(string);
            }
        }

        /// <summary>
        /// Метод для чтения настроек
        /// </summary>
        /// <returns></returns>
        public TELDERIA.Data.AppSettings ReadSettings() {
            // When the flag byte is zero, only ColorScheme is set and every other setting keeps
            // the value given by the AppSettings constructor.
            AppSettings s = new Data.AppSettings();
            if (Convert.ToBoolean(ReadByte())) {
                s.AutoDownloadFiles = (TELDERIA.Server.AutoDownloadFilesSettings)ReadInt32();
                s.Language = ReadString();
                s.LaunchPassword = ReadString();
                // The stored integer is shifted by 300 on load, so a stored 5 becomes 305.
                s.UniqueIdentifier = ReadInt32() + 300;
                s.Flags = (TELDERIA.Data.AppSettings.SettingsFlags)ReadInt32();
                s.ColorScheme = (TELDERIA.Data.AppScheme.Schemes)ReadInt32();
                s.PreviousScheme = (TELDERIA.Data.AppScheme.Schemes)ReadInt32();
                // The three timestamps are stored as Int64 tick counts and rebuilt with the
                // DateTime(long) constructor.
                s.SchemeChangesDailyTimeStamp = new DateTime(ReadInt64());
                s.SchemeChangesWeeklyTimeStamp = new DateTime(ReadInt64());
                s.SchemeChangesMonthlyTimeStamp = new DateTime(ReadInt64());
                s.SchemeChangesDaily = ReadInt32();
                s.SchemeChangesWeekly = ReadInt32();
                s.SchemeChangesMonthly = ReadInt32();
                s.AllowAuthRequest = (TELDERIA.Data.AppSettings.AuthRequestType)ReadInt32();
                s.AntispamQestion = ReadString();
                s.AntispamAnswer = ReadString();
                s.AntispamMessage = ReadString();
            }
            else
                s.ColorScheme = AppScheme.Schemes.Default;
            return s;
        }

        /// <summary>
        /// Метод для чтения статистики
        /// </summary>
        public TELDERIA.Data.AppStatistics ReadStatistics() {
            // Init runs whether or not the two strings were present in the stream.
            AppStatistics s = new TELDERIA.Data.AppStatistics(false);

            if (Convert.ToBoolean(ReadByte())) {
                s.Guid = ReadString();
                s.SavedReferer = ReadString();
            }
            s.Init();
            return s;
        }

        /// <summary>
        /// Layout: presence bool, Int32 count, then for each item a presence bool followed by the
        /// ReadUri fields; an absent item becomes a null entry. An absent section gives an empty
        /// collection.
        /// </summary>
        public ObservableCollection<Uri> ReadRemappableUris(){
            while (ReadBoolean()) {
                int c = ReadInt32();
                List<Uri> r = new List<Uri>(c);
                for (int i = 0; i < c; i++)
                    r.Add(ReadBoolean() ? ReadUri() : null);
                return new ObservableCollection<Uri>(r);
            }

            return new ObservableCollection<Uri>();
        }

        private Uri ReadUri() {
            // A bool selecting absolute or relative kind precedes the text of the URI.
            bool isAbsolute = ReadBoolean();
            Uri u = new Uri(ReadString(), isAbsolute ? UriKind.Absolute : UriKind.Relative);
            return u;
        }

        /// <summary>
        /// Зачитывает сообщения из потока
        /// </summary>
        /// <returns></returns>
        public UI.Notification[] ReadMessages() {
            // Two presence flags precede the items: this one and the one read inside ReadArray.
            // With the first false the result is an empty array; with the first true and the
            // second false it is null. The ImNotification[] is returned as Notification[] through
            // array covariance.
            while (ReadBoolean())
                return ReadArray<UI.ImNotification>(ReadNotification);
            return new UI.Notification[] { };
        }

        internal UI.ImNotification ReadNotification() {
            // Only the serialized text is stored; DisplayedDateTime is reset to DateTime.MinValue
            // on every load.
            return new UI.ImNotification() {
                Serialized = ReadString(),
                DisplayedDateTime = DateTime.MinValue
            };
        }

        /// <summary>
        /// Метод для чтения контакта
        /// </summary>
        /// <returns></returns>
        internal Server.ContactBase ReadContact() {
            // Layout: presence byte, then a type tag (1 WIM, 2 TORVONO, 3 ICQ), then that type's
            // fields. An unknown tag returns null.
            while (ReadBoolean()) {
                // The while body returns on every path, so at most one contact is read per call.
                switch (ReadByte()) {
                    case CONTACT_WIM: return ReadWimContact();
                    case CONTACT_TORVONO: return ReadTorvonoContact();
                    case CONTACT_ICQ: return ReadIcqContact();
                    default: return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Метод для чтения загружаемых файлов
        /// </summary>
        /// <returns></returns>
        public List<Server.FilesTeldeRia.FileUpload> ReadUploads() {
            // No presence flag here: the Int32 count comes first, and a count of zero or less
            // yields an empty list.
            List<Server.FilesTeldeRia.FileUpload> r = new List<Server.FilesTeldeRia.FileUpload>();
            int c = ReadInt32();
            for (int i = 0; i < c; i++)
                r.Add(ReadUpload());
            return r;
        }

        /// <summary>
        /// Метод для чтения данных о загружаемом файле
        /// </summary>
        /// <returns></returns>
        private Server.FilesTeldeRia.FileUpload ReadUpload() {
            // Object initializers evaluate in textual order, so reordering these assignments
            // changes the expected layout. The two dates are strings parsed with the invariant
            // culture.
            Server.FilesTeldeRia.FileUpload r = new Server.FilesTeldeRia.FileUpload() {
                ID = ReadInt32(),
                LinkID = ReadString(),
                ULinkID = ReadString(),
                AccountType = (TELDERIA.Server.FilesTeldeRia.FileUploadAccountType)ReadInt32(),
                FromContact = ReadString(),
                ToContact = ReadString(),
                Location = ReadString(),
                ThumbLocation = ReadString(),
                FriendlyName = ReadString(),
                State = (TELDERIA.Server.FilesTeldeRia.FileUploadState)ReadInt32(),
                UploaderUrl = ReadString(),
                MPopCookie = ReadString(),
                UploadStarted = DateTime.Parse(ReadString(), System.Globalization.CultureInfo.InvariantCulture),
                UploadCompleted = DateTime.Parse(ReadString(), System.Globalization.CultureInfo.InvariantCulture),
                Resumed = ReadBoolean(),
                ContentCheckRetry = ReadInt32(),
                Size = ReadInt64(),
            };

            // The chunk count and chunks follow the fixed fields, each chunk being Number, Sent
            // and Size.
            int cc = ReadInt32();
            for (int i = 0; i < cc; i++)
                r.Chunks.Add(ReadUploadChunk());

            return r;
        }

        private Server.FilesTeldeRia.FileUpload.Chunk ReadUploadChunk() {
            return new Server.FilesTeldeRia.FileUpload.Chunk() {
                Number = ReadInt32(),
                Sent = ReadBoolean(),
                Size = ReadInt32()
            };
        }

        /// <summary>
        /// Чтение контактов
        /// </summary>
        /// <returns></returns>
        internal Server.ContactsCollection ReadContacts() {
            // An absent section returns the type's default instead of an empty collection; the
            // loop has an empty body and adds each ReadContact result, which can be null.
            while (ReadBoolean()) {
                int c = ReadInt32();
                Server.ContactsCollection r = new Server.ContactsCollection(c);
                for (int i = 0; i < c; r.Add(ReadContact()), i++) ;
                return r;
            }
            return default(Server.ContactsCollection);
        }

        /// <summary>
        /// Метод для чтения профилей
        /// </summary>
        /// <returns></returns>
        public Server.ProfilesCollection ReadProfiles() {
            // Always returns a collection, empty when the section flag is false.
            Server.ProfilesCollection l = new Server.ProfilesCollection();
            // Each profile has a presence byte and a tag (1 WIM, 2 TORVONO). For an absent profile,
            // or a tag other than 1 or 2, nothing is added and no body is read.
            if (ReadBoolean()) {
                int c = ReadInt32();
                for (int i = 0; i < c; i++)
                    if (ReadBoolean()) {
                        switch (ReadByte()) {
                            case 1: l.Add(ReadWimProfile()); break;
                            case 2: l.Add(ReadTorvonoProfile()); break;
                        }
                    }
            }

            return l;
        }

        /// <summary>
        /// Метод для чтения групп
        /// </summary>
        /// <returns></returns>
        public Server.GroupsCollection ReadGroups() {
            // Unlike ReadProfiles, items have no presence flag, only a tag byte. A tag other than
            // 1 or 2 adds nothing and reads no body, so the collection can hold fewer than c
            // groups. An absent section yields an empty collection.
            while (ReadBoolean()) {
                int c = ReadInt32();
                Server.GroupsCollection l = new Server.GroupsCollection(c);
                for (int i = 0; i < c; i++)
                    switch (ReadByte()) {
                        case 1: l.Add(ReadWimGroup()); break;
                        case 2: l.Add(ReadTorvonoGroup()); break;
                    }
                return l;
            }
            return new Server.GroupsCollection();
        }

        public Dictionary<int, string> ReadTorvonoGroups() {
            // Layout: presence bool, Int32 count, then pairs of Int32 id and string name.
            // Dictionary.Add throws ArgumentException if an id repeats; an absent section yields
            // null.
            while (ReadBoolean()) {
                int c = ReadInt32();
                Dictionary<int, string> l = new Dictionary<int, string>(c);
                for (int i = 0; i < c; i++)
                    l.Add(ReadInt32(), ReadString());

                return l;
            }
            return default(Dictionary<int, string>);
        }

        public Dictionary<int, Modules.SMSN.SMSContactInfo> ReadSMSNContacts() {
            // Each entry is a fixed sequence of fifteen fields, keyed by its Id; a repeated Id
            // makes Dictionary.Add throw. An absent section yields null.
            while (ReadBoolean()) {
                int c = ReadInt32();
                Dictionary<int, Modules.SMSN.SMSContactInfo> l = new Dictionary<int, Modules.SMSN.SMSContactInfo>(c);
                for (int i = 0; i < c; i++) {
                    Modules.SMSN.SMSContactInfo info = new Modules.SMSN.SMSContactInfo();
                    info.Contact = ReadString();
                    info.DisplayName = ReadString();
                    info.Id = ReadInt32();
                    info.Type = (Server.ProfileTypes)ReadInt32();
                    info.Carrier = ReadString();
                    info.Login = ReadString();
                    info.Provider = ReadString();
                    info.Status = (Modules.SMSN.SMSProviderResult)ReadInt32();
                    info.PhoneNumber = ReadString();
                    info.ShortPhoneNumber = ReadString();
                    info.SecurePhoneNumber = ReadString();
                    info.CurrencyBalance = ReadInt32();
                    info.PasswordHint = ReadString();
                    // Both dates are strings parsed with the invariant culture.
                    info.LastSMSDate = DateTime.Parse(ReadString(), System.Globalization.CultureInfo.InvariantCulture);
                    info.LastBalanceDate = DateTime.Parse(ReadString(), System.Globalization.CultureInfo.InvariantCulture);
                    l.Add(info.Id, info);
                }

                return l;
            }
            return default(Dictionary<int, Modules.SMSN.SMSContactInfo>);
        }

        private Server.Wim.WimProfile ReadWimProfile() {
            // Assignments evaluate in textual order, so this sequence is the profile layout; the
            // four optional parts each carry a presence bool, and SessionState brings its own flag
            // byte.
            Server.Wim.WimProfile p = new Server.Wim.WimProfile() {
                _s_Password = ReadString(), _s_StatLoginNumber = ReadUInt32(),
                _s_StatRecvNumber = ReadUInt32(), _s_StatSendNumber = ReadUInt32(),
                _s_Status = (Server.Statuses.ClientStatusGeneral)ReadInt32(),
                AddressBookSynchronizationAllowed = ReadBoolean(),
                AutoConnect = ReadBoolean(),
                DateTimeDelta = ReadInt32(), FetchBaseUrl = ReadString(),
                InvisibleLogin = ReadBoolean(),
                Login = ReadString(),
                LoginState = ReadOptional(ReadLoginState),
                NotInList = ReadOptional(ReadWimGroup),
                PhoneRegistrationContext = ReadOptional(ReadPhoneRegistration),
                ServicesConfiguration = ReadOptional(ReadServicesConfiguration),
                SessionState = ReadSessionState()
            };
            // Init runs after all fields are set, using the shared StreamingContext.
            p.Init(sc);
            return p;
        }

        private Server.Wim.StartSessionResponse ReadSessionState() {
            // Absent session state gives null. Inside, AttachedPhoneNumber and Expressions are
            // stored only when myInfo was present, while ts and wellKnownUrls are always read.
            if (Convert.ToBoolean(ReadByte())) {
                Server.Wim.StartSessionResponse r = new Server.Wim.StartSessionResponse() {
                    data = new Server.Wim.StartSessionResponseData() {
                        aimsid = ReadString(),
                        fetchBaseURL = ReadString(),
                        myInfo = ReadOptional(ReadWimContact)
                    }
                };
                if (r.data.myInfo != null) {
                    r.data.myInfo.AttachedPhoneNumber = ReadString();
                    r.data.myInfo.Expressions = ReadOptional(ReadExpressions);
                }
                r.data.ts = ReadInt32();
                r.data.wellKnownUrls = ReadOptional(ReadWellKnownUrls);
                return r;
            }
            return null;
        }

        /// <summary>
        /// Two strings in order, each behind its own presence byte.
        /// </summary>
        private Server.Wim.WellKnownUrls ReadWellKnownUrls() {
            return new Server.Wim.WellKnownUrls() {
                mpnsTileImageUrl = ReadString(), webApiBase = ReadString()
            };
        }

        private Server.Wim.LoginClientResponse ReadLoginState() {
            // Called through ReadOptional, so two flags precede the body: ReadOptional's bool and
            // this byte. Either being zero yields null.
            if (Convert.ToBoolean(ReadByte()))
                return new Server.Wim.LoginClientResponse() {
                    data = new Server.Wim.LoginClientResponseData() {
                         sessionSecret = ReadString(), token = new Server.Wim.LoginClientResponseDataToken(){ a = ReadString() }
                    }
                };
            return null;
        }

        private Server.Wim.WimGroup ReadWimGroup() {
            // Buddies comes first as a ReadArray of WIM contacts with possibly null entries,
            // followed by the virtual flag byte, the name and the service.
            return new Server.Wim.WimGroup() {
                Buddies = ReadArray(ReadWimContact),
                IsVirtual = Convert.ToBoolean(ReadByte()),
                Name = ReadString(), Service = ReadString()
            };
        }

        private Server.Wim.WimContact ReadWimContact() {
            // Presence is not stored: every contact read here starts as Offline.
            return new Server.Wim.WimContact() {
                 AimId = ReadString(),
                 AuthRequest = ReadOptional(ReadAuthRequest),
                 BuddyIcon = ReadString(),
                 DisplayName = ReadString(), StatusMsg = ReadString(),
                 UnsentMessage = ReadString(),
                 State = Server.Statuses.ClientStatusGeneral.Offline
            };
        }

        private Server.Wim.ExpressionList ReadExpressions() {
            return new Server.Wim.ExpressionList() { BigBuddyIconId = ReadString(), BuddyIconId = ReadString(), SmallBuddyIconId = ReadString() };
        }

        private Server.Wim.Phone ReadPhone() {
            // Two strings and an Int32 phone type.
            return new Server.Wim.Phone() { PhoneNumber = ReadString(), RawNumber = ReadString(), Type = (Server.Wim.PhoneType)ReadInt32() };
        }

        private TELDERIA.UI.IncomingAuthorizationNotification ReadAuthRequest() {
            // The respond flag is a full byte, followed by the message string.
            return new UI.IncomingAuthorizationNotification() { respond = Convert.ToBoolean(ReadByte()), Message = ReadString() };
        }

        private Server.Wim.PhoneRegistrationState ReadPhoneRegistration() {
            // Field order here is the stored order; the flag is a byte and HostTime an Int32, all
            // other fields are strings.
            return new Server.Wim.PhoneRegistrationState() { 
                a = ReadString(), 
                AutoCreated = Convert.ToBoolean(ReadByte()), 
                CountryCode = ReadString(), CountryId = ReadString(), expiresIn = ReadString(),
                HostTime = ReadInt32(), LoginId = ReadString(), MSISDN = ReadString(),
                PhoneNumber = ReadString(), R = ReadString(), SessionKey = ReadString(),
                SmsCode = ReadString(), ValidationTransId = ReadString()
            };
        }

        private Server.Wim.ServicesConfiguration ReadServicesConfiguration() {
            // Two independent arrays, each with its own presence bool and per-element presence
            // bools.
            return new Server.Wim.ServicesConfiguration() { ServiceConfigs = ReadArray(ReadServiceConfig), ServiceURLs = ReadArray(ReadServiceUrlsData) };
        }

        private Server.Wim.ServiceURLSData ReadServiceUrlsData() {
            // The Urls part is optional and holds a single Association string.
            return new Server.Wim.ServiceURLSData() { Service = ReadString(), Urls = ReadOptional(ReadServiceUrls) };
        }

        private Server.Wim.ServiceURLs ReadServiceUrls() {
            return new Server.Wim.ServiceURLs() { Association = ReadString() };
        }

        private Server.Wim.ServiceConfigsData ReadServiceConfig() {
            // ReadByte with Convert.ToBoolean and ReadBoolean both consume one byte and treat any
            // nonzero value as true, so the two forms match on the wire.
            return new Server.Wim.ServiceConfigsData() {
                Associated = Convert.ToBoolean(ReadByte()), AutoLogin = Convert.ToBoolean(ReadByte()),
                FriendlyName = ReadString(), MyFriendlyName = ReadString(), Name = ReadString(), Online = ReadBoolean()
            };
        }

        private Server.Wim.ServiceExpression ReadServiceExpression() {
            return new Server.Wim.ServiceExpression() { BuddyIcon = ReadString() };
        }

        private Server.Wim.ServicePromoData ReadServicePromo() {
            return new Server.Wim.ServicePromoData() { AltText = ReadString(), Enabled = Convert.ToBoolean(ReadByte()), Height = ReadInt32(), Image = ReadString(), Service = ReadString(), Url = ReadString() };
        }

        private Server.Torvono.TorvonoProfile ReadTorvonoProfile() {
            // Unlike the WIM profile there are no optional parts, and SavePassword is the last
            // field; Init then runs with the shared context.
            Server.Torvono.TorvonoProfile p = new Server.Torvono.TorvonoProfile() {
                _s_Password = ReadString(), _s_StatLoginNumber = ReadUInt32(),
                _s_StatRecvNumber = ReadUInt32(), _s_StatSendNumber = ReadUInt32(),
                _s_Status = (Server.Statuses.ClientStatusGeneral)ReadInt32(), AutoConnect = ReadBoolean(),
                InvisibleLogin = ReadBoolean(), Login = ReadString(), SavePassword = ReadBoolean()
            };
            p.Init(sc);
            return p;
        }

        private Server.Torvono.torvonoGroup ReadTorvonoGroup() {
            // The group's contacts come first through ReadContacts, with their own section flag
            // and per-contact tags, before Id, Index, IsVirtual and Name.
            return new Server.Torvono.torvonoGroup() { _s_Contacts = ReadContacts(), Id = ReadUInt32(), Index = ReadUInt32(), IsVirtual = ReadBoolean(), Name = ReadString() };
        }
        /// <summary>
        /// Метод для чтения контакта TORVONO
        /// </summary>
        /// <returns></returns>
        private Server.Torvono.torvonoContact ReadTorvonoContact() {
            // Layout after the tag: optional auth request, Int32 flags, UInt32 group id, then
            // strings and flags in the order below. State is forced to Offline.
            return new Server.Torvono.torvonoContact() {
                AuthRequest = ReadOptional(ReadAuthRequest),
                Flags = (Server.ContactFlags)ReadInt32(),
                GroupId = ReadUInt32(),
                Id = ReadString(),
                IsAuthorized = ReadBoolean(),
                m_DisplayName = ReadString(),
                Phones = ReadString(),
                Type = (Server.Torvono.torvonoContact.ContactType)ReadInt32(),
                IsInList = ReadBoolean(), UnsentMessage = ReadString(),
                State = Server.Statuses.ClientStatusGeneral.Offline
            };
        }
        /// <summary>
        /// Метод для чтения контакта ICQ
        /// </summary>
        /// <returns></returns>
        private Server.Torvono.torvonoICQContact ReadIcqContact() {
            // Compared with ReadTorvonoContact, this layout adds a DisplayName string after the
            // auth request and an m_Info string after m_DisplayName.
            return new Server.Torvono.torvonoICQContact() {
                AuthRequest = ReadOptional(ReadAuthRequest),
                DisplayName = ReadString(),
                Flags = (Server.ContactFlags)ReadInt32(),
                GroupId = ReadUInt32(),
                Id = ReadString(),
                IsAuthorized = ReadBoolean(),
                m_DisplayName = ReadString(),
                m_Info = ReadString(),
                Phones = ReadString(),
                Type = (Server.Torvono.torvonoContact.ContactType)ReadInt32(),
                IsInList = ReadBoolean(), UnsentMessage = ReadString(),
                State = Server.Statuses.ClientStatusGeneral.Offline
            };
        }

        private Server.Torvono.torvonoContact.torvonoExInfo ReadExInfo() {
            // Ten strings in the order shown, each with its own presence byte.
            return new Server.Torvono.torvonoContact.torvonoExInfo() {
                ExBirthday = ReadString(), ExCity = ReadString(),
                ExCountry = ReadString(), ExFirstName = ReadString(),
                ExLastName = ReadString(), ExLocation = ReadString(),
                ExNickName = ReadString(), ExPhone = ReadString(),
                ExSex = ReadString(), ExZodiac = ReadString()
            };
        }
    }
}
