/*
 * Binding converter that maps a boolean to one of two configurable objects, IfTrue or IfFalse;
 * converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TELDERIA.UI
{
    public class BooleanSelectConverter : IValueConverter
    {
        object IfTrueValue;
        object IfFalseValue;

        public BooleanSelectConverter()
        {
        }

        public object IfTrue
        {
            get { return IfTrueValue; }
            set { IfTrueValue = value; }
        }

        public object IfFalse
        {
            get { return IfFalseValue; }
            set { IfFalseValue = value; }
        }

        /// <summary>
        /// Only a boxed true selects IfTrue; false, null or any non-boolean value yields IfFalse.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool b = true;
            if (b.Equals(value))
                return IfTrue;
            return IfFalse;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
