using TELDERIA.Server;
using Microsoft.Phone.Controls;
using System;
using System.Runtime.Serialization;
namespace TELDERIA.UI
{
    [DataContract]
    public class ImNotification : ChatNotification
    {
        InstantMessage im;
        public ImNotification() { }
        internal ImNotification(InstantMessage im)
        {
            this.IM = im;
            // Keeps the inherited contact field in step with the message's contact; the Serialized
            // setter does the same.
            contact = im.Contact;
        }
        [IgnoreDataMember]
        public InstantMessage IM
        {
            get
            {
                return im;
            }
            set
            {
                im = value;
            }
        }
        [IgnoreDataMember]
        internal override ContactBase Contact
        {
            get
            {
                return IM.Contact as ContactBase;
            }
            set
            {
                IM.Contact = value;
            }
        }
        internal override void Invoke()
        {
            Helper.Navigate.Chat(null, (ContactBase)IM.Contact);
        }
        public void Invoke(PhoneApplicationPage page)
        {
            Helper.Navigate.Chat(page, (ContactBase)IM.Contact);
        }
        [DataMember]
        public override string Serialized
        {
            get
            {
                return ContactBase.GetUniqueId((ContactBase)IM.Contact);
            }
            set
            {
                var contact = ContactBase.GetContactByUniqueId(value);
                this.IM = new InstantMessage(contact, contact, DateTime.Now, "", InstantMessageFlags.Incoming);
                this.contact = contact;
            }
        }
    }
}
