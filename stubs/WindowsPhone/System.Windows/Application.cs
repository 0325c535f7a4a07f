// Stand-in of the Silverlight/Windows Phone 7 platform: the application object, deployment and host.
using System.Collections.Generic;
using System.IO;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Resources;

namespace System.Windows
{
    /// <summary>
    /// The application object copies in fixed theme values, reports a fixed host size and supplies
    /// the hook the dispatcher calls when queued work throws.
    /// </summary>
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            foreach (KeyValuePair<object, object> kv in Theme.Resources) Resources.Add(kv.Key, kv.Value);
            ApplicationLifetimeObjects = new List<object>();
            Host = new SilverlightHost();
        }

        public ResourceDictionary Resources { get; set; }
        UIElement rootVisual;

        /// <summary>The shown tree: setting it raises Loaded in it (on the UI queue).</summary>
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                if (rootVisual == value) return;
                if (rootVisual != null) rootVisual.SetLiveRoot(false);
                rootVisual = value;
                if (value != null) value.SetLiveRoot(true);
            }
        }
        public List<object> ApplicationLifetimeObjects { get; private set; }
        public SilverlightHost Host { get; private set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Gives an exception from queued work to UnhandledException; true when a handler marked it handled.</summary>
        internal static bool RaiseUnhandled(Exception ex)
        {
            Application app = Current;
            if (app == null || app.UnhandledException == null) return false;
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            app.UnhandledException(app, e);
            return e.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        /// <summary>An embedded resource at a component path (or the app's one for a plain path), else a loose file beside the assemblies.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            Stream s = XamlLoader.OpenResource(uriResource);
            return s == null ? null : new StreamResourceInfo(s, null);
        }
    }

    /// <summary>The phone theme resources (dark theme, plain values).</summary>
    internal static class Theme
    {
        internal static readonly ResourceDictionary Resources = Make();

        static ResourceDictionary Make()
        {
            ResourceDictionary d = new ResourceDictionary();
            // These are fixed values, so the accent stays one colour; on a phone it follows the
            // user's chosen accent and theme.
            string[] colors =
            {
                "Background", "#FF000000", "Foreground", "#FFFFFFFF", "Chrome", "#FF1F1F1F", "Accent", "#FF1BA1E2", "Disabled", "#66FFFFFF",
                "Subtle", "#99FFFFFF", "Semitransparent", "#AA000000", "TextBoxForeground", "#FF000000", "TextBox", "#BFFFFFFF",
                "TextCaret", "#FF000000", "TextBoxEditBorder", "#BFFFFFFF", "TextBoxEditBackground", "#FFFFFFFF", "Border", "#BFFFFFFF",
                "ContrastBackground", "#FFFFFFFF", "ContrastForeground", "#FF000000", "TextBoxSelectionForeground", "#FFFFFFFF"
            };
            for (int i = 0; i < colors.Length; i += 2)
            {
                Color c = XamlLoader.ParseColor(colors[i + 1]);
                d["Phone" + colors[i] + "Color"] = c;
                d["Phone" + colors[i] + "Brush"] = new SolidColorBrush(c);
            }
            d["PhoneFontFamilyNormal"] = new FontFamily("Segoe WP");
            d["PhoneFontFamilySemiLight"] = new FontFamily("Segoe WP SemiLight");
            d["PhoneFontFamilySemiBold"] = new FontFamily("Segoe WP Semibold");
            d["PhoneFontSizeSmall"] = 18.667;
            d["PhoneFontSizeNormal"] = 20.0;
            d["PhoneFontSizeMedium"] = 22.667;
            d["PhoneFontSizeMediumLarge"] = 25.333;
            d["PhoneFontSizeLarge"] = 32.0;
            d["PhoneFontSizeExtraLarge"] = 42.667;
            d["PhoneFontSizeExtraExtraLarge"] = 72.0;
            d["PhoneTouchTargetOverhang"] = new Thickness(12);
            d["PhoneHorizontalMargin"] = new Thickness(12, 0, 12, 0);
            d["PhoneMargin"] = new Thickness(12);
            d["PhoneDarkThemeVisibility"] = Visibility.Visible;
            d["PhoneLightThemeVisibility"] = Visibility.Collapsed;
            d["PhoneTextNormalStyle"] = TextStyle(20.0, null);
            d["PhoneTextSubtleStyle"] = TextStyle(20.0, d["PhoneSubtleBrush"]);
            d["PhoneTextTitle1Style"] = TextStyle(72.0, null);
            d["PhoneTextTitle2Style"] = TextStyle(32.0, null);
            d["PhoneTextLargeStyle"] = TextStyle(32.0, null);
            d["PhoneTextExtraLargeStyle"] = TextStyle(42.667, null);
            d["PhoneTextAccentStyle"] = TextStyle(20.0, d["PhoneAccentBrush"]);
            return d;
        }

        /// <summary>
        /// Only size, margin and an optional foreground are set, whereas the platform's text styles
        /// also set the font family and the theme foreground.
        /// </summary>
        static Style TextStyle(double size, object foreground)
        {
            Style s = new Style();
            s.Setters.Add(new Setter { PropertyName = "FontSize", Value = size });
            s.Setters.Add(new Setter { PropertyName = "Margin", Value = new Thickness(12, 0, 12, 0) });
            if (foreground != null) s.Setters.Add(new Setter { PropertyName = "Foreground", Value = foreground });
            return s;
        }
    }

    public class Deployment : DependencyObject
    {
        static readonly Deployment current = new Deployment();

        public static Deployment Current { get { return current; } }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
        public Content Content { get; } = new Content();
    }

    public class Settings
    {
        /// <summary>
        /// This is only stored here; the platform draws frame-rate counters on screen when it is
        /// true.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }

    public class Content
    {
        public double ActualWidth { get { return 480; } }
        public double ActualHeight { get { return 800; } }
    }
}
