using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    // The app as the device stand-in (stubs/PhoneHost) runs it: its own process, its own empty storage.
    public class PhoneHostTest
    {
        // Starts the device with the commands on its input and returns what its screen printed.
        internal static string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", "PhoneHost.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment["XDG_DATA_HOME"] = Directory.CreateTempSubdirectory().FullName;
            using (var device = Process.Start(start))
            {
                device.StandardInput.WriteLine(string.Join("\n", commands));
                device.StandardInput.Close();
                var output = device.StandardOutput.ReadToEndAsync();
                Assert.True(device.WaitForExit(60000));
                return output.Result;
            }
        }

        [Fact]
        public void FirstRunGoesToTheAccountTypeChoiceWhoseChoicesOpenTheSignInPages()
        {
            string screen = Run("tap Agent", "back", "tap ICQ");

            int choice = screen.IndexOf("== /Core;component/UI/SelectProfileTypePage.xaml");
            int torvono = screen.IndexOf("== /Core;component/UI/AuthPage.xaml");
            int back = screen.IndexOf("== /Core;component/UI/SelectProfileTypePage.xaml", torvono);
            int wim = screen.IndexOf("== /Core;component/UI/ICQUI/WimPhoneAuthStep1Page.xaml");
            Assert.True(choice >= 0 && choice < torvono && torvono < back && back < wim, screen);
            Assert.Contains("[app closed]", screen);
        }
    }
}
