using System;
using DeviceType = EvviNo.Hub.Sdk.Enums.DeviceType;

namespace EvviNo.Hub.Sdk.Diagnostics;

/// <summary>
/// The netstandard2.0 build of SystemInfo (the Windows Runtime one is src/SystemInfo.cs): the
/// values come from System.Environment, read once in the constructor.
/// </summary>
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

    /// <summary>
    /// The Windows Runtime build names DeviceType.Windows, which the SDK's DeviceType does not
    /// hold; WinRT (12) is its member for a Windows desktop.
    /// </summary>
    public DeviceType DeviceType => DeviceType.WinRT;

    /// <summary>
    /// Maps the desktop family to a display name; any other family string passes through unchanged.
    /// </summary>
    public string DeviceModel => DeviceFamily.Equals("Windows.Desktop") ? "Windows Desktop" : DeviceFamily;

    private void GetSystemInfo()
    {
        // Form, manufacturer and product name have no source outside the Windows Runtime, so they
        // stay empty, as the Windows Runtime build leaves a value the platform does not give.
        DeviceForm = "";
        DeviceManufacturer = "";
        SystemProductName = "";

        // Four dot-separated parts, as the Windows Runtime build gives, e.g. 10.0.19045.0.
        var version = Environment.OSVersion.Version;
        OsVersion = $"{version.Major}.{version.Minor}.{Math.Max(version.Build, 0)}.{Math.Max(version.Revision, 0)}";

        // A Windows desktop reports the family the Windows Runtime gives it; another platform
        // reports its own name.
        DeviceFamily = Environment.OSVersion.Platform == PlatformID.Win32NT ? "Windows.Desktop" : Environment.OSVersion.Platform.ToString();

        OsName = "WINDOWS";

        MachineName = Environment.MachineName ?? "Unknown";
    }
}
