// Stand-in of the Silverlight System.Net parts .NET lacks: HttpUtility (over WebUtility) and the System.Net.Browser namespace.
namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url) { return WebUtility.UrlEncode(url); }
        public static string UrlDecode(string url) { return WebUtility.UrlDecode(url); }
        public static string HtmlEncode(string html) { return WebUtility.HtmlEncode(html); }
        public static string HtmlDecode(string html) { return WebUtility.HtmlDecode(html); }
    }
}

namespace System.Net.Browser
{
    internal static class NamespaceMarker { }
}
