// Stand-in of the Windows Phone 7 platform: launchers (they show what they would open) and photo choosers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Microsoft.Phone.Tasks
{
    /// <summary>What launchers (and the other stand-ins that open something outside the app) show, kept like MessageBox.Shown.</summary>
    public static class TaskLog
    {
        /// <summary>Every line shown; a device stand-in prints and clears it.</summary>
        public static readonly List<string> Shown = new List<string>();

        /// <summary>Called with each line as it is shown.</summary>
        public static Action<string> OnShow;

        internal static void Show(string text)
        {
            lock (Shown) Shown.Add(text);
            Action<string> h = OnShow;
            if (h != null) h(text);
        }
    }

    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }
        /// <summary>
        /// Only logs the address; the platform's WebBrowserTask opens it in the browser and the app
        /// goes to the background.
        /// </summary>
        public void Show() { TaskLog.Show("[browser] " + Uri); }
    }

    public sealed class MarketplaceReviewTask
    {
        public void Show() { TaskLog.Show("[marketplace review]"); }
    }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public void Show() { TaskLog.Show("[email] to: " + To + "; subject: " + Subject + "; body: " + Body); }
    }

    public sealed class PhoneCallTask
    {
        public string PhoneNumber { get; set; }
        public void Show() { TaskLog.Show("[call] " + PhoneNumber); }
    }

    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(TaskResult taskResult) { TaskResult = taskResult; }
        public TaskResult TaskResult { get; set; }
        public Exception Error { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public PhotoResult(TaskResult taskResult) : base(taskResult) { }
        public Stream ChosenPhoto { get; set; }
        public string OriginalFileName { get; set; }
    }

    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs
    {
        public event EventHandler<TTaskEventArgs> Completed;

        public virtual void Show()
        {
            TTaskEventArgs result = Choose();
            // The choice is made at once with no chooser screen, and Completed is only posted to
            // the dispatcher, so the app is never deactivated as it is on the phone, where
            // Completed comes after the user returns from the chooser.
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() => { if (Completed != null) Completed(this, result); }));
        }

        internal abstract TTaskEventArgs Choose();
    }

    /// <summary>Picks the first *.jpg/*.png (by name) in the folder named by PHONE_PICTURES; else the user cancels.</summary>
    public sealed class PhotoChooserTask : ChooserBase<PhotoResult>
    {
        internal override PhotoResult Choose() { return PictureFolder.Pick("[photo chooser]"); }
    }

    public sealed class CameraCaptureTask : ChooserBase<PhotoResult>
    {
        internal override PhotoResult Choose() { return PictureFolder.Pick("[camera]"); }
    }

    static class PictureFolder
    {
        internal static PhotoResult Pick(string what)
        {
            string dir = Environment.GetEnvironmentVariable("PHONE_PICTURES");
            string file = string.IsNullOrEmpty(dir) || !Directory.Exists(dir) ? null
                : Directory.GetFiles(dir).Where(f => f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            if (file == null)
            {
                TaskLog.Show(what + " cancelled");
                return new PhotoResult(TaskResult.Cancel);
            }
            TaskLog.Show(what + " " + Path.GetFileName(file));
            return new PhotoResult(TaskResult.OK) { ChosenPhoto = new MemoryStream(File.ReadAllBytes(file)), OriginalFileName = file };
        }
    }
}
