// TorvonoProfile members of the contact profile page: contact info, own microblog, user info and the
// visible/invisible/ignore lists.
using System;

namespace TELDERIA.Server.Torvono
{
    public partial class TorvonoProfile
    {
        /// <summary>
        /// The user's own last microblog post; null when there is none.
        /// </summary>
        internal torvonoMicroblog Microblog { get; set; }

        internal event EventHandler<DataEventArgs<torvonoMicroblog>> MicroblogUpdated;

        /// <summary>
        /// A reply to GetInfoOperation, matched by SearchResult.SearchId.
        /// </summary>
        internal event EventHandler<DataEventArgs<SearchResult>> ContactDataLoaded;

        internal event EventHandler<DataEventArgs<string>> UserInfoReceived;

        /// <summary>
        /// The own profile's web page: the inbox of the mailbox's mobile pages (see Uri_pda).
        /// </summary>
        internal const string DEFAULT_PHONES = "http://pda.mail.service.example/cgi-bin/msglist?folder=0";

        /// <summary>
        /// A web page address with the login and the session of UserInfoReceived added, so that
        /// the browser opens it signed in.
        /// </summary>
        internal static string UpdatedPhones(string url, string login, string info)
        {
            return url + (url.Contains("?") ? "&" : "?") + "login=" + Uri.EscapeDataString(login) + "&Mpop=" + Uri.EscapeDataString(info);
        }

        /// <summary>
        /// Asks for the profile (ANKETA_INFO) of the account with this id; the answer comes as
        /// ContactDataLoaded with the returned number as SearchId, 0 when nothing was sent.
        /// </summary>
        internal uint GetInfoOperation(string id)
        {
            return SendWpRequest(IdFields(id), AnketaFor.Info, null);
        }

        /// <summary>
        /// As above; the listed contact also takes the profile as its ExtendedInfo.
        /// </summary>
        internal uint GetInfoOperation(torvonoContact contact)
        {
            return SendWpRequest(IdFields(contact.Id), AnketaFor.Info, contact);
        }

        /// <summary>
        /// Asks the server for a web session of the account (GET_MPOP_SESSION); UserInfoReceived
        /// gives it, or null when the server refused or there is no connection.
        /// </summary>
        internal void GetUserInfo()
        {
            if (Send(m_Session, new torvonoPacket(TorvonoPacketType.TORVONO_CS_GET_MPOP_SESSION)) == 0)
                OnUserInfo(null);
        }

        void OnUserInfo(string session)
        {
            var handler = UserInfoReceived;
            if (handler != null)
                handler(this, new DataEventArgs<string>(session));
        }

        /// <summary>
        /// The visible, invisible and ignore lists are flags of the contact in the list
        /// (MODIFY_CONTACT with the contact's other data unchanged).
        /// </summary>
        internal void SetVisible(torvonoContact contact, bool on)
        {
            ModifyContact(contact, Flag(ContactFlags(contact), ContactFlagVisible, on), contact.GroupId, contact.DisplayName, contact.Phones);
        }

        internal void SetInvisible(torvonoContact contact, bool on)
        {
            ModifyContact(contact, Flag(ContactFlags(contact), ContactFlagInvisible, on), contact.GroupId, contact.DisplayName, contact.Phones);
        }

        internal void SetIgnore(torvonoContact contact, bool on)
        {
            ModifyContact(contact, Flag(ContactFlags(contact), ContactFlagIgnore, on), contact.GroupId, contact.DisplayName, contact.Phones);
        }

        static uint Flag(uint flags, uint flag, bool on)
        {
            return on ? flags | flag : flags & ~flag;
        }

        static uint ContactFlags(torvonoContact contact)
        {
            return (contact.IsVisible ? ContactFlagVisible : 0) | (contact.IsInvisible ? ContactFlagInvisible : 0) | (contact.IsIgnore ? ContactFlagIgnore : 0);
        }

        /// <summary>
        /// USER_BLOG_STATUS: "UL flags | LPSA from | UIDL id | UL unix time | LPSW text | LPSA
        /// reply to". The own post (also the answer to PostMicroblog) or a listed contact's.
        /// </summary>
        void OnUserBlogStatus(torvonoPacket packet)
        {
            packet.ReadUL();
            string from = packet.ReadLPSA();
            torvonoMicroblog blog = ReadMicroblog(packet);
            if (string.Equals(from, Login, StringComparison.OrdinalIgnoreCase))
            {
                Microblog = blog;
                bool posted;
                lock (m_PendingAdd)
                {
                    posted = m_PendingPost != 0 && m_PendingPost == packet.seq;
                    if (posted)
                        m_PendingPost = 0;
                }
                if (posted)
                    OnPostMicroblogComplete(PostMicroblogResult.Success);
            }
            else
            {
                torvonoContact contact = GetContactById(from, false) as torvonoContact;
                if (contact == null)
                    return;
                contact.Microblog = blog;
                contact.UpdateInfo();
                InvalidateContactList();
            }
            var handler = MicroblogUpdated;
            if (handler != null)
                handler(this, new DataEventArgs<torvonoMicroblog>(blog));
        }

        static torvonoMicroblog ReadMicroblog(torvonoPacket packet)
        {
            torvonoMicroblog blog = new torvonoMicroblog { Id = packet.ReadUIDL(), Time = UnixTime(packet.ReadUL()), Text = packet.ReadLPSW(), ReplyTo = packet.ReadLPSA() };
            return blog.Id == 0 ? null : blog;
        }

        static DateTime UnixTime(uint seconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }
    }
}
