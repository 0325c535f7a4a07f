/*
 * Represents a profile entry for an e-mail address: it shows the e-mail icon and, when invoked,
 * opens a compose screen addressed to Value with an empty subject and body, ignoring any failure.
 */
using System.Windows.Media;
using Microsoft.Phone.Tasks;
using TELDERIA.Data;

namespace TELDERIA.UI
{
	public class EmailProfileItem : ProfileItemEx
	{
		public EmailProfileItem() { }

		public EmailProfileItem(string email)
			: base(Localization.UI.Wim_Profile_EMail, email)  { }

		public override ImageSource Icon
		{
			get { return AppResources.UiScheme.LogoSet.EmailIcon; }
		}

		internal override void Invoke()
		{
			try
			{
				var task = new EmailComposeTask { To = this.Value != null ? this.Value : "" };
				task.Subject = "";
				task.Body = "";
				task.Show();
			}
			catch
			{
			}
		}
	}
}
