// TorvonoProfile members of the contact search, microblog and add-contact pages, and the contact-list
// requests. On the wire (torvonoPacket framing):
//   WP_REQUEST: "UL count | count x (UL field | LPSW value)", the fields of WpField.
//   ANKETA_INFO, answering it with its seq: "UL status (1 found) | UL fields | UL rows | fields x LPSA name |
//     rows x fields x LPSW value".
//   ADD_CONTACT: "UL flags | UL group | LPSA id | LPSW name | LPSA phones | LPSW authorization message";
//     ADD_CONTACT_ACK with its seq: "UL status (0 added)". A group is added with ContactFlagGroup and its name.
//   MODIFY_CONTACT: "UL flags | UL group | LPSA id | LPSW name | LPSA phones", the contact's flags and data
//     as they are to be (ContactFlagRemoved removes it); a group by ContactFlagGroup, its id and name.
//     MODIFY_CONTACT_ACK with its seq: "UL status (0 done)". The server then sends CONTACT_LIST2 again.
//   CHANGE_USER_BLOG_STATUS: "UL flags | LPSW text"; the server answers with USER_BLOG_STATUS of the post.
//   GET_MPOP_SESSION_ACK: "UL status (1 success) | LPSA session".
using System;
using System.Collections.Generic;
using System.Globalization;
using MRA;

namespace TELDERIA.Server.Torvono
{
    public partial class TorvonoProfile
    {
        /// <summary>
        /// A reply to SideChatContactsSearch, matched by SearchResult.SearchId.
        /// </summary>
        internal event EventHandler<DataEventArgs<SearchResult>> MimSearch;

        internal event EventHandler<DataEventArgs<PostMicroblogResult>> PostMicroblogComplete;

        /// <summary>
        /// A reply to SearchEmailDataGet (a contact's extended info), matched by the contact's id.
        /// </summary>
        internal event EventHandler<DataEventArgs<SearchResult>> SearchHandler;

        /// <summary>
        /// The search fields of WP_REQUEST.
        /// </summary>
        enum WpField
        {
            User, Domain, NickName, FirstName, LastName, Sex, AgeMin, AgeMax, City, Zodiac, BirthdayMonth, BirthdayDay, Country, Online
        }

        /// <summary>
        /// Which page waits for an ANKETA_INFO.
        /// </summary>
        enum AnketaFor { Info, Email, Search }

        const uint ContactFlagRemoved = 0x100;
        const uint ContactFlagGroup = 0x200;

        readonly Dictionary<uint, KeyValuePair<AnketaFor, torvonoContact>> m_PendingAnketa = new Dictionary<uint, KeyValuePair<AnketaFor, torvonoContact>>();
        readonly HashSet<uint> m_PendingAdd = new HashSet<uint>();
        uint m_PendingPost;

        /// <summary>
        /// Asks for a contact's profile; SearchHandler gives it. 0 when nothing was sent.
        /// </summary>
        internal uint SearchEmailDataGet(ContactBase contact)
        {
            return SendWpRequest(IdFields(contact.Id), AnketaFor.Email, contact as torvonoContact);
        }

        /// <summary>
        /// Searches by an address (login@domain); MimSearch gives the answer.
        /// </summary>
        internal uint SideChatContactsSearch(string id)
        {
            return SendWpRequest(IdFields(id), AnketaFor.Search, null);
        }

