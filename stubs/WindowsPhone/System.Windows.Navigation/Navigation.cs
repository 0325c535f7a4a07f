// Stand-in of the Windows Phone 7 platform: page navigation (the frame's navigation service and journal).
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Frame navigation is simulated on the UI queue, with a back stack of page instances; this
    /// enum lacks the platform's Forward value.
    /// </summary>
    public enum NavigationMode { New, Back, Refresh }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri, NavigationMode mode) { Content = content; Uri = uri; NavigationMode = mode; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public sealed class NavigatingCancelEventArgs : CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public sealed class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception) { Uri = uri; Exception = exception; }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public sealed class NavigationContext
    {
        public NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    /// <summary>A back-stack entry; it keeps the page instance, which the phone shows again on Back.</summary>
    public sealed class JournalEntry
    {
        internal JournalEntry(Uri source, PhoneApplicationPage page) { Source = source; Page = page; }
        public Uri Source { get; private set; }
        internal readonly PhoneApplicationPage Page;
    }

    /// <summary>
    /// The frame's navigation: maps "/Assembly;component/path.xaml?query" to the page class through
    /// the XAML loader, creates the page and keeps the back stack. Work is queued on the UI dispatcher.
    /// </summary>
    public sealed class NavigationService
    {
        readonly PhoneApplicationFrame frame;
        readonly List<JournalEntry> backStack = new List<JournalEntry>();

        internal NavigationService(PhoneApplicationFrame frame) { this.frame = frame; }

        /// <summary>
        /// Source, CanGoForward, GoForward and StopLoading of the platform class are absent, and so
        /// are its NavigationStopped and FragmentNavigation events.
        /// </summary>
        public Uri CurrentSource { get; private set; }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        public IEnumerable<JournalEntry> BackStack { get { return backStack.ToArray(); } }

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool Navigate(Uri source)
        {
            if (source == null) throw new ArgumentNullException("source");
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() => Run(source, NavigationMode.New)));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("No back entry.");
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() => Run(null, NavigationMode.Back)));
        }

        public JournalEntry RemoveBackEntry()
        {
            if (backStack.Count == 0) return null;
            JournalEntry last = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return last;
        }

        void Run(Uri source, NavigationMode mode)
        {
            JournalEntry back = null;
            if (mode == NavigationMode.Back)
            {
                if (backStack.Count == 0) return;
                back = backStack[backStack.Count - 1];
                source = back.Source;
            }
            PhoneApplicationPage old = frame.Content as PhoneApplicationPage;
            NavigatingCancelEventArgs ning = new NavigatingCancelEventArgs(source, mode);
            if (Navigating != null) Navigating(frame, ning);
            frame.RaiseNavigating(ning);
            if (old != null) old.InternalNavigatingFrom(ning);
            if (ning.Cancel) return;

            PhoneApplicationPage page;
            if (back != null)
            {
                backStack.Remove(back);
                page = back.Page;
            }
            else
            {
                try
                {
                    page = CreatePage(source);
                }
                catch (Exception ex)
                {
                    if (ex is Reflection.TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    NavigationFailedEventArgs failed = new NavigationFailedEventArgs(source, ex);
                    if (NavigationFailed != null) NavigationFailed(frame, failed);
                    frame.RaiseNavigationFailed(failed);
                    if (!failed.Handled) throw;
                    return;
                }
            }

            NavigationEventArgs e = new NavigationEventArgs(page, source, mode);
            if (old != null)
            {
                old.InternalNavigatedFrom(e);
                if (mode == NavigationMode.New) backStack.Add(new JournalEntry(CurrentSource, old));
            }
            CurrentSource = source;
            frame.Content = page;
            if (Navigated != null) Navigated(frame, e);
            frame.RaiseNavigated(e);
            page.InternalNavigatedTo(e);
        }

        PhoneApplicationPage CreatePage(Uri source)
        {
            string s = source.OriginalString;
            int q = s.IndexOf('?');
            string path = q < 0 ? s : s.Substring(0, q);
            Type type = Markup.XamlLoader.TypeForComponent(new Uri(path, UriKind.RelativeOrAbsolute));
            if (type == null) throw new InvalidOperationException("No page for " + path);
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(type);
            Dictionary<string, string> query = new Dictionary<string, string>();
            if (q >= 0)
                foreach (string pair in s.Substring(q + 1).Split('&'))
                {
                    if (pair.Length == 0) continue;
                    int eq = pair.IndexOf('=');
                    string key = eq < 0 ? pair : pair.Substring(0, eq);
                    string value = eq < 0 ? "" : pair.Substring(eq + 1);
                    query[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value);
                }
            page.NavigationContext = new NavigationContext(query);
            page.NavigationService = this;
            return page;
        }
    }
}
