/*
 * A profile detail that holds a phone number under the localized phone label and shows the
 * scheme's phone icon; invoking it starts a phone call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using TELDERIA.Data;
using TELDERIA.Management;
using TELDERIA.UI.AgentUI;
using TELDERIA.Server.Torvono;
using TELDERIA.Server.Wim;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
namespace TELDERIA.UI
{
	public class PhoneProfileItem : ProfileItemEx
	{
		public PhoneProfileItem()
			: base()
		{
		}
		public PhoneProfileItem(string phone)
			: base(TELDERIA.Localization.UI.Wim_Profile_Phone, phone)
		{
		}
		public override ImageSource Icon
		{
			get
			{
				return AppResources.UiScheme.LogoSet.PhoneIcon;
			}
		}
		/// <summary>
		/// The stored Value is normalized before it goes to the phone task; any exception, from
		/// normalizing or from showing the task, is swallowed, so a failed call does nothing
		/// visible.
		/// </summary>
		internal override void Invoke()
		{
			try
			{
				var phoneCallTask = new PhoneCallTask();
				phoneCallTask.PhoneNumber = Helper.NormalizePhoneNumber(Value);
				phoneCallTask.Show();
			}
			catch
			{
			}
		}
	}
}
