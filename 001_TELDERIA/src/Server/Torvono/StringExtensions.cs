/*
 * Copies a string without its control characters, except tab, line feed and carriage return, and
 * cuts it off at the first NUL character.
 */
namespace TELDERIA.Server.Torvono
{
    public static class StringExtensions
    {
        public static string GetConditioned(this string str)
        {
            var chArr = new char[str.Length];
            var index = 0;
            foreach (var c in str)
            {
                // Everything after a NUL is dropped, so "ab\0cd" gives "ab".
                if (c == 0)
                    break;
                if (c < 32 && (c != 9 && c != 10) && c != 13)
                    continue;
                chArr[index++] = c;
            }
            return new string(chArr, 0, index);
        }
    }
}
