// Replacement servers (stand-ins, not part of the product): `dotnet run --project stubs/Servers [httpPort [torvonoPort]]`.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace TELDERIA.Stubs.Servers
{
    public static class Program
    {
        public const int DefaultHttpPort = 8480;
        public const int DefaultTorvonoPort = 8481;

        public static int Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : DefaultHttpPort;
            int torvonoPort = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : DefaultTorvonoPort;
            TextWriter log = TextWriter.Synchronized(Console.Out);
            using (ReplacementServers servers = ReplacementServers.Start(httpPort, torvonoPort, log))
            {
                servers.Wim.Log = log;
                // The device stand-in (stubs/PhoneHost) trusts the certificate it finds here.
                File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "replacement-servers.cer"), servers.Certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert));
                Console.WriteLine("HTTP and proxy: 127.0.0.1:{0} (set http_proxy and https_proxy to {1})", servers.HttpPort, servers.ProxyUrl);
                Console.WriteLine(servers.TorvonoPort != 0 ? "Torvono: 127.0.0.1:" + servers.TorvonoPort + " (TORVONO_SERVER=127.0.0.1:" + servers.TorvonoPort + ")" : "Torvono: not built in");
                Console.WriteLine("Certificate thumbprint: {0}", servers.CertificateThumbprint);
                Console.WriteLine("Ctrl+C stops. A line \"letter <login> <from> <subject>\" delivers a letter to a Torvono mailbox.");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null)
                    {
                        string[] parts = line.Split(new[] { ' ' }, 4);
                        if (parts.Length == 4 && parts[0] == "letter" && servers.Torvono is TorvonoServer)
                            ((TorvonoServer)servers.Torvono).DeliverLetter(parts[1], parts[2], parts[3]);
                    }
                }) { IsBackground = true }.Start();
                stop.WaitOne();
            }
            return 0;
        }
    }
}
