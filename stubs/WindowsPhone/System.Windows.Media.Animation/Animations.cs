// Stand-in of the Silverlight/Windows Phone 7 platform: animations, key frames and easing.
using System.Collections.Generic;

namespace System.Windows.Media.Animation
{
    /// <summary>
    /// Types that animations and key frames are built from; a key-frame animation's end value is
    /// the frame with the latest KeyTime, the later one in the list winning a tie.
    /// </summary>
    public enum EasingMode { EaseOut, EaseIn, EaseInOut }

    public interface IEasingFunction
    {
        double Ease(double normalizedTime);
    }

    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; } = EasingMode.EaseOut;
        /// <summary>
        /// Returns the input time unchanged, ignoring EasingMode and subclass settings such as
        /// Exponent; in Silverlight each easing function bends the time along its curve.
        /// </summary>
        public double Ease(double normalizedTime) { return normalizedTime; }
    }

    public class ExponentialEase : EasingFunctionBase
    {
        public double Exponent { get; set; } = 2.0;
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }

        internal override bool TryGetEndValue(out object value)
        {
            value = To.HasValue ? To.Value : (object)null;
            return value != null;
        }
    }

    public sealed class ColorAnimation : Timeline
    {
        public Color? From { get; set; }
        public Color? To { get; set; }

        internal override bool TryGetEndValue(out object value)
        {
            value = To.HasValue ? To.Value : (object)null;
            return value != null;
        }
    }

    public abstract class DoubleKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }
        public double Value { get; set; }
    }

    public sealed class EasingDoubleKeyFrame : DoubleKeyFrame
    {
        public IEasingFunction EasingFunction { get; set; }
    }

    public sealed class SplineDoubleKeyFrame : DoubleKeyFrame
    {
    }

    public sealed class DoubleKeyFrameCollection : List<DoubleKeyFrame>
    {
    }

    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleKeyFrameCollection KeyFrames { get; private set; } = new DoubleKeyFrameCollection();

        internal override bool TryGetEndValue(out object value)
        {
            DoubleKeyFrame last = null;
            foreach (DoubleKeyFrame f in KeyFrames)
                if (last == null || f.KeyTime.TimeSpan >= last.KeyTime.TimeSpan) last = f;
            value = last != null ? last.Value : (object)null;
            return last != null;
        }
    }

    public abstract class ObjectKeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }
        public object Value { get; set; }
    }

    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame
    {
    }

    public sealed class ObjectKeyFrameCollection : List<ObjectKeyFrame>
    {
    }

    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        public ObjectKeyFrameCollection KeyFrames { get; private set; } = new ObjectKeyFrameCollection();

        internal override bool TryGetEndValue(out object value)
        {
            ObjectKeyFrame last = null;
            foreach (ObjectKeyFrame f in KeyFrames)
                if (last == null || f.KeyTime.TimeSpan >= last.KeyTime.TimeSpan) last = f;
            value = last != null ? last.Value : null;
            return last != null;
        }
    }
}
