/*
 * Moves a contact list from one profile to another. Both profiles go Online, and on each Connected
 * event, once both are online, the old profile's groups are walked. Groups absent from the new
 * profile are created. Contacts absent from the matching new group get a notice from the old
 * profile and an add request from the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static TELDERIA.Server.Statuses;
using TELDERIA.Server;
using TELDERIA.Server.Wim;

namespace TELDERIA.Debug
{
	public class CopyCL
	{
		private WimProfile _oldProfile;
		private WimProfile _newProfile;
		private List<string> _sended = new List<string>();

		public void Start()
		{
			_oldProfile = new WimProfile()
			{
				Login = "100000001",
				Password = "<password>",
			};

			_newProfile = new WimProfile()
			{
				Login = "100000002",
				Password = "<password>"
			};

			ProfileBase.Connected += (s, e) =>
			{
				// Connected is shared by every profile, so the handler waits until both are
				// online.
				if (_newProfile.State != ClientState.Online || _oldProfile.State != ClientState.Online)
					return;

				foreach (var g in _oldProfile.Groups)
				{
					var group = _newProfile.Groups.FirstOrDefault(a => a.Name == g.Name);
					if (group == null)
					{
						_newProfile.AddGroup(g.Name);
						continue;
					}

					foreach (var c in g.Contacts)
					{
						if (_sended.Contains(c.Id))
							continue;

						var contact = group.Contacts.FirstOrDefault(a => a.Id == c.Id);
						if (contact == null)
						{
							_oldProfile.SendMessage(c, "У меня новый номер ICQ: " + _newProfile.Login + ". Скоро постучусь, запрошу авторизацию.");
							_newProfile.AddContact(group, c.Id, c.DisplayName, "Это Иван Петров, и это мой новый номер. Старый номер " + _oldProfile.Login + " можно забыть.");
							_sended.Add(c.Id);
							// Leaving the loop here handles at most one new contact per group on
							// each Connected event.
							break;
						}
					}
				}
			};

			_oldProfile.Status = ClientStatusGeneral.Online;
			_newProfile.Status = ClientStatusGeneral.Online;
		}
	}
}
