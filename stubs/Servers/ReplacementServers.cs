// Replacement servers (stand-ins, not part of the product): starts the HTTP/proxy port and the Torvono port, in-process for tests or from Program.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace TELDERIA.Stubs.Servers
{
    public sealed class ReplacementServers : IDisposable
    {
        private HttpProxyServer http;
        private object torvono;

        private ReplacementServers()
        {
        }

        public int HttpPort
        {
            get { return http.Port; }
        }

        // 0 while no Torvono server runs.
        public int TorvonoPort { get; private set; }

        public HttpProxyServer Http
        {
            get { return http; }
        }

        public WimServer Wim { get; private set; }

        public FilesServer Files { get; private set; }

        // The TorvonoServer instance, when that type is in this assembly.
        public object Torvono
        {
            get { return torvono; }
        }

        // The certificate that answers every https CONNECT; clients trust it by thumbprint.
        public X509Certificate2 Certificate { get; private set; }

        public string CertificateThumbprint
        {
            get { return Certificate.Thumbprint; }
        }

        public string ProxyUrl
        {
            get { return "http://127.0.0.1:" + HttpPort + "/"; }
        }

        public WebProxy Proxy
        {
            get { return new WebProxy(ProxyUrl); }
        }

        // For ServicePointManager.ServerCertificateValidationCallback and the like.
        public bool IsOwnCertificate(X509Certificate certificate)
        {
            return certificate != null && string.Equals(certificate.GetCertHashString(), Certificate.Thumbprint, StringComparison.OrdinalIgnoreCase);
        }

        // Port 0 takes a free port. log, when given, gets one line a request.
        public static ReplacementServers Start(int httpPort = 0, int torvonoPort = 0, TextWriter log = null)
        {
            ReplacementServers servers = new ReplacementServers();
            servers.Certificate = HttpProxyServer.CreateCertificate();
            servers.Wim = new WimServer();
            servers.http = new HttpProxyServer(httpPort, servers.Certificate) { Log = log };
            servers.Files = new FilesServer();
            servers.Wim.FileInfo = servers.Files.Describe;
            servers.http.AddHandler(servers.Wim.HandleAsync);
            servers.http.AddHandler(servers.Files.HandleAsync);
            servers.http.AddHandler(new CookieServer(servers).HandleAsync);
            servers.http.Start();

            // ---- Torvono port: the TorvonoServer class of this project (ctor(int port), Start(), Stop(), Port) is started here when it exists. ----
            Type type = Array.Find(typeof(ReplacementServers).Assembly.GetTypes(), t => t.Name == "TorvonoServer");
            if (type != null)
            {
                servers.torvono = Activator.CreateInstance(type, torvonoPort);
                type.GetMethod("Start", Type.EmptyTypes).Invoke(servers.torvono, null);
                servers.TorvonoPort = (int)type.GetProperty("Port").GetValue(servers.torvono);
                servers.http.AddHandler(((TorvonoServer)servers.torvono).HandleSignupAsync);
            }
            return servers;
        }

        public void Dispose()
        {
            if (torvono != null)
            {
                MethodInfo stop = torvono.GetType().GetMethod("Stop", Type.EmptyTypes);
                if (stop != null)
                    stop.Invoke(torvono, null);
                torvono = null;
            }
            if (http != null)
                http.Dispose();
        }
    }
}
