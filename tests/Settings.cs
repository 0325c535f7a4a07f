using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Phone.Controls;
using TELDERIA.Server;
using Xunit;

// The UI-thread queue, isolated storage and the servers' settings are shared by the whole run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Phone
    {
        // As on the phone, the application (with its theme resources) exists before any of the app's code runs, a page
        // is shown in its frame, and the app reads its saved profiles at start (App's constructor).
        [ModuleInitializer]
        internal static void Start()
        {
            new Application().RootVisual = new PhoneApplicationFrame { Content = new PhoneApplicationPage() };
            TELDERIA.Data.AppData.Instance.AfterLoading();
        }

        // Runs the UI thread until the condition holds (fails after 20 s).
        internal static void WaitFor(Func<bool> done)
        {
            Assert.True(Deployment.Current.Dispatcher.RunUntil(done, TimeSpan.FromSeconds(20)));
        }

        static readonly List<ProfileBase> online = new List<ProfileBase>();

        // Signs a profile of this process in; SignOut at a test's end takes it offline, so that it does not reconnect
        // to the next test's servers.
        internal static void Online(ProfileBase profile)
        {
            online.Add(profile);
            profile.Status = Statuses.ClientStatusGeneral.Online;
        }

        internal static void SignOut()
        {
            foreach (ProfileBase profile in online)
                profile.Status = Statuses.ClientStatusGeneral.Offline;
            online.Clear();
        }

        // The text of a contact's newest message.
        internal static string LastText(ContactBase contact)
        {
            var group = contact.History.LastOrDefault();
            return group == null ? null : group.Last().Text;
        }
    }
}
