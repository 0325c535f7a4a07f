/*
 * Binding converter between a language Id and its position in Language.Languages, for controls
 * that select by index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Colors = System.Windows.Media.Colors;
using TELDERIA.Localization;

namespace TELDERIA.UI 
{
	public class LangaugeToIndexConverter : IValueConverter
  {
    public static readonly LangaugeToIndexConverter Default = new LangaugeToIndexConverter();
    
    public LangaugeToIndexConverter()
    {
    }
  
	  #region IValueConverter Members

	  public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	  {
	    if(value !=null)
	    {
	      for (int i = 0; i < Language.Languages.Length; i++)
	      {
	        // The Id match ignores case. A null value or an unknown Id falls through to index 0,
	        // the first language.
	        if(Language.Languages[i].Id.Equals(value.ToString(), StringComparison.OrdinalIgnoreCase))
	          return i;
	      }
	    }
	    
	    return 0;
	  }

	  public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	  {
	    // A null value maps to the first language. Any other value must be an int within the array
	    // bounds.
	    if (value == null)
	      return Language.Languages[0].Id;
	      
	    return Language.Languages[(int) value].Id;
	  }
	  #endregion
  }
}
