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
        readonly ReplacementServers servers = ReplacementServers.Start();
        readonly Device device;

        public ContactsTest()
        {
            WebRequest.DefaultWebProxy = servers.Proxy;
            ServicePointManager.ServerCertificateValidationCallback = (o, c, ch, e) => servers.IsOwnCertificate(c);
            Environment.SetEnvironmentVariable("TORVONO_SERVER", "127.0.0.1:" + servers.TorvonoPort);
            servers.Wim.MaxHoldMilliseconds = 1000;
            device = new Device(servers);
            device.SkipTutorial();
        }

        public void Dispose()
        {
            SignOut();
            device.Dispose();
            servers.Dispose();
        }

        static WimProfile Carol()
        {
            var carol = new WimProfile { Login = "carol@mail.test", Password = "c-pass" };
            Online(carol);
            WaitFor(() => carol.State == ClientState.Online);
            return carol;
        }

        [Fact]
        public void AMemberFoundBySearchIsAddedWithARequestAndItsProfileShowsWhatItSaved()
        {
            WimProfile carol = Carol();
            carol.UpdateProfile(new Dictionary<string, string> { { "firstName", "Caroline" }, { "aboutMe", "likes sailing" } });
            device.SignInWim("ann@mail.test", "a-pass");

            device.Send("tap search", "type Keyword nobody-here{enter}");
            device.Expect("Nobody found");
            device.Send("type Keyword carol{enter}");
            device.Expect("- Caroline | carol@mail.test");
            device.Send("tap contact info");
            device.Expect("== /Core;component/UI/IcqUI/ProfilePage.xaml");
            device.Expect("  Caroline");

            device.Send("back", "tap add to contacts", "type AuthRequest may I add you?", "tap Add contact");
            device.Expect("[message box] Contact added.");
            WaitFor(() => carol.GetContactById("ann@mail.test") is ContactBase c && c.AuthRequest != null && c.AuthRequest.Message == "may I add you?");
            device.Send("back");
            device.Expect("  - Caroline | Online");
        }

        [Fact]
        public void TheOwnProfileIsSavedToTheServerAndSeenByOthers()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            device.Send("tap settings", "tap profiles", "tap ann@mail.test");
            device.Expect("== /Core;component/UI/ICQUI/MyProfilePage.xaml");
            device.Send("type FirstName Anne", "type AboutMe sings", "tap save");
            device.Expect("== /Core;component/UI/Settings/SettingsProfilesPage.xaml");

            WimProfile carol = Carol();
            MemberDirProfile seen = null;
            EventHandler<DataEventArgs<GetMemberDirResponse>> got = (s, e) => { if (e.Data.Tag as string == "look") seen = e.Data.data.infoArray[0].Profile; };
            WimProfile.ContactFullInfoReceived += got;
            carol.GetUserInfo("ann@mail.test", "look");
            WaitFor(() => seen != null);
            WimProfile.ContactFullInfoReceived -= got;
            Assert.Equal("Anne", seen.FirstName);
            Assert.Equal("sings", seen.AboutMe);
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
            WaitFor(() => bob.GetContactById("ann@mbox.example") != null);

            device.Send("tap settings", "tap profiles", "tap ann@mbox.example");
            device.Expect("== /Core;component/UI/AgentUI/AgentContactProfilePage.xaml");
            device.Send("tap Post");
            device.Expect("== /Core;component/UI/AgentUI/PostMicroblogPage.xaml");
            device.Send("type textboxMicroblog off to the sea", "tap Post");
            WaitFor(() => ((torvonoContact)bob.GetContactById("ann@mbox.example")).Microblog?.Text == "off to the sea");
        }
    }
}
