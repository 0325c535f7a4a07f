// Replacement Torvono server (a stand-in speaking the client's framing, DESIGN.md section 4), not part of the product.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TELDERIA.Stubs.Servers
{
    public class TorvonoServer
    {
        private const uint HELLO = 0x1001, HELLO_ACK = 0x1002, LOGIN_ACK = 0x1004, LOGIN_REJ = 0x1005, MESSAGE = 0x1008,
            MESSAGE_ACK = 0x1009, GET_CONTACTS = 0x100a, USER_STATUS = 0x100f, LOGOUT = 0x1013, AUTHORIZE = 0x1020,
            AUTHORIZE_ACK = 0x1021, CHANGE_STATUS = 0x1022, CONTACT_LIST2 = 0x1037, LOGIN3 = 0x1078;
        private const uint PingPeriod = 30, Offline = 0, Online = 1, Invisible = 0x80000000;
        private const uint FlagOffline = 0x1, FlagNoRecv = 0x4, FlagAuthorize = 0x8, FlagNotify = 0x400, FlagMulticast = 0x1000;
        private const uint NotAuthorized = 0x1;

        private class Account
        {
            public string Id, Password, Uri = "status_0", Title = "", Desc = "", ClientDesc = "";
            public uint Status, Features;
            public List<string> Groups = new List<string> { "General" };
            public List<KeyValuePair<string, int>> Contacts = new List<KeyValuePair<string, int>>();
            public List<byte[]> Held = new List<byte[]>();
            public List<string> Statistics = new List<string>();
            // The ids this account has authorised to see its presence.
            public HashSet<string> Authorized = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public Session Session;
        }

        private class Session
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public Account Account;
        }

        private readonly object gate = new object();
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly TcpListener listener;
        private uint nextMessageId;

        public TorvonoServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get; private set; }

        public void Start()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(async () =>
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
            });
        }

        public void Stop()
        {
            listener.Stop();
            lock (gate)
            {
                foreach (Account a in accounts.Values)
                {
                    a.Session?.Client.Close();
                }
            }
        }

        // Seeding: puts contact on owner's list in group (made when missing; null = the first group), authorised.
        // The password an account signed up with (the cookie service checks it); null for an unknown one.
        public string PasswordOf(string login)
        {
            lock (gate)
            {
                Account a;
                return accounts.TryGetValue(login, out a) ? a.Password : null;
            }
        }

        // The statistics entries the account's logins carried ("id=value").
        public List<string> StatisticsOf(string login)
        {
            lock (gate)
            {
                Account a;
                return accounts.TryGetValue(login, out a) ? new List<string>(a.Statistics) : new List<string>();
            }
        }

        public void AddContact(string owner, string contact, string group)
        {
            lock (gate)
            {
                Account a = Get(owner);
                Get(contact).Authorized.Add(owner);
                int g = group == null ? 0 : a.Groups.FindIndex(n => n == group);
                if (g < 0)
                {
                    a.Groups.Add(group);
                    g = a.Groups.Count - 1;
                }
                a.Contacts.RemoveAll(c => string.Equals(c.Key, contact, StringComparison.OrdinalIgnoreCase));
                a.Contacts.Add(new KeyValuePair<string, int>(accounts[contact].Id, g));
                if (a.Session != null)
                {
                    Send(a.Session, 0, CONTACT_LIST2, ContactList(a));
                }
            }
        }

        private Account Get(string id)
        {
            Account a;
            if (!accounts.TryGetValue(id, out a))
            {
                accounts[id] = a = new Account { Id = id };
            }
            return a;
        }

        private void Serve(TcpClient client)
        {
            Session s = new Session { Client = client, Stream = client.GetStream() };
            client.ReceiveTimeout = (int)PingPeriod * 3000;
            client.SendTimeout = 10000;
            try
            {
                byte[] head = new byte[12];
                while (true)
                {
                    s.Stream.ReadExactly(head);
                    BinaryReader h = new BinaryReader(new MemoryStream(head));
                    uint seq = h.ReadUInt32(), cmd = h.ReadUInt32(), dlen = h.ReadUInt32();
                    if (dlen > 1 << 20)
                    {
                        break;
                    }
                    byte[] body = new byte[dlen];
                    s.Stream.ReadExactly(body);
                    if (!Handle(s, seq, cmd, new BinaryReader(new MemoryStream(body))))
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (gate)
            {
                Account a = s.Account;
                if (a != null && a.Session == s)
                {
                    a.Session = null;
                    Broadcast(a);
                }
            }
            client.Close();
        }

        private bool Handle(Session s, uint seq, uint cmd, BinaryReader r)
        {
            lock (gate)
            {
                Account a = s.Account;
                if (cmd == HELLO)
                {
                    Send(s, seq, HELLO_ACK, Body(w => w.Write(PingPeriod)));
                }
                else if (cmd == LOGIN3 && a == null)
                {
                    return Login(s, seq, r);
                }
                else if (cmd == LOGOUT && a != null)
                {
                    return false;
                }
                else if (cmd == GET_CONTACTS && a != null)
                {
                    Send(s, seq, CONTACT_LIST2, ContactList(a));
                }
                else if (cmd == CHANGE_STATUS && a != null)
                {
                    ReadPresence(a, r);
                    Broadcast(a);
                }
                else if (cmd == MESSAGE && a != null)
                {
                    Message(s, seq, r);
                }
                else if (cmd == AUTHORIZE && a != null)
                {
                    Account b;
                    string id = Encoding.UTF8.GetString(Lps(r));
                    a.Authorized.Add(id);
                    if (accounts.TryGetValue(id, out b) && b.Session != null)
                    {
                        Send(b.Session, 0, AUTHORIZE_ACK, Body(w => Lps(w, Encoding.UTF8.GetBytes(a.Id))));
                        StatusTo(b, a);
                    }
                }
                return true;
            }
        }

        private bool Login(Session s, uint seq, BinaryReader r)
        {
            string login = Encoding.UTF8.GetString(Lps(r)), password = Encoding.UTF8.GetString(Lps(r));
            Account a = login.Length == 0 ? null : Get(login);
            if (a != null && a.Password == null)
            {
                a.Password = password;
            }
            if (a == null || a.Password != password)
            {
                Send(s, seq, LOGIN_REJ, Body(w => Lps(w, Encoding.UTF8.GetBytes("Invalid login"))));
                return false;
            }
            if (a.Session != null)
            {
                Session old = a.Session;
                old.Account = null;
                Send(old, 0, LOGOUT, Body(w => w.Write(0x10u)));
                old.Client.Close();
            }
            a.Session = s;
            s.Account = a;
            ReadPresence(a, r);
            a.ClientDesc = Encoding.UTF8.GetString(Lps(r));
            Lps(r);
            ReadStatistics(a.Statistics, r);
            if ((a.Status & ~Invisible) == Offline)
            {
                a.Status |= Online;
            }
            Send(s, seq, LOGIN_ACK, new byte[0]);
            Send(s, 0, CONTACT_LIST2, ContactList(a));
            foreach (byte[] held in a.Held)
            {
                Send(s, 0, MESSAGE, held);
            }
            a.Held.Clear();
            Broadcast(a);
            return true;
        }

        // The statistics entries a login carries (count, then id, type and value each; a packet holds entries of its own), kept as "id=value".
        private static void ReadStatistics(List<string> into, BinaryReader r)
        {
            if (r.BaseStream.Position >= r.BaseStream.Length)
                return;
            for (uint n = r.ReadUInt32(); n > 0; n--)
            {
                uint id = r.ReadUInt32(), type = r.ReadUInt32();
                if (type == 3)
                    ReadStatistics(into, r);
                else
                    into.Add(id + "=" + (type == 2 ? r.ReadUInt32().ToString() : type == 0x101 ? Encoding.Unicode.GetString(Lps(r)) : Encoding.UTF8.GetString(Lps(r))));
            }
        }

        private static void ReadPresence(Account a, BinaryReader r)
        {
            a.Status = r.ReadUInt32();
            a.Uri = Encoding.UTF8.GetString(Lps(r));
            a.Title = Encoding.Unicode.GetString(Lps(r));
            a.Desc = Encoding.Unicode.GetString(Lps(r));
            a.Features = r.ReadUInt32();
        }

        private void Message(Session s, uint seq, BinaryReader r)
        {
            uint flags = r.ReadUInt32();
            string to = Encoding.UTF8.GetString(Lps(r));
            byte[] text = Lps(r), rtf = Lps(r);
            uint status = 0;
            foreach (string id in to.Split(','))
            {
                Account b;
                if (!accounts.TryGetValue(id, out b))
                {
                    status = 0x8001;
                    continue;
                }
                // An authorisation request puts the addressee on the sender's list, not authorised until it answers.
                if ((flags & FlagAuthorize) != 0 && !Lists(s.Account, b))
                {
                    s.Account.Contacts.Add(new KeyValuePair<string, int>(b.Id, 0));
                }
                uint f = flags & ~FlagMulticast | (b.Session == null ? FlagOffline : 0);
                byte[] body = Body(w =>
                {
                    w.Write(++nextMessageId);
                    w.Write(f);
                    Lps(w, Encoding.UTF8.GetBytes(s.Account.Id));
                    Lps(w, text);
                    Lps(w, rtf);
                });
                if (b.Session != null)
                {
                    Send(b.Session, 0, MESSAGE, body);
                }
                else if ((flags & FlagNotify) == 0)
                {
                    b.Held.Add(body);
                }
            }
            if ((flags & (FlagNotify | FlagNoRecv)) == 0)
            {
                Send(s, seq, MESSAGE_ACK, Body(w => w.Write(status)));
            }
        }

        // What viewer sees of a: its presence, or offline when it is signed out, invisible or has not authorised viewer.
        private static void Presence(BinaryWriter w, Account a, Account viewer)
        {
            bool seen = a.Session != null && (a.Status & Invisible) == 0 && a.Authorized.Contains(viewer.Id);
            w.Write(seen ? a.Status : Offline);
            Lps(w, Encoding.UTF8.GetBytes(seen ? a.Uri : "status_0"));
            Lps(w, Encoding.Unicode.GetBytes(seen ? a.Title : ""));
            Lps(w, Encoding.Unicode.GetBytes(seen ? a.Desc : ""));
        }

        private byte[] ContactList(Account a)
        {
            return Body(w =>
            {
                w.Write(0u);
                w.Write((uint)a.Groups.Count);
                for (int i = 0; i < a.Groups.Count; i++)
                {
                    w.Write((uint)i);
                    Lps(w, Encoding.Unicode.GetBytes(a.Groups[i]));
                }
                w.Write((uint)a.Contacts.Count);
                foreach (KeyValuePair<string, int> c in a.Contacts)
                {
                    Account b = accounts[c.Key];
                    w.Write(b.Authorized.Contains(a.Id) ? 0u : NotAuthorized);
                    w.Write((uint)c.Value);
                    Lps(w, Encoding.UTF8.GetBytes(b.Id));
                    Lps(w, Encoding.Unicode.GetBytes(b.Id.Split('@')[0]));
                    Presence(w, b, a);
                    w.Write(b.Session != null ? b.Features : 0u);
                    Lps(w, new byte[0]);
                }
            });
        }

        // Sends a's presence to every signed-in account that lists it.
        private void Broadcast(Account a)
        {
            foreach (Account b in accounts.Values)
            {
                if (b.Session != null && b != a && Lists(b, a))
                {
                    StatusTo(b, a);
                }
            }
        }

        private static void StatusTo(Account viewer, Account a)
        {
            Send(viewer.Session, 0, USER_STATUS, Body(w =>
            {
                Presence(w, a, viewer);
                Lps(w, Encoding.UTF8.GetBytes(a.Id));
                w.Write(a.Session != null ? a.Features : 0u);
                Lps(w, Encoding.UTF8.GetBytes(a.Session != null ? a.ClientDesc : ""));
            }));
        }

        private static bool Lists(Account owner, Account a)
        {
            return owner.Contacts.Exists(c => string.Equals(c.Key, a.Id, StringComparison.OrdinalIgnoreCase));
        }

        private static void Send(Session s, uint seq, uint cmd, byte[] body)
        {
            byte[] packet = Body(w =>
            {
                w.Write(seq);
                w.Write(cmd);
                w.Write((uint)body.Length);
                w.Write(body);
            });
            try
            {
                s.Stream.Write(packet);
            }
            catch (Exception)
            {
                s.Client.Close();
            }
        }

        private static byte[] Body(Action<BinaryWriter> write)
        {
            MemoryStream m = new MemoryStream();
            write(new BinaryWriter(m));
            return m.ToArray();
        }

        private static byte[] Lps(BinaryReader r)
        {
            return r.ReadBytes((int)r.ReadUInt32());
        }

        private static void Lps(BinaryWriter w, byte[] data)
        {
            w.Write((uint)data.Length);
            w.Write(data);
        }
    }
}
