/*
 * Draws a thin progress bar from two lines: a background line as wide as the width layout offers,
 * and a thicker foreground line whose length shows the value. SetValue maps a value between
 * Minimum and Maximum onto the background length. It either sets it at once or animates the
 * ActualValue dependency property with a storyboard, and the change callback copies each frame
 * into the foreground end point. When the available width changes, measuring rescales the
 * foreground so the same share stays filled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using TELDERIA.Data;

namespace TELDERIA.UI.Controls
{
    public class AnimatedProgress : Panel
    {
        /// <summary>
        /// Last value stored by SetValue, returned by GetValue.
        /// </summary>
        double mPriorValue;
        /// <summary>
        /// Width the lines were last sized for; zero until the first measure, which ChangeRange
        /// treats as having no prior width.
        /// </summary>
        double mPriorRange;

        Line lineBackground;
        Line lineForeground;

        /// <summary>
        /// The storyboard holds only da, which animates this panel's ActualValue; From, To and
        /// Duration are set anew on each animated SetValue.
        /// </summary>
        Storyboard sb;
        DoubleAnimation da;

        double minimum;
        double maximum;

        public AnimatedProgress()
        {
            // Default minimum and maximum values
            Minimum = 0.0;
            Maximum = 1.0;

            mPriorValue = 0.0;

            lineBackground = new Line();
            lineBackground.StrokeThickness = 2.0;
            lineBackground.Stroke = AppResources.UiScheme.AppBarForegroundBrush;
            // The background runs along y = 2 and the foreground along y = 0, both from x = 0;
            // their X2 is set later by ChangeRange and SetValue.
            lineBackground.X1 = 0;
            lineBackground.Y1 = 2;
            lineBackground.Y2 = 2;
            this.Children.Add(lineBackground);

            lineForeground = new Line();
            lineForeground.StrokeThickness = 6.0;
            lineForeground.Stroke = AppResources.UiScheme.AppBarAccentBrush;
            lineForeground.X1 = 0;
            lineForeground.Y1 = 0;
            lineForeground.Y2 = 0;
            this.Children.Add(lineForeground);

            sb = new Storyboard();

            da = new DoubleAnimation();
            Storyboard.SetTarget(da, this);
            Storyboard.SetTargetProperty(da, new PropertyPath("ActualValue"));
            sb.Children.Add(da);

            sb.Completed += new EventHandler(sb_Completed);
        }

        // using a DependencyProperty as the backing store for ActualValue.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ActualValueProperty =
            DependencyProperty.Register("ActualValue", typeof(double), typeof(AnimatedProgress), new PropertyMetadata(new PropertyChangedCallback(OnActualValuePropertyChanged)));

        // Обёртка над DependencyProperty
        public double ActualValue
        {
            get { return (double)GetValue(ActualValueProperty); }
            set { SetValue(ActualValueProperty, value); }
        }

        /// <summary>
        /// Runs for each animated frame; the new value becomes the foreground end point in pixels,
        /// not a fraction.
        /// </summary>
        private static void OnActualValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnimatedProgress pg = d as AnimatedProgress;
            if (pg != null)
            {
                pg.lineForeground.X2 = (double)e.NewValue;
                pg.InvalidateArrange();
            }
        }

        /// <summary>
        /// Plain fields, not dependency properties; a new range takes effect only on the next
        /// SetValue.
        /// </summary>
        public double Minimum
        {
            get { return minimum; }
            set { minimum = value; }
        }

        public double Maximum
        {
            get { return maximum; }
            set { maximum = value; }
        }

        /// <summary>
        /// A running animation is jumped to its end and stopped with the end point saved and
        /// restored, so stopping does not move the line. The foreground then keeps its share, e.g.
        /// an end point of 100 at a prior width of 200 becomes 150 at width 300.
        /// </summary>
        private void ChangeRange(double NewRange)
        {
            if (sb != null)
            {
                sb.SkipToFill();
                double x2 = lineForeground.X2;
                sb.Stop();
                lineForeground.X2 = x2;
            }
            lineBackground.X2 = NewRange;
            if (mPriorRange > 0.0)
            {
                lineForeground.X2 *= (NewRange / mPriorRange);
            }
            else
            {
                // With no prior width, as on the first measure, there is nothing to scale and the
                // bar starts empty.
                lineForeground.X2 = 0;
            }
            mPriorRange = NewRange;
        }

        /// <summary>
        /// Sets the value for the animated progress bar (ex. 0.9, for 90%).
        /// Animation time is in milliseconds.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="milliseconds"></param>
        public void SetValue(double value, double milliseconds)
        {
            // Same save, stop and restore as in ChangeRange, so an unfinished animation halts
            // where it is.
            if (sb != null)
            {
                double x2 = lineForeground.X2;
                sb.Stop();
                lineForeground.X2 = x2;
            }

            //Ensure that the min/max values are valid.
            if (Minimum > Maximum)
            {
                double temp = Minimum;
                Minimum = Maximum;
                Maximum = temp;
            }

            //Get the range
            double range = Maximum - Minimum;

            // Only a rising value with a positive duration animates. A lower value or zero
            // milliseconds sets the end point at once from the value as given, e.g. 0.5 on a
            // 300-pixel background with range 1 gives 150.
            if (value > mPriorValue && milliseconds > 0.0)
            {   // we are increasing and are animating, so animate!

                if (value > Maximum)
                {
                    value = Maximum;
                }
                if (value < Minimum)
                {
                    value = Minimum;
                }
                // With Minimum 0, Maximum 1, value 0.9 and a 300-pixel background, To is 0.9 * 300
                // / 1 = 270, reached from the current end point.
                value -= Minimum;

                da.From = lineForeground.X2;
                da.To = value * lineBackground.X2 / range;
                da.Duration = new Duration(TimeSpan.FromMilliseconds(milliseconds));
                sb.Begin();

                // keep track of the new value as the PriorValue
                mPriorValue = value;
            }
            else
            {
                // keep track of the new value as the PriorValue
                mPriorValue = value;

                // Calculate the progress bar ratio
                lineForeground.X2 = mPriorValue * lineBackground.X2 / range;
            }
            // Arrange sizes each line from its current X2, so a changed end point needs a new
            // arrange pass.
            InvalidateArrange();
        }

        /// <summary>
        /// Returns the last stored value; after an animated SetValue that is the value clamped and
        /// with Minimum subtracted.
        /// </summary>
        public double GetValue()
        {
            return mPriorValue;
        }

        // Virtual process that forces the size of the Children on this panel
        protected override Size MeasureOverride(Size availableSize)
        {
            try
            {
                // Only a change of width calls ChangeRange, so repeated measures at the same width
                // keep the end point and any running animation.
                if (mPriorRange != availableSize.Width)
                {
                    ChangeRange(availableSize.Width);
                }

                lineBackground.Measure(availableSize);
                lineForeground.Measure(availableSize);
                base.MeasureOverride(availableSize);
            }
            catch (Exception ex)
            {
            }
            // The desired height is 4; an infinite or NaN width is reported as 100.
            return new Size((double.IsInfinity(availableSize.Width) || double.IsNaN(availableSize.Width)) ? 100 : availableSize.Width, 4);
        }

        // Virtual process that drives the <i>arrangement</i> of the children
        protected override Size ArrangeOverride(Size finalSize)
        {
            try
            {
                // Each line gets a rectangle as long as its X1-to-X2 span and as tall as its
                // stroke.
                lineBackground.Arrange(new Rect(0, 0, lineBackground.X2 - lineBackground.X1, lineBackground.StrokeThickness));
                lineForeground.Arrange(new Rect(0, 0, lineForeground.X2 - lineForeground.X1, lineForeground.StrokeThickness));
                base.ArrangeOverride(finalSize);
            }
            catch (Exception ex)
            {
            }
            // Reports the background length as width and the foreground stroke of 6 as height.
            return new Size(lineBackground.X2 - lineBackground.X1, lineForeground.StrokeThickness);
        }

        /// <summary>
        /// When an animation ends, one more arrange lays the foreground out at its final end point.
        /// </summary>
        private void sb_Completed(object sender, EventArgs e)
        {
            InvalidateArrange();
        }
    }
}
