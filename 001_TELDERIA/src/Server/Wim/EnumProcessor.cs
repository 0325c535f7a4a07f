// Enum <-> wire text for the "_s_X" members, through the lookup in Json.cs.
using System;

namespace TELDERIA.Tools
{
    public static class EnumProcessor
    {
        public static string EnumToString(this Enum value)
        {
            return __карта_хэшей_перечислений.получить_строку(value);
        }

        public static T StringToEnum<T>(this string value) where T : struct
        {
            return __карта_хэшей_перечислений.вернуть_перечисление<T>(value);
        }
    }
}