        /// <summary>
        /// Searches by the detailed form; empty and zero fields are left out.
        /// </summary>
        internal uint SideChatContactsSearch(string nickName, string firstName, string surName, string gender, int ageMin, int ageMax,
            string city, string zodiac, int birthdayMonth, int birthdayDay, string country, bool online)
        {
            var fields = new List<KeyValuePair<WpField, string>>();
            Add(fields, WpField.NickName, nickName);
            Add(fields, WpField.FirstName, firstName);
            Add(fields, WpField.LastName, surName);
            Add(fields, WpField.Sex, gender);
            Add(fields, WpField.AgeMin, ageMin > 0 ? ageMin.ToString(CultureInfo.InvariantCulture) : null);
            Add(fields, WpField.AgeMax, ageMax > 0 ? ageMax.ToString(CultureInfo.InvariantCulture) : null);
            Add(fields, WpField.City, city);
            Add(fields, WpField.Zodiac, zodiac);
            Add(fields, WpField.BirthdayMonth, birthdayMonth > 0 ? birthdayMonth.ToString(CultureInfo.InvariantCulture) : null);
            Add(fields, WpField.BirthdayDay, birthdayDay > 0 ? birthdayDay.ToString(CultureInfo.InvariantCulture) : null);
            Add(fields, WpField.Country, country);
            Add(fields, WpField.Online, online ? "1" : null);
            return SendWpRequest(fields, AnketaFor.Search, null);
        }

        static void Add(List<KeyValuePair<WpField, string>> fields, WpField field, string value)
        {
            if (!string.IsNullOrEmpty(value))
                fields.Add(new KeyValuePair<WpField, string>(field, value));
        }

        static List<KeyValuePair<WpField, string>> IdFields(string id)
        {
            var fields = new List<KeyValuePair<WpField, string>>();
            int at = id == null ? -1 : id.IndexOf('@');
            if (at > 0)
            {
                fields.Add(new KeyValuePair<WpField, string>(WpField.User, id.Substring(0, at)));
                fields.Add(new KeyValuePair<WpField, string>(WpField.Domain, id.Substring(at + 1)));
            }
            return fields;
        }

        uint SendWpRequest(List<KeyValuePair<WpField, string>> fields, AnketaFor kind, torvonoContact contact)
        {
            if (fields.Count == 0)
                return 0;
            torvonoPacket packet = new torvonoPacket(TorvonoPacketType.TORVONO_CS_WP_REQUEST);
            packet.WriteUL((uint)fields.Count);
            foreach (var field in fields)
            {
                packet.WriteUL((uint)field.Key);
                packet.WriteLPSW(field.Value);
            }
            lock (m_PendingAnketa)
            {
                uint seq = Send(m_Session, packet);
                if (seq != 0)
                    m_PendingAnketa[seq] = new KeyValuePair<AnketaFor, torvonoContact>(kind, contact);
                return seq;
            }
        }

        /// <summary>
        /// ANKETA_INFO: each row is an account (its profile as torvonoExInfo); the page that asked
        /// gets them as a SearchResult.
        /// </summary>
        void OnAnketaInfo(torvonoPacket packet)
        {
            KeyValuePair<AnketaFor, torvonoContact> waiting;
            lock (m_PendingAnketa)
            {
                if (!m_PendingAnketa.TryGetValue(packet.seq, out waiting))
                    return;
                m_PendingAnketa.Remove(packet.seq);
            }
            SearchResult result = new SearchResult { SearchId = packet.seq };
            uint status = packet.ReadUL();
            uint fieldCount = packet.ReadUL(), rowCount = packet.ReadUL();
            string[] names = new string[fieldCount];
            for (uint i = 0; i < fieldCount; i++)
                names[i] = packet.ReadLPSA();
            for (uint row = 0; status == 1 && row < rowCount; row++)
            {
                var values = new Dictionary<string, string>();
                foreach (string name in names)
                    values[name] = packet.ReadLPSW();
                result.Contacts.Add(ContactOf(values));
            }
            if (waiting.Value != null && result.Contacts.Count == 1)
                waiting.Value.ExtendedInfo = result.Contacts[0].ExtendedInfo;
            var handler = waiting.Key == AnketaFor.Info ? ContactDataLoaded : waiting.Key == AnketaFor.Email ? SearchHandler : MimSearch;
            if (handler != null)
                handler(this, new DataEventArgs<SearchResult>(result));
        }

