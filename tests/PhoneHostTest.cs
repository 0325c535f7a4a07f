using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using TELDERIA.Stubs.Servers;
using Xunit;

namespace Tests
{
    // The app as the device stand-in (stubs/PhoneHost) runs it: its own process and storage, against the given servers.
    sealed class Device : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        int read;

        internal Device(ReplacementServers servers = null, string storage = null)
        {
            var start = new ProcessStartInfo("dotnet", "PhoneHost.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            Storage = storage ?? Directory.CreateTempSubdirectory().FullName;
            start.Environment["XDG_DATA_HOME"] = Storage;
            if (servers != null)
            {
                // As a phone trusts its store, the device trusts the certificate the servers leave for it.
                string certificate = Path.Combine(Storage, "servers.cer");
                File.WriteAllBytes(certificate, servers.Certificate.Export(X509ContentType.Cert));
                start.Environment["REPLACEMENT_SERVERS_CERTIFICATE"] = certificate;
                start.Environment["http_proxy"] = start.Environment["https_proxy"] = servers.ProxyUrl;
                start.Environment["TORVONO_SERVER"] = "127.0.0.1:" + servers.TorvonoPort;
            }
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        internal string Storage { get; private set; }

        internal void Send(params string[] commands)
        {
            foreach (string command in commands)
                process.StandardInput.WriteLine(command);
        }

        // Waits until the screen prints the text (after what was read before) and returns what it printed up to there.
        internal string Expect(string text)
        {
            for (int i = 0; i < 300; i++)
            {
                lock (output)
                {
                    int at = output.ToString().IndexOf(text, read, StringComparison.Ordinal);
                    if (at >= 0)
                    {
                        string shown = output.ToString(read, at + text.Length - read);
                        read = at + text.Length;
                        return shown;
                    }
                }
                Thread.Sleep(100);
            }
            lock (output) Assert.Fail("the screen did not show \"" + text + "\":\n" + output.ToString());
            return null;
        }

        // Ends the app (Closing) and returns the rest of what it printed.
        internal string Quit()
        {
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(60000));
            process.WaitForExit();
            lock (output) return output.ToString(read, output.Length - read);
        }

        // A first start: the tutorial, whose last button goes on to the account-type choice.
        internal void SkipTutorial()
        {
            Expect("== /Core;component/UI/TutorialPage.xaml");
            Send("tap button3");
            Expect("== /Core;component/UI/SelectProfileTypePage.xaml");
        }

        // Signs in from the account-type choice; the main page then invites to push notifications once, which is closed.
        internal void SignIn(string type, string login, string password, bool firstAccount = true)
        {
            if (type == "ICQ")
                Send("tap ICQ", "tap by login", "type textBox1 " + login, "type passwordBox1 " + password, "tap Continue");
            else
                Send("tap Agent", "type textBox1 " + login, "type passwordBox1 " + password, "tap Done");
            Expect("== /Core;component/UI/MainPage.xaml");
            if (!firstAccount)
                return;
            Expect("(Continue)");
            Send("tap button1");
            Expect("> tap button1");
        }

        internal void SignInWim(string login, string password)
        {
            SignIn("ICQ", login, password);
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill(true);
            process.Dispose();
        }
    }

    public class PhoneHostTest
    {
        [Fact]
        public void FirstRunShowsTheTutorialThenTheAccountTypeChoiceWhoseChoicesOpenTheSignInPages()
        {
            using (var device = new Device())
            {
                device.SkipTutorial();
                device.Send("tap Agent");
                device.Expect("== /Core;component/UI/AuthPage.xaml");
                device.Send("back");
                device.Expect("== /Core;component/UI/SelectProfileTypePage.xaml");
                device.Send("tap ICQ");
                device.Expect("== /Core;component/UI/ICQUI/WimPhoneAuthStep1Page.xaml");
                Assert.Contains("[app closed]", device.Quit());
            }
        }
    }
}
