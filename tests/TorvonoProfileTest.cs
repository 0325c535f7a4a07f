/*
 * Tests the Torvono protocol client on its own, against an in-process TorvonoServer, without any
 * pages. The constructor starts a server on port 0 and points profiles at the Port it reports
 * through an environment variable. Each test signs profiles in with SignIn and then waits for
 * results with WaitFor. WaitFor runs the UI thread, which is where the profiles' states change.
 * Dispose takes every signed-in profile offline before it stops the server.
 */
using System;
using System.Linq;
using System.Windows;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using TELDERIA.Stubs.Servers;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    public class TorvonoProfileTest : IDisposable
    {
        readonly TorvonoServer server = new TorvonoServer(0);

        public TorvonoProfileTest()
        {
            server.Start();
            Environment.SetEnvironmentVariable("TORVONO_SERVER", "127.0.0.1:" + server.Port);
        }

        public void Dispose()
        {
            SignOut();
            server.Stop();
        }

        // AuthPage's path: login with its domain, password, then Status = Online.
        static TorvonoProfile SignIn(string login, string password)
        {
            var profile = new TorvonoProfile { Login = login, Password = password };
            Online(profile);
            return profile;
        }

        [Fact]
        public void SignsInGetsItsListAndExchangesMessagesAndStatus()
        {
            // Added in both directions, so that each side has the other in its list.
            server.AddContact("alice@mail.test", "bob@mail.test", null);
            server.AddContact("bob@mail.test", "alice@mail.test", null);
            TorvonoProfile alice = SignIn("alice@mail.test", "a-pass");
            WaitFor(() => alice.State == ClientState.Online && alice.GetContactById("bob@mail.test") != null);
            ContactBase bobSeenByAlice = alice.GetContactById("bob@mail.test");
            // bob has not signed in yet, so alice sees him offline.
            Assert.Equal(Statuses.ClientStatusGeneral.Offline, bobSeenByAlice.State);

            TorvonoProfile bob = SignIn("bob@mail.test", "b-pass");
            WaitFor(() => bob.State == ClientState.Online && bobSeenByAlice.State == Statuses.ClientStatusGeneral.Online);

            InstantMessage sent = alice.SendMessage(bobSeenByAlice, "hello bob");
            // bob may get a contact for alice only once the message arrives, so the wait checks
            // that it exists before reading its last text.
            WaitFor(() => sent.IsDelivered && bob.GetContactById("alice@mail.test") != null && LastText(bob.GetContactById("alice@mail.test")) == "hello bob");
            ContactBase aliceSeenByBob = bob.GetContactById("alice@mail.test");
            Assert.True(aliceSeenByBob.UnreadMessagesCounter > 0);

            bob.SendMessage(aliceSeenByBob, "hi alice");
            WaitFor(() => LastText(bobSeenByAlice) == "hi alice");

            bob.Status = Statuses.ClientStatusGeneral.Away;
            WaitFor(() => bobSeenByAlice.State == Statuses.ClientStatusGeneral.Away);
            // Custom statuses 20 and 30 are two statuses, each seen as itself.
            bob.Status = Statuses.ClientStatusGeneral.AgentX20;
            // Compared by name, so the two custom statuses are told apart as two distinct values.
            WaitFor(() => bobSeenByAlice.State.ToString() == "AgentX20");
            bob.Status = Statuses.ClientStatusGeneral.AgentX30;
            WaitFor(() => bobSeenByAlice.State.ToString() == "AgentX30");

            // Both profiles end offline, and alice sees bob leave before she signs out.
            bob.Status = Statuses.ClientStatusGeneral.Offline;
            WaitFor(() => bob.State == ClientState.Offline && bobSeenByAlice.State == Statuses.ClientStatusGeneral.Offline);
            alice.Status = Statuses.ClientStatusGeneral.Offline;
            WaitFor(() => alice.State == ClientState.Offline);
        }

        [Fact]
        public void WrongPasswordEndsOffline()
        {
            TorvonoProfile first = SignIn("carol@mail.test", "right");
            WaitFor(() => first.State == ClientState.Online);
            first.Status = Statuses.ClientStatusGeneral.Offline;
            WaitFor(() => first.State == ClientState.Offline);

            TorvonoProfile second = SignIn("carol@mail.test", "wrong");
            // Right after Status is set, the profile is still connecting; the refusal comes later
            // through the UI thread.
            Assert.Equal(ClientState.Connecting, second.State);
            WaitFor(() => second.State == ClientState.Offline);
            // The refusal also resets the requested status to Offline, not just the connection
            // state.
            Assert.Equal(Statuses.ClientStatusGeneral.Offline, second.Status);
        }

        // The app's statistics go to the server with the statistics login (AppStatistics.Save sends them that way).
        [Fact]
        public void TheStatisticsLoginCarriesTheAppsStatistics()
        {
            // The statistics login uses logName as both login and password, with StatisticsMode
            // set.
            var statistics = new TorvonoProfile { Login = TELDERIA.Data.AppStatistics.logName, Password = TELDERIA.Data.AppStatistics.logName, StatisticsMode = true };
            Online(statistics);
            // Waits until the server's statistics for that login contain the app's own statistics
            // Guid.
            WaitFor(() => server.StatisticsOf("statistics").Contains("44=" + TELDERIA.Data.AppData.Instance.Statistics.Guid));
        }
    }
}
