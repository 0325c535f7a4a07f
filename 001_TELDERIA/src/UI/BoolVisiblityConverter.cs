using System;
using System.Windows;
using System.Windows.Data;

namespace TELDERIA.UI
{
	/// <summary>
	///   Converts a boolean value into a visibility value.  Useful way to show or hide items that are context specific. 
	///   If the parameter is the boolean true, the result is inverted.
	/// </summary>  
	public class BoolVisiblityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null or non-bool value throws here.
			bool val = (bool)value;

			// Only a boxed bool true inverts; the XAML string "True" does not.
			if (parameter != null && parameter.Equals(true))
				val = !val;


			return val ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any value other than Visible, including null, becomes false before inversion.
			var val = Visibility.Visible.Equals(value);
			if (parameter != null && parameter.Equals(true))
				val = !val;
			return val;
		}

		/// <summary>
		/// Never inverts.
		/// </summary>
		public static Visibility Convert(bool value)
		{
			return (value == false) ? Visibility.Collapsed : Visibility.Visible;
		}
	}
}
