/*
 * Converts between a language id string and an entry of Language.Languages for two-way binding.
 * Convert matches the id without regard to case and returns null when nothing matches; a null
 * value maps to the first language. ConvertBack returns the id in upper case.
 */
namespace TELDERIA.UI
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;
    using global::TELDERIA.Localization;

    public class LanguageStringConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Language.Languages[0];

            return Language.Languages.FirstOrDefault(a => a.Id.Equals(value.ToString(), StringComparison.InvariantCultureIgnoreCase));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Language.Languages[0].Id.ToUpper();

            // A value that is not a Language makes this cast throw.
            return ((Language)value).Id.ToUpper();
        }
        #endregion
    }
}
