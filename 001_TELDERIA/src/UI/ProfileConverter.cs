/*
 * A binding converter that picks a data template by the bound profile's runtime type. A WimProfile
 * gets WimProfileTemplate and a TorvonoProfile gets TorvonoProfileTemplate; both templates are
 * assigned from outside through the properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using TELDERIA.Server.Wim;
using TELDERIA.Server.Torvono;
using System.Globalization;
namespace TELDERIA.UI
{
	/// <summary>
	/// Converter for Profile class. Returns DataTemplate for profile DataBinding.
	/// </summary>
	public class ProfileConverter : IValueConverter
	{
		DataTemplate wimProfileTemplate;
		DataTemplate torvonoProfileTemplate;
		public DataTemplate WimProfileTemplate { get { return this.wimProfileTemplate; } set { this.wimProfileTemplate = value; } }
		public DataTemplate TorvonoProfileTemplate { get { return this.torvonoProfileTemplate; } set { this.torvonoProfileTemplate = value; } }
		public ProfileConverter()
			: base()
		{
		}

		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any other type throws; a null value fails while the message is built, because
			// GetType is called on it.
			if (value is WimProfile)
				return WimProfileTemplate;
			if (value is TorvonoProfile)
				return TorvonoProfileTemplate;
			throw new Exception("Not supported profile type '"+value.GetType().Name+"'");
		}

		/// <summary>
		/// The converter works one way only; converting back always throws.
		/// </summary>
		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
