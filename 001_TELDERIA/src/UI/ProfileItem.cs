/*
 * A plain mutable key/value pair for one profile detail; with the parameterless constructor both
 * Key and Value stay null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
namespace TELDERIA.UI
{
	public class ProfileItem
	{
		string key;
		string value;

		#region Constructor

		public ProfileItem()
		{
		}
		public ProfileItem(string key, string value)
		{
			this.Key = key;
			this.Value = value;
		}
		#endregion

		#region Properties

		public string Key
		{
			get { return this.key; }
			set { this.key = value; }
		}

		public string Value{
			get { return this.value; }
			set { this.value = value; }
		}
		#endregion
	}
}
