// Stand-in of the Windows Phone 7 platform: device information (fixed values describing the stand-in device).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        public static string DeviceManufacturer { get { return "StandIn"; } }
        public static string DeviceName { get { return "PhoneHost"; } }
        public static string DeviceFirmwareVersion { get { return "1.0"; } }
        public static string DeviceHardwareVersion { get { return "1.0"; } }
        public static long DeviceTotalMemory { get { return 512L * 1024 * 1024; } }
    }

    public static class DeviceExtendedProperties
    {
        /// <summary>Knows "DeviceUniqueId": 20 bytes, stable for this machine.</summary>
        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = propertyName == "DeviceUniqueId" ? SHA1.HashData(Encoding.UTF8.GetBytes("PhoneHost:" + Environment.MachineName)) : null;
            return propertyValue != null;
        }
    }
}
