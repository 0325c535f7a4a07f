// Replacement server (a stand-in, not part of the product): the HTTP port, which is also an HTTP proxy that answers CONNECT with its own TLS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace TELDERIA.Stubs.Servers
{
    public sealed class HttpRequest
    {
        public string Method;
        public string Scheme;
        // Host without port; Authority keeps an explicit port.
        public string Host;
        public string Authority;
        public string Path;
        public string Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];
        // Query and form-body parameters in order; a repeated name keeps each value.
        public List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();

        public string BaseUrl
        {
            get { return Scheme + "://" + Authority + "/"; }
        }

        public string this[string name]
        {
            get
            {
                foreach (KeyValuePair<string, string> p in Parameters)
                    if (p.Key == name)
                        return p.Value;
                return null;
            }
        }

        public List<string> All(string name)
        {
            List<string> values = new List<string>();
            foreach (KeyValuePair<string, string> p in Parameters)
                if (p.Key == name)
                    values.Add(p.Value);
            return values;
        }

        internal void ParseParameters(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                Parameters.Add(new KeyValuePair<string, string>(Decode(name), Decode(value)));
            }
        }

        public static string Decode(string s)
        {
            try
            {
                return Uri.UnescapeDataString(s.Replace('+', ' '));
            }
            catch (UriFormatException)
            {
                return s;
            }
        }
    }

    public sealed class HttpResponse
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public byte[] Body = new byte[0];
        public string SetCookie;

        public static HttpResponse Json(string json)
        {
            return new HttpResponse { Body = Encoding.UTF8.GetBytes(json) };
        }

        public static HttpResponse Text(int status, string text)
        {
            return new HttpResponse { Status = status, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
        }
    }

    public sealed class HttpProxyServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private readonly List<Func<HttpRequest, Task<HttpResponse>>> handlers = new List<Func<HttpRequest, Task<HttpResponse>>>();

        public HttpProxyServer(int port, X509Certificate2 certificate)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.certificate = certificate;
        }

        public int Port { get; private set; }

        public TextWriter Log { get; set; }

        // Handlers are asked in the order added; the first that returns a response answers.
        public void AddHandler(Func<HttpRequest, Task<HttpResponse>> handler)
        {
            lock (handlers)
                handlers.Add(handler);
        }

        public void Start()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        public void Dispose()
        {
            listener.Stop();
        }

        public static X509Certificate2 CreateCertificate()
        {
            using (RSA rsa = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=Replacement servers", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                names.AddDnsName("localhost");
                names.AddIpAddress(IPAddress.Loopback);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using (X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                    return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
            }
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    Reader reader = new Reader(stream);
                    string scheme = "http";
                    string tunnel = null;
                    while (true)
                    {
                        HttpRequest request = await ReadRequest(reader, stream, scheme, tunnel);
                        if (request == null)
                            return;
                        // Unlike a standard HTTP proxy, which answers CONNECT by opening a TCP
                        // connection to the requested host and relaying bytes both ways, this stub
                        // opens no connection: it ends the TLS itself with its own certificate,
                        // then reads the tunnelled requests and answers them from its handlers,
                        // using the CONNECT authority as their host.
                        if (request.Method == "CONNECT")
                        {
                            byte[] ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                            await stream.WriteAsync(ok, 0, ok.Length);
                            SslStream ssl = new SslStream(stream, false);
                            await ssl.AuthenticateAsServerAsync(certificate, false, false);
                            stream = ssl;
                            reader = new Reader(ssl);
                            scheme = "https";
                            tunnel = request.Authority;
                            continue;
                        }
                        HttpResponse response = await Dispatch(request);
                        string connection;
                        request.Headers.TryGetValue("Connection", out connection);
                        bool keepAlive = !string.Equals(connection, "close", StringComparison.OrdinalIgnoreCase);
                        StringBuilder head = new StringBuilder();
                        head.Append("HTTP/1.1 ").Append(response.Status).Append(response.Status == 200 ? " OK" : " Status").Append("\r\n");
                        head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
                        if (response.SetCookie != null)
                            head.Append("Set-Cookie: ").Append(response.SetCookie).Append("\r\n");
                        head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
                        head.Append("Cache-Control: no-cache\r\n");
                        head.Append(keepAlive ? "Connection: keep-alive\r\n\r\n" : "Connection: close\r\n\r\n");
                        byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
                        await stream.WriteAsync(headBytes, 0, headBytes.Length);
                        await stream.WriteAsync(response.Body, 0, response.Body.Length);
                        await stream.FlushAsync();
                        if (!keepAlive)
                            return;
                    }
                }
                catch (Exception)
                {
                    // The peer went away or spoke something else; the connection is simply dropped.
                }
            }
        }

        private async Task<HttpResponse> Dispatch(HttpRequest request)
        {
            Func<HttpRequest, Task<HttpResponse>>[] list;
            lock (handlers)
                list = handlers.ToArray();
            HttpResponse response = null;
            try
            {
                foreach (Func<HttpRequest, Task<HttpResponse>> handler in list)
                {
                    response = await handler(request);
                    if (response != null)
                        break;
                }
                if (response == null)
                    response = HttpResponse.Text(404, "No replacement server for " + request.Host + request.Path);
            }
            catch (Exception ex)
            {
                response = HttpResponse.Text(500, ex.ToString());
            }
            TextWriter log = Log;
            if (log != null)
                lock (log)
                    log.WriteLine("{0} {1}://{2}{3} -> {4}", request.Method, request.Scheme, request.Authority, request.Path, response.Status);
            return response;
        }

        private static async Task<HttpRequest> ReadRequest(Reader reader, Stream stream, string scheme, string tunnel)
        {
            string line = await reader.ReadLine();
            while (line != null && line.Length == 0)
                line = await reader.ReadLine();
            if (line == null)
                return null;
            string[] parts = line.Split(' ');
            if (parts.Length < 2)
                return null;
            HttpRequest request = new HttpRequest { Method = parts[0].ToUpperInvariant(), Scheme = scheme };
            string header;
            while ((header = await reader.ReadLine()) != null && header.Length > 0)
            {
                int colon = header.IndexOf(':');
                if (colon > 0)
                    request.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
            }

            string target = parts[1];
            string authority;
            if (request.Method == "CONNECT")
            {
                authority = target.EndsWith(":443", StringComparison.Ordinal) ? target.Substring(0, target.Length - 4) : target;
                target = "/";
            }
            else if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                // A forward proxy would pass an absolute-form request on to the origin server it
                // names; this stub keeps only the scheme, the authority (without a default port)
                // and the path and query, and answers from its own handlers.
                Uri uri = new Uri(target);
                request.Scheme = uri.Scheme;
                authority = uri.IsDefaultPort ? uri.Host : uri.Authority;
                target = uri.PathAndQuery;
            }
            else
            {
                string host;
                request.Headers.TryGetValue("Host", out host);
                authority = tunnel ?? host ?? "localhost";
            }
            request.Authority = authority;
            int portColon = authority.LastIndexOf(':');
            request.Host = portColon > 0 && authority.IndexOf(']') < portColon ? authority.Substring(0, portColon) : authority;
            int question = target.IndexOf('?');
            request.Path = question < 0 ? target : target.Substring(0, question);
            request.Query = question < 0 ? "" : target.Substring(question + 1);
            request.ParseParameters(request.Query);

            string expect, length, encoding;
            if (request.Headers.TryGetValue("Expect", out expect) && expect.StartsWith("100", StringComparison.Ordinal))
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                await stream.WriteAsync(cont, 0, cont.Length);
            }
            if (request.Headers.TryGetValue("Transfer-Encoding", out encoding) && encoding.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                MemoryStream body = new MemoryStream();
                while (true)
                {
                    string size = await reader.ReadLine();
                    int semicolon = size.IndexOf(';');
                    int n = int.Parse(semicolon < 0 ? size.Trim() : size.Substring(0, semicolon).Trim(), NumberStyles.HexNumber);
                    if (n == 0)
                    {
                        while (!string.IsNullOrEmpty(await reader.ReadLine()))
                        {
                        }
                        break;
                    }
                    byte[] chunk = await reader.ReadBytes(n);
                    body.Write(chunk, 0, chunk.Length);
                    await reader.ReadLine();
                }
                request.Body = body.ToArray();
            }
            else if (request.Headers.TryGetValue("Content-Length", out length))
            {
                request.Body = await reader.ReadBytes(int.Parse(length, CultureInfo.InvariantCulture));
            }
            string contentType;
            request.Headers.TryGetValue("Content-Type", out contentType);
            if (request.Body.Length > 0 && (contentType == null || contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)))
                request.ParseParameters(Encoding.UTF8.GetString(request.Body));
            return request;
        }

        // A small buffered reader of lines and bytes over the connection's stream.
        private sealed class Reader
        {
            private readonly Stream stream;
            private readonly byte[] buffer = new byte[8192];
            private int position;
            private int count;

            public Reader(Stream stream)
            {
                this.stream = stream;
            }

            private async Task<bool> Fill()
            {
                position = 0;
                count = await stream.ReadAsync(buffer, 0, buffer.Length);
                return count > 0;
            }

            public async Task<string> ReadLine()
            {
                MemoryStream line = new MemoryStream();
                while (true)
                {
                    if (position >= count && !await Fill())
                        return line.Length > 0 ? Encoding.ASCII.GetString(line.ToArray()) : null;
                    byte b = buffer[position++];
                    if (b == '\n')
                        break;
                    if (b != '\r')
                        line.WriteByte(b);
                }
                return Encoding.ASCII.GetString(line.ToArray());
            }

            public async Task<byte[]> ReadBytes(int n)
            {
                byte[] result = new byte[n];
                int done = 0;
                while (done < n)
                {
                    if (position >= count && !await Fill())
                        throw new EndOfStreamException();
                    int take = Math.Min(n - done, count - position);
                    Array.Copy(buffer, position, result, done, take);
                    position += take;
                    done += take;
                }
                return result;
            }
        }
    }
}
