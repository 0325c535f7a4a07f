// Base of chat notifications such as ImNotification (missing from the tree).
using TELDERIA.Server;
using System.Runtime.Serialization;
namespace TELDERIA.UI
{
    /// <summary>
    /// Уведомление о событии в чате с контактом
    /// </summary>
    [DataContract]
    public abstract class ChatNotification : Notification
    {
        [IgnoreDataMember]
        protected IContactCommonInfo contact;

        /// <summary>
        /// Контакт чата
        /// </summary>
        [IgnoreDataMember]
        internal virtual ContactBase Contact
        {
            get
            {
                return contact as ContactBase;
            }
            set
            {
                contact = value;
            }
        }
    }
}
