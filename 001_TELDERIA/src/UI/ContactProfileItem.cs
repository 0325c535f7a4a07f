/*
 * Presents a contact as a profile list entry whose icon follows the contact's status. StateIcon
 * changes on the contact are re-raised as Icon changes so bindings refresh, and invoking the entry
 * opens a chat with that contact.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELDERIA.Data;
using TELDERIA.Localization;
using TELDERIA.Server;
using static TELDERIA.Server.Statuses;


namespace TELDERIA.UI
{
	public class ContactProfileItem : ProfileItemEx, INotifyPropertyChanged
	{
		public ContactProfileItem()
		{ }

		public ContactProfileItem(ContactBase contact, bool enable) : base(TELDERIA.Localization.UI.Wim_Profile_Id, contact.Id)
		{
			Contact = contact;
			Contact.PropertyChanged += (sender, e) =>
			{
				if (sender == Contact && e.PropertyName == "StateIcon")
					OnPropertyChanged("Icon");
			};
			_enable = enable;
		}

		private readonly ContactBase Contact;

		private static readonly BitmapImage Icq_Offline_Icon = new BitmapImage(new System.Uri(@"/Images/icq_status_online.png", System.UriKind.Relative));

		public override ImageSource Icon
		{
			get
			{
				// Falls back to the Offline entry of the ICQ status set when the contact has no
				// state icon. An item built with the parameterless constructor has no contact and
				// gets the static bitmap.
				return Contact != null
					       ? Contact.StateIcon ?? AppResources.UiScheme.StatusesSet.Icq.FirstOrDefault(status => status.Id == ClientStatusGeneral.Offline).Icon
					       : Icq_Offline_Icon;
			}
		}

		private readonly bool _enable;

		public override bool Enable
		{
			get { return _enable; }
		}

		internal override void Invoke()
		{
			// Passes the stored contact with a null first argument to open its chat.
			Helper.Navigate.Chat(null, Contact);
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string p)
		{
			PropertyChangedEventHandler propertyChanged = PropertyChanged;
			if (propertyChanged != null)
				propertyChanged(this, new PropertyChangedEventArgs(p));
		}

		#endregion
	}
}
