using System;
using TELDERIA.Stubs.Servers;
using Xunit;

namespace Tests
{
    // Files sent from a chat and Torvono mail notices, on the device with ann.
    public class FilesTest : IDisposable
    {
        readonly ReplacementServers servers = ReplacementServers.Start();
        readonly Device device;

        public FilesTest()
        {
            servers.Wim.MaxHoldMilliseconds = 1000;
            device = new Device(servers);
            device.SkipTutorial();
        }

        public void Dispose()
        {
            device.Dispose();
            servers.Dispose();
        }

        [Fact]
        public void ALetterShowsABannerThatOpensTheMailboxSignedInUnlessMailNoticesAreOff()
        {
            var torvono = (TorvonoServer)servers.Torvono;
            device.SignIn("Agent", "ann@mbox.example", "a-pass");
            torvono.DeliverLetter("ann@mbox.example", "bob@mbox.example", "Lunch on Friday");
            device.Expect("popup:\n  bob@mbox.example\n  Lunch on Friday");
            device.Send("tap bob@mbox.example");
            device.Expect("[browser] http://pda.mail.service.example/cgi-bin/msglist?folder=0&login=ann%40mbox.example&Mpop=");

            device.Send("tap settings", "tap notifications", "tap checkBoxNewMail", "back", "back");
            device.Expect("> back\n== /Core;component/UI/MainPage.xaml");
            torvono.DeliverLetter("ann@mbox.example", "bob@mbox.example", "Second letter");
            device.Send("wait 2", "screen");
            Assert.DoesNotContain("Second letter", device.Expect("> screen"));
        }
    }
}
