/*
 * Defines the ICQ-typed contact. A factory builds one tied to a profile, the state icon is chosen
 * from the unread count and then the status code, and the avatar address is derived from the
 * contact id. CreateNew sets Type, Id, DisplayName and Profile. UpdateStateIcon reads
 * UnreadMessagesCounter, TorvonoStatus, IsAuthorized and StatusPict, none of which are declared in
 * this class.
 */
using System;
using System.Windows.Media.Imaging;

using TELDERIA.Localization;
using TELDERIA.Data;

namespace TELDERIA.Server.Torvono
{
    public class torvonoICQContact : torvonoContact
    {
        /// <summary>
        /// Для десериализации.
        /// </summary>
        public torvonoICQContact() : base(){}
        torvonoICQContact(TorvonoProfile profile)
            : base(profile)
        {
        }

        /// <summary>
        /// An empty displayname falls back to the id, so CreateNew(p, "123") shows "123", while a
        /// null displayname throws on Length. The profile goes to the base constructor and is also
        /// assigned to Profile afterwards.
        /// </summary>
        static public torvonoICQContact CreateNew(TorvonoProfile profile, string id, string displayname = "")
        {
            torvonoICQContact xx = new torvonoICQContact(profile) { Type = ContactType.ICQ };
            xx.Id = id;
            if (displayname.Length > 0)
            {
                xx.DisplayName = displayname;
            }
            else
            {
                xx.DisplayName = id;
            }
            xx.Profile = profile;
            
            return xx;
        }

        protected override BitmapImage UpdateStateIcon()
        {
            // Any unread message overrides whatever the status would show.
            if (UnreadMessagesCounter>0)
                return AppResources.UiScheme.HasUnreadStatusIcon;

            // Codes 2, 3 and 4 map to fixed icons. Code 0 shows no icon unless the contact is
            // unauthorized, and any other code gets the offline icon.
            switch (TorvonoStatus)
            {
                case 0:
                    if (!IsAuthorized)
                        return AppResources.UiScheme.StatusesSet.Icq[(int)IconSetStatusIndex.Unauthorized].Icon;
                    return null;
                case 2:
                    return AppResources.UiScheme.StatusesSet.Icq[(int)IconSetStatusIndex.Away].Icon;
                case 4:
                    // Code 4 is refined by StatusPict: the two known values pick the dnd or chat
                    // icon, and anything else falls back to offline.
                    if (StatusPict == @"status_dnd")
                        return AppResources.UiScheme.StatusesSet.Icq[(int)IconSetStatusIndex.Dnd].Icon;
                    if (StatusPict == @"status_chat")
                        return AppResources.UiScheme.StatusesSet.Icq[(int)IconSetStatusIndex.Chat].Icon;
                    return AppResources.UiScheme.StatusesSet.Icq[(int)IconSetStatusIndex.Offline].Icon;
                case 3:
                    return AppResources.UiScheme.StatusesSet.Icq[(int)IconSetStatusIndex.Unauthorized].Icon;
                default:
                    //offline
                    return AppResources.UiScheme.StatusesSet.Icq[(int)IconSetStatusIndex.Offline].Icon;
            }
        }

        internal override Uri GetAvatarUri(string a, AvatarSize d)
        {
            // Only the text before the first '@' of a goes into the query; an id without '@' is
            // used whole.
            return new Uri("http://api.icq.net/expressions/get?f=native&type=buddyIcon&t=" + a.Split('@')[0]);
        }
    }
}
