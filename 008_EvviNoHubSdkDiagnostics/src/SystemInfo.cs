/*
 * Collects device and OS details once, in the constructor, from the Windows analytics and
 * device-information APIs, and exposes them as strings. Nulls become empty strings, except the
 * machine name, which becomes "Unknown". The OS version is unpacked from one 64-bit number into
 * four dot-separated 16-bit parts.
 */
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.System.Profile;
using DeviceType = EvviNo.Hub.Sdk.Enums.DeviceType;

namespace EvviNo.Hub.Sdk.Diagnostics;

public class SystemInfo : ISystemInfo
{
    public SystemInfo()
    {
        GetSystemInfo();
    }

    public string DeviceFamily { get; private set; }

    public string DeviceForm { get; private set; }

    public string DeviceManufacturer { get; private set; }

    public string SystemProductName { get; private set; }

    public string OsVersion { get; private set; }

    public string MachineName { get; private set; }

    public string OsName { get; private set; }

    public DeviceType DeviceType => DeviceType.Windows;

    /// <summary>
    /// Only the exact family "Windows.Desktop" is renamed. Any other family passes through
    /// unchanged, and it is never null after construction.
    /// </summary>
    public string DeviceModel => DeviceFamily.Equals("Windows.Desktop") ? "Windows Desktop" : DeviceFamily;

    private void GetSystemInfo()
    {
        DeviceForm = AnalyticsInfo.DeviceForm ?? "";

        var version = AnalyticsInfo.VersionInfo;

        ulong.TryParse(AnalyticsInfo.VersionInfo.DeviceFamilyVersion, out var deviceFamilyVersion);
        var majorVersionBitmask = 0xFFFF000000000000;
        // Each field is a 16-bit slice taken by mask and shift, so 0x000A00004A650001 yields
        // 10.0.19045.1.
        var majorVersion = (deviceFamilyVersion & (ulong)majorVersionBitmask) >> 48;
        var minorVersionBitmask = 0x0000FFFF00000000;
        var minorVersion = (deviceFamilyVersion & (ulong)minorVersionBitmask) >> 32;
        var buildVersionBitmask = 0x00000000FFFF0000;
        var buildVersion = (deviceFamilyVersion & (ulong)buildVersionBitmask) >> 16;
        var revisionVersionBitmask = 0x000000000000FFFF;
        var revisionVersion = deviceFamilyVersion & (ulong)revisionVersionBitmask;
        var versionString = $"{majorVersion}.{minorVersion}.{buildVersion}.{revisionVersion}";
        OsVersion = versionString;

        DeviceFamily = version.DeviceFamily ?? "";

        OsName = "WINDOWS";

        var client = new EasClientDeviceInformation();

        DeviceManufacturer = client.SystemManufacturer ?? "";
        SystemProductName = client.SystemProductName ?? "";
        MachineName = client.FriendlyName ?? "Unknown";
    }
}
