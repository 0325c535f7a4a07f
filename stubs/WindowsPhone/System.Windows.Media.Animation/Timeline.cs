// Stand-in of the Silverlight/Windows Phone 7 platform: animation timelines (no frames are drawn; Begin sets the end values and raises Completed on the UI thread).
using System.Collections.Generic;
using System.Reflection;

namespace System.Windows.Media.Animation
{
    /// <summary>
    /// Timelines only hold settings: Storyboard.Begin or SkipToFill walks the child tree, passing
    /// Target and TargetProperty down, and writes each end value by reflection.
    /// </summary>
    public enum FillBehavior { HoldEnd, Stop }

    public struct RepeatBehavior
    {
        bool forever;

        public static RepeatBehavior Forever { get { return new RepeatBehavior { forever = true }; } }

        internal bool IsForever { get { return forever; } }
    }

    public struct KeyTime
    {
        public TimeSpan TimeSpan { get; private set; }

        public static KeyTime FromTimeSpan(TimeSpan timeSpan) { return new KeyTime { TimeSpan = timeSpan }; }
        public static implicit operator KeyTime(TimeSpan timeSpan) { return FromTimeSpan(timeSpan); }
    }

    public abstract class Timeline : DependencyObject
    {
        public bool AutoReverse { get; set; }
        public Duration Duration { get; set; } = Duration.Automatic;
        public FillBehavior FillBehavior { get; set; }
        public RepeatBehavior RepeatBehavior { get; set; }
        public double SpeedRatio { get; set; } = 1.0;

        public event EventHandler Completed;

        internal DependencyObject Target;
        internal PropertyPath TargetProperty;

        internal void RaiseCompleted() { if (Completed != null) Completed(this, EventArgs.Empty); }

        // The value the animation holds at its end, or false when it has none.
        internal virtual bool TryGetEndValue(out object value) { value = null; return false; }
    }

    public sealed class TimelineCollection : List<Timeline>
    {
    }

    public sealed class Storyboard : Timeline
    {
        int run;

        public TimelineCollection Children { get; private set; } = new TimelineCollection();

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.Target = target; }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.TargetProperty = path; }

        public void Begin()
        {
            int current = ++run;
            Apply(this, null, null, false);
            if (RepeatBehavior.IsForever) return;
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (current != run) return;
                foreach (Timeline t in Children) t.RaiseCompleted();
                RaiseCompleted();
            }));
        }

        /// <summary>
        /// Only cancels a pending Completed and leaves values already set, unlike Silverlight,
        /// where Stop returns animated properties to their base values.
        /// </summary>
        public void Stop() { run++; }

        public void SkipToFill() { Apply(this, null, null, false); }

        // Sets each animation's end value on its target; a repeating forever animation shows its first frame.
        static void Apply(Timeline timeline, DependencyObject target, PropertyPath path, bool forever)
        {
            // An AutoReverse timeline sets nothing, and FillBehavior.Stop is never checked; in
            // Silverlight a reversed animation ends at its start value and a Stop fill reverts.
            if (timeline.AutoReverse) return;
            target = timeline.Target ?? target;
            path = timeline.TargetProperty ?? path;
            forever |= timeline.RepeatBehavior.IsForever;
            Storyboard sb = timeline as Storyboard;
            if (sb != null)
            {
                foreach (Timeline t in sb.Children) Apply(t, target, path, forever);
                return;
            }
            ObjectAnimationUsingKeyFrames frames = timeline as ObjectAnimationUsingKeyFrames;
            object value;
            if (forever && frames != null && frames.KeyFrames.Count > 0) value = frames.KeyFrames[0].Value;
            else if (!timeline.TryGetEndValue(out value)) return;
            if (target != null && path != null && path.Path != null) SetPath(target, path.Path, value);
        }

        // Follows a path like "(UIElement.RenderTransform).(CompositeTransform.ScaleX)" or "TranslateX" by reflection.
        static void SetPath(object target, string path, object value)
        {
            List<string> names = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= path.Length; i++)
            {
                if (i == path.Length || (path[i] == '.' && depth == 0))
                {
                    string part = path.Substring(start, i - start).Trim().Trim('(', ')');
                    int dot = part.LastIndexOf('.');
                    names.Add(dot >= 0 ? part.Substring(dot + 1) : part);
                    start = i + 1;
                }
                else if (path[i] == '(') depth++;
                else if (path[i] == ')') depth--;
            }
            object obj = target;
            for (int i = 0; i < names.Count && obj != null; i++)
            {
                PropertyInfo p = obj.GetType().GetProperty(names[i], BindingFlags.Public | BindingFlags.Instance);
                if (p == null) return;
                if (i < names.Count - 1) { obj = p.GetValue(obj, null); continue; }
                if (!p.CanWrite || (value != null && !p.PropertyType.IsInstanceOfType(value))) return;
                p.SetValue(obj, value, null);
            }
        }
    }
}
