/*
 * Defines a serializable contact group that keeps its contacts in a private collection and exposes
 * them to serialization as an array. After deserialization it decides whether the group is
 * virtual. Equality and hashing use only the name, and Merge copies the service before handing the
 * rest to the base class.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using TELDERIA.Localization;

namespace TELDERIA.Server.Wim
{
    [DataContract]
    public class WimGroup : GroupBase, IMergeable<WimGroup>
    {
        [DataMember(Name="service")]
        public string Service = "";
 
        [IgnoreDataMember]
        private ContactsCollection contacts = new ContactsCollection();

        public WimGroup()
        {

        }

        [OnDeserialized]
        public void Init(StreamingContext ctx)
        {
            // Deserialization does not run field initializers, so the collection may still be null
            // here when no buddies were read.
            if (contacts == null)
            {
                contacts = new ContactsCollection();
            }

            // The group is virtual when it has any service, or when its name matches the phone
            // contacts label or the localized not-in-list label.
            IsVirtual = !string.IsNullOrEmpty(Service) ||
                        Name == "Phone Contacts" ||
                        Name == Localization.UI.TORVONO_VirtualGroup_NotInList;
        }

        [DataMember(Name = "buddies")]
        public WimContact[] Buddies
        {
            get
            {
                return contacts.Cast<WimContact>().ToArray();
            }
            set
            {
                //hack, иначе некоторые вещи шарят этот объект
                if (contacts == null)
                {
                    // During deserialization the field is still null, so the incoming array
                    // becomes the initial contents.
                    contacts = new ContactsCollection(value);
                    return;
                }
                // Replaces the contents of the existing collection without reassigning the field.
                CollectionHelper.Synchronize<ContactBase>(contacts, value, SyncMode.Replace);
            }
        }
        [IgnoreDataMember]
        public override ContactsCollection Contacts
        {
            get { return contacts; }
        }

        /// <summary>
        /// Совместила с базовым классом и добавила сввои поля
        /// </summary>
        public bool Merge(WimGroup src)
        {
            bool isChanged = false;
            if (this.Service != src.Service)
            {
                isChanged = true;
                this.Service = src.Service;
            }

            // The base merge always runs, and the result is true if either the service or the base
            // fields changed.
            if (!base.Merge(src)) return isChanged;

            return true;
        }

        public override bool Equals(object obj)
        {
            WimGroup g = obj as WimGroup;
            if (g != null)
            {
                // Names that differ only in case count as equal, and GetHashCode below uses the
                // same comparer to stay consistent.
                return string.Equals(g.Name, this.Name, System.StringComparison.CurrentCultureIgnoreCase);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return System.StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.Name);
        }
        public override string ToString()
        {
            return this.Name;
        }
    }
}
