// Job that saves the app state after loading (missing from the tree; scheduled by AppData.AfterLoading).
using System;
using System.Windows;

namespace TELDERIA.Data
{
    /// <summary>
    /// Отложенное сохранение состояния приложения после загрузки.
    /// </summary>
    internal static class AppStateSaver
    {
        internal const string JobName = "AppStateSaver";

        internal static void Run()
        {
            // The save runs on the UI thread, like the saves on deactivation and closing, so it
            // never overlaps them or a change of the bound collections.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                var flags = AppDataElement.Settings | AppDataElement.Statistics | AppDataElement.Profiles;
                // Open chats and notifications are written only once they have been restored, so
                // an early save does not overwrite the stored ones with empty lists.
                if (AppData.NotificationsLoaded)
                    flags |= AppDataElement.OpenChats | AppDataElement.Notifications;
                try
                {
                    AppData.SaveAppState(flags);
                }
                catch (Exception)
                {
                    // ignored: the next save writes the state again
                }
            });
        }
    }
}
