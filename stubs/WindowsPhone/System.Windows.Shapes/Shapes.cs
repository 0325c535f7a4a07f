// Stand-in of the Silverlight/Windows Phone 7 platform: shapes (values only, nothing is drawn).
using System.Windows.Media;

namespace System.Windows.Shapes
{
    /// <summary>
    /// Shapes store values and draw nothing; Path lacks the platform's Data geometry.
    /// </summary>
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; } = 1.0;
        public Stretch Stretch { get; set; }
    }

    public sealed class Path : Shape
    {
    }

    public sealed class Rectangle : Shape
    {
    }

    public sealed class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }

    public sealed class Polygon : Shape
    {
        public PointCollection Points { get; set; } = new PointCollection();
    }
}
