/*
 * Turns a type name string into a Type through Type.GetType.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace TELDERIA.UI
{
    public class StringTypeConverter : TypeConverter
    {
        public static readonly StringTypeConverter Instance = new StringTypeConverter();


        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // True for string and for any type a string can be assigned to, such as object.
            return sourceType.IsAssignableFrom(typeof(string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string typeName = value as string;
            // Null, empty or non-string values give null, and so does an unknown name, since the
            // one-argument Type.GetType returns null rather than throwing.
            if (string.IsNullOrEmpty(typeName))
                return null;
            else
                return Type.GetType(typeName);
        }
    }
}
