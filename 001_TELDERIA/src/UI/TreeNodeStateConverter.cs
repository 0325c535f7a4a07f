/*
 * Picks one of two icons from a Visibility value, VisibleIcon for Visible and CollapsedIcon for
 * Collapsed, for one-way bindings; ConvertBack throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace TELDERIA.UI
{
    public class TreeNodeStateConverter : IValueConverter
    {
        /// <summary>
        /// Set by whoever creates the converter; if left unset, Convert returns null for that
        /// state.
        /// </summary>
        public BitmapImage VisibleIcon { get; set; }
        public BitmapImage CollapsedIcon { get; set; }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a Visibility fails the cast, and any value outside the two cases
            // reaches default and throws.
            Visibility v = (Visibility)value;

            switch (v)
            {
                case Visibility.Visible:
                    return VisibleIcon;
                case Visibility.Collapsed:
                    return CollapsedIcon;
                default:
                    throw new Exception();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
