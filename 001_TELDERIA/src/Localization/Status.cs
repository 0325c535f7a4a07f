using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace TELDERIA.Localization
{
    /// <summary>
    /// Localized status item.
    /// </summary>
    public  class Status
    {
        /// <summary>
        /// Stays null when no icon path is given, as does Icon.
        /// </summary>
        public Uri IconUri;

        /// <summary>
        /// Status type.
        /// </summary>
        public  Server.Statuses.ClientStatusGeneral Id { get; private set; }

        /// <summary>
        /// Status name.
        /// </summary>
        public  string Name { get; private set; }

        /// <summary>
        /// Status icon.
        /// </summary>
        public  BitmapImage Icon { get; private set; }

        /// <summary>
        /// Status type (the same as Id).
        /// </summary>
        public  Server.Statuses.ClientStatusGeneral Value { get { return Id; } }

        public Status(TELDERIA.Server.Statuses.ClientStatusGeneral id, string name, string iconuri)
        {
            Id = id;
            Name = name;
            // A null or empty path leaves the status with no icon, so lists can hold entries that
            // show a name only.
            if (!String.IsNullOrEmpty(iconuri))
            {
                IconUri = new Uri(iconuri, UriKind.Relative);
                Icon = new BitmapImage(IconUri);
            }
        }

        /// <summary>
        /// Keeps the order of ids, so callers decide the display order.
        /// </summary>
        internal static Status[] Create(Server.Statuses.ClientStatusGeneral[] ids, string namePrefix, string iconPrefix)
        {
            // The name is looked up as prefix plus the enum member name, e.g. prefix "Status_" and
            // member Away give "Status_Away".
            return (from a1 in ids 
                    select new Status(a1, UI.ResourceManager.GetString(namePrefix + a1.ToString()), iconPrefix + a1.ToString() + ".png")).ToArray();
        }

        /// <summary>
        /// Loads a status set. Sets of plain statuses become tables indexed by status value, as
        /// contacts look them up by (int)status; sets with agent statuses keep the order of ids,
        /// which is their display order.
        /// </summary>
        internal static Status[] Load(Server.Statuses.ClientStatusGeneral[] ids, string namePrefix, string iconPrefix)
        {
            return ids.Max() < Server.Statuses.ClientStatusGeneral.AgentX01 ? CreateIndexed(ids, namePrefix, iconPrefix) : Create(ids, namePrefix, iconPrefix);
        }

        /// <summary>
        /// Creates statuses placed at the index of their numeric value.
        /// </summary>
        internal static Status[] CreateIndexed(Server.Statuses.ClientStatusGeneral[] ids, string namePrefix, string iconPrefix)
        {
            // Sized by the largest value, so for values 0, 2 and 5 the array has 6 slots and slots
            // 1, 3 and 4 stay null. An empty ids array makes Max throw.
            var result = new Status[(int)ids.Max() + 1];
            // A repeated id overwrites the earlier entry at the same slot.
            foreach (var id in ids)
                result[(int)id] = new Status(id, UI.ResourceManager.GetString(namePrefix + id.ToString()), iconPrefix + id.ToString() + ".png");
            return result;
        }
    }

    /// <summary>
    /// Group of statuses.
    /// </summary>
    public class StatusesGroup : List<Status>
    {
        // Constructor
        public StatusesGroup(string name, IEnumerable<Status> items) : base(items) { Name=name; }
        // Prop
        public string Name { get; private set; }
    }
}
