/*
 * Finds the group in a contact's profile that holds that contact, searching real groups before
 * virtual ones, and for Wim contacts can create a virtual group when none is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELDERIA.Server
{
	static class ContactHelper
	{
		public static ProfileBase GetProfile(this ContactBase c)
		{
			return c.Profile;
		}
		public static GroupBase GetGroup(this ContactBase x, bool print = true)
		{
			var c = x;
			// Reference identity is tried before default equality so that the exact instance's
			// group wins over one holding an equal but distinct contact.
			var g = c.Profile.Groups.FirstOrDefault(a => a.Contacts.Contains(c, EqualityComparer.Instance)) ?? c.Profile.VirtualGroups.FirstOrDefault(a => a.Contacts.Contains(c, EqualityComparer.Instance)) ??
				c.Profile.Groups.FirstOrDefault(a => a.Contacts.Contains(c)) ??
				c.Profile.VirtualGroups.FirstOrDefault(a => a.Contacts.Contains(c));
			// With print false, an unmatched contact yields null.
			if (g == null && print && (c is Wim.WimContact))
				g = ((Wim.WimProfile)c.Profile).CreateVirtualGroup((Wim.WimContact)c);
			return g;
		}
		class EqualityComparer : System.Collections.Generic.EqualityComparer<ContactBase>
		{
			public static readonly EqualityComparer Instance = new EqualityComparer();
			public override bool Equals(ContactBase x, ContactBase y)
			{
				return ReferenceEquals(x, y);
			}

			/// <summary>
			/// Identical references share one object, so its own hash always agrees with Equals.
			/// </summary>
			public override int GetHashCode(ContactBase obj)
			{
				return obj.GetHashCode();
			}
		}
	}
}
