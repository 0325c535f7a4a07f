/*
 * Binding converter that returns SelectedStyle when the bound value is boolean true and
 * NormalStyle otherwise. It marks which profile is selected. Both styles are plain properties,
 * normally set where the converter is declared, and an unset one yields null. Conversion is one
 * way; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TELDERIA.UI
{
    public partial class SelectedProfileConverter : IValueConverter
    {
        private Style normalStyle;
        private Style selectedStyle;

        public Style NormalStyle
        {
            get { return normalStyle; }
            set { normalStyle = value; }
        }

        public Style SelectedStyle
        {
            get { return selectedStyle; }
            set { selectedStyle = value; }
        }

        #region IValueConverter Members

        /// <summary>
        /// The value tells whether the profile is the selected one.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, false and any non-bool value, including the string "True", all give
            // NormalStyle.
            return true.Equals(value) ? SelectedStyle : NormalStyle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
