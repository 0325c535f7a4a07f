/*
 * Runs the app end to end on a Device process that talks to replacement servers; each test gets
 * new servers and a new device, already past the tutorial. Steps send UI commands and then Expect
 * screen text. SMS and sign-up codes are read from the servers, and results are checked there
 * (GetPhone, PasswordOf). Environment variables set in this process before a Device is made are
 * passed on to that device, because its start info copies the current environment.
 */
using System;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using TELDERIA.Stubs.Servers;
using TELDERIA.UI;
using Xunit;
using static Tests.Phone;

namespace Tests
{
    // Registration and phones on the device: WIM sign-in with the SMS code, a phone attached to an account, an account
    // made for a phone replaced by an existing one; a Torvono account registered.
    public class PhoneTest : IDisposable
    {
        /// <summary>
        /// A field initializer, so the servers are running before the constructor gives them to the
        /// device.
        /// </summary>
        readonly ReplacementServers servers = ReplacementServers.Start();
        readonly Device device;

        public PhoneTest()
        {
            servers.Wim.MaxHoldMilliseconds = 1000;
            // The device receives the servers' certificate, proxy and Torvono address through its
            // environment.
            device = new Device(servers);
            device.SkipTutorial();
        }

        public void Dispose()
        {
            // SignOut runs first, while the device and the servers are still up.
            SignOut();
            device.Dispose();
            servers.Dispose();
        }

        // The number (the device's country is the United States, +1) gets its code; the code signs in to the
        // account made for it, which is asked for a name.
        void SignInByPhone(string number, Device on = null)
        {
            // Without a device argument, the test's own device is used; the contacts test passes a
            // second one.
            on = on ?? device;
            on.Send("tap ICQ", "type PhoneNumber " + number, "tap Continue");
            on.Expect("Waiting for the SMS code sent to +1" + number);
            // The server keys codes by the number with its country code and no plus, here "1"
            // followed by the number.
            on.Send("type SmsCode " + servers.Wim.GetSmsCode("1" + number), "tap Continue");
            on.Expect("== /Core;component/UI/IcqUI/AskNamePage.xaml");
            on.Send("type textBox1 Pat", "type textBox2 Lee", "tap continue");
            // The pivot header shows the name typed on the previous page.
            on.Expect("pivot: <Pat Lee>");
        }

        [Fact]
        public void AWrongCodeIsRefusedAndTheRightOneSignsInToANewAccountThatIsAskedItsName()
        {
            device.Send("tap ICQ", "type PhoneNumber 5551234567", "tap Continue");
            device.Expect("Waiting for the SMS code sent to +15551234567");
            string code = servers.Wim.GetSmsCode("15551234567");
            // Picks a code that cannot be the right one: 222222 if the server's code is 111111,
            // and 111111 otherwise.
            device.Send("type SmsCode " + (code == "111111" ? "222222" : "111111"), "tap Continue");
            device.Expect("[message box] Agent: Incorrect SMS code.");
            device.Expect("== /Core;component/UI/ICQUI/WimPhoneAuthStep1Page.xaml");
            // Back returns to the account-type choice, where SignInByPhone starts again by tapping
            // ICQ.
            device.Send("back");
            SignInByPhone("5551234567");
        }

        [Fact]
        public void APhoneIsAttachedToASignedInAccountWithItsCode()
        {
            // SignInWim also closes the one-time push notification invite.
            device.SignInWim("ann@mail.test", "a-pass");
            device.Send("tap search", "tap sync phone contacts");
            device.Expect("== /Core;component/UI/IcqUI/AttachPhoneNumberStep1Page.xaml");
            device.Send("type PhoneNumber 5550001111", "tap Continue");
            device.Expect("Waiting for the SMS code sent to +15550001111");
            string code = servers.Wim.GetSmsCode("15550001111");
            device.Send("type SmsCode " + (code == "111111" ? "222222" : "111111"), "tap Continue");
            device.Expect("[message box] Agent: Incorrect SMS code.");
            device.Expect("== /Core;component/UI/IcqUI/AttachPhoneNumberStep1Page.xaml");
            // Continue on the same page asks for a new code, so the code is read from the server
            // again rather than reused.
            device.Send("tap Continue");
            device.Expect("Waiting for the SMS code sent to +15550001111");
            device.Send("type SmsCode " + servers.Wim.GetSmsCode("15550001111"), "tap Continue");
            device.Expect("[message box] Agent: Phone number 15550001111 is now attached to ann@mail.test.");
            // The server stores the attached phone as digits without the plus.
            Assert.Equal("15550001111", servers.Wim.GetPhone("ann@mail.test"));
        }

