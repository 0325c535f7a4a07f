/*
 * Maps between Country objects and their positions in Country.Countries so a list can bind to a
 * selected country. It also resolves a string to a position by matching Id first, then Name. Any
 * unmatched input falls back to position 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TELDERIA.Localization;
using System.Windows.Data;

namespace TELDERIA.UI
{
    public class CountryToIndexConverter : System.Windows.Data.IValueConverter
    {
        public CountryToIndexConverter()
        {
        }

        /// <summary>
        /// Does a linear search with Equals against the bound value. A null or unknown value gives
        /// 0, which selects the first country.
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            for( int i = 0; i < Country.Countries.Length; i++ )
            {
                if( Country.Countries[i].Equals( value ) )
                    return i;
            }

            return 0;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Casts the value straight to int, so an index outside the array throws.
            return Country.Countries[(int)value];
        }

        /// <summary>
        /// An Id match wins over a Name match elsewhere in the array. Both passes compare
        /// case-insensitively with ordinal rules, and no match returns 0.
        /// </summary>
        public static int Convert( string name )
        {
            for( int i = 0; i < Country.Countries.Length; i++ )
            {
                if( string.Equals( Country.Countries[i].Id, name, StringComparison.OrdinalIgnoreCase ) )
                    return i;
            }

            for( int i = 0; i < Country.Countries.Length; i++ )
            {
                if( string.Equals( Country.Countries[i].Name, name, StringComparison.OrdinalIgnoreCase ) )
                    return i;
            }
            

            return 0;
        }
    }
}
