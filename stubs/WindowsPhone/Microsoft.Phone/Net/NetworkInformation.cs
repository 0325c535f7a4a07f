// Stand-in of the Windows Phone 7 platform: network information (this machine counts as connected over Wi-Fi).
using System;
using System.Net.Sockets;

namespace Microsoft.Phone.Net.NetworkInformation
{
    /// <summary>
    /// Availability is one shared value that starts as Wi-Fi, and every socket reports it.
    /// NetworkAvailabilityChanged fires on each host call, even when nothing changed.
    /// </summary>
    public enum NetworkInterfaceType { None = 0, Wireless80211 = 71, MobileBroadbandGsm = 145 }

    public enum NetworkInterfaceSubType { Unknown = 0, Cellular_EDGE = 4, Cellular_3G = 5, Desktop_PassThru = 8, Desktop_PassThrough = Desktop_PassThru, WiFi = 9 }

    public sealed class NetworkInterfaceInfo
    {
        internal NetworkInterfaceInfo(NetworkInterfaceType type, NetworkInterfaceSubType subtype) { InterfaceType = type; InterfaceSubtype = subtype; }
        public NetworkInterfaceType InterfaceType { get; private set; }
        public NetworkInterfaceSubType InterfaceSubtype { get; private set; }
    }

    public sealed class NetworkNotificationEventArgs : EventArgs
    {
        internal NetworkNotificationEventArgs(NetworkInterfaceInfo info) { NetworkInterface = info; }
        public NetworkInterfaceInfo NetworkInterface { get; private set; }
    }

    public static class NetworkInterface
    {
        /// <summary>
        /// Returns at once, whereas the phone's property can block while it queries the network.
        /// </summary>
        public static NetworkInterfaceType NetworkInterfaceType { get { return DeviceNetworkInformation.Current.InterfaceType; } }
    }

    public static class DeviceNetworkInformation
    {
        static volatile NetworkInterfaceInfo current = Connected(true);

        internal static NetworkInterfaceInfo Current { get { return current; } }

        public static bool IsNetworkAvailable { get { return current.InterfaceType != NetworkInterfaceType.None; } }

        public static event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged;

        /// <summary>For the host: the network comes or goes; raises NetworkAvailabilityChanged on the calling thread.</summary>
        public static void RaiseNetworkAvailabilityChanged(bool available)
        {
            current = Connected(available);
            EventHandler<NetworkNotificationEventArgs> h = NetworkAvailabilityChanged;
            if (h != null) h(null, new NetworkNotificationEventArgs(current));
        }

        static NetworkInterfaceInfo Connected(bool available)
        {
            return available ? new NetworkInterfaceInfo(NetworkInterfaceType.Wireless80211, NetworkInterfaceSubType.WiFi) : new NetworkInterfaceInfo(NetworkInterfaceType.None, NetworkInterfaceSubType.Unknown);
        }
    }

    public static class SocketExtensions
    {
        public static NetworkInterfaceInfo GetCurrentNetworkInterface(this Socket socket) { return DeviceNetworkInformation.Current; }
    }
}
