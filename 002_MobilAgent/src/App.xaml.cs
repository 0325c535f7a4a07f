/*
 * Serves as the application object for a Windows Phone client. It creates the root frame, applies
 * the saved language, and hooks the lifecycle, lock-screen and network events. Each of these
 * events is passed to every profile in AppData.Instance.Profiles, and most of the handlers also
 * clear the tile badge through PushService. Launches, activations, navigations and unhandled
 * errors are reported to the statistics tracker. Unhandled exceptions are marked handled, so the
 * process keeps running after them.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using TELDERIA;
using TELDERIA.Data;
using TELDERIA.Localization;
using TELDERIA.Server;

namespace MobilAgent
{
    public partial class App : Application
    {
        public event EventHandler Activated;

        /// <summary>
        /// The exception handler is attached first so that failures later in the constructor are
        /// reported too. InitializePhoneApplication must run before RootFrame is read below,
        /// because it is the method that creates the frame.
        /// </summary>
        public App()
        {
            UnhandledException += Application_UnhandledException;

            InitializeComponent();
            InitializePhoneApplication();

            // The OS language is recorded before the culture is overridden, so it reflects the
            // device culture rather than the saved setting.
            if (AppData.Instance.Statistics != null)
            {
                AppData.Instance.Statistics.OSLocal = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            }

            // This compares the full culture name, for example "en-US", with the saved language
            // and switches only when they differ. If the saved name is not a valid culture, the
            // constructor throws and the device culture stays in place.
            if (AppData.Instance.Settings != null && System.Threading.Thread.CurrentThread.CurrentCulture.ToString() != AppData.Instance.Settings.Language)
            {
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(AppData.Instance.Settings.Language);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(AppData.Instance.Settings.Language);
                }
                catch
                {

                }
            }

            // Localized UI strings follow whichever culture ended up current after the override
            // attempt.
            TELDERIA.Localization.UI.Culture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (System.Diagnostics.Debugger.IsAttached)
            {
                // The frame-rate counter is kept off even in debug sessions.
                Application.Current.Host.Settings.EnableFrameRateCounter = false;
            }

            PhoneApplicationFrame rootFrame = (PhoneApplicationFrame)((App)Application.Current).RootFrame;
            rootFrame.Obscured += new EventHandler<Microsoft.Phone.Controls.ObscuredEventArgs>(rootFrame_Obscured);
            rootFrame.Unobscured += new EventHandler(rootFrame_Unobscured);

            // This is a static device event, so it fires no matter which page is shown.
            DeviceNetworkInformation.NetworkAvailabilityChanged += new EventHandler<NetworkNotificationEventArgs>(RootFrame_NetworkAvailabilityChanged);

            InstantMessagesGroup emptyGroup = new InstantMessagesGroup();

            InstantMessage.InitStatic();

            TELDERIA.Server.Torvono.torvonoContact emptyTORVONOContact = new TELDERIA.Server.Torvono.torvonoContact();

            Country countryEmpty = new Country("", "", null, "");

            //UI
            TELDERIA.UI.Helper.InitStatic();

            // Clears the tile badge at startup and requests a push token.
            PushService.CleanTile();
            PushService.GetToken();

            AppData.Instance.AfterLoading();
        }

        /// <summary>
        /// Runs only on a fresh start, not when returning from the background, so the start time
        /// marks the real launch.
        /// </summary>
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            SoundPlayer.PlayStart();

            AppData.Instance.AppStartTime = DateTime.Now;

            AppStatistics.Flurry.OnAppLaunching();
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // A preserved instance means the process stayed in memory, so profiles resume with
            // their existing state. After a full restore from storage this branch is skipped.
            if (e.IsApplicationInstancePreserved)
            {
                // окна нет, а процесс остался в памяти телефона
                foreach (ProfileBase profile in AppData.Instance.Profiles)
                {
                    profile.OnAppActivated();
                }

                // бэджик активности приложения в тайле
                PushService.CleanTile();
            }

            // Subscribers to this event are notified on every activation, after the profiles have
            // handled it.
            if (Activated != null)
                Activated(this, EventArgs.Empty);

            AppStatistics.Flurry.OnAppActivated();
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // State is saved before the profiles are told, so the saved data comes from the moment
            // before they react.
            AppData.SaveAppState();

            foreach (ProfileBase profile in AppData.Instance.Profiles)
            {
                profile.OnAppDeactivated();
            }
            // бэджик активности приложения в тайле
            PushService.CleanTile();
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            AppData.SaveAppState();

            SoundPlayer.PlayQuit();

            foreach (ProfileBase profile in AppData.Instance.Profiles)
            {
                profile.OnAppClosing();
            }
            // бэджик активности приложения в тайле
            PushService.CleanTile();

            // The waits run in a separate loop, so every profile starts closing before any wait
            // begins. Each wait lasts up to 10000 ms; with three profiles, closing can take up to
            // 30 seconds.
            foreach (ProfileBase profile in AppData.Instance.Profiles)
            {
                if (profile.ClosedEvent != null)
                {
                    profile.ClosedEvent.WaitOne(10000);
                }
            }
        }

        void rootFrame_Unobscured(object sender, EventArgs e)
        {
            foreach (ProfileBase profile in AppData.Instance.Profiles)
            {
                profile.OnAppUnobscured();
            }
            // бэджик активности приложения в тайле
            PushService.CleanTile();
        }

        /// <summary>
        /// Profiles are notified only when the lock screen covers the app, not for other overlays.
        /// </summary>
        void rootFrame_Obscured(object sender, Microsoft.Phone.Controls.ObscuredEventArgs e)
        {
            if (e.IsLocked)
            {
                foreach (ProfileBase profile in AppData.Instance.Profiles)
                {
                    profile.OnAppObscured();
                }
            }
        }

        void RootFrame_NetworkAvailabilityChanged(object sender, NetworkNotificationEventArgs e)
        {
            // The event can arrive before the profiles have been loaded.
            if (AppData.Instance.Profiles == null)
            {
                return;
            }
            bool isWifi = (e.NetworkInterface.InterfaceSubtype == NetworkInterfaceSubType.WiFi || e.NetworkInterface.InterfaceSubtype == NetworkInterfaceSubType.Desktop_PassThrough) == false;

            foreach (ProfileBase profile in AppData.Instance.Profiles)
            {
                // The first argument is true whenever the interface type is anything other than
                // None.
                profile.OnNetworkAvailabilityChanged(e.NetworkInterface.InterfaceType != NetworkInterfaceType.None, isWifi);
            }
        }

        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Reporting is wrapped in a try block so that a failure while reporting cannot raise a
        /// second unhandled exception.
        /// </summary>
        void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            try
            {
                AppStatistics.Flurry.OnError(e.ExceptionObject);
            }
            catch
            {

            }

            // mark as handled otherwise application will close!!!
            e.Handled = true;
        }

        #region Инициализация телефонных служб

        // Не изменяйте это свойство; в процессе инициализации приложения в это свойство автоматически
        // добавляются обработчики событий
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Guards against creating a second frame if the initialization method is called again.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        // Не добавляйте любой код кроме процесса инициализации в этот метод
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // The Navigated handler below completes setup on the first navigation, once the first
            // page exists.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += new System.Windows.Navigation.NavigatedEventHandler(CompleteInitializePhoneApplication);

            // Обработка ошибок навигации
            RootFrame.NavigationFailed += new System.Windows.Navigation.NavigationFailedEventHandler(RootFrame_NavigationFailed);

            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // The frame becomes the visual root only after the first page has navigated in, so
            // nothing blank is shown before that.
            if (RootVisual != RootFrame)
            {
                RootVisual = RootFrame;
            }
            // Отмена регистрации обработчика, чтобы инициализация была вызвана только один раз
            RootFrame.Navigated -= CompleteInitializePhoneApplication;

            // The notification manager is created exactly once, here, because this handler
            // unsubscribes itself above.
            new TELDERIA.UI.NotificationManager();

            ShowStatusBar();

            RootFrame.Navigated += RootFrame_Navigated;

            AppStatistics.Flurry.OnNavigate();
        }

        /// <summary>
        /// Every later navigation refreshes the system tray and logs the page change.
        /// </summary>
        private void RootFrame_Navigated(object sender, NavigationEventArgs e)
        {
            ShowStatusBar();
            AppStatistics.Flurry.OnNavigate();
        }

        /// <summary>
        /// Makes the system tray fully transparent and takes its foreground color from the current
        /// UI scheme. Any errors while setting these are ignored.
        /// </summary>
        private static void ShowStatusBar()
        {
            try
            {
                SystemTray.BackgroundColor = System.Windows.Media.Colors.Transparent;
                SystemTray.Opacity = 0;
                SystemTray.ForegroundColor = AppResources.UiScheme.SystemTrayForeground;
            }
            catch
            {

            }
        }

        #endregion
    }
}
