/*
 * Holds the app's persisted user preferences as a DataContract object. Most on/off options are
 * packed as bits in the single Flags field, and boolean properties read and write those bits.
 * Language, color scheme, password, file auto-download and antispam text are kept in their own
 * members. Some setters raise PropertyChanged through one static helper, and the ColorScheme
 * setter also replaces the active UI scheme in AppResources and fires its change event. The
 * UniqueIdentifier getter hands out increasing numbers under a lock and schedules a delayed save
 * of the settings.
 */
namespace TELDERIA.Data 
{
    #region Imports

    using System;
    using System.Collections.Generic;        
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.Serialization;

    using AppStat = TELDERIA.Data.AppStatistics;
    using AppSch = TELDERIA.Data.AppScheme;

    #endregion

    /// <summary>
    /// Only members marked DataMember are stored, so the boolean flag properties persist through
    /// Flags rather than individually, and the two push properties are explicitly excluded; the
    /// scheme-change counters and time stamps are plain public fields with no logic in this class.
    /// </summary>
    [DataContract]
    public sealed class AppSettings : INotifyPropertyChanged
    {
        #region Fields(7)

        // Settings flags.
        [DataMember] public SettingsFlags Flags;

        // script для автоинкремента
        int _uniqueIdentifier;
        // script объект блокировки для автоинкремента
        object _syncLUniqueIdentifier;
        
        // Private mode flag.
        bool _privateModeOn;

        // Application language.
        string _language;

        // App color scheme.
        AppSch.Schemes _colorScheme;

        // Hold the last scheme in last visit.
        [DataMember] public AppSch.Schemes PreviousScheme;
        //The daily time stamp
        [DataMember] public DateTime SchemeChangesDailyTimeStamp;
        //The weekly time stamp
        [DataMember] public DateTime SchemeChangesWeeklyTimeStamp;
        //The monthly time stamp
        [DataMember] public DateTime SchemeChangesMonthlyTimeStamp;
        //How many times color scheme was changed today
        [DataMember] public int SchemeChangesDaily;
        //    How many times color scheme was changed this week
        [DataMember] public int SchemeChangesWeekly;
        //    How many times color scheme was changed this month
        [DataMember] public int SchemeChangesMonthly;     
        // Property changed event handlers.
        PropertyChangedEventHandler _propertyChanged;

        // Pass-entry password.
        string _launchPassword;

        // Autoload options.
        TELDERIA.Server.AutoDownloadFilesSettings _autoDownloadFiles;

        #endregion

        #region Constructors(1)

        /// <summary>
        /// Deserialization through DataContract skips this constructor, so the defaults set here
        /// exist only for freshly created settings; the lock object is also created on deserialization.
        /// </summary>
        public AppSettings()
        {
            // UniqueIdentifier both locks on this object and uses it as the key for its pending
            // save, so it must exist before any identifier is drawn.
            _syncLUniqueIdentifier = new object();
            
            // Sets bits 0 to 7 and bit 15, giving Flags the value 33023; FsUpdated, AntispamOn,
            // TutorialComplete, ShowPushInformation, PrivateModeOn and both push bits start
            // cleared, so PushNotificationsOn reads false and PushNotificationsHasValue reads
            // false until a value is assigned.
            Flags = SettingsFlags.SaveHistory | SettingsFlags.LaunchPassEnabled
                    | SettingsFlags.AnimateSmiles | SettingsFlags.ShowOffline
                    | SettingsFlags.ShowAvatars | SettingsFlags.ShowGroups
                    | SettingsFlags.SoundOn | SettingsFlags.VibrationOn | SettingsFlags.NewMailOn;

            // The password starts as an empty string rather than null.
            LaunchPassword = "";

            // Derives the language from the device UI culture's two-letter code: a culture such as
            // "de-AT" yields "de" and maps to "de-DE", while any code not listed, for example
            // "fr", falls back to "en-US". The Language setter raises PropertyChanged, but no
            // handler can be attached yet inside the constructor.
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower())
            {
                case "bg":
                    Language = "bg-BG";
                    break;
                case "cs":
                    Language = "cs-CZ";
                    break;
                case "de":
                    Language = "de-DE";
                    break;
                case "pt":
                    Language = "pt-BR";
                    break;
                case "ru":
                    Language = "ru-RU";
                    break;
                case "uk":
                    Language = "uk-UA";
                    break;
                default:
                    Language = "en-US";
                    break;
            }

            AutoDownloadFiles = TELDERIA.Server.AutoDownloadFilesSettings.OnlyWiFi;
        }

        #endregion

        #region Properties(27)

