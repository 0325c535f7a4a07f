/*
 * Shows an image from isolated storage full screen, lets the user pinch-zoom between 1x and 3x and
 * drag it, and can copy a downloaded image into the phone's media library. All gesture handlers
 * write to one shared transform. A pinch changes the scale and then a clamped translation, and a
 * drag moves freely but slows past the allowed area. A finished drag runs a storyboard that glides
 * with the flick and settles back inside the bounds, and every new gesture first aborts that
 * storyboard. On navigation, a query-string id picks a download or an upload, and only downloads
 * can be saved.
 */
using TELDERIA.Data;
using TELDERIA.Server;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
namespace TELDERIA.UI
{
    public partial class ImageViewerPage : PhoneApplicationPage
    {
        /// <summary>
        /// How far, in pixels, a position may lie outside the allowed area before drags are damped;
        /// half of it decides whether a release still gets momentum.
        /// </summary>
        const double maximumTranslation = 75;
        /// <summary>
        /// Turns flick velocity in pixels per second into extra glide distance: 1000 px/s gives 150
        /// px.
        /// </summary>
        const double velocityFactor = 0.15;
        /// <summary>
        /// Decoding without delay means PixelWidth and PixelHeight are known once the source is
        /// set, which the Loaded handler relies on.
        /// </summary>
        private BitmapImage bitmap = new BitmapImage() { CreateOptions = BitmapCreateOptions.None };
        private FileTransferCellViewModel download;
        private Server.FilesTeldeRia.FileUpload upload;
        private ApplicationBarIconButton saveButton;
        /// <summary>
        /// Current zoom factor, kept between minimumScale and maximumScale by IsScaleValid and
        /// reset by EnsureSlidingAreaIsNotExceeded.
        /// </summary>
        private double scale = 1;
        private double minimumScale = 1;
        private double maximumScale = 3;
        /// <summary>
        /// Finger positions and distance ratio from the last accepted pinch event, used to turn
        /// cumulative pinch values into per-event steps.
        /// </summary>
        private Point previousStartDelta;
        private Point previousEndDelta;
        private double previousDistance;
        private TimeSpan animationShortDuration = TimeSpan.FromMilliseconds(250);
        private TimeSpan animationLongDuration = TimeSpan.FromMilliseconds(550);
        private Storyboard transformAnimation = new Storyboard();
        private DoubleAnimationUsingKeyFrames translateXAnimation = new DoubleAnimationUsingKeyFrames();
        private DoubleAnimationUsingKeyFrames translateYAnimation = new DoubleAnimationUsingKeyFrames();
        public ImageViewerPage()
        {
            InitializeComponent();
            saveButton = ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            saveButton.Text = Localization.UI.FileTransfer_SaveImage;
            OrientationChanged += ImageViewerPage_OrientationChanged;
            // An image smaller than the page in both dimensions is shown at its natural pixel size
            // instead of being stretched.
            ViewerImage.Loaded += ((a, b) =>
            {
                double imageWidth = (double)bitmap.PixelWidth;
                double containerWidth = LayoutRoot.ActualWidth;
                if (imageWidth < containerWidth && bitmap.PixelHeight < LayoutRoot.ActualHeight)
                {
                    ViewerImage.Stretch = Stretch.None;
                }
            });
            Storyboard.SetTarget(translateXAnimation, transform);
            Storyboard.SetTarget(translateYAnimation, transform);
            Storyboard.SetTargetProperty(translateXAnimation, new PropertyPath("TranslateX"));
            Storyboard.SetTargetProperty(translateYAnimation, new PropertyPath("TranslateY"));
            transformAnimation.Children.Add(translateXAnimation);
            transformAnimation.Children.Add(translateYAnimation);
            translateXAnimation.FillBehavior = FillBehavior.HoldEnd;
            translateYAnimation.FillBehavior = FillBehavior.HoldEnd;
            translateXAnimation.AutoReverse = false;
            translateYAnimation.AutoReverse = false;
            translateXAnimation.Duration = animationShortDuration;
            translateYAnimation.Duration = animationShortDuration;
            // Copies the final key-frame values into the transform itself, so the position
            // survives when AbortAnimations later stops the storyboard and releases the animated
            // values.
            transformAnimation.Completed += ((a, b) =>
            {
                transform.TranslateX = translateXAnimation.KeyFrames.Last().Value;
                transform.TranslateY = translateYAnimation.KeyFrames.Last().Value;
            });
        }
        // viewer
        private void ImageViewerPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            EnsureSlidingAreaIsNotExceeded();
        }
        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            AbortAnimations();
            previousStartDelta = e.GetPosition(ViewerImage, 0);
            previousEndDelta = e.GetPosition(ViewerImage, 1);
            // DistanceRatio starts at 1 when a pinch begins, so the first step is measured against
            // 1, the value of minimumScale.
            previousDistance = minimumScale;
        }
        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            AbortAnimations();
            // DistanceRatio is relative to the pinch start, so dividing by the last accepted ratio
            // gives this event's step: ratios 1.2 then 1.5 give a delta of 1.25.
            var delta = e.DistanceRatio / previousDistance;
            // A rejected step leaves the stored points and ratio untouched, so the next event is
            // measured from the last accepted one.
            if (!IsScaleValid(delta)) return;  // ignore scale if it fails logical test
            var previousStart = previousStartDelta;
            var previousEnd = previousEndDelta;
            var currentStart = e.GetPosition(ViewerImage, 0);
            var currentEnd = e.GetPosition(ViewerImage, 1);
            var translateDelta = CalculateTranslateDelta(
                previousStart,
                previousEnd,
                currentStart,
                currentEnd,
                new Point(transform.TranslateX, transform.TranslateY),
                delta);
            previousStartDelta = currentStart;
            previousEndDelta = currentEnd;
            previousDistance = e.DistanceRatio;
            // Scale first, then translate, because TranslateBy clamps using the new scale.
            Scale(delta);
            TranslateBy(translateDelta);
        }
        private void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            AbortAnimations();
            var delta = new Point(e.HorizontalChange, e.VerticalChange);
            var currentPosition = new Point(transform.TranslateX + e.HorizontalChange, transform.TranslateY + e.VerticalChange);
            var distanceFromCenter = CalculateDistance(currentPosition);
            // Rubber-band effect: beyond 75 pixels outside the bounds, the step is divided by
            // distance/75, so at 150 pixels out a finger move of 10 moves the image 5.
            if (distanceFromCenter > maximumTranslation)
            {
                var slowingFactor = distanceFromCenter / maximumTranslation;
                delta.X = delta.X / slowingFactor;
                delta.Y = delta.Y / slowingFactor;
            }
            transform.TranslateX += delta.X;
            transform.TranslateY += delta.Y;
        }
        private double CalculateDistance(Point locationToCheck)
        {
            // Zero while the point is inside the allowed area, otherwise the straight-line
            // distance to its clamped position.
            var end = GetBoundsForCurrentScale(locationToCheck);
            return Math.Sqrt(Square(locationToCheck.X - end.X) + Square(locationToCheck.Y - end.Y));
        }
        private void OnDoubleTap(object sender, GestureEventArgs e)
        {
            AbortAnimations();
            EnsureSlidingAreaIsNotExceeded();
        }
        private static Func<double, double> Square = a => a * a;
        // utility
        private Point CalculateTranslateDelta(Point prevStartPoint, Point prevEndPoint, Point startPoint, Point endPoint, Point translate, double scale)
        {
            // Each finger's previous point is carried through the scale step relative to the
            // translation, giving the translation that keeps the content under that finger, and
            // the two results are averaged. With translation 0, a finger at 100 before and after,
            // and a step of 2, the result is 100 + (0 - 100) * 2 = -100. The method returns the
            // change from the current translation, not a position.
            var xTranslateDiff = startPoint.X + (translate.X - prevStartPoint.X) * scale;
            var yTranslateDiff = startPoint.Y + (translate.Y - prevStartPoint.Y) * scale;
            var point1 = new Point(xTranslateDiff, yTranslateDiff);
            var point2 = new Point(endPoint.X + (translate.X - prevEndPoint.X) * scale, endPoint.Y + (translate.Y - prevEndPoint.Y) * scale);
            var center = new Point((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);
            return new Point(center.X - translate.X, center.Y - translate.Y);
        }
        private void Scale(double delta)
        {
            scale *= delta;
            ApplyCurrentTransform();
        }
        private void ApplyCurrentTransform()
        {
            transform.ScaleX = scale;
            transform.ScaleY = scale;
        }
        private void TranslateBy(Point delta)
        {
            // The requested position is clamped into the area allowed at the current scale before
            // it is applied.
            var activeArea = GetBoundsForCurrentScale(new Point(transform.TranslateX + delta.X, transform.TranslateY + delta.Y));
            transform.TranslateX = activeArea.X;
            transform.TranslateY = activeArea.Y;
        }
        private Point GetBoundsForCurrentScale(Point startPosition)
        {
            var w = ViewerImage.ActualWidth * scale;
            var h = ViewerImage.ActualHeight * scale;
            var cw = ViewerImage.ActualWidth;
            var ch = ViewerImage.ActualHeight;
            var x = startPosition.X;
            var y = startPosition.Y;
            // When the scaled image is at least as wide as the element, x is kept in [cw - w, 0]
            // so no gap shows at either edge: with cw 400 and scale 2, w is 800, so x = 50 becomes
            // 0 and x = -500 becomes -400; y is treated the same way below.
            if (w >= cw)
            {
                if (x > 0)
                    x = 0;
                if (x + w < cw)
                    x = (cw - w);
            }
            else
            {
                x = -ViewerImage.ActualWidth / 2;
            }
            if (h >= ch)
            {
                if (y > 0)
                    y = 0;
                if (y + h < ch)
                    y = (ch - h);
            }
            else
            {
                y = ch / 2;
            }
            return new Point(x, y);
        }
        private void EnsureSlidingAreaIsNotExceeded()
        {
            AbortAnimations();
            // While minimumScale is 1, resetting to it makes scaled and unscaled sizes equal, so
            // both translations end up 0.
            scale = minimumScale;
            var imageWidth = ViewerImage.ActualWidth * scale;
            var imageHeight = ViewerImage.ActualHeight * scale;
            var viewerWidth = ViewerImage.ActualWidth;
            var viewerHeight = ViewerImage.ActualHeight;
            if (imageWidth < viewerWidth)
            {
                transform.TranslateX = viewerWidth / 2;
            }
            else transform.TranslateX = 0;
            if (imageHeight < viewerHeight)
            {
                transform.TranslateY = viewerHeight / 2;
            }
            else transform.TranslateY = 0;
            ApplyCurrentTransform();
        }
        private bool IsScaleValid(double delta)
        {
           // Checks the scale the step would produce: at scale 2.5 a delta of 1.3 gives 3.25 and
           // is refused.
           return ((scale * delta >= minimumScale) && (scale * delta <= maximumScale));
        }
        private void AbortAnimations()
        {
            // Jumps a running storyboard to its end before stopping it, so a new gesture is not
            // fought by an animation still driving the transform.
            transformAnimation.SkipToFill();
            transformAnimation.Stop();
        }
        private void OnDragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            AbortAnimations();
            // Key frames are rebuilt on every release, so frames from the previous drag are
            // removed first.
            translateXAnimation.KeyFrames.Clear();
            translateYAnimation.KeyFrames.Clear();
            var startPosition = new Point(transform.TranslateX, transform.TranslateY);
            // Momentum is added only when the image is within 37.5 pixels of the allowed area; a
            // release further out just springs back.
            var isSlow = CalculateDistance(new Point(transform.TranslateX, transform.TranslateY)) < (maximumTranslation / 2);
            var threshold = 0.0;
            if (isSlow)
            {
                var velocity = new Point(
                    e.HorizontalVelocity * velocityFactor,
                    e.VerticalVelocity * velocityFactor);
                // The glide target is damped like a drag: a glide that would end 150 pixels
                // outside the bounds has its velocity halved.
                var distance = CalculateDistance(new Point(transform.TranslateX + velocity.X, transform.TranslateY + velocity.Y));
                if (distance > maximumTranslation)
                {
                    var slowingFactor = distance / maximumTranslation;
                    velocity.X /= slowingFactor;
                    velocity.Y /= slowingFactor;
                }
                startPosition.X = transform.TranslateX + velocity.X;
                startPosition.Y = transform.TranslateY + velocity.Y;
                translateXAnimation.KeyFrames.Add(new EasingDoubleKeyFrame()
                {
                    EasingFunction = new ExponentialEase()
                    {
                        EasingMode = EasingMode.EaseOut,
                        Exponent = 4.0,
                    },
                    KeyTime = animationShortDuration,
                    Value = startPosition.X,
                });
                translateYAnimation.KeyFrames.Add(new EasingDoubleKeyFrame()
                {
                    EasingFunction = new ExponentialEase()
                    {
                        EasingMode = EasingMode.EaseOut,
                        Exponent = 4.0,
                    },
                    KeyTime = animationShortDuration,
                    Value = startPosition.Y,
                });
                threshold = animationShortDuration.TotalSeconds;
            }
            // The final key frame at 550 ms settles on the clamped version of the momentum
            // position, or of the current one when no momentum was added.
            var targetPosition = GetBoundsForCurrentScale(new Point(startPosition.X, startPosition.Y));
            translateXAnimation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                EasingFunction = new ExponentialEase()
                {
                    EasingMode = EasingMode.EaseOut,
                    Exponent = 4.0,
                },
                KeyTime = animationLongDuration,
                Value = targetPosition.X,
            });
            translateYAnimation.KeyFrames.Add(new EasingDoubleKeyFrame()
            {
                EasingFunction = new ExponentialEase()
                {
                    EasingMode = EasingMode.EaseOut,
                    Exponent = 4.0,
                },
                KeyTime = animationLongDuration,
                Value = targetPosition.Y,
            });
            threshold = animationLongDuration.TotalSeconds;
            // The duration is always the long duration, replacing the short value set when
            // momentum is added.
            translateXAnimation.Duration = new Duration(TimeSpan.FromSeconds(threshold));
            translateYAnimation.Duration = new Duration(TimeSpan.FromSeconds(threshold));
            transformAnimation.Duration = new Duration(TimeSpan.FromSeconds(threshold));
            transformAnimation.Begin();
        }
        // saving
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string path = null;
            // Re-enabled on each visit because SaveClicked leaves it disabled.
            saveButton.IsEnabled = true;
            if (NavigationContext.QueryString.ContainsKey("DownloadID"))
            {
                var id = int.Parse(NavigationContext.QueryString["DownloadID"]);
                download = FileTransferCellViewModel.FindTransferItem(id);
                path = download.ImageAbsolutePath;
                // The image-viewed analytics event goes out once per download item; the flag on
                // the item stops repeats on later visits.
                if (!download.AnalyticsSent)
                {
                    AppStatistics.Flurry.FileTransferImageViewed();
                    download.AnalyticsSent = true;
                }
            }
            else if (NavigationContext.QueryString.ContainsKey("UploadID"))
            {
                var id = int.Parse(NavigationContext.QueryString["UploadID"]);
                upload = Server.FilesTeldeRia.FileUploader.Find(id);
                path = upload.Location;
                // Uploads cannot be saved, since SaveClicked reads only the download.
                saveButton.IsEnabled = false;
            }
            var file = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                using (var stream = file.OpenFile(path,
                    FileMode.Open, FileAccess.Read))
                {
                    // The bitmap is decoded while the stream is still open; the stream is closed
                    // right after.
                    bitmap.SetSource(stream);
                    ViewerImage.Source = bitmap;
                }
            }
            finally
            {
                if (file != null)
                    file.Dispose();
            }
            base.OnNavigatedTo(e);
        }
        private void SaveClicked(object sender, EventArgs e)
        {
            // Disabled first so repeated taps do not save the same picture twice; it stays
            // disabled after a failure until the page is navigated to again.
            saveButton.IsEnabled = false;
            var library = new MediaLibrary();
            try
            {
                using (var file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var stream = file.OpenFile(download.ImageAbsolutePath, FileMode.Open, FileAccess.Read))
                    {
                        // The picture is saved under the download's file name; an
                        // InvalidOperationException from opening or saving shows a failure message
                        // instead.
                        library.SavePicture(download.FileName, stream);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                MessageBox.Show(Localization.UI.FileTransfer_ImageSaveFailed);
            }
        }
    }
}
