// Replacement of the missing TorvonoProfile members of the contact search, microblog and add-contact pages.
using System;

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
        /// The tree names WP_REQUEST but not its fields, so no request is sent: 0 is "no request".
        /// </summary>
        internal uint SearchEmailDataGet(ContactBase contact)
        {
            return 0;
        }

        /// <summary>
        /// The tree names WP_REQUEST and ANKETA_INFO but not their fields, so no search can be
        /// sent: this throws, and the results page shows that nobody was found.
        /// </summary>
        internal uint SideChatContactsSearch(string id)
        {
            throw new NotSupportedException("WP_REQUEST");
        }

        internal uint SideChatContactsSearch(string nickName, string firstName, string surName, string gender, int ageMin, int ageMax,
            string city, string zodiac, int birthdayMonth, int birthdayDay, string country, bool online)
        {
            throw new NotSupportedException("WP_REQUEST");
        }

        /// <summary>
        /// The tree names CHANGE_USER_BLOG_STATUS but not its fields, so the post is not sent and
        /// is reported as failed.
        /// </summary>
        internal void PostMicroblog(string text, bool flag)
        {
            var handler = PostMicroblogComplete;
            if (handler != null)
                handler(this, new DataEventArgs<PostMicroblogResult>(PostMicroblogResult.Error));
        }

        /// <summary>
        /// The type and the last flag have no place in the request yet; the contact is added as
        /// AddContact(group, id, friendlyName, authMessage) adds it.
        /// </summary>
        internal void AddContact(GroupBase group, torvonoContact.ContactType type, string id, string friendlyName, string authMessage, bool flag)
        {
            AddContact(group, id, friendlyName, authMessage);
        }
    }
}
