// Replacement of the missing mail members of TorvonoProfile that the new-mail notification uses to open a letter in the browser.
using System;
using TELDERIA.Server.Helpers;

namespace TELDERIA.Server.Torvono
{
    public partial class TorvonoProfile
    {
        /// <summary>
        /// Raised when RequestMessagesList_Latest has finished: the data is the mail session
        /// (Mpop) value, or null when it could not be obtained.
        /// </summary>
        internal event EventHandler<DataEventArgs<string>> LoadingMailCompleted;

        /// <summary>
        /// The tree has no mail list request; this gets the Mpop session the way the file upload
        /// does, so that the browser opens the mailbox already signed in.
        /// </summary>
        internal void RequestMessagesList_Latest()
        {
            MPopCookieProvider provider = new MPopCookieProvider(Login, Password);
            provider.CookieObtained += (s, e) => OnLoadingMailCompleted(e.Cookie);
            provider.CookieObtainingFailed += (s, e) => OnLoadingMailCompleted(null);
            provider.ObtainCookie(this);
        }

        void OnLoadingMailCompleted(string mpop)
        {
            var handler = LoadingMailCompleted;
            if (handler != null)
                handler(this, new DataEventArgs<string>(mpop));
        }

        /// <summary>
        /// Addresses of the mailbox's mobile (PDA) web pages.
        /// </summary>
        internal static class Uri_pda
        {
            /// <summary>
            /// The folder used when the notification names none.
            /// </summary>
            internal const ulong Another_folder = 0;

            private const string READ_URL = "http://pda.mail.service.example/cgi-bin/msglist?folder={0}&login={1}&Mpop={2}";

            internal static Uri Read(ulong folder, string login, string mpop)
            {
                return new Uri(string.Format(READ_URL, folder, Uri.EscapeDataString(login), Uri.EscapeDataString(mpop)));
            }
        }
    }
}