        // script элемент автоинкремента
        [DataMember]
        public int UniqueIdentifier
        {
            get
            {
                int localRes;

                // The increment and the copy into the local happen under the same lock, so
                // concurrent callers each receive a distinct number; reading the field again after
                // the lock could return a value bumped by another thread.
                lock (_syncLUniqueIdentifier) {
                    _uniqueIdentifier++;
                    localRes = _uniqueIdentifier; // для синхронизации
                }

                // Identifiers 1, 101, 201 and so on trigger a save, so one save covers each block
                // of one hundred; for example, values 101 through 200 rely on the save scheduled
                // when 101 was drawn. Any still-pending save keyed by the lock object is removed
                // first, so only one delayed save is queued, and it runs after a delay of 10000.
                if (localRes % 100 == 1) {
                    Scheduler.Instance.Unschedule(_syncLUniqueIdentifier);

                    // сбрасываем инкрементированное число немного позже
                    Scheduler.Instance.Schedule(
                        10000,
                        delegate { AppData.SaveAppState(AppDataElement.Settings, null); },
                        _syncLUniqueIdentifier);
                }

                return localRes;
            }
            // The setter writes without locking and is how a stored counter is restored; after a
            // stored value of 250, the next read returns 251.
            set { _uniqueIdentifier = value; }
        }

        public bool FsUpdated
        {
            // Every flag property follows this pattern: masking Flags with the bit and comparing
            // to the bit tests it, OR sets it, and AND with the complement clears it, leaving the
            // other bits unchanged. For example, clearing SaveHistory on 33023 gives 33023 & ~1 =
            // 33022.
            get { return (Flags & SettingsFlags.FsUpdated) == SettingsFlags.FsUpdated; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.FsUpdated;
                else
                    Flags = Flags & ~SettingsFlags.FsUpdated;
            }
        }

        // Save dialog history flag.
        public bool SaveHistory
        {
            get { return (Flags & SettingsFlags.SaveHistory) == SettingsFlags.SaveHistory; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.SaveHistory;
                else
                    Flags = Flags & ~SettingsFlags.SaveHistory;
            }
        }

        // Launch pass enabled flag.
        public bool LaunchPassEnabled
        {
            get { return (Flags & SettingsFlags.LaunchPassEnabled) == SettingsFlags.LaunchPassEnabled; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.LaunchPassEnabled;
                else
                    Flags = Flags & ~SettingsFlags.LaunchPassEnabled;
            }
        }

        // Animate smiles flag.
        public bool AnimateSmiles
        {
            get { return (Flags & SettingsFlags.AnimateSmiles) == SettingsFlags.AnimateSmiles; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.AnimateSmiles;
                else
                    Flags = Flags & ~SettingsFlags.AnimateSmiles;
            }
        }

        // Show offline contacts flag.
        public bool ShowOffline
        {
            get { return (Flags & SettingsFlags.ShowOffline) == SettingsFlags.ShowOffline; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.ShowOffline;
                else
                    Flags = Flags & ~SettingsFlags.ShowOffline;

                // This notification fires on every assignment, including when the value does not
                // change, unlike Language and PrivateModeOn, which compare old and new values
                // first.
                AppSettings.FirePropertyChanged(this, "ShowOffline");
            }
        }

        // Show avatars flag.
        public bool ShowAvatars
        {
            get { return (Flags & SettingsFlags.ShowAvatars) == SettingsFlags.ShowAvatars; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.ShowAvatars;
                else
                    Flags = Flags & ~SettingsFlags.ShowAvatars;

                // Fires on every assignment, like ShowOffline.
                AppSettings.FirePropertyChanged(this, "ShowAvatars");
            }
        }

        // Show groups flag.
        public bool ShowGroups
        {
            get { return (Flags & SettingsFlags.ShowGroups) == SettingsFlags.ShowGroups; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.ShowGroups;
                else
                    Flags = Flags & ~SettingsFlags.ShowGroups;
            }
        }

        // Notification sound flag.
        public bool SoundOn
        {
            get { return (Flags & SettingsFlags.SoundOn) == SettingsFlags.SoundOn; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.SoundOn;
                else
                    Flags = Flags & ~SettingsFlags.SoundOn;
            }
        }

        // New mail notifications flag.
        public bool NewMailOn
        {
            get { return (Flags & SettingsFlags.NewMailOn) == SettingsFlags.NewMailOn; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.NewMailOn;
                else
                    Flags = Flags & ~SettingsFlags.NewMailOn;
            }
        }

        // Vibration flag.
        public bool VibrationOn
        {
            get { return (Flags & SettingsFlags.VibrationOn) == SettingsFlags.VibrationOn; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.VibrationOn;
                else
                    Flags = Flags & ~SettingsFlags.VibrationOn;
            }
        }

        // Antispam mode flag.
        public bool AntispamOn
        {
            get { return (Flags & SettingsFlags.AntispamOn) == SettingsFlags.AntispamOn; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.AntispamOn;
                else
                    Flags = Flags & ~SettingsFlags.AntispamOn;
            }
        }

