// Stand-in of the device (not part of the product): starts the app, prints its screen as text and turns commands into touches and keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace TELDERIA.Stubs.PhoneHost
{
    public sealed class Device
    {
        // The replacement servers write their certificate here (stubs/Servers/Program.cs), or where REPLACEMENT_SERVERS_CERTIFICATE
        // names; the device trusts it as a phone trusts its store.
        public static readonly string CertificateFile = Environment.GetEnvironmentVariable("REPLACEMENT_SERVERS_CERTIFICATE") ?? Path.Combine(Path.GetTempPath(), "replacement-servers.cer");

        readonly TextWriter output;
        readonly Dispatcher dispatcher = Deployment.Current.Dispatcher;
        PhoneApplicationFrame frame;
        PhoneApplicationService service;
        int errorsShown;
        bool navigated, exitRequested;
        string lastScreen;
        DateTime lastLook;

        public Device(TextWriter output)
        {
            this.output = output;
        }

        public bool Exited { get; private set; }

        // Creates the app, raises Launching and opens the manifest's first page.
        public void Start()
        {
            ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None || IsTrusted(certificate);
            // The phone runs the app in its install folder (AppData reads WMAppManifest.xml from there).
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            dispatcher.AttachToCurrentThread();
            MessageBox.OnShow = text => output.WriteLine("[message box] " + text);
            TaskLog.OnShow = text => output.WriteLine(text);
            MobilAgent.App app = new MobilAgent.App();
            frame = app.RootFrame;
            frame.Navigated += (s, e) => navigated = true;
            frame.ExitRequested += (s, e) => exitRequested = true;
            service = app.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().First();
            service.RaiseLaunching();
            frame.Navigate(new Uri(FirstPage(), UriKind.Relative));
            Settle();
        }

        static bool IsTrusted(X509Certificate certificate)
        {
            if (certificate == null || !File.Exists(CertificateFile)) return false;
            using (X509Certificate2 own = X509CertificateLoader.LoadCertificateFromFile(CertificateFile))
                return string.Equals(own.Thumbprint, certificate.GetCertHashString(), StringComparison.OrdinalIgnoreCase);
        }

        static string FirstPage()
        {
            XElement manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml"));
            return (string)manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage");
        }

        // Runs the UI thread for a while; prints the screen when a page was opened meanwhile.
        public void Idle(TimeSpan time)
        {
            dispatcher.RunFor(time);
            PrintErrors();
            if (exitRequested) Exit();
            else if (navigated) Settle();
            else if (DateTime.UtcNow - lastLook > TimeSpan.FromMilliseconds(500))
            {
                // What the app changed by itself (a message, presence, a banner) shows as the phone's screen would.
                lastLook = DateTime.UtcNow;
                string screen = Screen();
                if (screen != lastScreen) output.WriteLine(lastScreen = screen);
            }
        }

        void Settle()
        {
            do
            {
                navigated = false;
                dispatcher.RunFor(TimeSpan.FromMilliseconds(300));
            }
            while (navigated);
            PrintErrors();
            if (exitRequested) Exit();
            else output.WriteLine(lastScreen = Screen());
        }

        void PrintErrors()
        {
            lock (dispatcher.Exceptions)
                for (; errorsShown < dispatcher.Exceptions.Count; errorsShown++)
                    output.WriteLine("[error] " + dispatcher.Exceptions[errorsShown].GetType().Name + ": " + (Environment.GetEnvironmentVariable("PHONEHOST_TRACE") != null ? dispatcher.Exceptions[errorsShown].ToString() : dispatcher.Exceptions[errorsShown].Message));
        }

        void Exit()
        {
            if (Exited) return;
            dispatcher.BeginInvoke(service.RaiseClosing);
            dispatcher.RunPending();
            PrintErrors();
            Exited = true;
            output.WriteLine("[app closed]");
        }

        // One command line; false once the app has ended.
        public bool Execute(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space), rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string error = null;
            switch (verb)
            {
                case "": return true;
                case "tap": error = Tap(rest); break;
                case "type": error = Type(rest); break;
                case "back": frame.GoBackKey(); break;
                case "wait": dispatcher.RunFor(TimeSpan.FromSeconds(double.Parse(rest.Length == 0 ? "1" : rest, System.Globalization.CultureInfo.InvariantCulture))); break;
                case "screen": break;
                // Deactivate and activate raise only the application service's events. A phone
                // also calls the current page's OnNavigatedFrom and OnNavigatedTo when the app
                // leaves and returns, and those calls do not happen here.
                case "deactivate": dispatcher.BeginInvoke(service.RaiseDeactivated); break;
                case "activate": dispatcher.BeginInvoke(() => service.RaiseActivated(true)); break;
                // Quit raises Closing from whatever page is open. On a phone, Closing follows the
                // back key pressed on the app's first page.
                case "quit": Exit(); return false;
                default: error = "unknown command: " + verb + " (tap, type, back, wait, screen, deactivate, activate, quit)"; break;
            }
            if (error != null) output.WriteLine("[device] " + error);
            Settle();
            return !Exited;
        }

        // ---- the screen ----
        public string Screen()
        {
            Layout();
            List<string> lines = new List<string> { "== " + (frame.CurrentSource != null ? frame.CurrentSource.OriginalString : "(no page)") };
            List<Target> targets = Targets();
            foreach (Target t in targets.Where(t => t.Line != null)) lines.Add(new string(' ', 2 * t.Depth) + t.Line);
            PhoneApplicationPage page = frame.Content as PhoneApplicationPage;
            IApplicationBar bar = page != null ? page.ApplicationBar : null;
            if (bar != null && bar.IsVisible && !lines.Any(l => l.Trim() == "popup:"))
            {
                lines.Add("app bar: " + string.Join(" ", bar.Buttons.OfType<ApplicationBarMenuItem>().Select(b => "(" + b.Text + ")")));
                if (bar.IsMenuEnabled && bar.MenuItems.Count > 0) lines.Add("menu: " + string.Join(" ", bar.MenuItems.OfType<ApplicationBarMenuItem>().Select(b => "(" + b.Text + ")")));
            }
            return string.Join(Environment.NewLine, lines);
        }

        // A layout pass over the page and the open popups, as the phone makes before it draws (panels that build their children when measured fill them here).
        void Layout()
        {
            try
            {
                // Layout always measures and arranges into a fixed 480 by 800 portrait area, so
                // the screen printed here never reflects landscape orientation or another screen
                // size that a phone running the app could have.
                frame.Measure(new Size(480, 800));
                frame.Arrange(new Rect(0, 0, 480, 800));
                foreach (Popup p in Popup.Open.ToList())
                {
                    p.Measure(new Size(480, 800));
                    p.Arrange(new Rect(0, 0, 480, 800));
                }
            }
            catch (Exception ex)
            {
                output.WriteLine("[error] layout: " + (Environment.GetEnvironmentVariable("PHONEHOST_TRACE") != null ? ex.ToString() : ex.Message));
            }
        }

        // What is on the screen: each visible thing with its line (or none) and what a tap on it does.
        sealed class Target
        {
            public int Depth;
            public string Line, Text, Name;
            public Action Tap;
            public bool Menu, Bar;
        }

        List<Target> Targets()
        {
            List<Target> all = new List<Target>();
            HashSet<UIElement> seen = new HashSet<UIElement>();
            if (frame.Content is UIElement) Walk((UIElement)frame.Content, 0, all, seen);
            foreach (Popup p in Popup.Open.ToList())
                if (!seen.Contains(p)) WalkPopup(p, 0, all, seen);
            PhoneApplicationPage page = frame.Content as PhoneApplicationPage;
            IApplicationBar bar = page != null ? page.ApplicationBar : null;
            if (bar != null && bar.IsVisible)
                foreach (ApplicationBarMenuItem b in bar.Buttons.OfType<ApplicationBarMenuItem>().Concat(bar.MenuItems.OfType<ApplicationBarMenuItem>()))
                {
                    ApplicationBarMenuItem item = b;
                    all.Add(new Target { Text = b.Text, Tap = item.RaiseClick, Bar = true });
                }
            return all;
        }

        // An open popup, shown when something in it is.
        static void WalkPopup(Popup popup, int depth, List<Target> all, HashSet<UIElement> seen)
        {
            seen.Add(popup);
            List<Target> inner = new List<Target>();
            if (popup.Child != null) Walk(popup.Child, depth + 1, inner, seen);
            if (!inner.Any(x => x.Line != null)) return;
            all.Add(new Target { Depth = depth, Line = "popup:" });
            all.AddRange(inner);
        }

        static string TextOf(object content)
        {
            if (content == null) return null;
            if (content is string) return (string)content;
            UIElement e = content as UIElement;
            if (e == null) return content.ToString();
            List<Target> inner = new List<Target>();
            Walk(e, 0, inner, new HashSet<UIElement>());
            string s = string.Join(" ", inner.Where(t => t.Line != null).Select(t => t.Line.Trim()));
            return s.Length == 0 ? null : s;
        }

        static string InlineText(IEnumerable<Inline> inlines)
        {
            return string.Concat(inlines.Select(i => i is Run ? ((Run)i).Text : i is Hyperlink ? InlineText(((Hyperlink)i).Inlines) : ""));
        }

        static void Walk(UIElement e, int depth, List<Target> all, HashSet<UIElement> seen)
        {
            if (e == null || e.Visibility == Visibility.Collapsed || !seen.Add(e)) return;
            FrameworkElement fe = e as FrameworkElement;
            string name = fe != null && fe.Name.Length > 0 ? fe.Name : null;
            Target t = new Target { Depth = depth, Name = name, Tap = e.RaiseTap };
            Popup popup = e as Popup;
            if (popup != null)
            {
                if (popup.IsOpen) WalkPopup(popup, depth, all, seen);
                return;
            }
            TELDERIA.UI.SmileElement smile = e as TELDERIA.UI.SmileElement;
            if (smile != null && smile.SmileData != null)
            {
                t.Text = t.Line = "(smile " + smile.SmileData.Alt + ")";
                all.Add(t);
                return;
            }
            // A picture that answers a tap (a file in the chat) is shown as one.
            Image image = e as Image;
            if (image != null && image.HasTap)
            {
                t.Text = t.Line = "[picture]";
                all.Add(t);
                return;
            }
            TextBlock tb = e as TextBlock;
            if (tb != null)
            {
                t.Text = (tb.Inlines.Count > 0 ? InlineText(tb.Inlines) : tb.Text) ?? "";
                if (t.Text.Trim().Length == 0) return;
                t.Line = tb.TextDecorations == TextDecorations.Underline ? "[link: " + t.Text + "]" : t.Text;
                all.Add(t);
                foreach (Hyperlink h in tb.Inlines.OfType<Hyperlink>())
                {
                    Hyperlink link = h;
                    all.Add(new Target { Text = InlineText(h.Inlines), Tap = link.RaiseClick });
                }
                AddContextMenu(e, depth, all);
                return;
            }
            TextBox box = e as TextBox;
            if (box != null)
            {
                t.Line = "[" + (name ?? "text") + ": " + box.Text + "]";
                t.Tap = () => box.Focus();
                all.Add(t);
                return;
            }
            PasswordBox pw = e as PasswordBox;
            if (pw != null)
            {
                t.Line = "[" + (name ?? "password") + ": " + new string('*', pw.Password.Length) + "]";
                t.Tap = () => pw.Focus();
                all.Add(t);
                return;
            }
            ToggleButton toggle = e as ToggleButton;
            if (toggle != null)
            {
                t.Text = TextOf(toggle.Content);
                t.Line = (toggle.IsChecked == true ? "[x] " : "[ ] ") + (t.Text ?? name ?? "");
                t.Tap = toggle.Face.RaiseTap;
                all.Add(t);
                return;
            }
            ButtonBase button = e as ButtonBase;
            if (button != null)
            {
                t.Text = TextOf(button.Content);
                t.Line = "(" + (t.Text ?? name ?? "button") + ")";
                all.Add(t);
                AddContextMenu(e, depth, all);
                return;
            }
            ListPicker picker = e as ListPicker;
            if (picker != null)
            {
                List<UIElement> rows = Rows(picker);
                if (picker.ListPickerMode == ListPickerMode.Normal)
                {
                    t.Text = picker.SelectedIndex >= 0 && picker.SelectedIndex < rows.Count ? TextOf(rows[picker.SelectedIndex]) : null;
                    t.Line = "<" + (t.Text ?? "") + ">";
                    t.Tap = () => { e.RaiseTap(); picker.Open(); };
                    all.Add(t);
                    return;
                }
                all.Add(new Target { Depth = depth, Name = name, Line = "list:" });
                for (int i = 0; i < rows.Count; i++)
                {
                    int index = i;
                    string text = TextOf(rows[i]);
                    all.Add(new Target { Depth = depth + 1, Text = text, Line = (i == picker.SelectedIndex ? "* " : "- ") + text, Tap = () => picker.SelectedIndex = index });
                }
                return;
            }
            Pivot pivot = e as Pivot;
            if (pivot != null)
            {
                List<PivotItem> items = Rows(pivot).OfType<PivotItem>().ToList();
                PivotItem selected = pivot.ContainerFromItem(pivot.SelectedItem) as PivotItem;
                all.Add(new Target { Depth = depth, Name = name, Line = "pivot: " + string.Join(" ", items.Select(p => p == selected ? "<" + TextOf(p.Header) + ">" : TextOf(p.Header))) });
                for (int i = 0; i < items.Count; i++)
                {
                    int index = i;
                    all.Add(new Target { Text = TextOf(items[i].Header), Tap = () => pivot.SelectedIndex = index });
                }
                if (selected != null) Walk(selected, depth + 1, all, seen);
                return;
            }
            ItemsControl list = e as ItemsControl;
            if (list != null && !(list is ContextMenu))
            {
                foreach (UIElement row in Rows(list))
                {
                    PanoramaItem pano = row as PanoramaItem;
                    if (pano != null)
                    {
                        // A swipe brings a panorama item into view: a tap on its header does here.
                        Panorama panorama = (Panorama)list;
                        string header = TextOf(pano.Header) ?? "";
                        all.Add(new Target { Depth = depth, Text = header, Line = "# " + (panorama.SelectedItem == pano ? "<" + header + ">" : header), Tap = () => panorama.DefaultItem = pano });
                    }
                    if (row is PivotItem || pano != null)
                    {
                        Walk(row, depth + 1, all, seen);
                        continue;
                    }
                    List<Target> inner = new List<Target>();
                    Walk(row, 0, inner, seen);
                    List<Target> shown = inner.Where(x => x.Line != null && x.Tap != null).ToList();
                    string text = string.Join(" | ", shown.Select(x => x.Line.Trim()));
                    string hold = string.Concat(inner.Where(x => x.Line != null && x.Tap == null).Select(x => "   " + x.Line.Trim()));
                    if (text.Length == 0 && inner.Count == 0) continue;
                    all.Add(new Target { Depth = depth, Text = text, Line = "- " + text + hold, Tap = shown.Count > 0 ? shown[0].Tap : row.RaiseTap });
                    all.AddRange(inner.Select(x => new Target { Text = x.Text, Name = x.Name, Tap = x.Tap, Menu = x.Menu }));
                    // "tap <menu item> <row>" picks the menu item of this row.
                    all.AddRange(inner.Where(x => x.Menu).Select(x => new Target { Text = x.Text + " " + text, Tap = x.Tap }));
                }
                return;
            }
            WebBrowser browser = e as WebBrowser;
            if (browser != null)
            {
                all.Add(new Target { Depth = depth, Name = name, Line = "[web page: " + browser.Source + "]" });
                return;
            }
            ContentControl cc = e as ContentControl;
            if (cc != null && cc.Content != null && !(cc.Content is UIElement) && cc.ContentTemplate == null)
            {
                // Plain content is shown as its text.
                t.Text = t.Line = cc.Content.ToString();
                all.Add(t);
                return;
            }
            if (name != null) all.Add(t);
            AddContextMenu(e, depth, all);
            foreach (UIElement c in e.VisualChildren) Walk(c, depth, all, seen);
        }

        // The visible containers of an items control.
        static List<UIElement> Rows(ItemsControl list)
        {
            return list.Items.Select(i => list.ContainerFromItem(i) as UIElement).Where(c => c != null && c.Visibility != Visibility.Collapsed).ToList();
        }

        // An element's context menu: its items are shown beside it and a tap on one opens the menu and picks it, as tap-and-hold and a tap do.
        static void AddContextMenu(UIElement e, int depth, List<Target> all)
        {
            ContextMenu menu = ContextMenuService.GetContextMenu(e);
            if (menu == null) return;
            // Menus fill their items and set which are enabled when they open: a hold opens it, here it opens and closes.
            menu.IsOpen = true;
            menu.IsOpen = false;
            if (!menu.IsEnabled) return;
            List<Microsoft.Phone.Controls.MenuItem> items = menu.Items.OfType<Microsoft.Phone.Controls.MenuItem>().Where(m => m.Visibility == Visibility.Visible && m.IsEnabled).ToList();
            if (items.Count == 0) return;
            all.Add(new Target { Depth = depth + 1, Line = "hold: " + string.Join(" ", items.Select(m => "(" + TextOf(m.Header) + ")")) });
            foreach (Microsoft.Phone.Controls.MenuItem m in items)
            {
                Microsoft.Phone.Controls.MenuItem item = m;
                all.Add(new Target { Text = TextOf(m.Header), Menu = true, Tap = () => { menu.IsOpen = true; item.RaiseClick(); } });
            }
        }

        // ---- input ----
        string Tap(string what)
        {
            // The popup opened last lies over the rest: what is in it is found first.
            List<Target> top = new List<Target>();
            Popup last = Popup.Open.LastOrDefault();
            if (last != null) WalkPopup(last, 0, top, new HashSet<UIElement>());
            Target hit = Find(top, what) ?? Find(Targets(), what);
            if (hit == null) return "nothing to tap: " + what;
            // On the UI thread, so that what the app's handlers throw reaches Application.UnhandledException.
            dispatcher.BeginInvoke(hit.Tap);
            return null;
        }

        static Target Find(List<Target> all, string what)
        {
            List<Target> targets = all.Where(t => t.Tap != null).ToList();
            return targets.FirstOrDefault(t => t.Name == what)
                ?? targets.FirstOrDefault(t => t.Bar && string.Equals(t.Text.Trim(), what, StringComparison.OrdinalIgnoreCase))
                ?? targets.FirstOrDefault(t => t.Text != null && string.Equals(t.Text.Trim(), what, StringComparison.OrdinalIgnoreCase))
                ?? targets.FirstOrDefault(t => t.Text != null && t.Text.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        string Type(string rest)
        {
            int space = rest.IndexOf(' ');
            string name = space < 0 ? rest : rest.Substring(0, space), text = space < 0 ? "" : rest.Substring(space + 1);
            List<UIElement> found = new List<UIElement>();
            if (frame.Content is UIElement) Find((UIElement)frame.Content, name, found);
            foreach (Popup p in Popup.Open) Find(p, name, found);
            // "Editor.textBox1" names a field inside the control named Editor.
            string[] path = name.Split('.');
            if (path.Length == 2)
            {
                List<UIElement> parents = new List<UIElement>();
                if (frame.Content is UIElement) Find((UIElement)frame.Content, path[0], parents);
                foreach (UIElement parent in parents) Find(parent, path[1], found);
            }
            Control field = found.OfType<Control>().FirstOrDefault(c => c is TextBox || c is PasswordBox);
            if (field == null) return "no text box named " + name;
            // The keyboard's Enter key, typed as "{enter}" at the end, goes to the field as a key press.
            bool enter = text.EndsWith("{enter}", StringComparison.Ordinal);
            if (enter) text = text.Substring(0, text.Length - "{enter}".Length);
            // Typing sets the field's whole text in one assignment rather than key by key. A
            // phone's keyboard raises KeyDown and KeyUp for each character, but here only the
            // closing Enter, when asked for, reaches the field as key events.
            dispatcher.BeginInvoke(() =>
            {
                field.Focus();
                if (field is TextBox) ((TextBox)field).Text = text;
                else ((PasswordBox)field).Password = text;
                if (!enter) return;
                field.RaiseKey(true, new System.Windows.Input.KeyEventArgs(System.Windows.Input.Key.Enter, 10));
                field.RaiseKey(false, new System.Windows.Input.KeyEventArgs(System.Windows.Input.Key.Enter, 10));
            });
            return null;
        }

        static void Find(UIElement e, string name, List<UIElement> found)
        {
            if (e.Visibility == Visibility.Collapsed) return;
            FrameworkElement fe = e as FrameworkElement;
            if (fe != null && fe.Name == name) found.Add(e);
            foreach (UIElement c in e.VisualChildren) Find(c, name, found);
        }
    }
}
