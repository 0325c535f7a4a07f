namespace TELDERIA
{
    using System;

    /// <summary>
    /// Класс для расширенных функций строк
    /// </summary>
    static class StringExtension
    {
        /// <summary>
        /// Значение перечисления по его имени
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
