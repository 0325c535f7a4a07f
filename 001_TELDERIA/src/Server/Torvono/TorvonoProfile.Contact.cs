// Replacement of the missing TorvonoProfile members of the contact profile page: contact info, own microblog, user info and the visible/invisible/ignore lists.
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
        /// The tree names WP_REQUEST and ANKETA_INFO but not their fields, so no request is sent:
        /// 0 tells the caller that nothing was started.
        /// </summary>
        internal uint GetInfoOperation(string id)
        {
            return 0;
        }

        internal uint GetInfoOperation(torvonoContact contact)
        {
            return GetInfoOperation(contact.Id);
        }

        /// <summary>
        /// The tree names USER_INFO but not its fields, so the answer is at once "no info".
        /// </summary>
        internal void GetUserInfo()
        {
            var handler = UserInfoReceived;
            if (handler != null)
                handler(this, new DataEventArgs<string>(null));
        }

        /// <summary>
        /// The tree names MODIFY_CONTACT but not its fields, so the lists cannot be changed: these
        /// throw, and the page shows its change error.
        /// </summary>
        internal void SetVisible(torvonoContact contact, bool on)
        {
            throw new NotSupportedException("MODIFY_CONTACT");
        }

        internal void SetInvisible(torvonoContact contact, bool on)
        {
            throw new NotSupportedException("MODIFY_CONTACT");
        }

        internal void SetIgnore(torvonoContact contact, bool on)
        {
            throw new NotSupportedException("MODIFY_CONTACT");
        }
    }
}
