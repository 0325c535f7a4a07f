using System.Windows;
using System.ComponentModel;
using TELDERIA.Server;
using TELDERIA.Server.Wim;
using TELDERIA.Server.Torvono;

namespace TELDERIA.UI
{
	/// <summary>
	/// Exposes two Visibility values so one screen can show Wim-only or Torvono-only parts; a profile
	/// of neither type, or null, collapses both.
	/// </summary>
	public class ProfileTypeVisiblitySelector : INotifyPropertyChanged
	{
		ProfileBase _profile;

		/// <summary>
		/// The setter raises change notices for both derived properties, since they are computed
		/// and never raise their own.
		/// </summary>
		public ProfileBase Profile { get { return _profile; } set { _profile = value; OnPropertyChanged("VisibleIfWim"); OnPropertyChanged("VisibleIfTorvono"); } }
		public Visibility VisibleIfWim { get { return (Profile is WimProfile ? Visibility.Visible : Visibility.Collapsed); } }
		public Visibility VisibleIfTorvono { get { return (Profile is TorvonoProfile ? Visibility.Visible : Visibility.Collapsed); } }

		#region Notifications
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string property)
		{
			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(property));
			}
		}
		#endregion
	}
}
