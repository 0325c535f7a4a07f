/*
 * Converts any non-null value to true and null to false for one-way bindings; converting back is
 * not supported.
 */
using System;
using System.Windows.Data;

namespace TELDERIA.UI {
  public class ObjectBoolConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      return value != null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      throw new NotSupportedException();
    }

  }
}
