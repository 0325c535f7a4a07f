// Stand-in of the Silverlight/Windows Phone 7 platform: the message box (text goes to the screen log, answer is OK).
using System.Collections.Generic;

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        /// <summary>Every message shown, as "caption: text"; a device stand-in prints and clears it.</summary>
        public static readonly List<string> Shown = new List<string>();

        /// <summary>Called with each message as it is shown (a device stand-in may print it at once).</summary>
        public static Action<string> OnShow;

        public static MessageBoxResult Show(string messageBoxText) { return Show(messageBoxText, null, MessageBoxButton.OK); }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            string text = string.IsNullOrEmpty(caption) ? messageBoxText : caption + ": " + messageBoxText;
            lock (Shown) Shown.Add(text);
            if (OnShow != null) OnShow(text);
            return MessageBoxResult.OK;
        }
    }
}
