/*
 * Upper-cases a bound string with the current culture's rules and ignores the culture argument;
 * conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TELDERIA.UI
{
    public class UpperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and non-string values throw, so the source must always be a string; "abc"
            // becomes "ABC".
            if (value is string)
            {
                return (value as string).ToUpper();
            }
            else
            {
                throw new Exception("wrong type");
            }
        }
        

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
