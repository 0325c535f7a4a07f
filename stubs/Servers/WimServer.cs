// Replacement server (a stand-in, not part of the product): the WIM sign-in and API service, with accounts, sessions, buddy lists and messages in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TELDERIA.Stubs.Servers
{
    public sealed class WimServer
    {
        private const string DefaultGroup = "General";
        // The group the phone's contacts go in (buddylist/updatePhoneContacts).
        private const string PhoneContactsGroup = "Phone Contacts";
        private static readonly string[] Areas = { "auth", "aim", "im", "presence", "buddylist", "memberDir", "service", "smsreg" };
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly string[] ProfileKeys = { "firstName", "lastName", "friendlyName", "aboutMe", "website1", "gender" };
        // Given back as they were set: the languages; the lists (items {name:value,...}), whose whole-number fields are numbers.
        private static readonly string[] LanguageKeys = { "lang1", "lang2", "lang3" };
        private static readonly string[] ListKeys = { "homeAddress", "jobs", "studies", "phones" };
        private static readonly string[] NumberKeys = { "startDate", "endDate", "studiesYear" };

        private readonly object sync = new object();
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        // Phone validations by transaction id: the number and the code "sent" to it.
        private readonly Dictionary<string, KeyValuePair<string, string>> validations = new Dictionary<string, KeyValuePair<string, string>>();
        private readonly Random random = new Random();

        // The longest time a fetchEvents is held when nothing happens (the client asks for 30 minutes).
        public int MaxHoldMilliseconds = 25000;

        public TextWriter Log { get; set; }

        // The files service's description of a stored file by its link id (null when none), for file IMs.
        public Func<string, JsonObject> FileInfo;

        private sealed class Account
        {
            public string Login;
            // null until the first sign-in sets it (an account can first appear as a buddy or a message target).
            public string Password;
            public string State = "online";
            public string StatusMsg = "";
            public List<Group> Groups = new List<Group>();
            // Events kept for the next session: offline IMs and authorisation requests.
            public List<KeyValuePair<string, JsonObject>> Held = new List<KeyValuePair<string, JsonObject>>();
            public List<Session> Sessions = new List<Session>();
            public Dictionary<string, string> Profile = new Dictionary<string, string>();
            public string PushUri;
            // The phone number (msisdn) attached to the account.
            public string Phone;
        }

        private sealed class Group
        {
            public string Name;
            public List<Buddy> Buddies = new List<Buddy>();
        }

        private sealed class Buddy
        {
            public string AimId;
            public string Friendly;
            public string Note;
            // Added with an authorisation request that the buddy has not granted: its presence is not shown.
            public bool Pending;
            // A phone contact whose numbers are attached to no account: an SMS contact with these (abPhones).
            public JsonArray Phones;
        }

        private sealed class Session
        {
            public string Aimsid;
            public Account Account;
            public List<JsonObject> Events = new List<JsonObject>();
            public int NextSeq = 1;
            public bool Ended;
            public TaskCompletionSource<bool> Signal;
        }

        // For tests: puts buddy in login's group (both accounts are made when new) and pushes the list to login's sessions.
        public void AddBuddy(string login, string buddy, string group = DefaultGroup)
        {
            lock (sync)
            {
                Account account = Get(login);
                AddToGroup(account, Get(buddy).Login, group);
                PushBuddyList(account);
            }
        }

        // The presence others see: "offline" without a session, else the state last set.
        public string GetState(string login)
        {
            lock (sync)
            {
                Account account;
                return accounts.TryGetValue(login, out account) ? Visible(account) : "offline";
            }
        }

        // The push channel the account's phone gave last (null while it wants none).
        public string GetPushUri(string login)
        {
            lock (sync)
            {
                Account account;
                return accounts.TryGetValue(login, out account) ? account.PushUri : null;
            }
        }

        // The code last "sent" by SMS to the number (digits, without '+').
        public string GetSmsCode(string msisdn)
        {
            lock (sync)
                return validations.Values.Where(v => v.Key == msisdn).Select(v => v.Value).LastOrDefault();
        }

        // The phone attached to the account (null when none).
        public string GetPhone(string login)
        {
            lock (sync)
            {
                Account account;
                return accounts.TryGetValue(login, out account) ? account.Phone : null;
            }
        }

        public async Task<HttpResponse> HandleAsync(HttpRequest r)
        {
            string path = r.Path.TrimStart('/');
            int slash = path.IndexOf('/');
            // expressions/get (avatars) is left to another handler.
            if (path == "expressions/getPersonalities")
                return Json(Reply(200, "OK", null, "personalities", new JsonArray()));
            if (slash < 0 || Array.IndexOf(Areas, path.Substring(0, slash)) < 0)
                return null;
            if (path == "aim/fetchEvents")
                return await FetchEvents(r);
            lock (sync)
            {
                if (path == "auth/clientLogin")
                    return ClientLogin(r);
                if (path == "aim/startSession")
                    return StartSession(r);
                if (path.StartsWith("smsreg/", StringComparison.Ordinal))
                    return PhoneRegistration(path.Substring("smsreg/".Length), r);

                Session s;
                sessions.TryGetValue(r["aimsid"] ?? "", out s);
                if (s == null || s.Ended)
                    return Json(Reply(460, "Missing or invalid aimsid"));
                Account me = s.Account;
                switch (path)
                {
                    case "aim/endSession":
                        EndSession(s);
                        return Ok();
                    case "aim/setSessionParam":
                        // The push channel of the account's phone (or none when the notify mode is not push).
                        if (r["notifyMode"] != null)
                            me.PushUri = r["notifyMode"] == "microsoftPushNotification" ? r["mpnsURI"] : null;
                        return Ok();
                    case "aim/removeTempBuddy":
                    case "buddylist/authorizeUser":
                        Account requester;
                        Buddy granted;
                        if (r["authorized"] == "1" && accounts.TryGetValue(r["t"] ?? "", out requester) && (granted = FindBuddy(requester, me.Login)) != null)
                        {
                            granted.Pending = false;
                            Push(requester, "presence", Contact(me, granted, false));
                        }
                        return Ok();
                    case "presence/get":
                        return PresenceGet(r, me);
                    case "presence/setState":
                        me.State = string.IsNullOrEmpty(r["view"]) ? "online" : r["view"];
                        PushPresence(me);
                        return Ok(Contact(me, null, true));
                    case "presence/setStatus":
                        me.StatusMsg = r["statusMsg"] ?? "";
                        PushPresence(me);
                        return Ok();
                    case "im/sendIM":
                        return SendIM(r, me);
                    case "im/setTyping":
                        string status = r["typingStatus"] ?? "none";
                        Account to;
                        if (r["t"] != null && accounts.TryGetValue(r["t"], out to) && new[] { "none", "typing", "typed", "closed" }.Contains(status))
                            Push(to, "typing", new JsonObject { ["aimId"] = me.Login, ["typingStatus"] = status });
                        return Ok();
                    case "aim/getMyInfo":
                        return Ok(Contact(me, null, true));
                    case "buddylist/getBuddyList":
                        return Ok(new JsonObject { ["groups"] = Groups(me) });
                    case "buddylist/addBuddy":
                        string added = Get(r["buddy"] ?? r["t"]).Login;
                        bool asks = FindBuddy(me, added) == null && !string.IsNullOrEmpty(r["authorizationMsg"]);
                        AddToGroup(me, added, r["group"]);
                        FindBuddy(me, added).Pending |= asks;
                        if (!string.IsNullOrEmpty(r["friendly"]))
                            FindBuddy(me, added).Friendly = r["friendly"];
                        PushBuddyList(me);
                        PushOrHold(accounts[added], "userAddedToBuddyList", new JsonObject { ["requester"] = me.Login, ["msg"] = r["authorizationMsg"] ?? "", ["authRequested"] = !string.IsNullOrEmpty(r["authorizationMsg"]) });
                        return Ok(new JsonObject { ["results"] = new JsonArray(new JsonObject { ["buddy"] = added, ["resultCode"] = "0" }) });
                    case "buddylist/removeBuddy":
                        foreach (Group g in me.Groups)
                            if (r["allGroups"] == "1" || r["group"] == null || g.Name == r["group"])
                                g.Buddies.RemoveAll(b => Same(b.AimId, r["buddy"]));
                        PushBuddyList(me);
                        return Ok();
                    case "buddylist/moveBuddy":
                        Buddy moved = FindBuddy(me, r["buddy"]);
                        if (moved != null && !string.IsNullOrEmpty(r["newGroup"]))
                        {
                            foreach (Group g in me.Groups)
                                g.Buddies.Remove(moved);
                            GroupOf(me, r["newGroup"]).Buddies.Add(moved);
                            PushBuddyList(me);
                        }
                        return Ok();
                    case "buddylist/addGroup":
                        GroupOf(me, r["group"]);
                        PushBuddyList(me);
                        return Ok();
                    case "buddylist/renameGroup":
                        Group renamed = me.Groups.FirstOrDefault(g => Same(g.Name, r["oldGroup"]));
                        if (renamed == null || string.IsNullOrEmpty(r["newGroup"]))
                            return Json(Reply(404, "No such group"));
                        renamed.Name = r["newGroup"];
                        PushBuddyList(me);
                        return Ok();
                    case "buddylist/removeGroup":
                        me.Groups.RemoveAll(g => Same(g.Name, r["group"]));
                        PushBuddyList(me);
                        return Ok();
                    case "buddylist/setBuddyAttribute":
                        Buddy buddy = FindBuddy(me, r["t"]);
                        if (buddy == null)
                            return Json(Reply(404, "Not in the buddy list"));
                        if (r["friendly"] != null)
                            buddy.Friendly = r["friendly"];
                        if (r["note"] != null)
                            buddy.Note = r["note"];
                        PushBuddyList(me);
                        return Ok();
                    case "buddylist/updatePhoneContacts":
                        // The phone's contacts (items {Friendly, Phones}) replace the group: a number attached to an
                        // account makes the contact that account, else it is an SMS contact named by its first number.
                        Group phoneContacts = GroupOf(me, PhoneContactsGroup);
                        phoneContacts.Buddies.Clear();
                        foreach (JsonNode item in JsonNode.Parse(r["contacts"] ?? "[]").AsArray())
                        {
                            JsonArray phones = item["Phones"] as JsonArray ?? new JsonArray();
                            string[] numbers = phones.Select(p => new string(((string)p["phone"] ?? "").Where(char.IsDigit).ToArray())).Where(n => n.Length > 0).ToArray();
                            Account owner = accounts.Values.FirstOrDefault(a => a.Phone != null && numbers.Contains(a.Phone));
                            if (owner != null)
                                phoneContacts.Buddies.Add(new Buddy { AimId = owner.Login, Friendly = (string)item["Friendly"] });
                            else if (numbers.Length > 0)
                                phoneContacts.Buddies.Add(new Buddy { AimId = "+" + numbers[0], Friendly = (string)item["Friendly"], Phones = phones });
                        }
                        PushBuddyList(me);
                        return Ok();
                    case "buddylist/requestAuthorization":
                        PushOrHold(Get(r["t"]), "userAddedToBuddyList", new JsonObject { ["requester"] = me.Login, ["msg"] = r["authorizationMsg"] ?? "", ["authRequested"] = true });
                        return Ok();
                    case "memberDir/get":
                        Account target;
                        JsonArray infos = new JsonArray();
                        if (accounts.TryGetValue(r["t"] ?? r["s"] ?? me.Login, out target))
                            infos.Add(new JsonObject { ["profile"] = Profile(target) });
                        return Ok(new JsonObject { ["infoArray"] = infos });
                    case "memberDir/search":
                        return MemberDirSearch(r);
                    case "memberDir/update":
                        foreach (string set in r.All("set"))
                        {
                            int eq = set.IndexOf('=');
                            if (eq > 0)
                                me.Profile[set.Substring(0, eq)] = set.Substring(eq + 1);
                        }
                        PushPresence(me);
                        return Ok();
                }
                if (Log != null)
                    Log.WriteLine("WIM: no such method: " + path);
                return Json(Reply(400, "Unknown method " + path));
            }
        }

        private HttpResponse ClientLogin(HttpRequest r)
        {
            string login = r["s"];
            string password = r["pwd"] ?? "";
            if (string.IsNullOrEmpty(login))
                return Json(Reply(400, "Missing login"));
            Account account = Get(login);
            // The first password given for a login that is new here becomes its password, so any
            // login signs in and gets an account made on the spot; the real sign-in service
            // instead rejects accounts that were never registered.
            if (account.Password == null)
                account.Password = password;
            else if (account.Password != password)
                // Any statusCode but 200 fails the client's sign-in (the profile stays offline: wrong password).
                return Json(Reply(401, "Authentication failed"));
            string a = NewId();
            // Tokens here are kept until the server stops and are never checked against the
            // expiresIn sent back, while the real service's tokens stop working once they expire.
            tokens[a] = account;
            return Ok(new JsonObject
            {
                ["token"] = new JsonObject { ["a"] = a, ["expiresIn"] = "1209600" },
                ["sessionSecret"] = NewId(),
                ["hostTime"] = Now(),
                ["loginId"] = account.Login
            });
        }

        // The phone registration service: a number is normalised, a code is "sent" (printed and kept), and the code
        // signs in to the number's account (made when new), attaches the number to a signed-in account, or moves it
        // from an account made for it to another.
        private HttpResponse PhoneRegistration(string method, HttpRequest r)
        {
            KeyValuePair<string, string> validation;
            Account account, from;
            switch (method)
            {
                case "normalizePhoneNumber.php":
                    string national = new string((r["phoneNumber"] ?? "").Where(char.IsDigit).ToArray()).TrimStart('0');
                    string msisdn = new string((r["countryCode"] ?? "").Where(char.IsDigit).ToArray()) + national;
                    if (national.Length < 4 || msisdn.Length > 15)
                        return Json(Reply(400, "Invalid phone number", null, "statusDetailCode", "INVALID_NUMBER"));
                    return Ok(new JsonObject { ["msisdn"] = msisdn });
                case "requestPhoneValidation.php":
                    if (string.IsNullOrEmpty(r["msisdn"]))
                        return Json(Reply(400, "Missing msisdn"));
                    string transId = NewId(), code = random.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
                    validations[transId] = new KeyValuePair<string, string>(r["msisdn"], code);
                    Console.WriteLine("SMS to +{0}: code {1}", r["msisdn"], code);
                    return Ok(new JsonObject { ["msisdn"] = r["msisdn"], ["trans_id"] = transId });
                case "loginWithPhoneNumber.php":
                case "attachPhoneNumber.php":
                    if (!validations.TryGetValue(r["trans_id"] ?? "", out validation) || validation.Key != r["msisdn"])
                        return Json(Reply(400, "Unknown transaction", null, "statusDetailCode", "INVALID_TRANSACTION"));
                    if (validation.Value != r["sms_code"])
                        return Json(Reply(400, "Wrong code", null, "statusDetailCode", "CODE_MISMATCH"));
                    validations.Remove(r["trans_id"]);
                    account = accounts.Values.FirstOrDefault(a => a.Phone == validation.Key);
                    if (method == "attachPhoneNumber.php")
                    {
                        Account me;
                        if (!tokens.TryGetValue(r["a"] ?? "", out me))
                            return Json(Reply(401, "Invalid token"));
                        if (account != null)
                            return Json(Reply(409, "The number is attached to another account", null, "statusDetailCode", "ALREADY_ATTACHED"));
                        me.Phone = validation.Key;
                        PushPresence(me);
                        return Ok();
                    }
                    bool created = account == null;
                    if (created)
                    {
                        account = Get((100000000 + accounts.Count).ToString(CultureInfo.InvariantCulture));
                        account.Password = NewId();
                        account.Phone = validation.Key;
                    }
                    string a = NewId();
                    tokens[a] = account;
                    return Ok(new JsonObject
                    {
                        ["loginId"] = account.Login,
                        ["token"] = new JsonObject { ["a"] = a, ["expiresIn"] = "1209600" },
                        ["sessionKey"] = NewId(),
                        ["hostTime"] = Now(),
                        ["autoCreated"] = created
                    });
                case "replaceAccount.php":
                    // a: the account that takes the number; fromUinSignedUrl: a URL whose "a" is the account that has it.
                    string signed = r["fromUinSignedUrl"] ?? "";
                    string fromToken = signed.Substring(signed.IndexOf('?') + 1).Split('&').Where(p => p.StartsWith("a=", StringComparison.Ordinal)).Select(p => HttpRequest.Decode(p.Substring(2))).FirstOrDefault();
                    if (!tokens.TryGetValue(r["a"] ?? "", out account) || !tokens.TryGetValue(fromToken ?? "", out from))
                        return Json(Reply(401, "Invalid token"));
                    if (from.Phone == null || account == from)
                        return Json(Reply(400, "No number to move"));
                    account.Phone = from.Phone;
                    from.Phone = null;
                    return Ok();
            }
            return Json(Reply(404, "Unknown method " + method));
        }

        private HttpResponse StartSession(HttpRequest r)
        {
            Account account;
            if (!tokens.TryGetValue(r["a"] ?? "", out account))
                return Json(Reply(401, "Invalid token"));
            Session s = new Session { Aimsid = NewId(), Account = account };
            sessions[s.Aimsid] = s;
            account.Sessions.Add(s);
            account.State = r["invisible"] == "1" ? "invisible" : string.IsNullOrEmpty(r["view"]) ? "online" : r["view"];
            // The first fetch asks from the first event on, so it gets the list, the offline IMs and myInfo queued here.
            string fetchUrl = FetchUrl(r, s);
            Add(s, "buddylist", new JsonObject { ["groups"] = Groups(account) });
            foreach (KeyValuePair<string, JsonObject> held in account.Held)
                Add(s, held.Key, held.Value);
            account.Held.Clear();
            PushPresence(account);

            return Ok(new JsonObject
            {
                ["ts"] = Now(),
                ["aimsid"] = s.Aimsid,
                ["fetchBaseURL"] = fetchUrl,
                ["myInfo"] = Contact(account, null, true),
                ["wellKnownUrls"] = new JsonObject { ["webApiBase"] = r.BaseUrl }
            });
        }

        private async Task<HttpResponse> FetchEvents(HttpRequest r)
        {
            int seq, timeout;
            int.TryParse(r["seqNum"], NumberStyles.Integer, CultureInfo.InvariantCulture, out seq);
            int.TryParse(r["timeout"], NumberStyles.Integer, CultureInfo.InvariantCulture, out timeout);
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(Math.Min(Math.Max(timeout, 0), MaxHoldMilliseconds));
            while (true)
            {
                Task wait;
                TimeSpan left;
                lock (sync)
                {
                    Session s;
                    sessions.TryGetValue(r["aimsid"] ?? "", out s);
                    // An unknown or forgotten session (ended, or from before a restart) is refused as on the other calls.
                    if (s == null)
                        return Json(Reply(460, "Missing or invalid aimsid"));
                    // seqNum acknowledges every earlier event.
                    s.Events.RemoveAll(e => (int)e["seqNum"] < seq);
                    left = deadline - DateTime.UtcNow;
                    if (s.Events.Count > 0 || left <= TimeSpan.Zero)
                    {
                        JsonArray events = new JsonArray();
                        foreach (JsonObject e in s.Events)
                            events.Add(e.DeepClone());
                        if (s.Ended)
                            sessions.Remove(s.Aimsid);
                        return Ok(new JsonObject { ["events"] = events, ["fetchBaseURL"] = FetchUrl(r, s), ["timeToNextFetch"] = 500, ["ts"] = Now() });
                    }
                    if (s.Signal == null)
                        s.Signal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    wait = s.Signal.Task;
                }
                await Task.WhenAny(wait, Task.Delay(left));
            }
        }

        private HttpResponse PresenceGet(HttpRequest r, Account me)
        {
            JsonObject data = new JsonObject();
            if (r["bl"] == "1")
                data["groups"] = Groups(me);
            JsonArray users = new JsonArray();
            string t = r["t"];
            // The client escapes the id list once more than its ids.
            if (t != null && t.Contains('%'))
                t = HttpRequest.Decode(t);
            if (!string.IsNullOrEmpty(t))
                foreach (string id in t.Split(','))
                {
                    Buddy b = FindBuddy(me, id);
                    users.Add(Contact(Get(id), b, false));
                }
            data["users"] = users;
            return Ok(data);
        }

        private HttpResponse SendIM(HttpRequest r, Account me)
        {
            if (string.IsNullOrEmpty(r["t"]))
                return Json(Reply(400, "Missing t"));
            Account to = Get(r["t"]);
            string message = r["message"];
            // A file (file=<link id>,storage=...) goes to the contact as the files service describes it.
            JsonObject file = r["file"] == null || FileInfo == null ? null : FileInfo(r["file"].Split(',')[0]);
            if (message == null && file == null)
                return Json(Reply(400, "Missing message"));
            if (to.Sessions.Count > 0)
            {
                Buddy b = FindBuddy(to, me.Login);
                Push(to, "im", new JsonObject { ["source"] = Contact(me, b, false), ["message"] = message ?? "", ["timestamp"] = Now(), ["autoResponse"] = false, ["files"] = file == null ? null : new JsonArray(file) });
            }
            else
                PushOrHold(to, "offlineIM", new JsonObject { ["aimId"] = me.Login, ["message"] = message ?? "", ["timestamp"] = Now(), ["files"] = file == null ? null : new JsonArray(file) });
            return Ok(new JsonObject { ["msgId"] = NewId(), ["state"] = to.Sessions.Count > 0 ? "delivered" : "offline" });
        }

        private void EndSession(Session s)
        {
            // A fetch held at this moment takes the sessionEnded event; with none held the session is forgotten at once.
            if (s.Signal == null)
                sessions.Remove(s.Aimsid);
            Add(s, "sessionEnded", new JsonObject());
            s.Ended = true;
            s.Account.Sessions.Remove(s);
            PushPresence(s.Account);
        }

        private Account Get(string login)
        {
            Account account;
            // A new account's buddy list has the default group, as the service gives one.
            if (!accounts.TryGetValue(login, out account))
            {
                accounts[login] = account = new Account { Login = login };
                account.Groups.Add(new Group { Name = DefaultGroup });
            }
            return account;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static Buddy FindBuddy(Account account, string aimId)
        {
            return account.Groups.SelectMany(g => g.Buddies).FirstOrDefault(b => Same(b.AimId, aimId));
        }

        private static Group GroupOf(Account account, string name)
        {
            if (string.IsNullOrEmpty(name))
                name = DefaultGroup;
            Group group = account.Groups.FirstOrDefault(g => Same(g.Name, name));
            if (group == null)
                account.Groups.Add(group = new Group { Name = name });
            return group;
        }

        private static void AddToGroup(Account account, string aimId, string group)
        {
            Group g = GroupOf(account, group);
            if (!g.Buddies.Any(b => Same(b.AimId, aimId)))
                g.Buddies.Add(new Buddy { AimId = aimId });
        }

        private static string Visible(Account account)
        {
            if (account.Sessions.Count == 0 || account.State == "invisible")
                return "offline";
            return account.State;
        }

        private static string Friendly(Account account)
        {
            string name;
            if (account.Profile.TryGetValue("friendlyName", out name) && name.Length > 0)
                return name;
            string first, last;
            account.Profile.TryGetValue("firstName", out first);
            account.Profile.TryGetValue("lastName", out last);
            name = ((first ?? "") + " " + (last ?? "")).Trim();
            return name.Length > 0 ? name : account.Login;
        }

        // A contact as the client reads it (WimContact), as the buddy entry names it; self shows the own state, invisible
        // included; a buddy that has not granted authorisation shows none.
        private static JsonObject Contact(Account account, Buddy buddy, bool self)
        {
            return new JsonObject
            {
                ["aimId"] = account.Login,
                ["displayId"] = account.Login,
                ["friendly"] = buddy == null || string.IsNullOrEmpty(buddy.Friendly) ? Friendly(account) : buddy.Friendly,
                ["state"] = self ? account.State : buddy != null && buddy.Pending ? "unknown" : Visible(account),
                ["statusMsg"] = account.StatusMsg,
                ["attachedPhoneNumber"] = self ? account.Phone : null
            };
        }

        private JsonArray Groups(Account account)
        {
            JsonArray groups = new JsonArray();
            foreach (Group g in account.Groups)
            {
                JsonArray buddies = new JsonArray();
                foreach (Buddy b in g.Buddies)
                    buddies.Add(b.Phones == null ? Contact(Get(b.AimId), b, false) : new JsonObject
                    {
                        ["aimId"] = b.AimId, ["displayId"] = b.AimId, ["friendly"] = b.Friendly, ["state"] = "online", ["userType"] = "sms", ["abPhones"] = b.Phones.DeepClone()
                    });
                groups.Add(new JsonObject { ["name"] = g.Name, ["buddies"] = buddies });
            }
            return groups;
        }

        // The accounts matching the keyword (in the login or a name) and the filters given, a page of them.
        private HttpResponse MemberDirSearch(HttpRequest r)
        {
            string match = r["match"] ?? "";
            List<Account> found = new List<Account>();
            foreach (Account a in accounts.Values)
            {
                string value;
                bool fits = a.Password != null && (match.Length == 0 && (r["gender"] != null || r["online"] != null)
                    || a.Login.IndexOf(match, StringComparison.OrdinalIgnoreCase) >= 0 && match.Length > 0
                    || match.Length > 0 && ProfileKeys.Any(k => a.Profile.TryGetValue(k, out value) && value.IndexOf(match, StringComparison.OrdinalIgnoreCase) >= 0));
                fits = fits && (r["gender"] == null || a.Profile.TryGetValue("gender", out value) && value == r["gender"]);
                fits = fits && (r["online"] == null || a.Sessions.Count > 0);
                if (fits)
                    found.Add(a);
            }
            int skip, get;
            int.TryParse(r["nToSkip"], out skip);
            if (!int.TryParse(r["nToGet"], out get))
                get = 20;
            JsonArray infos = new JsonArray();
            foreach (Account a in found.Skip(skip).Take(get))
                infos.Add(new JsonObject { ["profile"] = Profile(a) });
            return Ok(new JsonObject { ["results"] = new JsonObject { ["nTotal"] = found.Count, ["nSkipped"] = skip, ["nProfiles"] = infos.Count, ["infoArray"] = infos } });
        }

        private static JsonObject Profile(Account account)
        {
            JsonObject profile = new JsonObject { ["aimId"] = account.Login };
            string value;
            foreach (string key in ProfileKeys.Concat(LanguageKeys))
            {
                if (account.Profile.TryGetValue(key, out value))
                    profile[key] = value;
            }
            foreach (string key in ListKeys)
            {
                if (account.Profile.TryGetValue(key, out value))
                    profile[key] = Items(value);
            }
            return profile;
        }

        private static JsonArray Items(string list)
        {
            JsonArray items = new JsonArray();
            foreach (Match item in Regex.Matches(list, @"\{(.*?)\}"))
            {
                JsonObject fields = new JsonObject();
                foreach (Match field in Regex.Matches(item.Groups[1].Value, @"(\w+):(.*?)(?=,\w+:|$)"))
                {
                    string value = WebUtility.HtmlDecode(field.Groups[2].Value);
                    int number;
                    fields[field.Groups[1].Value] = NumberKeys.Contains(field.Groups[1].Value) && int.TryParse(value, out number) ? JsonValue.Create(number) : JsonValue.Create(value);
                }
                items.Add(fields);
            }
            return items;
        }

        private static void Add(Session s, string type, JsonObject data)
        {
            s.Events.Add(new JsonObject { ["type"] = type, ["seqNum"] = s.NextSeq++, ["eventData"] = data });
            if (s.Signal != null)
            {
                s.Signal.TrySetResult(true);
                s.Signal = null;
            }
        }

        private static void Push(Account account, string type, JsonObject data)
        {
            foreach (Session s in account.Sessions)
                Add(s, type, (JsonObject)data.DeepClone());
        }

        private static void PushOrHold(Account account, string type, JsonObject data)
        {
            if (account.Sessions.Count > 0)
                Push(account, type, data);
            else
                account.Held.Add(new KeyValuePair<string, JsonObject>(type, data));
        }

        private void PushBuddyList(Account account)
        {
            Push(account, "buddylist", new JsonObject { ["groups"] = Groups(account) });
        }

        // Tells every account that lists this one its presence as that account sees it; its own sessions get myInfo.
        private void PushPresence(Account account)
        {
            foreach (Account watcher in accounts.Values)
            {
                Buddy b = FindBuddy(watcher, account.Login);
                if (b != null && watcher != account)
                    Push(watcher, "presence", Contact(account, b, false));
            }
            Push(account, "myInfo", Contact(account, null, true));
        }

        private static string FetchUrl(HttpRequest r, Session s)
        {
            return r.BaseUrl + "aim/fetchEvents?aimsid=" + Uri.EscapeDataString(s.Aimsid) + "&seqNum=" + s.NextSeq;
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static int Now()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static JsonObject Reply(int code, string text, JsonNode data = null, string member = "data", JsonNode value = null)
        {
            JsonObject response = new JsonObject { ["statusCode"] = code, ["statusText"] = text };
            if (data != null)
                response["data"] = data;
            if (value != null)
                response[member] = value;
            return new JsonObject { ["response"] = response };
        }

        private static HttpResponse Ok(JsonNode data = null)
        {
            return Json(Reply(200, "OK", data ?? new JsonObject()));
        }

        private static HttpResponse Json(JsonObject json)
        {
            return HttpResponse.Json(json.ToJsonString(JsonOptions));
        }
    }
}
