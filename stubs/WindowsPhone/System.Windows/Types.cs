// Stand-in of the Silverlight/Windows Phone 7 platform: value types and enumerations of System.Windows.
using System.Globalization;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap = 1, Wrap = 2 }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum GridUnitType { Auto, Pixel, Star }
    public enum FlowDirection { LeftToRight, RightToLeft }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom); }
        public override bool Equals(object o) { return o is Thickness && this == (Thickness)o; }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public static bool operator ==(Thickness a, Thickness b) { return a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom; }
        public static bool operator !=(Thickness a, Thickness b) { return !(a == b); }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomRight, double bottomLeft) { TopLeft = topLeft; TopRight = topRight; BottomRight = bottomRight; BottomLeft = bottomLeft; }
        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomRight { get; set; }
        public double BottomLeft { get; set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", TopLeft, TopRight, BottomRight, BottomLeft); }
        public override bool Equals(object o) { return o is CornerRadius && this == (CornerRadius)o; }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public static bool operator ==(CornerRadius a, CornerRadius b) { return a.TopLeft == b.TopLeft && a.TopRight == b.TopRight && a.BottomRight == b.BottomRight && a.BottomLeft == b.BottomLeft; }
        public static bool operator !=(CornerRadius a, CornerRadius b) { return !(a == b); }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y); }
        public override bool Equals(object o) { return o is Point && this == (Point)o; }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }
    }

    public struct Size
    {
        /// <summary>
        /// This stub keeps a negative width or height, while the platform's Size constructor throws
        /// ArgumentException for one.
        /// </summary>
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static Size Empty { get { return new Size(double.NegativeInfinity, double.NegativeInfinity); } }
        public bool IsEmpty { get { return Width < 0; } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height); }
        public override bool Equals(object o) { return o is Size && this == (Size)o; }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public static bool operator ==(Size a, Size b) { return a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Size a, Size b) { return !(a == b); }
    }

    public struct Rect
    {
        /// <summary>
        /// A negative width or height is kept here, while the platform's Rect constructor throws
        /// ArgumentException for one.
        /// </summary>
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }
        public Rect(Point point1, Point point2) : this(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y)) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        /// <summary>
        /// On Rect.Empty this adds positive and negative infinity and so gives NaN, while the
        /// platform returns negative infinity for Right and Bottom of an empty rect.
        /// </summary>
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
        public static Rect Empty { get { return new Rect(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity); } }
        public bool IsEmpty { get { return Width < 0; } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height); }
        public bool Contains(Point p) { return p.X >= X && p.X <= X + Width && p.Y >= Y && p.Y <= Y + Height; }
        public override bool Equals(object o) { return o is Rect && this == (Rect)o; }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public static bool operator ==(Rect a, Rect b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        /// <summary>
        /// Any value is kept here, including negative, NaN or infinite ones, which the platform's
        /// GridLength constructor rejects with ArgumentException.
        /// </summary>
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public bool IsAuto { get { return GridUnitType == GridUnitType.Auto; } }
        public bool IsStar { get { return GridUnitType == GridUnitType.Star; } }
        public bool IsAbsolute { get { return GridUnitType == GridUnitType.Pixel; } }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
    }

    public struct Duration
    {
        readonly int kind; // 0 time span, 1 automatic, 2 forever
        public Duration(TimeSpan timeSpan) { TimeSpan = timeSpan; kind = 0; }
        Duration(int kind) { TimeSpan = TimeSpan.Zero; this.kind = kind; }
        /// <summary>
        /// For Automatic and Forever this stub gives TimeSpan.Zero, while the platform throws
        /// InvalidOperationException when a duration has no time span.
        /// </summary>
        public TimeSpan TimeSpan { get; private set; }
        public bool HasTimeSpan { get { return kind == 0; } }
        public static Duration Automatic { get { return new Duration(1); } }
        public static Duration Forever { get { return new Duration(2); } }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }

    public struct FontWeight
    {
        internal int Weight;
        public override string ToString() { return Weight.ToString(CultureInfo.InvariantCulture); }
    }

    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { Weight = 400 }; } }
        public static FontWeight SemiBold { get { return new FontWeight { Weight = 600 }; } }
        public static FontWeight Bold { get { return new FontWeight { Weight = 700 }; } }
    }

    public struct FontStyle
    {
        internal int Style;
    }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle { Style = 0 }; } }
        public static FontStyle Italic { get { return new FontStyle { Style = 2 }; } }
    }
}

namespace System.Windows
{
    public sealed class TextDecorationCollection
    {
        internal string Name;
        public override string ToString() { return Name; }
    }

    public static class TextDecorations
    {
        public static readonly TextDecorationCollection Underline = new TextDecorationCollection { Name = "Underline" };
    }
}
