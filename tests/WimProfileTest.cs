/*
 * Runs Wim profiles of this process against the shared servers with no device process. It covers
 * sign-in, buddy lists, held and live messages, typing, status, unknown senders, a refused
 * password, and two pages opened straight in the frame. The constructor sends the process's web
 * requests through the servers' proxy and decides certificates with IsOwnCertificate. SignIn only
 * starts the sign-in, and each test waits for the state it needs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using TELDERIA.Server;
using TELDERIA.Server.Wim;
using TELDERIA.Stubs.Servers;
using TELDERIA.UI;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    public class WimProfileTest : IDisposable
    {
        readonly ReplacementServers servers = ReplacementServers.Start();

        public WimProfileTest()
        {
            // The app's hosts stay as the code names them; the requests reach the servers through their proxy.
            WebRequest.DefaultWebProxy = servers.Proxy;
            ServicePointManager.ServerCertificateValidationCallback = (o, c, ch, e) => servers.IsOwnCertificate(c);
            servers.Wim.MaxHoldMilliseconds = 1000;
        }

        public void Dispose()
        {
            SignOut();
            servers.Dispose();
        }

        /// <summary>
        /// This SignIn does not wait, unlike the others, so the wrong-password test can see the
        /// state right after Status is set.
        /// </summary>
        static WimProfile SignIn(string login, string password)
        {
            var profile = new WimProfile { Login = login, Password = password };
            Online(profile);
            return profile;
        }

        [Fact]
        public void SignsInGetsItsBuddyListAndExchangesMessagesStatusAndTyping()
        {
            servers.Wim.AddBuddy("alice@mail.test", "bob@mail.test");
            servers.Wim.AddBuddy("bob@mail.test", "alice@mail.test");
            WimProfile alice = SignIn("alice@mail.test", "a-pass");
            WaitFor(() => alice.State == ClientState.Online && alice.GetContactById("bob@mail.test") != null);
            ContactBase bob1 = alice.GetContactById("bob@mail.test");

            // A message to an offline buddy is held and delivered at its sign-in.
            alice.SendMessage(bob1, "while you were away");
            WimProfile bob = SignIn("bob@mail.test", "b-pass");
            WaitFor(() => bob.State == ClientState.Online && bob.GetContactById("alice@mail.test") != null);
            ContactBase alice1 = bob.GetContactById("alice@mail.test");
            WaitFor(() => LastText(alice1) == "while you were away");
            // Alice's contact for bob rises above Offline once bob is signed in.
            WaitFor(() => bob1.State > Statuses.ClientStatusGeneral.Offline);

            bob.SendMessage(alice1, "hello alice");
            WaitFor(() => LastText(bob1) == "hello alice");
            Assert.True(bob1.UnreadMessagesCounter > 0);

            // Typing from the buddy's session reaches the contact.
            var typing = WebRequest.Create(bob.ApiBaseUrl + "im/setTyping?f=json&aimsid=" + bob.SessionState.data.aimsid + "&t=alice@mail.test&typingStatus=typing");
            // The response is disposed at once, since only the server's side effect is needed.
            typing.GetResponse().Dispose();
            WaitFor(() => ((WimContact)bob1).IsTyping);

            // Each status change of bob is checked on alice's contact for him.
            bob.Status = Statuses.ClientStatusGeneral.Away;
            WaitFor(() => bob1.State == Statuses.ClientStatusGeneral.Away);

            bob.Status = Statuses.ClientStatusGeneral.Offline;
            WaitFor(() => bob1.State == Statuses.ClientStatusGeneral.Offline);
            Assert.Equal("offline", servers.Wim.GetState("bob@mail.test"));
            alice.Status = Statuses.ClientStatusGeneral.Offline;
            WaitFor(() => alice.State == ClientState.Offline);
        }

        [Fact]
        public void MessageFromSomeoneNotInTheListArrivesInTheNotInListGroup()
        {
            // Only gina lists finn, so to finn, gina is not in the list.
            servers.Wim.AddBuddy("gina@mail.test", "finn@mail.test");
            WimProfile finn = SignIn("finn@mail.test", "f-pass");
            WimProfile gina = SignIn("gina@mail.test", "g-pass");
            WaitFor(() => finn.State == ClientState.Online && gina.State == ClientState.Online && gina.GetContactById("finn@mail.test") != null);

            gina.SendMessage(gina.GetContactById("finn@mail.test"), "who am I?");
            // Finn gets a contact for gina only when her message comes, so the null check comes
            // first.
            WaitFor(() => finn.GetContactById("gina@mail.test") != null && LastText(finn.GetContactById("gina@mail.test")) == "who am I?");
            Assert.Contains(finn.GetContactById("gina@mail.test"), finn.NotInList.Contacts);

            finn.Status = gina.Status = Statuses.ClientStatusGeneral.Offline;
            WaitFor(() => finn.State == ClientState.Offline && gina.State == ClientState.Offline);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            // The first sign-in with right goes online and then leaves, before the same login is
            // tried with another password.
            WimProfile first = SignIn("carol@mail.test", "right");
            WaitFor(() => first.State == ClientState.Online);
            first.Status = Statuses.ClientStatusGeneral.Offline;
            WaitFor(() => first.State == ClientState.Offline);

            WimProfile second = SignIn("carol@mail.test", "wrong");
            // Right after Status is set, the second profile is Connecting; the refusal only later
            // drops it to Offline.
            Assert.Equal(ClientState.Connecting, second.State);
            WaitFor(() => second.State == ClientState.Offline);
        }

        // No page of the app opens these two: the frame is sent to them as a page of the app would be.
        [Fact]
        public void MoveContactAndEditPhoneNumbersPagesOpenWithTheirElements()
        {
            servers.Wim.AddBuddy("hana@mail.test", "ivan@mail.test");
            WimProfile hana = SignIn("hana@mail.test", "h-pass");
            WaitFor(() => hana.State == ClientState.Online && hana.GetContactById("ivan@mail.test") != null);
            var frame = (PhoneApplicationFrame)Application.Current.RootVisual;
            // The query below names hana by login, so she is added to the app's profiles for this
            // test and removed in finally, which keeps later tests free of her.
            AppData.Instance.Profiles.Add(hana);
            try
            {
                // The contact is handed to MoveContactPage through a static field, which is set
                // before navigating.
                MoveContactPage.Contact = hana.GetContactById("ivan@mail.test");
                frame.Navigate(new Uri("/Core;component/UI/MoveContactPage.xaml", UriKind.Relative));
                WaitFor(() => frame.Content is MoveContactPage);
                var move = (MoveContactPage)frame.Content;
                foreach (string name in new[] { "hyperlinkButton2", "CreateGroupPopup", "CreateGroupControl", "performanceProgressBar1", "performanceProgressBar2" })
                    Assert.NotNull(move.FindName(name));
                // The group picker opens on ivan's current group, General.
                Assert.Equal("General", ((GroupBase)move.listPicker1.SelectedItem).Name);
                Assert.Single(move.ApplicationBar.Buttons);

                // The query gives the profile and the contact's login.
                frame.Navigate(new Uri("/Core;component/UI/EditPhoneNumbersPage.xaml?profile=hana@mail.test&uin=ivan@mail.test", UriKind.Relative));
                // The page is ready only once its static MemberDir is filled, not as soon as it is
                // the frame's content.
                WaitFor(() => frame.Content is EditPhoneNumbersPage && EditPhoneNumbersPage.MemberDir != null);
                var phones = (EditPhoneNumbersPage)frame.Content;
                Assert.Equal("ivan@mail.test", phones.ApplicationTitle.Text);
                // Each of the three phone slots holds a WimPhoneItem, and so does the hint's data
                // context.
                Assert.All(new[] { phones.PhoneItem1, phones.PhoneItem2, phones.PhoneItem3 }, item => Assert.IsType<WimPhoneItem>(item.Content));
                Assert.IsType<WimPhoneItem>(phones.PhoneNumersLimitHint.DataContext);
                Assert.Equal(TELDERIA.Localization.UI.SaveButton, ((Microsoft.Phone.Shell.ApplicationBarIconButton)phones.ApplicationBar.Buttons[0]).Text);
            }
            finally
            {
                AppData.Instance.Profiles.Remove(hana);
            }
        }
    }
}
