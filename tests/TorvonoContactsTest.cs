/*
 * Signs two Torvono profiles, ann and bob, into a server started inside the test process. It
 * checks contact editing, authorisation, search, profile data and the microblog, both on the
 * client objects and in the server's own records. Requests whose reply comes as an event go
 * through Answer. Dispose takes both profiles offline before stopping the server.
 */
using System;
using System.Linq;
using TELDERIA;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using TELDERIA.Stubs.Servers;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    // The Torvono contact list, authorisation, search, profiles, microblog and lists, against the in-process server.
    public class TorvonoContactsTest : IDisposable
    {
        /// <summary>
        /// Port 0 is given; the port actually used is read from server.Port after Start.
        /// </summary>
        readonly TorvonoServer server = new TorvonoServer(0);
        readonly TorvonoProfile ann, bob;

        public TorvonoContactsTest()
        {
            server.Start();
            // Set before the sign-ins below, so that they reach this test's server.
            Environment.SetEnvironmentVariable("TORVONO_SERVER", "127.0.0.1:" + server.Port);
            ann = SignIn("ann@mail.test");
            bob = SignIn("bob@mail.test");
        }

        public void Dispose()
        {
            SignOut();
            server.Stop();
        }

        static TorvonoProfile SignIn(string login)
        {
            var profile = new TorvonoProfile { Login = login, Password = "pass" };
            Online(profile);
            // A non-empty group list shows that the server's list has arrived.
            WaitFor(() => profile.State == ClientState.Online && profile.Groups.Count > 0);
            return profile;
        }

        /// <summary>
        /// The handler is added before send runs, so a reply raised during the send is not missed.
        /// The UI thread then runs until the event sets came, and the event's Data is returned.
        /// </summary>
        static T Answer<T>(Action<EventHandler<DataEventArgs<T>>> subscribe, Action send)
        {
            T answer = default(T);
            bool came = false;
            subscribe((s, e) => { answer = e.Data; came = true; });
            send();
            WaitFor(() => came);
            return answer;
        }

        [Fact]
        public void AContactIsAddedWithARequestThenRenamedMovedAndRemovedAndGroupsAreEdited()
        {
            // BuddyAdded carries whether the add failed, so false here means bob was added.
            bool failed = Answer<bool>(h => ProfileBase.BuddyAdded += h, () => ann.AddContact(ann.Groups[0], "bob@mail.test", "Bobby", "may I?"));
            Assert.False(failed);
            WaitFor(() => ann.GetContactById("bob@mail.test") is torvonoContact c && c.DisplayName == "Bobby");
            // The request text reaches bob as an authorisation request on his contact for ann.
            WaitFor(() => bob.GetContactById("ann@mail.test") is torvonoContact c && c.AuthRequest != null);

            ann.AddGroup("Work");
            WaitFor(() => ann.Groups.Any(g => g.Name == "Work"));
            var contact = (torvonoContact)ann.GetContactById("bob@mail.test");
            ann.MoveToGroup(contact, ann.Groups.First(g => g.Name == "Work"));
            WaitFor(() => contact.GroupId == ((torvonoGroup)ann.Groups.First(g => g.Name == "Work")).Id);
            ann.Rename(contact, "Robert");
            // The server keeps name, group and flags in one string, so both the move and the
            // rename show up in it: Robert in Work flags 0.
            WaitFor(() => server.ListedAs("ann@mail.test", "bob@mail.test") == "Robert in Work flags 0");
            ann.RenameGroup(ann.Groups.First(g => g.Name == "Work"), "Job");
            WaitFor(() => server.GroupsOf("ann@mail.test").Contains("Job"));

            ann.RemoveContact(ann.GetContactById("bob@mail.test"));
            // Removal is checked on the server first, then in every one of ann's groups.
            WaitFor(() => server.ListedAs("ann@mail.test", "bob@mail.test") == null);
            WaitFor(() => ann.Groups.SelectMany(g => g.Contacts).All(c => c.Id != "bob@mail.test"));
            // An unknown address makes BuddyAdded report true, which means a failed add.
            Assert.True(Answer<bool>(h => ProfileBase.BuddyAdded += h, () => ann.AddContact(ann.Groups[0], "nobody@mail.test", "", "")));
        }

        [Fact]
        public void AnAcceptedRequestLetsTheAskerSeeThePresence()
        {
            Answer<bool>(h => ProfileBase.BuddyAdded += h, () => ann.AddContact(ann.Groups[0], "bob@mail.test", "", "hello"));
            WaitFor(() => ann.GetContactById("bob@mail.test") != null);
            // Right after the add, bob is online yet shows as Offline to ann, because no request
            // has been accepted yet.
            Assert.Equal(Statuses.ClientStatusGeneral.Offline, ann.GetContactById("bob@mail.test").State);
            WaitFor(() => bob.GetContactById("ann@mail.test") is torvonoContact c && c.AuthRequest != null);

            bob.AuthReply(bob.GetContactById("ann@mail.test"), true);
            WaitFor(() => ann.GetContactById("bob@mail.test").State == Statuses.ClientStatusGeneral.Online);
        }

        [Fact]
        public void SearchFindsByAddressAndByProfileFieldsAndSaysWhenNobodyFits()
        {
            server.SetProfile("bob@mail.test", "FirstName", "Robert");
            server.SetProfile("bob@mail.test", "City", "Lyon");
            server.SetProfile("bob@mail.test", "Sex", "1");

            var byId = Answer<TorvonoProfile.SearchResult>(h => ann.MimSearch += h, () => ann.SideChatContactsSearch("bob@mail.test"));
            Assert.Equal("bob@mail.test", byId.Contacts.Single().Id);
            // The form search with rob and Lyon finds bob alone, whose stored first name is
            // Robert, so the lower-case part matches.
            var byForm = Answer<TorvonoProfile.SearchResult>(h => ann.MimSearch += h, () => ann.SideChatContactsSearch("", "rob", "", "1", 0, 0, "Lyon", "", 0, 0, "", true));
            Assert.Equal("Robert", byForm.Contacts.Single().ExtendedInfo.ExFirstName);
            // Changing the 1 to 2 in the same argument, with no city, finds nobody; the answer
            // still comes, with an empty list.
            var nobody = Answer<TorvonoProfile.SearchResult>(h => ann.MimSearch += h, () => ann.SideChatContactsSearch("", "rob", "", "2", 0, 0, "", "", 0, 0, "", false));
            Assert.Empty(nobody.Contacts);
            // A search with every field empty returns 0 at once, and no event is awaited for it.
            Assert.Equal(0u, ann.SideChatContactsSearch("", "", "", "", 0, 0, "", "", 0, 0, "", false));
        }

        [Fact]
        public void AProfileShowsWhatTheServerKeepsAndTheOwnPageGetsAWebSession()
        {
            server.SetProfile("bob@mail.test", "Nickname", "bobcat");
            server.SetProfile("bob@mail.test", "Birthday", "1990-05-10");
            // Profile data is answered through ContactDataLoaded, with the birthday kept as the
            // server's string.
            var info = Answer<TorvonoProfile.SearchResult>(h => ann.ContactDataLoaded += h, () => ann.GetInfoOperation("bob@mail.test"));
            Assert.Equal("bobcat", info.Contacts.Single().ExtendedInfo.ExNickName);
            Assert.Equal("1990-05-10", info.Contacts.Single().ExtendedInfo.ExBirthday);

            // The own page's web session comes back as a string through UserInfoReceived.
            string session = Answer<string>(h => ann.UserInfoReceived += h, () => ann.GetUserInfo());
            Assert.StartsWith("mpop-", session);
        }

        [Fact]
        public void APostReachesThePostersContactsAndTheListsChangeWhatTheySee()
        {
            // Listing both ways on the server, rather than by request, makes each client receive
            // the other without authorisation.
            server.AddContact("ann@mail.test", "bob@mail.test", null);
            server.AddContact("bob@mail.test", "ann@mail.test", null);
            WaitFor(() => ann.GetContactById("bob@mail.test") != null && bob.GetContactById("ann@mail.test") != null);

            var result = Answer<TorvonoProfile.PostMicroblogResult>(h => bob.PostMicroblogComplete += h, () => bob.PostMicroblog("at the sea", true));
            Assert.Equal(TorvonoProfile.PostMicroblogResult.Success, result);
            Assert.Equal("at the sea", bob.Microblog.Text);
            WaitFor(() => ((torvonoContact)ann.GetContactById("bob@mail.test")).Microblog?.Text == "at the sea");

            // Bob must see ann Online first, so that the later Offline can only come from
            // SetInvisible.
            WaitFor(() => bob.GetContactById("ann@mail.test").State == Statuses.ClientStatusGeneral.Online);
            ann.SetInvisible((torvonoContact)ann.GetContactById("bob@mail.test"), true);
            WaitFor(() => bob.GetContactById("ann@mail.test").State == Statuses.ClientStatusGeneral.Offline);
            WaitFor(() => ((torvonoContact)ann.GetContactById("bob@mail.test")).IsInvisible);
        }
    }
}
