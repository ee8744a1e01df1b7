/*
 * Builds the app's custom user agent from the cookie manager's UserAgent constant, the operating
 * system name, a dotted version decoded from the device family version, and the device family.
 */
using System;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.System.Profile;

namespace EvviNo.IntelligentHub.App.WinUI.Utils
{
    public static class Utilities
    {
        public static string GetCustomUserAgent()
        {
            return $"{WebViewCookieManager.UserAgent} (HubApp) ({GetOsName()} {GetOsVersion()}; {AnalyticsInfo.VersionInfo.DeviceFamily}; nativenav;)";
        }
     
            /// <summary>
            /// Returns the name reported by the device information, or WINDOWS when that is null or
            /// empty.
            /// </summary>
            public static string GetOsName()
        {
            EasClientDeviceInformation deviceInformation = new EasClientDeviceInformation();
            if (!string.IsNullOrEmpty(deviceInformation.OperatingSystem))
            {
                return deviceInformation.OperatingSystem;
            }

            return "WINDOWS";
        }

  
            public static string GetOsVersion()
        {
            string sv = AnalyticsInfo.VersionInfo.DeviceFamilyVersion;
            // DeviceFamilyVersion packs four 16-bit parts into one decimal number, read high to
            // low by the masks below; for example 2814751014977536 splits into 10, 0, 19041 and 0,
            // giving 10.0.19041.0. ulong.Parse throws on text that is not a number.
            ulong v = ulong.Parse(sv);
            ulong v1 = (v & 0xFFFF000000000000L) >> 48;
            ulong v2 = (v & 0x0000FFFF00000000L) >> 32;
            ulong v3 = (v & 0x00000000FFFF0000L) >> 16;
            ulong v4 = (v & 0x000000000000FFFFL);
            var version = $"{v1}.{v2}.{v3}.{v4}";
            if (!string.IsNullOrEmpty(version))
            {
                return version;
            }

            return "10.0";
        }
    }
}
