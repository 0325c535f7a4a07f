// Stand-in of the Windows Phone 7 platform: the application lifetime service and the start tile.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Phone.Shell
{
    /// <summary>
    /// The lifetime events fire only when the host calls the Raise methods, and the idle detection
    /// modes are stored with no effect. ShellTile has a single app tile whose Update only keeps the
    /// data, whereas the phone redraws the start tile.
    /// </summary>
    public enum IdleDetectionMode { Enabled, Disabled }

    public sealed class LaunchingEventArgs : EventArgs { }
    public sealed class ClosingEventArgs : EventArgs { }
    public sealed class DeactivatedEventArgs : EventArgs { }

    public sealed class ActivatedEventArgs : EventArgs
    {
        public ActivatedEventArgs(bool isApplicationInstancePreserved) { IsApplicationInstancePreserved = isApplicationInstancePreserved; }
        public bool IsApplicationInstancePreserved { get; private set; }
    }

    /// <summary>App.xaml creates it; the host raises the lifetime events through the Raise methods.</summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        public void RaiseActivated(bool isApplicationInstancePreserved) { if (Activated != null) Activated(this, new ActivatedEventArgs(isApplicationInstancePreserved)); }
        public void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        public void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public int? Count { get; set; }
        public string BackTitle { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public string BackContent { get; set; }
    }

    /// <summary>The app's start tile: one, which keeps the last data it was given.</summary>
    public sealed class ShellTile
    {
        static readonly ShellTile appTile = new ShellTile();

        public static IEnumerable<ShellTile> ActiveTiles { get { return Enumerable.Repeat(appTile, 1); } }

        public ShellTileData Data { get; private set; }

        public void Update(ShellTileData data) { Data = data; }
    }
}
