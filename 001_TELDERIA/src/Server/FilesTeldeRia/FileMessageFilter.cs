/*
 * Splits a message into plain-text pieces and file-link URLs, passing them in order through the
 * onText and onUrl callbacks. The download-link pattern is tried first; if it finds nothing, the
 * files.telderia pattern is tried, then files.icq.net. Only one pattern's matches are used. Every
 * URL passed on ends with json=1&meta=1, and each text piece is cleaned before it is passed on.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace TELDERIA.Server.FilesTeldeRia
{
    public static class FileMessageFilter
    {
        /// <summary>
        /// In these patterns the unescaped dots match any character, and [/\S]* runs to the next
        /// whitespace, so trailing punctuation becomes part of the match.
        /// </summary>
        private static Regex _matcherFilesTeldeRia = new Regex(@"\bhttp://(www.)?files.telderia[/\S]*", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static Regex _matcherFilesIcqNet = new Regex(@"\bhttp://(www.)?files.icq.net[/\S]*", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Captures an id of 6 to 32 letters, digits or hyphens after fileId=, followed by
        /// characters other than a hyphen, whitespace, dot or comma; the outer + lets adjacent
        /// links merge into one match.
        /// </summary>
        private static Regex _matcherFilesIcqNetDownload = new Regex(@"(\b(http://)?(www.)?files.icq.net/files/get\?fileId=([A-Za-z0-9\-]{6,32})([^-\s.,])*)+", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public static void ProcessMessage(string text, Action<string> onText, Action<string> onUrl)
        {
            var isidq = false;

            var matches = _matcherFilesIcqNetDownload.Matches(text).Cast<Match>().ToArray();
            if (matches.Length > 0)
                isidq = true;
            else
            {
                matches = _matcherFilesTeldeRia.Matches(text).Cast<Match>().ToArray();
                if (matches.Length == 0)
                    matches = _matcherFilesIcqNet.Matches(text).Cast<Match>().ToArray();
            }
            if (matches.Length == 0)
            {
                onText(text);
                return;
            }
            var index = 0;
            foreach (Match match in matches)
            {
                //Pipe text
                if (match.Index > index)
                    TrimAndPipeText(onText, text.Substring(index, match.Index - index));
                // Text between the previous match and this one has been sent to onText above, so
                // the callbacks keep the message order.
                var url = "";
                if (isidq)
                {
                    var idq = match.Value.Split('/', '=').Last();
                    url = string.Format("http://{0}/{1}?json=1&meta=1", "files.telderia", idq);
                }
                else
                {
                    url = match.Value + "?json=1&meta=1";
                    if (!url.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
                        url = "http://" + url;
                }
                onUrl(url);
                index = match.Index + match.Length;
            }
            if (index < text.Length)
            {
                var rest = text.Substring(index);
                // Only after the last link does this drop one leading dot or comma, so punctuation
                // that closes the sentence is not sent as its own text.
                if (rest.StartsWith(".") || rest.StartsWith(","))
                {
                    rest = rest.Substring(1);
                }
                TrimAndPipeText(onText, rest);
            }
        }

        private static string TrimAndPipeText(Action<string> onText, string text)
        {
            var ishathttp = text.EndsWith("http://", StringComparison.InvariantCultureIgnoreCase);
            if (ishathttp)
            {
                var l = text.Substring(0, text.LastIndexOf("http://", StringComparison.InvariantCultureIgnoreCase));
                text = l;
            }
            var trayText = text.Trim();
            text = trayText;

            // These notices are dropped only when they make up the whole trimmed piece.
            if (text == "You have received an image")
            {
                text = "";
            }
            if (text == "(Sent by ICQ)")
            {
                text = "";
            }

            if (!string.IsNullOrWhiteSpace(text)) onText(text);

            return text;
        }
    }
}
