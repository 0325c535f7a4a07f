using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace TELDERIA.Server
{
    /// <summary>
    /// Группа контакт-листа. Наследники хранят контакты по-своему (Contacts).
    /// </summary>
    [DataContract]
    public abstract class GroupBase : INotifyPropertyChanged, ICanMerge<GroupBase>
    {
        string m_Name;
        bool m_IsVirtual;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Название группы; на сервере WIM это поле "name".
        /// </summary>
        [DataMember(Name = "name")]
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name == value)
                    return;
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Группа создана клиентом, а не пришла в контакт-листе с сервера.
        /// </summary>
        public bool IsVirtual
        {
            get { return m_IsVirtual; }
            set { m_IsVirtual = value; }
        }

        public abstract ContactsCollection Contacts { get; }

        /// <summary>
        /// The client-made "not in list" group, known by its name.
        /// </summary>
        public virtual bool IsNotInList
        {
            get { return IsVirtual && Name == Localization.UI.TORVONO_VirtualGroup_NotInList; }
        }

        public virtual bool IsUnauthorized
        {
            get { return false; }
        }

        /// <summary>
        /// Only groups from the server's list can be renamed or take moved contacts.
        /// </summary>
        public bool IsEditable
        {
            get { return !IsVirtual && !IsNotInList && !IsUnauthorized; }
        }

        /// <summary>
        /// Copies the name and the virtual flag; reports whether either differed.
        /// </summary>
        public virtual bool Merge(GroupBase src)
        {
            if (src == null || ReferenceEquals(src, this))
                return false;
            bool changed = false;
            if (Name != src.Name) { Name = src.Name; changed = true; }
            if (IsVirtual != src.IsVirtual) { IsVirtual = src.IsVirtual; changed = true; }
            return changed;
        }

        /// <summary>
        /// Raised on the UI thread, as the list and profile pages bind to groups.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                Deployment.Current.Dispatcher.BeginInvoke(() => handler(this, new PropertyChangedEventArgs(property)));
        }
    }
}
