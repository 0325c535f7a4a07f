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
            AUTHORIZE_ACK = 0x1021, CHANGE_STATUS = 0x1022, CONTACT_LIST2 = 0x1037, LOGIN3 = 0x1078, ADD_CONTACT = 0x1019,
            ADD_CONTACT_ACK = 0x101A, MODIFY_CONTACT = 0x101B, MODIFY_CONTACT_ACK = 0x101c, GET_MPOP_SESSION = 0x1024,
            GET_MPOP_SESSION_ACK = 0x1025, ANKETA_INFO = 0x1028, WP_REQUEST = 0x1029, USER_BLOG_STATUS = 0x1063,
            CHANGE_USER_BLOG_STATUS = 0x1064, MAILBOX_STATUS = 0x1033, MAILBOX_STATUS_2 = 0x1048;
        private const uint PingPeriod = 30, Offline = 0, Online = 1, Invisible = 0x80000000;
        private const uint FlagOffline = 0x1, FlagNoRecv = 0x4, FlagAuthorize = 0x8, FlagNotify = 0x400, FlagMulticast = 0x1000;
        private const uint NotAuthorized = 0x1, ListInvisible = 0x4, ListVisible = 0x8, ListIgnore = 0x10, Removed = 0x100, GroupFlag = 0x200;
        // The profile fields an account has (ANKETA_INFO columns); the search fields of WP_REQUEST by number.
        private static readonly string[] Fields = { "Username", "Domain", "Nickname", "FirstName", "LastName", "Sex", "Birthday", "Zodiac", "Country", "City", "Location", "Phone", "Online" };
        private static readonly string[] SearchFields = { "Username", "Domain", "Nickname", "FirstName", "LastName", "Sex", "AgeMin", "AgeMax", "City", "Zodiac", "BirthdayMonth", "BirthdayDay", "Country", "Online" };

        // One contact on an account's list: its group, the name given to it, the list flags and phones.
        private class Entry
        {
            public string Id, Nick, Phones = "";
            public int Group;
            public uint Flags;
        }

        private class Account
        {
            public string Id, Password, Uri = "status_0", Title = "", Desc = "", ClientDesc = "";
            public uint Status, Features;
            // A removed group stays as null, so the groups keep their numbers.
            public List<string> Groups = new List<string> { "General" };
            public List<Entry> Contacts = new List<Entry>();
            public Dictionary<string, string> Profile = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public ulong BlogId;
            // Letters come to the mailbox unread (the mailbox itself is web mail, not served here).
            public uint Unread;
            public uint BlogTime;
            public string BlogText = "";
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
        // The codes the signup service "texted", by phone.
        private readonly Dictionary<string, string> signupCodes = new Dictionary<string, string>();
        private readonly Random random = new Random();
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

        // The portal's signup form (/cgi-bin/signup on the HTTP port): action=sms texts a code to the phone (printed and
        // kept); action=register makes the account from the form when its name is free and its phone code or its secret
        // question and answer are given. The answer is "OK" or what is wrong.
        public Task<HttpResponse> HandleSignupAsync(HttpRequest r)
        {
            if (r.Path != "/cgi-bin/signup")
                return Task.FromResult<HttpResponse>(null);
            string login = r["login"] ?? "", domain = r["domain"] ?? "", phone = r["phone"] ?? "", answer = "OK";
            lock (gate)
            {
                Account a;
                string code;
                if (r["action"] == "sms")
                {
                    if (phone.Length == 0)
                        answer = "Enter a phone number.";
                    else
                    {
                        signupCodes[phone] = code = random.Next(100000, 1000000).ToString();
                        Console.WriteLine("SMS to {0}: code {1}", phone, code);
                    }
                }
                else if (login.Length == 0 || domain.Length == 0)
                    answer = "Enter a name for the mailbox.";
                else if (accounts.TryGetValue(login + "@" + domain, out a) && a.Password != null)
                    answer = "The name " + login + "@" + domain + " is taken.";
                else if (string.IsNullOrEmpty(r["password"]))
                    answer = "Enter a password.";
                else if (r["code"] != null ? !signupCodes.TryGetValue(phone, out code) || code != r["code"] : string.IsNullOrEmpty(r["question"]) || string.IsNullOrEmpty(r["answer"]))
                    answer = r["code"] != null ? "Wrong code." : "Choose a secret question and give its answer.";
                else
                {
                    a = Get(login + "@" + domain);
                    a.Password = r["password"];
                    a.Profile["Username"] = login;
                    a.Profile["Domain"] = domain;
                    a.Profile["FirstName"] = r["first_name"] ?? "";
                    a.Profile["LastName"] = r["last_name"] ?? "";
                    a.Profile["Sex"] = r["sex"] ?? "";
                    a.Profile["Birthday"] = r["birthday"] ?? "";
                    a.Profile["Phone"] = phone;
                    signupCodes.Remove(phone);
                }
            }
            return Task.FromResult(HttpResponse.Text(200, answer));
        }

        // A letter "arrives" for the account (printed): a signed-in account is told at once (MAILBOX_STATUS_2:
        // "UL unread | LPSA from | LPSA subject | UIDL folder", the inbox being folder 0), others at their next sign-in.
        public void DeliverLetter(string login, string from, string subject)
        {
            lock (gate)
            {
                Account a = Get(login);
                a.Unread++;
                Console.WriteLine("Letter to {0} from {1}: {2}", login, from, subject);
                if (a.Session != null)
                    Send(a.Session, 0, MAILBOX_STATUS_2, Body(w =>
                    {
                        w.Write(a.Unread);
                        Lps(w, Encoding.UTF8.GetBytes(from));
                        Lps(w, Encoding.UTF8.GetBytes(subject));
                        w.Write(0UL);
                    }));
            }
        }

        // The code the signup service last texted to the phone.
        public string SignupCodeOf(string phone)
        {
            lock (gate)
            {
                string code;
                return signupCodes.TryGetValue(phone, out code) ? code : null;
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
                a.Contacts.RemoveAll(c => string.Equals(c.Id, contact, StringComparison.OrdinalIgnoreCase));
                a.Contacts.Add(new Entry { Id = accounts[contact].Id, Group = g });
                if (a.Session != null)
                {
                    Send(a.Session, 0, CONTACT_LIST2, ContactList(a));
                }
            }
        }

        // Seeding: a profile field of the account (Nickname, FirstName, LastName, Sex, Birthday yyyy-MM-dd, Zodiac, Country, City, Location, Phone).
        public void SetProfile(string login, string field, string value)
        {
            lock (gate)
            {
                Get(login).Profile[field] = value;
            }
        }

        // What the account's list says of a contact: its name and list flags; null when it is not listed.
        public string ListedAs(string owner, string contact)
        {
            lock (gate)
            {
                Account a;
                Entry e = accounts.TryGetValue(owner, out a) ? a.Contacts.Find(c => string.Equals(c.Id, contact, StringComparison.OrdinalIgnoreCase)) : null;
                return e == null ? null : e.Nick + " in " + a.Groups[e.Group] + " flags " + e.Flags;
            }
        }

        // The account's groups (removed ones left out).
        public List<string> GroupsOf(string login)
        {
            lock (gate)
            {
                Account a;
                return accounts.TryGetValue(login, out a) ? a.Groups.FindAll(g => g != null) : new List<string>();
            }
        }

        // The account's last microblog post, "" when there is none.
        public string BlogOf(string login)
        {
            lock (gate)
            {
                Account a;
                return accounts.TryGetValue(login, out a) ? a.BlogText : "";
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
                else if (cmd == ADD_CONTACT && a != null)
                {
                    Send(s, seq, ADD_CONTACT_ACK, Body(w => w.Write(AddContact(a, r) ? 0u : 1u)));
                    SendList(a);
                }
                else if (cmd == MODIFY_CONTACT && a != null)
                {
                    Send(s, seq, MODIFY_CONTACT_ACK, Body(w => w.Write(Modify(a, r) ? 0u : 1u)));
                    SendList(a);
                }
                else if (cmd == WP_REQUEST && a != null)
                {
                    Send(s, seq, ANKETA_INFO, Search(r));
                }
                else if (cmd == CHANGE_USER_BLOG_STATUS && a != null)
                {
                    r.ReadUInt32();
                    a.BlogText = Encoding.Unicode.GetString(Lps(r));
                    a.BlogId++;
                    a.BlogTime = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    Send(s, seq, USER_BLOG_STATUS, Blog(a));
                    foreach (Account b in accounts.Values)
                    {
                        if (b.Session != null && b != a && Lists(b, a))
                        {
                            Send(b.Session, 0, USER_BLOG_STATUS, Blog(a));
                        }
                    }
                }
                else if (cmd == GET_MPOP_SESSION && a != null)
                {
                    Send(s, seq, GET_MPOP_SESSION_ACK, Body(w => { w.Write(1u); Lps(w, Encoding.UTF8.GetBytes("mpop-" + Guid.NewGuid().ToString("N"))); }));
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
            if (a.Unread > 0)
                Send(s, 0, MAILBOX_STATUS, Body(w => w.Write(a.Unread)));
            Send(s, 0, CONTACT_LIST2, ContactList(a));
            if (a.BlogId > 0)
            {
                Send(s, 0, USER_BLOG_STATUS, Blog(a));
            }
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
                    s.Account.Contacts.Add(new Entry { Id = b.Id });
                }
                // Messages from a contact on the ignore list are not delivered.
                if (b.Contacts.Exists(c => string.Equals(c.Id, s.Account.Id, StringComparison.OrdinalIgnoreCase) && (c.Flags & ListIgnore) != 0))
                {
                    continue;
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
            Entry listed = a.Contacts.Find(c => string.Equals(c.Id, viewer.Id, StringComparison.OrdinalIgnoreCase));
            uint list = listed == null ? 0 : listed.Flags;
            bool seen = a.Session != null && ((a.Status & Invisible) == 0 || (list & ListVisible) != 0) && (list & ListInvisible) == 0 && a.Authorized.Contains(viewer.Id);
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
                w.Write((uint)a.Groups.FindAll(g => g != null).Count);
                for (int i = 0; i < a.Groups.Count; i++)
                {
                    if (a.Groups[i] == null)
                    {
                        continue;
                    }
                    w.Write((uint)i);
                    Lps(w, Encoding.Unicode.GetBytes(a.Groups[i]));
                }
                w.Write((uint)a.Contacts.Count);
                foreach (Entry c in a.Contacts)
                {
                    Account b = accounts[c.Id];
                    w.Write((b.Authorized.Contains(a.Id) ? 0u : NotAuthorized) | c.Flags);
                    w.Write((uint)c.Group);
                    Lps(w, Encoding.UTF8.GetBytes(b.Id));
                    Lps(w, Encoding.Unicode.GetBytes(string.IsNullOrEmpty(c.Nick) ? NickOf(b) : c.Nick));
                    Presence(w, b, a);
                    w.Write(b.Session != null ? b.Features : 0u);
                    Lps(w, Encoding.UTF8.GetBytes(c.Phones));
                    WriteBlog(w, b);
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
            return owner.Contacts.Exists(c => string.Equals(c.Id, a.Id, StringComparison.OrdinalIgnoreCase));
        }

        private static string NickOf(Account a)
        {
            string nick;
            return a.Profile.TryGetValue("Nickname", out nick) && nick.Length > 0 ? nick : a.Id.Split('@')[0];
        }

        private void SendList(Account a)
        {
            if (a.Session != null)
            {
                Send(a.Session, 0, CONTACT_LIST2, ContactList(a));
            }
        }

        private static void WriteBlog(BinaryWriter w, Account a)
        {
            w.Write(a.BlogId);
            w.Write(a.BlogTime);
            Lps(w, Encoding.Unicode.GetBytes(a.BlogText));
            Lps(w, new byte[0]);
        }

        private static byte[] Blog(Account a)
        {
            return Body(w =>
            {
                w.Write(0u);
                Lps(w, Encoding.UTF8.GetBytes(a.Id));
                WriteBlog(w, a);
            });
        }

        // ADD_CONTACT: a group by its name, or a contact (an existing account) into a group, with an authorisation request.
        private bool AddContact(Account a, BinaryReader r)
        {
            uint flags = r.ReadUInt32(), group = r.ReadUInt32();
            string id = Encoding.UTF8.GetString(Lps(r)), nick = Encoding.Unicode.GetString(Lps(r)), phones = Encoding.UTF8.GetString(Lps(r));
            string request = Encoding.Unicode.GetString(Lps(r));
            if ((flags & GroupFlag) != 0)
            {
                if (nick.Trim().Length == 0 || a.Groups.Contains(nick))
                {
                    return false;
                }
                a.Groups.Add(nick);
                return true;
            }
            Account b;
            if (!accounts.TryGetValue(id, out b) || b == a || Lists(a, b) || group >= a.Groups.Count || a.Groups[(int)group] == null)
            {
                return false;
            }
            a.Contacts.Add(new Entry { Id = b.Id, Group = (int)group, Nick = nick, Phones = phones });
            if (request.Length > 0)
            {
                byte[] body = Body(w =>
                {
                    w.Write(++nextMessageId);
                    w.Write(FlagAuthorize | (b.Session == null ? FlagOffline : 0));
                    Lps(w, Encoding.UTF8.GetBytes(a.Id));
                    Lps(w, Encoding.Unicode.GetBytes(request));
                    Lps(w, new byte[0]);
                });
                if (b.Session != null)
                {
                    Send(b.Session, 0, MESSAGE, body);
                }
                else
                {
                    b.Held.Add(body);
                }
            }
            return true;
        }

        // MODIFY_CONTACT: a contact's flags, group, name and phones as they are to be, or its removal; a group renamed or removed.
        private bool Modify(Account a, BinaryReader r)
        {
            uint flags = r.ReadUInt32(), group = r.ReadUInt32();
            string id = Encoding.UTF8.GetString(Lps(r)), nick = Encoding.Unicode.GetString(Lps(r)), phones = Encoding.UTF8.GetString(Lps(r));
            if (group >= a.Groups.Count || a.Groups[(int)group] == null)
            {
                return false;
            }
            if ((flags & GroupFlag) != 0)
            {
                if ((flags & Removed) == 0)
                {
                    a.Groups[(int)group] = nick;
                    return true;
                }
                if (a.Groups.FindAll(g => g != null).Count == 1)
                {
                    return false;
                }
                a.Groups[(int)group] = null;
                int first = a.Groups.FindIndex(g => g != null);
                a.Contacts.ForEach(c => { if (c.Group == group) c.Group = first; });
                return true;
            }
            Entry e = a.Contacts.Find(c => string.Equals(c.Id, id, StringComparison.OrdinalIgnoreCase));
            if (e == null)
            {
                return false;
            }
            if ((flags & Removed) != 0)
            {
                a.Contacts.Remove(e);
            }
            else
            {
                e.Flags = flags & (ListInvisible | ListVisible | ListIgnore);
                e.Group = (int)group;
                e.Nick = nick;
                e.Phones = phones;
            }
            Account b = accounts[e.Id];
            if (b.Session != null)
            {
                StatusTo(b, a);
            }
            return true;
        }

        // WP_REQUEST: the accounts whose profile fits every field given, as ANKETA_INFO rows (nothing when no field is given).
        private byte[] Search(BinaryReader r)
        {
            Dictionary<string, string> want = new Dictionary<string, string>();
            for (uint n = r.ReadUInt32(); n > 0; n--)
            {
                uint field = r.ReadUInt32();
                string value = Encoding.Unicode.GetString(Lps(r));
                if (field < SearchFields.Length)
                {
                    want[SearchFields[field]] = value;
                }
            }
            List<Account> found = new List<Account>();
            foreach (Account b in accounts.Values)
            {
                if (want.Count > 0 && b.Password != null && Fits(b, want))
                {
                    found.Add(b);
                }
            }
            return Body(w =>
            {
                w.Write(found.Count > 0 ? 1u : 0u);
                w.Write((uint)Fields.Length);
                w.Write((uint)found.Count);
                foreach (string f in Fields)
                {
                    Lps(w, Encoding.UTF8.GetBytes(f));
                }
                foreach (Account b in found)
                {
                    foreach (string f in Fields)
                    {
                        Lps(w, Encoding.Unicode.GetBytes(Value(b, f)));
                    }
                }
            });
        }

        private static string Value(Account b, string field)
        {
            string v;
            switch (field)
            {
                case "Username": return b.Id.Split('@')[0];
                case "Domain": return b.Id.Substring(b.Id.IndexOf('@') + 1);
                case "Nickname": return NickOf(b);
                case "Online": return b.Session != null && (b.Status & Invisible) == 0 ? "1" : "0";
                case "Location":
                    return string.Join(", ", new[] { Value(b, "City"), Value(b, "Country") }).Trim(',', ' ');
                default: return b.Profile.TryGetValue(field, out v) ? v : "";
            }
        }

        private static bool Fits(Account b, Dictionary<string, string> want)
        {
            DateTime birthday;
            bool hasBirthday = DateTime.TryParse(Value(b, "Birthday"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out birthday);
            int age = hasBirthday ? DateTime.Today.Year - birthday.Year - (DateTime.Today.DayOfYear < birthday.DayOfYear ? 1 : 0) : -1;
            foreach (KeyValuePair<string, string> f in want)
            {
                int n;
                int.TryParse(f.Value, out n);
                bool fits;
                switch (f.Key)
                {
                    case "Nickname":
                    case "FirstName":
                    case "LastName":
                        fits = Value(b, f.Key).IndexOf(f.Value, StringComparison.OrdinalIgnoreCase) >= 0;
                        break;
                    case "AgeMin": fits = age >= n; break;
                    case "AgeMax": fits = age >= 0 && age <= n; break;
                    case "BirthdayMonth": fits = hasBirthday && birthday.Month == n; break;
                    case "BirthdayDay": fits = hasBirthday && birthday.Day == n; break;
                    default: fits = string.Equals(Value(b, f.Key), f.Value, StringComparison.OrdinalIgnoreCase); break;
                }
                if (!fits)
                {
                    return false;
                }
            }
            return true;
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
