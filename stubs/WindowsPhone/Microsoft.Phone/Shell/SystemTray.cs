// Stand-in of the Windows Phone 7 platform: the system tray (status bar) of the current page.
using System.Windows;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace Microsoft.Phone.Shell
{
    /// <summary>
    /// Nothing is drawn. The static properties store values on the current page, or on one shared
    /// holder before the first page exists, so values set before that page appears do not carry
    /// over to it.
    /// </summary>
    public class ProgressIndicator : DependencyObject
    {
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
    }

    /// <summary>The static properties act on the root frame's current page (on a holder before the first page).</summary>
    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.RegisterAttached("Opacity", typeof(double), typeof(SystemTray), new PropertyMetadata(1.0));
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.RegisterAttached("BackgroundColor", typeof(Color), typeof(SystemTray), null);
        public static readonly DependencyProperty ForegroundColorProperty = DependencyProperty.RegisterAttached("ForegroundColor", typeof(Color), typeof(SystemTray), null);
        public static readonly DependencyProperty ProgressIndicatorProperty = DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);

        sealed class Holder : DependencyObject { }
        static readonly Holder holder = new Holder();

        static DependencyObject Current
        {
            get
            {
                PhoneApplicationFrame frame = Application.Current == null ? null : Application.Current.RootVisual as PhoneApplicationFrame;
                DependencyObject page = frame == null ? null : frame.Content as PhoneApplicationPage;
                return page ?? holder;
            }
        }

        public static bool GetIsVisible(DependencyObject element) { return (bool)element.GetValue(IsVisibleProperty); }
        public static void SetIsVisible(DependencyObject element, bool value) { element.SetValue(IsVisibleProperty, value); }

        public static bool IsVisible { get { return GetIsVisible(Current); } set { SetIsVisible(Current, value); } }
        public static double Opacity { get { return (double)Current.GetValue(OpacityProperty); } set { Current.SetValue(OpacityProperty, value); } }
        public static Color BackgroundColor { get { return (Color)Current.GetValue(BackgroundColorProperty); } set { Current.SetValue(BackgroundColorProperty, value); } }
        public static Color ForegroundColor { get { return (Color)Current.GetValue(ForegroundColorProperty); } set { Current.SetValue(ForegroundColorProperty, value); } }
        public static ProgressIndicator ProgressIndicator { get { return (ProgressIndicator)Current.GetValue(ProgressIndicatorProperty); } set { Current.SetValue(ProgressIndicatorProperty, value); } }
    }
}
