/*
 * Maps a boolean binding value to one of two data templates, which must be assigned through the
 * public properties beforehand; only one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows;

namespace TELDERIA.UI
{
   public partial class ContactItemTemplateConverter : IValueConverter
   {
      public DataTemplate ContactItemTemplate { get; set; }
      public DataTemplate ContactItemTemplateNoAvatars { get; set; }

      #region IValueConverter Members

      /// <summary>
      /// The value is the avatars setting: true gives the template with avatars.
      /// </summary>
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         // The boxed true check is false for null, false or any non-boolean value, so all of these
         // fall back to the no-avatars template.
         return true.Equals(value) ? ContactItemTemplate : ContactItemTemplateNoAvatars;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }

      #endregion
   }
}
