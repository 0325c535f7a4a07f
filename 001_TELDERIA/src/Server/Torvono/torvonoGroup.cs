using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using TELDERIA.Collections.Generic;
using TELDERIA.Localization;

namespace TELDERIA.Server.Torvono
{
    public class torvonoGroup: GroupBase
    {
        [DataMember]
        public uint Id;
        [DataMember]
        public uint Index;

        
        ContactsCollection m_Contacts=new ContactsCollection();
        [DataMember]
        public ContactsCollection _s_Contacts { get { return m_Contacts; } set { m_Contacts = value; } }
        public override ContactsCollection Contacts
        {
            get { return m_Contacts; }
        }

        /// <summary>
        /// Keeps the list ordered by Index ascending: the new group goes before the first group
        /// with a strictly greater Index, so a duplicate Index lands after existing equals. Every
        /// element must be an torvonoGroup, otherwise the cast yields null and reading Index throws.
        /// </summary>
        static public void InsertGroup(List<GroupBase> groups, torvonoGroup newgroup)
        {
            for (int i = 0; i < groups.Count; i++)
            {
                uint left = (groups[i] as torvonoGroup).Index;
                uint right = newgroup.Index;
                if (left > right)
                {
                    groups.Insert(i, newgroup);
                    return;
                }
            }
            // Reached on an empty list or when no Index is greater; the group becomes last.
            groups.Add(newgroup);
        }

        public override bool IsNotInList
        {
            get { return Id==1000004;}
        }

        public override bool IsUnauthorized
        {
            get { return Id ==1000003; }
        }

        /// <summary>
        /// Copies the fields from src into this group and reports whether anything differed. src
        /// must be an torvonoGroup, otherwise it throws.
        /// </summary>
        public override bool Merge(GroupBase src)
        {
            //this must be updated group
            //check that
            torvonoGroup InGroup = src as torvonoGroup;
            if(InGroup==null)
                throw new System.Exception("Invalid group");

            bool is_changed=false;
            if (Name != InGroup.Name) { is_changed = true; Name = InGroup.Name; }
            if (Id != InGroup.Id) { is_changed = true; Id = InGroup.Id; }
            if (Index != InGroup.Index) { is_changed = true; Index = InGroup.Index; }
            if (IsVirtual != InGroup.IsVirtual) { is_changed = true; IsVirtual = InGroup.IsVirtual; }
            // The contact merge result is ORed in so a change in contacts alone also reports the
            // group as changed.
            is_changed |= Contacts.Merge(src.Contacts, delegate(ContactBase old, ContactBase update) { return "YES"; });
            return is_changed;
        }
    }
}
