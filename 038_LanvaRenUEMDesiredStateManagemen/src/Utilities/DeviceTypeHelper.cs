/*
 * Maps numeric device-type IDs to platform names and back through one lazily built table, and
 * sorts a device-type name into platform categories. Each platform predicate resolves the name to
 * its ID with a fresh linear scan and compares it to one fixed ID. IsMigrationCheckRequired chains
 * those predicates to decide whether a migration check applies and which resource types to flag
 * for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    using Entity;
    public static class DeviceTypeHelper
    {
        /// <summary>
        /// The table is built on first use, and Lazy&lt;T&gt; defaults to thread-safe
        /// initialization, so concurrent first calls share one instance. No entry has key 0 or a
        /// null name, which the default-pair checks below rely on.
        /// </summary>
        private static readonly Lazy<Dictionary<int, string>> deviceTypesList = new Lazy<Dictionary<int, string>>(() => new Dictionary<int, string>
        {
            { 1, "WINDOWS_MOBILE" },
            { 2, "APPLE" },
            { 5, "ANDROID" },
            { 6, "ATHENA" },
            { 7, "MOTOROLA" },
            { 8, "WINDOWS_PHONE" },
            { 9, "WINDOWS_PC" },
            { 10, "APPLE_OS_X" },
            { 11, "WINDOWS_PHONE8" },
            { 12, "WIN_RT" },
            { 14, "APPLE_TV" },
            { 15, "QNX" },
            { 16, "CHROME_BOOK" },
            { 19, "IOT_DEVICE" },
            { 20, "IOT_GATEWAY" },
            { 21, "LINUX" },
            { 22, "APPLE_VISION" },
            { 23, "IOT_PRINTER" },
            { 101, "ZEBRA_PRINTER" },
            { 102, "TOSHIBA_PRINTER" },
            { 103, "AVERY_DENNISON_PRINTER" },
            { 104, "DATA_MAX_O_NEIL_PRINTER" },
            { 105, "EPSON" }
        });

        public static int GetDeviceTypeID(string devicetype)
        {
            
            // Scans entries in order and takes the first whose name matches per EqualsIgnoreCase.
            // With no match, the result is default(KeyValuePair), that is key 0 with a null value.
            var keyValuePair = deviceTypesList.Value.FirstOrDefault(i => i.Value.EqualsIgnoreCase(devicetype));
            
            // Since no real entry equals (0, null), equality with the default marks a miss and 0
            // is returned; an unlisted name such as "FOO" gives 0.
            return keyValuePair.Equals(default(KeyValuePair<int, string>)) ? 0 : keyValuePair.Key;
        }

        /// <summary>
        /// Dynamic platform type is unknown. Return true
        /// </summary>
        public static bool IsDynamicPlatform(string deviceType) => GetDeviceTypeID(deviceType) == 0;
        /// <summary>
        /// Each predicate repeats the full lookup, so a caller testing several of them scans the
        /// table once per test.
        /// </summary>
        public static bool IsAndroidDevice(string deviceType) => GetDeviceTypeID(deviceType) == 5;
        public static bool IsAppleDevice(string deviceType) => GetDeviceTypeID(deviceType) == 2;
        public static bool IsMacosDevice(string deviceType) => GetDeviceTypeID(deviceType) == 10;
        public static bool IsLinuxDevice(string deviceType) => GetDeviceTypeID(deviceType) == 21;
        public static bool IsAppleVisionDevice(string deviceType) => GetDeviceTypeID(deviceType) == 22;
        public static bool IsWinRTDevice(string deviceType) => GetDeviceTypeID(deviceType) == 12;
        public static bool IsIotPrinterDevice(string deviceType) => GetDeviceTypeID(deviceType) == 23;

        /// <summary>
        /// Checks whether migration check is required for a device type
        /// </summary>
        public static (bool, Dictionary<ResourceType, bool>) IsMigrationCheckRequired(string deviceType)
        {
            var resourceCollection = new Dictionary<ResourceType, bool>();
            // Names outside the table resolve to 0 and land here; "FOO" returns (false, {PROFILES:
            // true, APPS: true}).
            if (IsDynamicPlatform(deviceType) || IsAppleVisionDevice(deviceType))
            {
                resourceCollection.Add(ResourceType.PROFILES, true);
                resourceCollection.Add(ResourceType.APPS, true);
                return (false, resourceCollection);
            }
            if (IsAndroidDevice(deviceType))
            {
                resourceCollection.Add(ResourceType.UPDATE_POLICY, true);
                return (true, resourceCollection);
            }
            if (IsAppleDevice(deviceType) || IsMacosDevice(deviceType))
            {
                resourceCollection.Add(ResourceType.ASSET, true);
                resourceCollection.Add(ResourceType.OSUPDATE, true);
                return (true, resourceCollection);
            }
            if (IsLinuxDevice(deviceType))
            {
                resourceCollection.Add(ResourceType.APPS, true);
                return (true, resourceCollection);
            }
            if (IsWinRTDevice(deviceType))
            {
                resourceCollection.Add(ResourceType.TARGETED_SYSTEM_UPDATE, true);
                return (true, resourceCollection);
            }
            if (IsIotPrinterDevice(deviceType))
            {
                resourceCollection.Add(ResourceType.PROFILES, true);
                return (false, resourceCollection);
            }
            // Listed types without their own branch, such as WINDOWS_PC (9), still get true but
            // flag no resource types.
            return (true, resourceCollection);
        }

        /// <summary>
        /// Obtains the device type string based on device type id
        /// </summary>
        /// <param name="devicetypeID">device type id</param>
        /// <returns>device type</returns>
        public static string GetDeviceType(int devicetypeID)
        {
            
            // Uses a linear scan rather than dictionary indexing. An unlisted ID such as 3, or 0,
            // yields the default pair and is reported as "UNKNOWN".
            var keyValuePair = deviceTypesList.Value.FirstOrDefault(x => x.Key == devicetypeID);
            
            return keyValuePair.Equals(default(KeyValuePair<int, string>)) ? "UNKNOWN" : keyValuePair.Value;
        }
    }
}
