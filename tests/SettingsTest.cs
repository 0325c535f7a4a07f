/*
 * Drives the whole app on a simulated device against local replacement servers, one fresh install
 * per test with the tutorial skipped. The constructor starts the servers, gives ann one buddy on
 * each, then builds the device on them. Dispose tears them down in the reverse order. A restart is
 * simulated by quitting and building a new Device on the first one's Storage, so it reads what the
 * first one saved. Tests that sign a profile in directly use Phone.Online and SignOut.
 */
using System;
using System.Linq;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using TELDERIA.Stubs.Servers;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    // Accounts, settings, the app's own pages and push, on the device from its first start.
    public class SettingsTest : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test gets its own servers, device
        /// and storage.
        /// </summary>
        readonly ReplacementServers servers = ReplacementServers.Start();
        readonly Device device;

        public SettingsTest()
        {
            // Seeded before any sign-in, so bob is already in ann's list; later checks expect him
            // as Offline.
            servers.Wim.AddBuddy("ann@mail.test", "bob@mail.test");
            ((TorvonoServer)servers.Torvono).AddContact("ann@mbox.example", "bob@mbox.example", null);
            device = new Device(servers);
            device.SkipTutorial();
        }

        public void Dispose()
        {
            // The device goes first, while the servers it talks to still exist.
            device.Dispose();
            servers.Dispose();
        }

        [Fact]
        public void AccountsAreAddedListedOpenedRemovedAndSignedInAgainAtTheNextStart()
        {
            device.SignIn("ICQ", "ann@mail.test", "a-pass");
            device.Send("tap add account");
            device.Expect("== /Core;component/UI/SelectProfileTypePage.xaml");
            device.SignIn("Agent", "ann@mbox.example", "b-pass", false);
            // Once the second account is signed in, the main pivot's header names both accounts.
            device.Expect("pivot: ann@mail.test <ann@mbox.example>");

            device.Send("tap settings", "tap profiles");
            device.Expect("- ann@mail.test | ann@mail.test");
            device.Expect("- ann@mbox.example | ann@mbox.example");
            device.Send("tap ann@mbox.example");
            device.Expect("== /Core;component/UI/AgentUI/AgentContactProfilePage.xaml");
            device.Send("back");
            device.Expect("== /Core;component/UI/Settings/SettingsProfilesPage.xaml");
            // Deleting asks through a message box, and afterwards only the Agent account is
            // listed.
            device.Send("tap delete ann@mail.test");
            device.Expect("[message box]");
            // Expect returns the screen text it read, so the assertion checks that the deleted
            // account is gone from that same screen.
            Assert.DoesNotContain("- ann@mail.test", device.Expect("- ann@mbox.example | ann@mbox.example"));

            device.Quit();
            // A new Device on the same storage acts as the next start: only the remaining account
            // is signed in, with its contact bob offline.
            using (var again = new Device(servers, device.Storage))
            {
                again.Expect("pivot: <ann@mbox.example>");
                again.Expect("  - bob | Offline");
            }
        }

        [Fact]
        public void SettingsTakeEffectWhereTheyAreReadAndSurviveARestart()
        {
            device.SignIn("ICQ", "ann@mail.test", "a-pass");
            device.Expect("  - bob@mail.test | Offline");

            device.Send("tap settings", "tap contact list", "tap toggleBtnShowOffline", "back", "back");
            // First wait for the main page, then read up to the app bar, so that list holds the
            // contact list drawn after the setting changed.
            string list = device.Expect("== /Core;component/UI/MainPage.xaml");
            list = device.Expect("app bar:");
            // bob is offline, so turning off offline contacts removes him from the list.
            Assert.DoesNotContain("bob@mail.test", list);

            device.Send("tap settings", "tap themes", "tap Pink", "back");
            device.Expect("== /Core;component/UI/Settings/SettingsPage.xaml");
            device.Expect("Pink");
            device.Send("tap antispam", "tap toggleBtnAntispam", "type textBoxASQuestion two and two?", "type textBoxASAnswer four", "tap Done");
            device.Expect("== /Core;component/UI/Settings/SettingsPage.xaml");
            device.Quit();

            // Each setting changed above is checked after the restart: the theme, the offline
            // toggle and both antispam texts.
            using (var again = new Device(servers, device.Storage))
            {
                again.Expect("pivot: <ann@mail.test>");
                again.Send("tap settings");
                again.Expect("Pink");
                again.Send("tap contact list");
                again.Expect("[ ] toggleBtnShowOffline");
                again.Send("back", "tap antispam");
                again.Expect("[textBoxASQuestion: two and two?]");
                again.Expect("[textBoxASAnswer: four]");
            }

            // A settings file that cannot be read leaves the defaults, and the app starts with its accounts.
            string file = System.IO.Directory.GetFiles(device.Storage, "Settings.dat", System.IO.SearchOption.AllDirectories).Single();
            // Single fails unless exactly one Settings.dat exists anywhere under the storage; its
            // bytes are replaced with two that do not form a settings file.
            System.IO.File.WriteAllBytes(file, new byte[] { 2, 1 });
            using (var third = new Device(servers, device.Storage))
                third.Expect("pivot: <ann@mail.test>");
        }

        // Cancel leaves the general settings as they were.
        [Fact]
        public void AGeneralSettingCancelledIsNotKept()
        {
            device.SignIn("ICQ", "ann@mail.test", "a-pass");
            device.Send("tap settings", "tap general", "tap pickerAutoDownloadFiles", "tap Never");
            device.Expect("<Never>");
            device.Send("tap cancel", "tap general");
            device.Expect("== /Core;component/UI/Settings/SettingsGeneralPage.xaml");
            // Reopened after cancel, the picker shows its earlier value instead of Never.
            Assert.Contains("<Only via Wi-Fi>", device.Expect("app bar: (save) (cancel)"));
        }

        [Fact]
        public void LeavingFromTheMainPageTellsAboutPushOnceAndAnsweredPushIsKeptByTheServer()
        {
            device.Send("tap ICQ", "tap by login", "type textBox1 ann@mail.test", "type passwordBox1 a-pass", "tap Continue");
            device.Expect("[ ] toggleSwitch");
            device.Send("tap toggleSwitch", "tap button1");
            // Waits until the server holds a push URI for ann, that is, until turning push on at
            // sign-in has reached it.
            WaitFor(() => (servers.Wim.GetPushUri("ann@mail.test") ?? "").StartsWith("http://127.0.0.1/push/"));

            device.Send("tap about");
            device.Expect("== /Core;component/UI/AboutPage.xaml");
            device.Send("back", "back");
            // Back from the about page, then back again from the main page, shows the push popup
            // instead of leaving.
            device.Expect("popup:");
            device.Send("tap CloseButton");
            // Closing the popup keeps the app open; only the next back closes it.
            Assert.DoesNotContain("[app closed]", device.Expect("> tap CloseButton"));
            device.Send("back");
            device.Expect("[app closed]");
        }

        // The push invitation and the toggles' labels have their texts; a toggle that starts off reads its Off text.
        [Fact]
        public void ThePushInvitationAndTheContactListSettingsShowTheirTexts()
        {
            device.Send("tap ICQ", "tap by login", "type textBox1 ann@mail.test", "type passwordBox1 a-pass", "tap Continue");
            // The expected text spans several consecutive screen lines, so their order is checked
            // as well.
            device.Expect("  push notifications\n  With push notifications on, new messages reach you while the app is closed.\n  notify me of new messages\n  Push notifications: off\n  [ ] toggleSwitch\n  (Continue)");
            device.Send("tap Continue", "tap settings", "tap contact list", "tap toggleBtnShowAvatars");
            // Avatars were just switched off, so their label reads its Off text, while offline
            // contacts keep their default on.
            device.Expect("Show offline contacts: on\n[x] toggleBtnShowOffline\nShow avatars: off\n[ ] toggleBtnShowAvatars");
        }

        [Fact]
        public void AnEmptyPasswordIsRefusedOnTheSignInPage()
        {
            // No password is typed, and the page stays open behind the message box.
            device.Send("tap Agent", "type textBox1 ann@mbox.example", "tap Done");
            device.Expect("[message box]");
            device.Expect("== /Core;component/UI/AuthPage.xaml");
        }

        [Fact]
        public void AWrongPasswordIsToldOnTheTorvonoSignInPage()
        {
            // Points directly created Torvono profiles at this test's replacement server.
            Environment.SetEnvironmentVariable("TORVONO_SERVER", "127.0.0.1:" + servers.TorvonoPort);
            var ann = new TorvonoProfile { Login = "ann@mbox.example", Password = "a-pass" };
            Online(ann);
            WaitFor(() => ann.State == ClientState.Online);
            // Taken offline before the page is used, so the direct profile does not stay connected
            // into later tests.
            SignOut();
            device.Send("tap Agent", "type textBox1 ann@mbox.example", "type passwordBox1 wrong", "tap Done");
            // The same login signs in first with a-pass, then on the page with another password;
            // the page shows the error text.
            device.Expect("wrong login or password");
        }
    }
}
