// Stand-in of the Silverlight/Windows Phone 7 platform: scroll viewer (nothing scrolls).
namespace System.Windows.Controls
{
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public sealed class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollViewer), null);

        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Visible;
    }
}
