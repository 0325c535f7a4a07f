/*
 * Drives the app on a simulated device against replacement Wim and Torvono servers, while the
 * other side of each exchange (carol or bob) is a profile running in the test process. The
 * constructor starts the servers, routes web traffic and certificate checks to them and points
 * Torvono at their port, all before the device is built. Each test therefore starts on a fresh
 * device that is past the tutorial. Tests send taps and typing and block on Expect for screen
 * text, while WaitFor polls the in-process profile until the servers have delivered what the
 * device sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using TELDERIA;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using TELDERIA.Server.Wim;
using TELDERIA.Stubs.Servers;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    // Search, adding with authorisation, profiles and the microblog on the device with ann; the other account is of this process.
    public class ContactsTest : IDisposable
    {
        /// <summary>
        /// Holds the replacement servers' request log; the unchanged-save test searches it for the
        /// profile update call.
        /// </summary>
        readonly System.IO.StringWriter requests = new System.IO.StringWriter();
        readonly ReplacementServers servers;
        readonly Device device;

        public ContactsTest()
        {
            servers = ReplacementServers.Start(log: requests);
            // Every WebRequest that has no proxy of its own now goes through the replacement
            // servers.
            WebRequest.DefaultWebProxy = servers.Proxy;
            // A certificate passes exactly when the replacement servers report it as their own;
            // the other arguments are ignored.
            ServicePointManager.ServerCertificateValidationCallback = (o, c, ch, e) => servers.IsOwnCertificate(c);
            // This is set before the device is built below, so it already holds when the app
            // starts.
            Environment.SetEnvironmentVariable("TORVONO_SERVER", "127.0.0.1:" + servers.TorvonoPort);
            servers.Wim.MaxHoldMilliseconds = 1000;
            device = new Device(servers);
            device.SkipTutorial();
        }

        public void Dispose()
        {
            // Signing out comes first; the servers are disposed last, after the device built on
            // them.
            SignOut();
            device.Dispose();
            servers.Dispose();
        }

        /// <summary>
        /// Returns only once carol's state is Online, so callers can update or query her at once.
        /// It does not wait for her groups, so callers that index Groups[0] wait for them
        /// separately.
        /// </summary>
        static WimProfile Carol()
        {
            var carol = new WimProfile { Login = "carol@mail.test", Password = "c-pass" };
            Online(carol);
            WaitFor(() => carol.State == ClientState.Online);
            return carol;
        }

        [Fact]
        public void AMemberFoundBySearchShowsItsProfileAndIsAddedAskedAgainAndSeenOnceItAccepts()
        {
            WimProfile carol = Carol();
            // The search below finds carol by this first name, and the details tab shows this
            // about text.
            carol.UpdateProfile(new Dictionary<string, string> { { "firstName", "Caroline" }, { "aboutMe", "likes sailing" } });
            device.SignInWim("ann@mail.test", "a-pass");

            device.Send("tap search", "type Keyword nobody-here{enter}");
            device.Expect("Nobody found");
            device.Send("type Keyword carol{enter}");
            device.Expect("- Caroline | carol@mail.test");
            device.Send("tap contact info");
            device.Expect("== /Core;component/UI/IcqUI/ProfilePage.xaml");
            device.Expect("  Caroline");
            device.Send("tap details");
            device.Expect("- About | likes sailing");

            device.Send("back", "tap add to contacts", "type AuthRequest may I add you?", "tap Add contact");
            device.Expect("[message box] Contact added.");
            // The pattern match also covers the time before carol's list holds ann, when
            // GetContactById gives null.
            WaitFor(() => carol.GetContactById("ann@mail.test") is ContactBase c && c.AuthRequest != null && c.AuthRequest.Message == "may I add you?");
            device.Send("back");
            // Until carol answers, she stays Offline in ann's list and her hold menu offers Add
            // contact again.
            device.Expect("  - Caroline | Offline   hold: (Add contact)");

            // Until Carol answers, the list offers to ask again (RequestAuthControl); her yes shows her presence.
            device.Send("tap Add contact Caroline", "type textRequestText please", "tap AcceptResendAuthRequest");
            device.Expect("[message box] Authorization request sent.");
            WaitFor(() => carol.GetContactById("ann@mail.test").AuthRequest.Message == "please");
            // The wait above makes sure the second request has arrived before carol says yes,
            // which turns her line to Online.
            carol.AuthReply(carol.GetContactById("ann@mail.test"), true);
            device.Expect("  - Caroline | Online");
        }

        // carol asks ann, who answers from the banner; carol's answer to ann's own request then shows in the open chat.
        [Theory]
        [InlineData("ICQ", "mail.test")]
        [InlineData("Agent", "mbox.example")]
        public void ARequestIsAnsweredOnItsPageFromTheBanner(string type, string domain)
        {
            // Each row runs the same flow with its own login domain, so both logins belong to the
            // server that the type signs into.
            string annsLogin = "ann@" + domain, carolsLogin = "carol@" + domain;
            device.SignIn(type, annsLogin, "a-pass");
            ProfileBase carol = type == "ICQ" ? new WimProfile { Login = carolsLogin, Password = "c-pass" } : new TorvonoProfile { Login = carolsLogin, Password = "c-pass" };
            Online(carol);
            // Groups must also be non-empty, because AddContact below indexes Groups[0].
            WaitFor(() => carol.State == ClientState.Online && carol.Groups.Count > 0);
            carol.AddContact(carol.Groups[0], annsLogin, null, "hi ann");
            device.Expect("popup:\n  " + carolsLogin + "\n  hi ann");
            device.Send("tap " + carolsLogin);
            device.Expect("== /Core;component/UI/IncomingAuthRequestPage.xaml\nAUTHORIZATION REQUEST\n" + carolsLogin + "\nasks you for authorization\nhi ann");
            device.Send("tap Accept");
            device.Expect("== /Core;component/UI/ChatPage.xaml");
            // The null check comes first because carol's list may not hold ann yet.
            WaitFor(() => carol.GetContactById(annsLogin) != null && carol.GetContactById(annsLogin).State == Statuses.ClientStatusGeneral.Online);
            // Waits until a request from ann has been recorded on carol's side before carol
            // answers it.
            WaitFor(() => carol.GetContactById(annsLogin).AuthRequest != null);
            carol.AuthReply(carol.GetContactById(annsLogin), true);
            // The open chat shows carol's presence turning to Online while the message box stays
            // empty.
            device.Expect("  Online\n[MessageText: ]");
        }

        // A request left unanswered (back from its page, back from the chat) lets the list be reached, where one asked again shows.
        [Fact]
        public void ARequestAskedAgainReachesTheListAfterTheFirstWasLeftUnanswered()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            WimProfile carol = Carol();
            WaitFor(() => carol.Groups.Count > 0);
            carol.AddContact(carol.Groups[0], "ann@mail.test", null, "hi ann");
            device.Expect("popup:\n  carol@mail.test\n  hi ann");
            device.Send("tap carol@mail.test");
            device.Expect("== /Core;component/UI/IncomingAuthRequestPage.xaml");
            // Leaving the request page unanswered lands in the chat, and leaving the chat reaches
            // the main page.
            device.Send("back");
            device.Expect("== /Core;component/UI/ChatPage.xaml");
            device.Send("back");
            device.Expect("== /Core;component/UI/MainPage.xaml");
            // A second request must raise a new banner on the main page, so the first one left
            // unanswered does not block it.
            carol.AuthRequest(carol.GetContactById("ann@mail.test"), "");
            device.Expect("popup:\n  carol@mail.test\n  You were added to a contact list.");
        }

        // The chat opened for a contact added from the Torvono search is the list's own, whose presence follows.
        [Fact]
        public void AContactAddedFromTheTorvonoSearchChatsWithItsPresence()
        {
            device.SignIn("Agent", "ann@mbox.example", "a-pass");
            var carol = new TorvonoProfile { Login = "carol@mbox.example", Password = "c-pass" };
            Online(carol);
            WaitFor(() => carol.State == ClientState.Online && carol.Groups.Count > 0);
            // A search with the address field empty is refused.
            device.Send("tap search", "tap Search");
            device.Expect("Invalid address");
            device.Send("type UIN carol@mbox.example", "tap Search");
            device.Expect("- carol   hold: (info) (add)");
            device.Send("tap add", "type AuthRequest hi carol", "tap Add contact");
            device.Expect("[message box] Contact added.");
            // carol accepts only after ann's request has reached her.
            WaitFor(() => carol.GetContactById("ann@mbox.example") != null && carol.GetContactById("ann@mbox.example").AuthRequest != null);
            carol.AuthReply(carol.GetContactById("ann@mbox.example"), true);
            // The two backs return to the main page, so the chat is opened from the list entry
            // that carries carol's accepted presence.
            device.Send("back", "back", "tap carol");
            device.Expect("pivot: <carol>\n  Online");
        }

        // A list chosen on a Torvono contact's profile page reaches the server; the page's menu then offers to leave it.
        [Fact]
        public void TheInvisibleListIsChosenOnTheContactsProfilePage()
        {
            // The cast gives access to the stub-only methods that seed and inspect ann's list on
            // the server.
            var torvono = (TorvonoServer)servers.Torvono;
            torvono.AddContact("ann@mbox.example", "bob@mbox.example", null);
            device.SignIn("Agent", "ann@mbox.example", "a-pass");
            device.Send("tap Contact info bob", "tap Add to invisible list");
            // Once bob is on the invisible list, the menu offers to remove him from it instead of
            // adding him.
            device.Expect("menu: (Move to group) (Add to visible list) (Remove from invisible list) (Add to ignore list)");
            // The stub's own description of bob's entry must match exactly, which shows that the
            // choice reached the server and not only the page.
            Assert.Equal("bob in General flags 4", torvono.ListedAs("ann@mbox.example", "bob@mbox.example"));
        }

        [Fact]
        public void TheListIsEditedFromTheMainPageAndTheServerKeepsIt()
        {
            servers.Wim.AddBuddy("ann@mail.test", "bob@mail.test");
            Carol();
            device.SignInWim("ann@mail.test", "a-pass");
            // Adds carol into a new group, Friends, made from the group picker. Tapping Add
            // contact the first time, with no request text, is refused.
            device.Send("tap search", "type Keyword carol{enter}", "tap add to contacts", "tap select group", "tap new group", "type textBox1 Friends", "tap Accept", "tap Add contact");
            device.Expect("[message box] Enter a request message.");
            device.Send("type AuthRequest hi", "tap Add contact");
            device.Expect("[message box] Contact added.");
            device.Send("back", "tap Move bob@mail.test", "tap Friends", "tap Move to group");
            device.Expect("  - Friends   hold: (Rename) (Remove)\n  - bob@mail.test");
            // Renames bob to Bobby and the group to Pals.
            device.Send("tap Rename bob@mail.test", "type RenameText Bobby", "tap AcceptRename", "tap Rename Friends", "type RenameText Pals", "tap AcceptRename");
            device.Expect("  - Pals   hold: (Rename) (Remove)\n  - Bobby");
            // Removing carol asks for confirmation; afterwards the list ends with Bobby, and carol
            // is gone.
            device.Send("tap Remove carol@mail.test");
            device.Expect("[message box] Remove carol@mail.test from the contact list?");
            device.Expect("  - Bobby | Offline   hold: (Contact info) (Move) (Rename) (Remove)\napp bar");
            device.Quit();

            // This device is built without the first device's storage, so the groups and names it
            // shows after sign-in can only come from the servers.
            using (var phone = new Device(servers))
            {
                phone.SkipTutorial();
                phone.SignInWim("ann@mail.test", "a-pass");
                phone.Expect("  - Pals   hold: (Rename) (Remove)\n  - Bobby | Offline   hold: (Contact info) (Move) (Rename) (Remove)\napp bar");
            }
        }

        [Fact]
        public void TheOwnProfileIsSavedToTheServerAndSeenByOthers()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            device.Send("tap settings", "tap profiles", "tap ann@mail.test");
            device.Expect("== /Core;component/UI/ICQUI/MyProfilePage.xaml");
            device.Send("type FirstName Anne", "type AboutMe sings", "tap Languages", "tap English", "back");
            device.Expect("(English)");
            device.Send("tap Phones", "type PhoneNumber1 5551234", "tap AcceptButton");
            device.Expect("5551234)");
            device.Send("type AddressEditor.textBox1 Lisbon", "type JobEditor.textBox2 Acme, Inc", "type StudyEditor.textBox1 2001", "tap save");
            device.Expect("== /Core;component/UI/Settings/SettingsProfilesPage.xaml");

            WimProfile carol = Carol();
            MemberDirProfile seen = null;
            // The event is static and may fire for other lookups, so only the reply tagged look is
            // kept.
            EventHandler<DataEventArgs<GetMemberDirResponse>> got = (s, e) => { if (e.Data.Tag as string == "look") seen = e.Data.data.infoArray[0].Profile; };
            WimProfile.ContactFullInfoReceived += got;
            carol.GetUserInfo("ann@mail.test", "look");
            WaitFor(() => seen != null);
            // Unsubscribing here keeps the static handler from outliving this test.
            WimProfile.ContactFullInfoReceived -= got;
            Assert.Equal("Anne", seen.FirstName);
            Assert.Equal("sings", seen.AboutMe);
            // Choosing English is stored as ENG in the first language slot.
            Assert.Equal("ENG", seen.Lang1);
            // Only the end of the number is checked, so a prefix added on the way does not fail
            // the test; Single also requires exactly one phone.
            Assert.EndsWith("5551234", seen.Phones.Single().PhoneNumber);
            Assert.Equal("Lisbon", seen.HomeAddress.Single().City);
            Assert.Equal("Acme, Inc", seen.Jobs.Single().Company);
            Assert.Equal(2001, seen.Studies.Single().StudiesYear);
        }

        // The Torvono account takes its name from its sign-in and its own profile, also when it signs in again at the next start.
        [Fact]
        public void TheTorvonoAccountIsNamedFromItsOwnProfile()
        {
            ((TorvonoServer)servers.Torvono).SetProfile("ann@mbox.example", "Nickname", "Annie");
            device.SignIn("Agent", "ann@mbox.example", "a-pass");
            // Quit must report that the app closed, so the storage reused below is what a full run
            // left behind.
            Assert.Contains("[app closed]", device.Quit());
            // Built on the first device's storage, the app starts already signed in, as the pivot
            // shows without any sign-in step.
            using (var again = new Device(servers, device.Storage))
            {
                again.Expect("pivot: <");
                again.Send("tap settings", "tap profiles", "tap ann@mbox.example");
                // The output of both expectations is kept, so no error may appear between opening
                // the page and the name showing.
                string page = again.Expect("== /Core;component/UI/AgentUI/AgentContactProfilePage.xaml");
                page += again.Expect("  Annie");
                Assert.DoesNotContain("[error]", page);
            }
        }

        // Saving the own profile with nothing changed sends nothing.
        [Fact]
        public void TheOwnProfileSavedWithNothingChangedSendsNothing()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            device.Send("tap settings", "tap profiles", "tap ann@mail.test");
            device.Expect("== /Core;component/UI/ICQUI/MyProfilePage.xaml");
            // Waits for the empty first-name field, so save is tapped only once the page has
            // loaded.
            device.Expect("[FirstName: ]");
            device.Send("tap save");
            device.Expect("== /Core;component/UI/Settings/SettingsProfilesPage.xaml");
            Assert.DoesNotContain("memberDir/update", requests.ToString());
        }

        [Fact]
        public void APostFromThePostPageReachesTheContacts()
        {
            var torvono = (TorvonoServer)servers.Torvono;
            torvono.AddContact("ann@mbox.example", "bob@mbox.example", null);
            torvono.AddContact("bob@mbox.example", "ann@mbox.example", null);
            var bob = new TorvonoProfile { Login = "bob@mbox.example", Password = "b-pass" };
            Online(bob);
            device.SignIn("Agent", "ann@mbox.example", "a-pass");
            // bob's list must hold ann before the post, so that the microblog lands on that
            // contact.
            WaitFor(() => bob.GetContactById("ann@mbox.example") != null);

            device.Send("tap settings", "tap profiles", "tap ann@mbox.example");
            device.Expect("== /Core;component/UI/AgentUI/AgentContactProfilePage.xaml");
            device.Send("tap Post");
            device.Expect("== /Core;component/UI/AgentUI/PostMicroblogPage.xaml");
            device.Send("type textboxMicroblog off to the sea", "tap Post");
            // Microblog stays null until a post arrives; the null-conditional keeps the wait
            // polling until then.
            WaitFor(() => ((torvonoContact)bob.GetContactById("ann@mbox.example")).Microblog?.Text == "off to the sea");
        }
    }
}