        // Tutorial complete flag.
        public bool TutorialComplete
        {
            get { return (Flags & SettingsFlags.TutorialComplete) == SettingsFlags.TutorialComplete; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.TutorialComplete;
                else
                    Flags = Flags & ~SettingsFlags.TutorialComplete;
            }
        }

        // Show push information flag.
        public bool ShowPushInformation
        {
            get { return (Flags & SettingsFlags.ShowPushInformation) == SettingsFlags.ShowPushInformation; }
            set
            {
                if (value)
                    Flags = Flags | SettingsFlags.ShowPushInformation;
                else
                    Flags = Flags & ~SettingsFlags.ShowPushInformation;

                // Fires on every assignment, like ShowOffline.
                AppSettings.FirePropertyChanged(this, "ShowPushInformation");
            }
        }

        // Remote push notifications flag.
        [IgnoreDataMember]
        public bool PushNotificationsOn
        {
            get
            {
                // Two bits are needed so that "never chosen" can be told apart from "explicitly
                // off"; both cases read false here, and only PushNotificationsHasValue
                // distinguishes them.
                return
                    PushNotificationsHasValue &&
                    (Flags & SettingsFlags.PushNotificationsOn) == SettingsFlags.PushNotificationsOn;
            }
            set
            {
                // The old value is captured before Flags is modified so the event fires only on a
                // real change. Setting false when nothing was chosen yet raises no event, because
                // the value reads false either way, yet it still marks the value as chosen.
                bool wasOn = PushNotificationsOn;

                if (value)
                    Flags = Flags | SettingsFlags.PushNotificationsOn | SettingsFlags.PushNotificationsHasValue;
                else
                {
                    // Clearing the on bit while setting the has-value bit records an explicit
                    // "off" choice.
                    Flags = Flags & ~SettingsFlags.PushNotificationsOn;
                    Flags = Flags | SettingsFlags.PushNotificationsHasValue;
                }

                if (wasOn != value)
                    AppSettings.FirePropertyChanged(this, "PushNotificationsOn");
            }
        }

        // A check that PushNotificationsOn property was initialized.
        [IgnoreDataMember]
        public bool PushNotificationsHasValue
        {
            get { return (Flags & SettingsFlags.PushNotificationsHasValue) == SettingsFlags.PushNotificationsHasValue; }
        }

        // Private mode on flag.
        [DataMember]
        public bool PrivateModeOn
        {
            get { return _privateModeOn; }
            set
            {
                // Private mode is backed by its own field and serialized as its own member rather
                // than through Flags.
                bool wasPassEnabled = _privateModeOn;
                _privateModeOn = value;

                if (wasPassEnabled != _privateModeOn)
                    AppSettings.FirePropertyChanged(this, "PrivateModeOn");
            }
        }

        // Pass-entry password.
        [DataMember]
        public string LaunchPassword
        {
            get { return _launchPassword; }
            set { _launchPassword = value; }
        }

        // Contains the Language.
        [DataMember]
        public string Language
        {
            get { return _language; }
            set
            {
                string languageBefore = _language;
                _language = value;

                // String inequality compares contents, so reassigning an equal language string
                // raises no event.
                if (languageBefore != _language)
                    AppSettings.FirePropertyChanged(this, "Language");
            }
        }
        
        // Color scheme used in app.
        [DataMember]
        public AppSch.Schemes ColorScheme
        {
            get { return _colorScheme; }
            set
            {
                // The enum value is stored even when it matches no case below; in that default
                // case the active UI scheme is left as it is.
                _colorScheme = value;
                AppSch newColorScheme;
                switch (_colorScheme)
                {
                    case AppSch.Schemes.Default:
                        newColorScheme = AppSch.Default;
                        break;
                    case AppSch.Schemes.System:
                        newColorScheme = AppSch.SystemScheme;
                        break;
                    case AppSch.Schemes.Pink:
                        newColorScheme = AppSch.Pink;
                        break;
                    case AppSch.Schemes.Dark:
                        newColorScheme = AppSch.Dark;
                        break;
                    case AppSch.Schemes.Wood:
                        newColorScheme = AppSch.Wood;
                        break;
                    case AppSch.Schemes.Leather:
                        newColorScheme = AppSch.Leather;
                        break;
                    default:
                        newColorScheme = null;
                        break;
                }

                // The casts to object force a reference comparison, so no overloaded equality on
                // AppSch is involved, and reassigning the scheme that is already active does
                // nothing.
                if (newColorScheme != null && (object)newColorScheme != (object)AppResources.UiScheme)
                {
                    // The selection is reported to statistics only when a previous UI scheme
                    // exists, so the first assignment, made while UiScheme is still null, is not
                    // counted.
                    if (AppResources.UiScheme != null)
                    {
                        // для статистики
                        AppStat.Flurry.FlurrySchemeSelected(_colorScheme);
                    }

                    // The new scheme is assigned before the change event fires, so handlers that
                    // read AppResources.UiScheme see the new scheme.
                    AppResources.UiScheme = newColorScheme;
                    AppResources.FireUiSchemeChanged();
                }
            }
        }