        // The phone's contacts (PHONE_CONTACTS) go up from an account with a phone: the one with the first device's number
        // comes back in "Phone Contacts" as that account, the other as an SMS contact showing its number.
        [Fact]
        public void PhoneContactsComeBackInTheirGroupAsTheAccountOfTheirNumberOrAsSmsContacts()
        {
            // This account gets 15550002222, the number written with spaces in Bob's line below.
            SignInByPhone("5550002222");
            string contacts = System.IO.Path.Combine(device.Storage, "contacts.txt");
            // Bob's number is written as "+1 555 000 2222" yet is expected to match the account;
            // Carol's numbers match no account.
            System.IO.File.WriteAllLines(contacts, new[] { "Bob;Mobile:+1 555 000 2222", "Carol Diaz;Home:+1 (555) 000-3333;Work:+15550004444" });
            // Set just before the second Device copies the environment, and cleared right after,
            // so only that device reads the file.
            Environment.SetEnvironmentVariable("PHONE_CONTACTS", contacts);
            using (var phone = new Device(servers))
            {
                Environment.SetEnvironmentVariable("PHONE_CONTACTS", null);
                phone.SkipTutorial();
                SignInByPhone("5559990000", phone);
                // button1 closes the push invite, as in Device.SignIn; back returns to the list
                // after the sync.
                phone.Send("tap button1", "tap search", "tap sync phone contacts", "back");
                // Joins what the screen printed from the Phone Contacts header down to the app
                // bar, so the rows lie inside this range.
                string rows = phone.Expect("  - Phone Contacts") + phone.Expect("app bar:");
                Assert.Contains("  - Bob | Online", rows);
                Assert.Contains("  - Carol Diaz | +1 (555) 000-3333", rows);
            }
        }

        [Fact]
        public void AnEmptyNumberIsToldOnTheAttachPage()
        {
            device.SignInWim("ann@mail.test", "a-pass");
            device.Send("tap search", "tap sync phone contacts", "tap Continue");
            // Continue with no number entered leaves the field empty and prints the hint on the
            // page.
            device.Expect("[PhoneNumber: ]\nenter the phone number");
        }

        [Fact]
        public void AnAccountMadeForAPhoneIsReplacedByAnExistingOneThatTakesThePhone()
        {
            SignInByPhone("5559876543");
            device.Send("tap button1", "tap settings", "tap profiles", "tap Pat Lee", "tap replace account");
            device.Expect("== /Core;component/UI/ICQUI/ReplaceAccountPage.xaml");
            device.Send("type textBox1 ann@mail.test", "type passwordBox1 a-pass", "tap Continue");
            device.Expect("pivot: <ann@mail.test>");
            // The phone moves from the account made for it to the existing account.
            Assert.Equal("15559876543", servers.Wim.GetPhone("ann@mail.test"));
        }

        [Fact]
        public void ATorvonoAccountIsRegisteredWithThePhonesCodeOnceItsNameIsFreeAndSignsIn()
        {
            // Points this process at the replacement Torvono server, as Device does for the
            // device.
            Environment.SetEnvironmentVariable("TORVONO_SERVER", "127.0.0.1:" + servers.TorvonoPort);
            var bob = new TorvonoProfile { Login = "bob@mbox.example", Password = "b-pass" };
            // Bob's account is brought online first; the first pass of the loop expects the name
            // bob to be refused as taken.
            Online(bob);
            WaitFor(() => bob.State == ClientState.Online);
            var torvono = (TorvonoServer)servers.Torvono;

            device.Send("tap Agent", "tap register a new account", "type textBox1 bob", "tap Next");
            // Pass one goes through the code step with bob, gets the refusal and goes back twice
            // to type zoe; pass two breaks right after the code.
            foreach (string name in new[] { "bob", "zoe" })
            {
                // The phone number stays the same in both passes, and its sign-up code comes from
                // the server each time.
                device.Send("type passwordBox z-pass", "type textBox1 +15550002222", "tap Next");
                device.Expect("> tap Next");
                device.Expect("== /Core;component/UI/AgentUI/AgentRegStep3aPage.xaml");
                device.Send("type textBox1 " + torvono.SignupCodeOf("+15550002222"), "tap done");
                if (name == "zoe")
                    break;
                device.Expect("[message box] The name bob@mbox.example is taken.");
                device.Send("back", "back", "type textBox1 zoe", "tap Next");
            }
            // The name typed as zoe comes back with the @mbox.example domain.
            device.Expect("[textBox1: zoe@mbox.example]");
            device.Send("tap Done");
            device.Expect("pivot: <zoe@mbox.example>");
            Assert.Equal("z-pass", torvono.PasswordOf("zoe@mbox.example"));
        }

        [Fact]
        public void NumbersOfMoreThanNineDigitsGetTheInternationalPlus()
        {
            // Eleven digits with spaces around them are trimmed and get a plus; a number that
            // already has one is unchanged.
            Assert.Equal("+79001234567", TELDERIA.UI.Helper.NormalizePhoneNumber(" 79001234567 "));
            Assert.Equal("+79001234567", TELDERIA.UI.Helper.NormalizePhoneNumber("+79001234567"));
            // Only seven digits, so it is left as typed, dashes included.
            Assert.Equal("123-45-67", TELDERIA.UI.Helper.NormalizePhoneNumber("123-45-67"));
        }
    }
}
