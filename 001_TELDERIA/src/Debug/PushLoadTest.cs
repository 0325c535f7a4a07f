/*
 * Load test: one profile signs in and, once online, sends numbered messages to one contact, and
 * each received message triggers the next send.
 */
using System;
using System.Linq;
using TELDERIA.Server.Wim;
using static TELDERIA.Server.Statuses;
using TELDERIA.Server;

namespace TELDERIA.Debug
{
	/// <summary>
	/// тест нагрузки
	/// </summary>
	public class PushLoadTest
	{
		private static WimProfile _lm;
		private static int _i = 0;

		[System.Diagnostics.Conditional("DEBUG")]
		public static void Start()
		{
			_lm = new WimProfile()
			{
				Login = "100000011",
			};

			_lm.Password = "<password>";

			ProfileBase.Connected += (s, e) =>
			{
				// Connected is shared by all profiles, hence the sender check.
				if (s == _lm && _lm.State == ClientState.Online)
					send();
			};

			_lm.Status = ClientStatusGeneral.Online;

			_lm.MessageReceived += new EventHandler(_lm_MessageReceived);
		}

		private static void send()
		{
			// Stops after 10000 sends, numbered 0 to 9999; First throws if the contact is missing.
			if (_i < 10000)
			{
				var c = _lm.Groups.SelectMany(a => a.Contacts).First(a => a.Id == "100000010");
				_lm.SendMessage(c, (_i++).ToString());
			}
		}

		static void _lm_MessageReceived(object sender, EventArgs e)
		{
			send();
		}
	}
}
