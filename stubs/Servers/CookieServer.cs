// Replacement server (a stand-in, not part of the product): the Mpop cookie service (/cgi-bin/bfish, /cgi-bin/auth) that MPopCookieProvider signs in to with its Blowfish exchange.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace TELDERIA.Stubs.Servers
{
    public sealed class CookieServer
    {
        // The provider's own key constant (MPopCookieProvider.AJ_BLOW_FISH_KEY).
        private const string Key = "BLOWFISH_KEY_PLACEHOLDER";
        private static readonly Encoding Encoding1251 = CodePagesEncodingProvider.Instance.GetEncoding(1251);

        private readonly ReplacementServers servers;
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // aj token -> login and the password key handed out in step 1, used once in step 2.
        private readonly Dictionary<string, KeyValuePair<string, byte[]>> pending = new Dictionary<string, KeyValuePair<string, byte[]>>();

        public CookieServer(ReplacementServers servers)
        {
            this.servers = servers;
        }

        // The exchange never shows the password to the server, so it must know it beforehand: set here, or the Torvono account's.
        public void SetPassword(string login, string password)
        {
            lock (passwords)
                passwords[login] = password;
        }

        public Task<HttpResponse> HandleAsync(HttpRequest r)
        {
            if (r.Path == "/cgi-bin/bfish")
                return Task.FromResult(Bfish(r));
            if (r.Path == "/cgi-bin/auth")
                return Task.FromResult(Auth(r));
            return Task.FromResult<HttpResponse>(null);
        }

        // Step 1: login enciphered with the fixed key -> "<aj enciphered with the login key>&<password key enciphered with the auth hash>".
        private HttpResponse Bfish(HttpRequest r)
        {
            byte[] data = Convert.FromHexString(r["login"] ?? "");
            Crypt(Encoding1251.GetBytes(Key), data, false);
            string login = Encoding1251.GetString(data).Replace("\0", string.Empty);
            string password = PasswordOf(login);
            if (login.Length == 0 || password == null)
                return HttpResponse.Text(403, "unknown login");

            string aj = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
            string loginKey = login;
            while (loginKey.Length < 56)
                loginKey += login;
            byte[] ajBytes = Encoding1251.GetBytes(aj);
            Crypt(Encoding1251.GetBytes(loginKey.Substring(0, 56)), ajBytes, true);

            string authKey = (aj + Md5(Encoding1251.GetBytes(password)).Substring(0, 16)).ToLower();
            string authHash = Md5(Encoding1251.GetBytes(Md5(Encoding1251.GetBytes(authKey)).ToLower())).ToLower();
            byte[] passwordKey = RandomNumberGenerator.GetBytes(16);
            byte[] encr = (byte[])passwordKey.Clone();
            Crypt(Encoding1251.GetBytes(authHash), encr, true);
            lock (pending)
                pending[aj] = new KeyValuePair<string, byte[]>(login, passwordKey);
            return WithCookie(HttpResponse.Text(200, Hex(ajBytes) + "&" + Hex(encr)), "ajsid=" + aj + "; path=/");
        }

        // Step 2: the password enciphered with the step-1 password key; a match earns the Mpop cookie.
        private HttpResponse Auth(HttpRequest r)
        {
            KeyValuePair<string, byte[]> session;
            lock (pending)
            {
                if (r["id"] == null || !pending.Remove(r["id"], out session))
                    return HttpResponse.Text(200, "{\"status\":\"fail\"}");
            }
            string login = WebUtility.HtmlDecode(r["Login"] ?? "");
            byte[] data = Convert.FromHexString(r["Password"] ?? "");
            Crypt(session.Value, data, false);
            if (!string.Equals(login, session.Key, StringComparison.OrdinalIgnoreCase) || Encoding1251.GetString(data).Replace("\0", string.Empty) != PasswordOf(login))
                return HttpResponse.Text(200, "{\"status\":\"fail\"}");
            return WithCookie(HttpResponse.Text(200, "{\"status\":\"ok\"}"), "Mpop=" + Hex(RandomNumberGenerator.GetBytes(16)) + "; path=/");
        }

        private string PasswordOf(string login)
        {
            string password;
            lock (passwords)
                if (passwords.TryGetValue(login, out password))
                    return password;
            // Else the password of the Torvono account (the provider serves Torvono uploads).
            TorvonoServer torvono = servers == null ? null : servers.Torvono as TorvonoServer;
            return torvono == null ? null : torvono.PasswordOf(login);
        }

        private static HttpResponse WithCookie(HttpResponse response, string cookie)
        {
            response.SetCookie = cookie;
            return response;
        }

        // Blowfish in place, block by block (ECB), as the provider does.
        private static void Crypt(byte[] key, byte[] data, bool encrypt)
        {
            BlowfishEngine engine = new BlowfishEngine();
            engine.Init(encrypt, new KeyParameter(key));
            for (int i = 0; i + 8 <= data.Length; i += 8)
                engine.ProcessBlock(data, i, data, i);
        }

        private static string Md5(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data));
        }

        private static string Hex(byte[] data)
        {
            return Convert.ToHexString(data).ToLowerInvariant();
        }
    }
}
