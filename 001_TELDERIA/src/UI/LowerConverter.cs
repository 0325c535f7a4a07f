/*
 * Lower-cases a string for display binding. Any non-string value, including null, throws, and
 * ConvertBack is not supported.
 */
namespace TELDERIA.UI
{
    using global::TELDERIA.Data;
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class LowerConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToLower without arguments uses the current culture; the culture parameter is
            // ignored.
            if(value is string)
                return ((string) value).ToLower();

            throw new Exception("wrong type");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
