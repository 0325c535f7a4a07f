// Stand-in of the Silverlight/Windows Phone 7 platform: transforms and projections (values only, no rendering).
using System.Collections.Generic;

namespace System.Windows.Media
{
    /// <summary>
    /// Transforms hold values only, with no matrix, point mapping or inverse; CompositeTransform
    /// and PlaneProjection also lack most platform properties, such as Rotation.
    /// </summary>
    public abstract class GeneralTransform : DependencyObject
    {
    }

    public abstract class Transform : GeneralTransform
    {
    }

    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), null);
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), null);

        public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }
    }

    public sealed class CompositeTransform : Transform
    {
        public double ScaleX { get; set; } = 1.0;
        public double ScaleY { get; set; } = 1.0;
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
    }

    public sealed class TransformCollection : List<Transform>
    {
    }

    public sealed class TransformGroup : Transform
    {
        public TransformCollection Children { get; set; } = new TransformCollection();
    }

    public abstract class Projection : DependencyObject
    {
    }

    public sealed class PlaneProjection : Projection
    {
        public double CenterOfRotationY { get; set; } = 0.5;
        public double RotationX { get; set; }
    }

    public sealed class PointCollection : List<Point>
    {
    }
}
