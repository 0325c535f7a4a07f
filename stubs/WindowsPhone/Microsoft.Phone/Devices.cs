// Stand-in of the Windows Phone 7 platform: the vibration motor (there is none; the calls are accepted).
namespace Microsoft.Devices
{
    public sealed class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();

        public void Start(System.TimeSpan duration) { }

        public void Stop() { }
    }
}
