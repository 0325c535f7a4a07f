// Stand-in of the Windows Phone 7 platform: the clipboard (text only, kept in memory).
namespace System.Windows
{
    public static class Clipboard
    {
        internal static string Text;

        public static void SetText(string value) { Text = value; }
    }
}
