/*
 * Holds a display name, optionally paired with a server group and its profile.
 */
using TELDERIA.Server;

namespace TELDERIA.UI
{
	public class UiGroup
	{
		/// <summary>
		/// Name-only instances leave Group and Profile null.
		/// </summary>
		public UiGroup(string name)
		{
			Name = name;
		}

		public UiGroup(ProfileBase profile, GroupBase group)
		{
			Name = group.Name;
			Group = group;
			Profile = profile;
		}

		public string Name { get; private set; }
		public GroupBase Group { get; private set; }
		public ProfileBase Profile { get; private set; }
	}
}
