/*
 * Binding converter that returns SelectedBrush when the bound value is boolean true and
 * NormalBrush otherwise, used to colour the selected item. Conversion is one way; ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Data;

namespace TELDERIA.UI
{
    public partial class SelectedBrushConverter : IValueConverter
    {
		private Brush normalBrush;
		private Brush selectedBrush;

		public Brush NormalBrush
		{
			get { return normalBrush; }
			set { normalBrush = value; }
		}

		public Brush SelectedBrush
		{
			get { return selectedBrush; }
			set { selectedBrush = value; }
		}

        #region IValueConverter Members

		/// <summary>
		/// The value tells whether the item is the selected one.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// true.Equals gives false for null, false or any non-bool value, even the string
			// "True", so all of these get NormalBrush.
			return true.Equals(value) ? SelectedBrush : NormalBrush;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
