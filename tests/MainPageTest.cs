/*
 * Drives the app's pages through a Device process signed in as ann, while bob and carol are
 * profiles of the test process, and checks that each side sees what the other does. The
 * constructor points this process's web requests and TORVONO_SERVER at the shared servers and
 * makes ann and bob buddies of each other before the device starts. Each test then signs ann in on
 * the screen and bob in this process. Expect reads the device output forward, so the Expect calls
 * must follow the order in which the screen prints.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using TELDERIA.Server.Wim;
using TELDERIA.Stubs.Servers;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    // The main page, the chat, the notifications and the own status, on the device with ann; bob is an account of this process.
    public class MainPageTest : IDisposable
    {
        readonly ReplacementServers servers = ReplacementServers.Start();
        readonly Device device;

        public MainPageTest()
        {
            // Only requests of this process go through the proxy; the device process gets the
            // proxy, certificate and Torvono address through its own environment in Device.
            WebRequest.DefaultWebProxy = servers.Proxy;
            ServicePointManager.ServerCertificateValidationCallback = (o, c, ch, e) => servers.IsOwnCertificate(c);
            Environment.SetEnvironmentVariable("TORVONO_SERVER", "127.0.0.1:" + servers.TorvonoPort);
            servers.Wim.MaxHoldMilliseconds = 1000;
            // Buddies are added in both directions, so each account's list holds the other before
            // anyone signs in.
            servers.Wim.AddBuddy("ann@mail.test", "bob@mail.test");
            servers.Wim.AddBuddy("bob@mail.test", "ann@mail.test");
            // The device's storage is a new temporary directory, so it starts as a first run and
            // has to pass the tutorial.
            device = new Device(servers);
            device.SkipTutorial();
        }

        public void Dispose()
        {
            // Profiles of this process go offline before the device and the servers are disposed.
            SignOut();
            device.Dispose();
            servers.Dispose();
        }

        /// <summary>
        /// Every account signed in here uses the password b-pass. The wait needs ann in the new
        /// profile's list, so this only fits accounts that the constructor made ann's buddies.
        /// </summary>
        static T SignIn<T>(string login) where T : ProfileBase, new()
        {
            var profile = new T { Login = login, Password = "b-pass" };
            Online(profile);
            WaitFor(() => profile.State == ClientState.Online && profile.GetContactById("ann@mail.test") != null);
            return profile;
        }

        [Fact]
        public void ContactListShowsGroupsPresenceAndUnreadCountsAndOpensTheGroupsPopup()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            // The group heading is printed before its contacts. Bob is still Offline because no
            // profile of this process has signed him in yet.
            device.Expect("  - General");
            device.Expect("  - bob@mail.test | Offline");

            WimProfile bob = SignIn<WimProfile>("bob@mail.test");
            device.Expect("  - bob@mail.test | Online");
            bob.SendMessage(bob.GetContactById("ann@mail.test"), "one");
            bob.SendMessage(bob.GetContactById("ann@mail.test"), "two");
            // After the two messages, bob's row shows the unread count 2.
            device.Expect(" | 2   hold:");

            // Tapping a group heading opens a popup with the group's name rather than a page.
            device.Send("tap General");
            device.Expect("popup:\n  General");
        }

        [Fact]
        public void ChatSendsAndShowsRepliesWithSmilesAndLinksAndKeepsTheHistory()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            WimProfile bob = SignIn<WimProfile>("bob@mail.test");
            ContactBase ann = bob.GetContactById("ann@mail.test");
            device.Send("tap bob@mail.test");
            device.Expect("== /Core;component/UI/ChatPage.xaml");

            device.Send("type MessageText hello bob", "tap send");
            WaitFor(() => LastText(ann) == "hello bob");
            bob.SendMessage(ann, "look :) at http://pics.test/cat.");
            string chat = device.Expect("[link: http://pics.test/cat]");
            Assert.Contains("- look | (smile :)) | at | [link: http://pics.test/cat]", chat);

            // Quit closes the device's input, which ends the app, and its last output must report
            // the close.
            Assert.Contains("[app closed]", device.Quit());
            // A new process on the same storage reads ann's saved account and history back, while
            // bob stays online in this process.
            using (var again = new Device(servers, device.Storage))
            {
                // The saved account signs in again with its status, and the list comes with it.
                again.Expect("pivot: <ann@mail.test>");
                again.Expect("  - bob@mail.test");
                again.Send("tap bob@mail.test");
                again.Expect("== /Core;component/UI/ChatPage.xaml");
                again.Expect("- hello bob");
            }
        }

        // Typing in the chat is told to the contact until the message is sent.
        [Fact]
        public void TypingInTheChatIsSeenByTheContactUntilTheMessageIsSent()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            WimProfile bob = SignIn<WimProfile>("bob@mail.test");
            var ann = (WimContact)bob.GetContactById("ann@mail.test");
            device.Send("tap bob@mail.test", "type MessageText hel");
            // Bob's contact for ann must be typing and must also show the localized typing status.
            WaitFor(() => ann.IsTyping && ann.StateMessageEx == TELDERIA.Localization.UI.WimTypingStatusTyping);
            device.Send("tap send");
            // Sending the message ends the typing state and delivers only the typed text.
            WaitFor(() => !ann.IsTyping && LastText(ann) == "hel");
        }

        // A smile chosen from the chat's list is sent as its text and shows as a smile.
        [Fact]
        public void ASmileChosenInTheChatIsSentAndShown()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            WimProfile bob = SignIn<WimProfile>("bob@mail.test");
            device.Send("tap bob@mail.test", "type MessageText hi", "tap smiles", "tap (smile :-))");
            // The smile's text is appended to the message box with no space, giving hi:-).
            device.Expect("[MessageText: hi:-)]");
            device.Send("tap send");
            device.Expect("- hi | (smile :-))");
            // Bob receives the plain text, while the device shows the same text as a smile.
            WaitFor(() => LastText(bob.GetContactById("ann@mail.test")) == "hi:-)");
        }

        [Fact]
        public void ANotificationOpensItsChatFromTheBannerAndFromTheList()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            WimProfile bob = SignIn<WimProfile>("bob@mail.test");
            bob.SendMessage(bob.GetContactById("ann@mail.test"), "are you there");
            device.Expect("popup:");
            device.Expect("are you there");
            device.Send("tap are you there");
            device.Expect("== /Core;component/UI/ChatPage.xaml");

            device.Send("back");
            device.Expect("== /Core;component/UI/MainPage.xaml");
            bob.SendMessage(bob.GetContactById("ann@mail.test"), "hello?");
            device.Expect("hello?");
            device.Send("tap notifications");
            device.Expect("== /Core;component/UI/NotificationsPage.xaml");
            device.Expect("- bob@mail.test | hello?");
            device.Send("tap hello?");
            device.Expect("== /Core;component/UI/ChatPage.xaml");
        }

        // A notification left at quit is read back with the state, tied to the account's own contact again.
        [Fact]
        public void ANotificationLeftAtQuitOpensItsChatAfterARestart()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            // Carol is no buddy of ann, so her sign-in only waits for groups. She is signed in
            // through Online so that SignOut takes her offline.
            var carol = new WimProfile { Login = "carol@mail.test", Password = "c-pass" };
            Online(carol);
            WaitFor(() => carol.State == ClientState.Online && carol.Groups.Count > 0);
            // Adding ann with a request text makes the device show that text as a notification.
            carol.AddContact(carol.Groups[0], "ann@mail.test", null, "let me in");
            device.Expect("let me in");
            Assert.Contains("[app closed]", device.Quit());
            using (var again = new Device(servers, device.Storage))
            {
                again.Expect("pivot: <ann@mail.test>");
                again.Send("tap notifications");
                again.Expect("- carol@mail.test");
                again.Send("tap carol@mail.test");
                again.Expect("== /Core;component/UI/IncomingAuthRequestPage.xaml");
                Assert.DoesNotContain("[error]", again.Quit());
            }
        }

        [Fact]
        public void OwnStatusChosenOnTheStatusPageIsSeenByTheOtherAccount()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            WimProfile bob = SignIn<WimProfile>("bob@mail.test");
            ContactBase ann = bob.GetContactById("ann@mail.test");
            // Ann must be seen Online first, so that the later Away can only come from the status
            // page.
            WaitFor(() => ann.State == Statuses.ClientStatusGeneral.Online);

            device.Send("tap status");
            device.Expect("== /Core;component/UI/SelectStatusPage.xaml");
            device.Send("tap Away");
            device.Expect("== /Core;component/UI/MainPage.xaml");
            WaitFor(() => ann.State == Statuses.ClientStatusGeneral.Away);
        }

        [Fact]
        public void TorvonoPairSeesPresenceAndChats()
        {
            // The servers' Torvono part is cast to reach AddContact, which lists the two accounts
            // for each other on the server.
            var torvono = (TorvonoServer)servers.Torvono;
            torvono.AddContact("ann@mbox.example", "bob@mbox.example", null);
            torvono.AddContact("bob@mbox.example", "ann@mbox.example", null);
            // The Agent choice signs in by login with the Done button, not through the ICQ steps.
            device.SignIn("Agent", "ann@mbox.example", "a-pass");
            // The list row names the contact as bob, not by its whole address.
            device.Expect("  - bob | Offline");

            var bob = new TorvonoProfile { Login = "bob@mbox.example", Password = "b-pass" };
            Online(bob);
            device.Expect("  - bob | Online");
            device.Send("tap bob", "type MessageText hi :)", "tap send");
            // The contact is checked for null first, since LastText reads its history and would
            // throw on a missing contact.
            WaitFor(() => bob.GetContactById("ann@mbox.example") != null && LastText(bob.GetContactById("ann@mbox.example")) == "hi :)");
            bob.SendMessage(bob.GetContactById("ann@mbox.example"), "hey");
            device.Expect("- hey");
        }
    }
}
