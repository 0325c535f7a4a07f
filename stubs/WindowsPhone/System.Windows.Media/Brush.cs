// Stand-in of the Silverlight/Windows Phone 7 platform: brushes, image sources and fonts.
namespace System.Windows.Media
{
    /// <summary>
    /// Brush properties are plain stored values, except SolidColorBrush.Color; nothing repaints
    /// when they change, unlike the platform.
    /// </summary>
    public abstract class Brush : DependencyObject
    {
        public Transform RelativeTransform { get; set; }
    }

    public sealed class SolidColorBrush : Brush
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(SolidColorBrush), null);

        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }

        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }

        public override string ToString() { return Color.ToString(); }
    }

    public abstract class TileBrush : Brush
    {
        public Stretch Stretch { get; set; } = Stretch.Fill;
        public AlignmentX AlignmentX { get; set; } = AlignmentX.Center;
        public AlignmentY AlignmentY { get; set; } = AlignmentY.Center;
    }

    public sealed class ImageBrush : TileBrush
    {
        public ImageSource ImageSource { get; set; }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
        public override string ToString() { return Source; }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }
    public enum AlignmentX { Left, Center, Right }
    public enum AlignmentY { Top, Center, Bottom }
}
