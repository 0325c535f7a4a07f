/*
 * A contact list whose Add skips any item already present by Contains equality; it can be seeded
 * from a WimContact array.
 */
using TELDERIA.Server.Wim;
using System.Collections.Generic;

namespace TELDERIA.Server
{
	public class ContactsCollection : List<ContactBase>
	{
		public ContactsCollection(WimContact[] value)
			: base(value) { }

		public ContactsCollection()
		{

		}

		public ContactsCollection(int capacity)
			: base(capacity)
		{

		}

		/// <summary>
		/// This hides List.Add, so calls made through a List reference, or items passed to the
		/// constructor, skip this check.
		/// </summary>
		public new void Add(ContactBase item)
		{
			if (!this.Contains(item))
				base.Add(item);
		}
	}

}
