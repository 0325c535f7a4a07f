/*
 * Holds an authorization request from a contact: the constructor takes its display name as
 * Requester, stores the message text, keeps the contact and sets AuthRequested to true; every
 * value stays settable afterwards.
 */
namespace TELDERIA.Server.Torvono
{
	public class torvonoAuthRequest : IAuthRequest
	{
		public torvonoContact Contact;
		private string requester;

		public string Requester
		{
			get { return requester; }
			set { requester = value; }
		}
		private bool authRequested;

		public bool AuthRequested
		{
			get { return authRequested; }
			set { authRequested = value; }
		}
		private string msg;

		public string Msg
		{
			get { return msg; }
			set { msg = value; }
		}
		public torvonoAuthRequest(torvonoContact contact, string message)
		{
			Requester = contact.DisplayName;
			AuthRequested = true;
			Msg = message;
			Contact = contact;
		}
	}
}
