/*
 * Covers pictures sent from a chat to Wim and Torvono contacts, cancelled and refused uploads,
 * file links inside message text, and Torvono mail banners. Each test gets replacement servers and
 * a device past the tutorial whose picture folder holds a generated photo, which the attach
 * choices pick up. SendPicture drives ann's side and waits on bob's device, and Cached reads bob's
 * picture cache so that a test can wait for the exact bytes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TELDERIA.Stubs.Servers;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    // Files sent from a chat and Torvono mail notices, on the device with ann.
    public class FilesTest : IDisposable
    {
        readonly ReplacementServers servers = ReplacementServers.Start();
        readonly Device device;

        /// <summary>
        /// The same bytes are written to the picture folder and later compared with the upload and
        /// with the cache.
        /// </summary>
        readonly byte[] photo = Picture();

        public FilesTest()
        {
            servers.Wim.MaxHoldMilliseconds = 1000;
            // The photo chooser and the camera of the device give the picture in this folder.
            string pictures = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllBytes(Path.Combine(pictures, "photo.png"), photo);
            // This is set before the device is built, so the app sees the folder from its start.
            Environment.SetEnvironmentVariable("PHONE_PICTURES", pictures);
            device = new Device(servers);
            device.SkipTutorial();
        }

        public void Dispose()
        {
            device.Dispose();
            servers.Dispose();
        }

        // A PNG of 120 kB (three upload chunks): its header and random pixels.
        static byte[] Picture()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 200, 0, 0, 0, 200, 8, 2, 0, 0, 0, 0, 0, 0, 0 });
            var pixels = new byte[120000];
            // The fixed seed gives the same pixels on every run. The 33 header bytes plus 120000
            // pixels make 120033 bytes, about 117.2 KB, which the upload progress shows as 117 KB.
            new Random(7).NextBytes(pixels);
            png.Write(pixels);
            return png.ToArray();
        }

        // The files of the device's picture cache (downloads keep them there); one still being written counts as empty.
        static byte[][] Cached(Device phone)
        {
            // Searches every ImagesCache folder at any depth under the storage. A file that cannot
            // be read becomes an empty array, which never equals the photo, so WaitFor keeps
            // polling instead of failing.
            return Directory.GetDirectories(phone.Storage, "ImagesCache", SearchOption.AllDirectories)
                .SelectMany(d => Directory.GetFiles(d)).Select(f => { try { return File.ReadAllBytes(f); } catch (IOException) { return new byte[0]; } }).ToArray();
        }

        // ann sends the picture from her chat with bob (the chooser, or the camera); bob's device shows it.
        void SendPicture(Device bob, string bobsName, string annsName, string chooser)
        {
            // The chooser argument names the attach option to tap, add or camera; the picked file
            // is listed before done sends it.
            device.Send("tap " + bobsName, "tap attach", "tap " + chooser);
            device.Expect("- photo.png");
            device.Send("tap done");
            bob.Expect("  Incoming image");
            bob.Send("tap " + annsName);
            bob.Expect("  - [picture]");
        }

        [Fact]
        public void APhotoFromTheChatReachesTheWimContactWhoOpensItWithTheSameBytes()
        {
            servers.Wim.AddBuddy("ann@mail.test", "bob@mail.test");
            servers.Wim.AddBuddy("bob@mail.test", "ann@mail.test");
            using (var bob = new Device(servers))
            {
                bob.SkipTutorial();
                bob.SignInWim("bob@mail.test", "b-pass");
                device.SignInWim("ann@mail.test", "a-pass");
                SendPicture(bob, "bob@mail.test", "ann@mail.test", "add");
                // Exactly one link must be stored on the file server, and it must hold the photo
                // byte for byte.
                Assert.Equal(photo, servers.Files.GetFile(servers.Files.LinkIds().Single()));
                WaitFor(() => Cached(bob).Any(f => f.SequenceEqual(photo)));
                bob.Send("tap picture");
                bob.Expect("== /Core;component/UI/ImageViewerPage.xaml?DownloadID=");
            }
        }

        [Fact]
        public void APhotoFromTheCameraReachesTheTorvonoContactAsItsLink()
        {
            var torvono = (TorvonoServer)servers.Torvono;
            torvono.AddContact("ann@mbox.example", "bob@mbox.example", null);
            torvono.AddContact("bob@mbox.example", "ann@mbox.example", null);
            using (var bob = new Device(servers))
            {
                bob.SkipTutorial();
                bob.SignIn("Agent", "bob@mbox.example", "b-pass");
                device.SignIn("Agent", "ann@mbox.example", "a-pass");
                device.Expect("  - bob | Online");
                SendPicture(bob, "bob", "ann", "camera");
                WaitFor(() => Cached(bob).Any(f => f.SequenceEqual(photo)));
            }
        }

        [Fact]
        public void AnUploadIsCancelledMidwayAndATooLargeOneFails()
        {
            // Slowing each chunk lets the cancel arrive partway through, with 50 of the 117 KB
            // sent.
            servers.Files.ChunkDelayMilliseconds = 1500;
            device.SignInWim("ann@mail.test", "a-pass");
            servers.Wim.AddBuddy("ann@mail.test", "bob@mail.test");
            device.Expect("- bob@mail.test | Offline");
            device.Send("tap bob@mail.test", "tap attach", "tap add", "tap done");
            device.Expect("50 KB / 117 KB | (Cancel)");
            device.Send("tap UploadCancelButton");
            device.Expect("  - [picture] | cancelled | (retry)");
            Assert.Empty(servers.Files.LinkIds());

            // A 1000-byte limit is far below the 120033-byte photo, so the next send fails.
            servers.Files.MaxFileSize = 1000;
            device.Send("tap attach", "tap add", "tap done");
            device.Expect("  - [picture] | failed | (retry)");
        }

        [Fact]
        public void AFileLinkInAMessageIsFetchedByItsMetaAndTheTextAroundItStays()
        {
            var texts = new System.Collections.Generic.List<string>();
            var links = new System.Collections.Generic.List<string>();
            // ProcessMessage gives the link to the link callback with json and meta query
            // parameters added, and the words around it to the text callback without their spaces.
            TELDERIA.Server.FilesTeldeRia.FileMessageFilter.ProcessMessage("look http://files.telderia/get/ab12/photo.png here", texts.Add, links.Add);
            Assert.Equal(new[] { "http://files.telderia/get/ab12/photo.png?json=1&meta=1" }, links);
            Assert.Equal(new[] { "look", "here" }, texts);
            links.Clear();
            // A link in the other shape, with the id in a fileId query, is rewritten onto the same
            // files host, with the id as its path.
            TELDERIA.Server.FilesTeldeRia.FileMessageFilter.ProcessMessage("files.icq.net/files/get?fileId=Abc-123xyz", texts.Add, links.Add);
            Assert.Equal(new[] { "http://files.telderia/Abc-123xyz?json=1&meta=1" }, links);
        }

        [Fact]
        public void ALetterShowsABannerThatOpensTheMailboxSignedInUnlessMailNoticesAreOff()
        {
            var torvono = (TorvonoServer)servers.Torvono;
            device.SignIn("Agent", "ann@mbox.example", "a-pass");
            torvono.DeliverLetter("ann@mbox.example", "bob@mbox.example", "Lunch on Friday");
            device.Expect("popup:\n  bob@mbox.example\n  Lunch on Friday");
            device.Send("tap bob@mbox.example");
            // Tapping the banner opens the mailbox list in the browser, with ann's login
            // percent-encoded.
            device.Expect("[browser] http://pda.mail.service.example/cgi-bin/msglist?folder=0&login=ann%40mbox.example&Mpop=");

            device.Send("tap settings", "tap notifications", "tap checkBoxNewMail", "back", "back");
            device.Expect("> back\n== /Core;component/UI/MainPage.xaml");
            torvono.DeliverLetter("ann@mbox.example", "bob@mbox.example", "Second letter");
            // An absence cannot be waited for, so the device waits first, and then the screen dump
            // is searched for the second letter.
            device.Send("wait 2", "screen");
            Assert.DoesNotContain("Second letter", device.Expect("> screen"));
        }
    }
}