        torvonoContact ContactOf(Dictionary<string, string> values)
        {
            Func<string, string> value = name => values.ContainsKey(name) ? values[name] : "";
            torvonoContact contact = torvonoContact.Create(this, value("Username") + "@" + value("Domain"), value("Nickname"));
            contact.ExtendedInfo = new torvonoContact.torvonoExInfo
            {
                ExNickName = value("Nickname"),
                ExFirstName = value("FirstName"),
                ExLastName = value("LastName"),
                ExSex = value("Sex"),
                ExBirthday = value("Birthday"),
                ExZodiac = value("Zodiac"),
                ExCountry = value("Country"),
                ExCity = value("City"),
                ExLocation = value("Location"),
                ExPhone = value("Phone")
            };
            if (value("Online") == "1")
                SetPresence(contact, (uint)StatusAgent.Online, "status_1", "", "", 0);
            return contact;
        }

        /// <summary>
        /// Posts to the own microblog; PostMicroblogComplete tells how it went.
        /// </summary>
        internal void PostMicroblog(string text, bool flag)
        {
            torvonoPacket packet = new torvonoPacket(TorvonoPacketType.TORVONO_CS_CHANGE_USER_BLOG_STATUS);
            packet.WriteUL(flag ? 1u : 0u);
            packet.WriteLPSW(text);
            lock (m_PendingAdd)
                m_PendingPost = Send(m_Session, packet);
            if (m_PendingPost == 0)
                OnPostMicroblogComplete(PostMicroblogResult.Error);
        }

        void OnPostMicroblogComplete(PostMicroblogResult result)
        {
            var handler = PostMicroblogComplete;
            if (handler != null)
                handler(this, new DataEventArgs<PostMicroblogResult>(result));
        }

        /// <summary>
        /// Adds a contact of the given kind (a group is added by its name); the flag lets the new
        /// contact see our presence at once.
        /// </summary>
        internal void AddContact(GroupBase group, torvonoContact.ContactType type, string id, string friendlyName, string authMessage, bool flag)
        {
            if (type == torvonoContact.ContactType.Group)
            {
                AddGroup(friendlyName);
                return;
            }
            AddContact(group, id, friendlyName, authMessage);
            if (flag)
                AuthReply(torvonoContact.Create(this, id), true);
        }

        void SendAddContact(uint flags, uint group, string id, string name, string authMessage)
        {
            torvonoPacket packet = new torvonoPacket(TorvonoPacketType.TORVONO_CS_ADD_CONTACT);
            packet.WriteUL(flags);
            packet.WriteUL(group);
            packet.WriteLPSA(id ?? "");
            packet.WriteLPSW(name ?? "");
            packet.WriteLPSA("");
            packet.WriteLPSW(authMessage ?? "");
            lock (m_PendingAdd)
            {
                uint seq = Send(m_Session, packet);
                if (seq == 0)
                    OnContactAdded(false);
                else
                    m_PendingAdd.Add(seq);
            }
        }

        void OnAddContactAck(torvonoPacket packet)
        {
            lock (m_PendingAdd)
            {
                if (!m_PendingAdd.Remove(packet.seq))
                    return;
            }
            OnContactAdded(packet.ReadUL() == 0);
        }

        void ModifyContact(torvonoContact contact, uint flags, uint group, string name, string phones)
        {
            SendModify(flags, group, contact.Id, name, phones);
        }

        void SendModify(uint flags, uint group, string id, string name, string phones)
        {
            torvonoPacket packet = new torvonoPacket(TorvonoPacketType.TORVONO_CS_MODIFY_CONTACT);
            packet.WriteUL(flags);
            packet.WriteUL(group);
            packet.WriteLPSA(id ?? "");
            packet.WriteLPSW(name ?? "");
            packet.WriteLPSA(phones ?? "");
            Send(m_Session, packet);
        }
    }
}