        // Autoload options for files.
        [DataMember]
        public TELDERIA.Server.AutoDownloadFilesSettings AutoDownloadFiles
        {
            get { return _autoDownloadFiles; }
            set { _autoDownloadFiles = value; }
        }

        // Who may send authorization requests.
        [DataMember]
        public AuthRequestType AllowAuthRequest { get; set; }

        // Antispam question, its answer and the message shown with the question.
        [DataMember]
        public string AntispamQestion { get; set; }

        [DataMember]
        public string AntispamAnswer { get; set; }

        [DataMember]
        public string AntispamMessage { get; set; }

        #endregion

        #region Delegates and Events(1)

        // Property changed event.
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscription is lock-free: it combines a snapshot with the new handler and publishes
            // the result only if the field still holds that snapshot, otherwise it retries with
            // the value CompareExchange returned.
            add
            {
                PropertyChangedEventHandler propertyChanged = _propertyChanged;
                for (; ; )
                {
                    PropertyChangedEventHandler originalValue = propertyChanged;
                    PropertyChangedEventHandler locationValue =
                        (PropertyChangedEventHandler)Delegate.Combine(originalValue, value);
                    // CompareExchange returns the field's previous content; when that equals the
                    // snapshot, the swap took effect and the loop ends.
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, locationValue, originalValue);
                    if (propertyChanged == originalValue)
                        break;
                }
            }

            // Unsubscription uses the same retry loop as add, with Delegate.Remove in place of
            // Combine.
            remove
            {
                PropertyChangedEventHandler propertyChanged = _propertyChanged;
                for (; ; )
                {
                    PropertyChangedEventHandler originalValue = propertyChanged;
                    PropertyChangedEventHandler locationValue =
                        (PropertyChangedEventHandler)Delegate.Remove(originalValue, value);
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, locationValue, originalValue);
                    if (propertyChanged == originalValue)
                        break;
                }
            }
        }

        #endregion

        #region Methods(1)

        /// <summary>
        /// DataContract deserialization does not run the constructor, so the lock object is
        /// recreated here before any member is assigned.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            _syncLUniqueIdentifier = new object();
        }

        // Notifies all the listners of the property changes
        private static void FirePropertyChanged(AppSettings proSettings, string prString)
        {            
            // Copying the delegate to a local means a concurrent remove that sets the field to
            // null between the check and the call cannot cause a call on null.
            PropertyChangedEventHandler propertyChanged = proSettings._propertyChanged;
            if (propertyChanged != null)
                propertyChanged(proSettings, new PropertyChangedEventArgs(prString));
        }

        #endregion

        #region Nested Classes(2)

        // Who may send authorization requests.
        public enum AuthRequestType
        {
            /// <summary>
            /// New settings get All, the enum's zero value, because the constructor never assigns
            /// AllowAuthRequest.
            /// </summary>
            All,
            Nobody
        }

        // Settings bits.
        [Flags]
        public enum SettingsFlags
        {
            // Settings were updated.
            FsUpdated = 1 << 14,
            
            // Dialog history enabled?
            SaveHistory = 1 << 0,

            // Pass-entry enabled?
            LaunchPassEnabled = 1 << 1,

            // Animate smiles
            AnimateSmiles = 1 << 2,

            // Show offline contacts.
            ShowOffline = 1 << 3,

            // Show avatars next to contacts?
            ShowAvatars = 1 << 4,

            // Show contacts grouped.
            ShowGroups = 1 << 5,

            // Sound on?
            SoundOn = 1 << 6,

            // Vibration on?
            VibrationOn = 1 << 7,

            // Antispam mode on?
            AntispamOn = 1 << 8,

            // Showing tutorial complete flag.
            TutorialComplete = 1 << 9,

            // Push information.
            ShowPushInformation = 1 << 10,

            /// <summary>
            /// Meaningful only together with PushNotificationsHasValue; PushNotificationsOn reads
            /// true only when both bits are set.
            /// </summary>
            PushNotificationsOn = 1 << 11,

            /// <summary>
            /// Set by any assignment to PushNotificationsOn, whether true or false, and never
            /// cleared by the code shown.
            /// </summary>
            PushNotificationsHasValue = 1 << 12,

            // Private mode
            PrivateModeOn = 1 << 13,

            // New mail notifications on?
            NewMailOn = 1 << 15
        }

        #endregion
    }

}
