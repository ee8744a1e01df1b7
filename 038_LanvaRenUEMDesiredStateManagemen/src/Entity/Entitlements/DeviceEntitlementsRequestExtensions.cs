/*
 * Fills a device entitlements request from a device state entity. Initialize validates the state
 * and its two required segments, decodes default_attribute into DefaultProperties, and copies
 * identity, model, sharing, ownership and device fields. It then runs helpers for enrollment, OS
 * version, Windows and Android values. The Windows and Android helpers read DeviceType, so they
 * must run after it is copied. Ownership text and Android capability bytes are turned into typed
 * values along the way.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using EnsureThat;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

public static class DeviceEntitlementsRequestExtensions
{
    /// <summary>
    /// Initializes entitlement instance
    /// </summary>
    /// <param name="deviceEntitlementsRequest"></param>
    /// <param name="deviceState"></param>
    public static void Initialize(this DeviceEntitlementsRequest deviceEntitlementsRequest,
        DeviceStateEntity deviceState)
    {
        // These guards run before any request field is written, so a failed check leaves the
        // request unchanged.
        Ensure.That(deviceState).IsNotNull();
        Ensure.That(deviceState.Segments).IsNotNull();
        Ensure.That(deviceState.Segments["default_attribute"], "DefaultAttributes").IsNotNull();
        Ensure.That(deviceState.Segments["system_information"], "SystemInformation").IsNotNull();
        // Decoded once here and passed to the helper methods below.
        var defaultProperties = deviceState.GetSegmentAs<DefaultProperties>("default_attribute");
        deviceEntitlementsRequest.Segments = deviceState.Segments;
        deviceEntitlementsRequest.DeviceUUID = deviceState.Uuid;
        deviceEntitlementsRequest.DeviceType = deviceState.Type;
        deviceEntitlementsRequest.OrganizationGroupUuid = deviceState.OrganizationGroupUuid;
        deviceEntitlementsRequest.DeviceModelName = defaultProperties.DeviceModelName;
        deviceEntitlementsRequest.ManagedBy = defaultProperties.DeviceManagedBy;
        var isSharedDevice = defaultProperties.IsSharedDevice;
        deviceEntitlementsRequest.ModelFamilyName = defaultProperties.ModelFamilyName;
        // A missing sharing flag counts as not shared: null and false both give false.
        deviceEntitlementsRequest.IsSharedDevice = isSharedDevice.HasValue && isSharedDevice.Value;
        // Reads system_information → processor → architecture as a nullable int, with null passed
        // as the fallback.
        deviceEntitlementsRequest.ProcessorArchitecture = deviceState.GetAttributeValue<int?>("system_information", null, "processor", "architecture");
        deviceEntitlementsRequest.OwnershipType = GetOwnershipType(defaultProperties.OwnershipText);
        deviceEntitlementsRequest.Device = deviceState.Device;
        if (deviceEntitlementsRequest.Device != null)
        {
            // Writes the customer key onto the device object just assigned. This is skipped when
            // the state has no device.
            deviceEntitlementsRequest.Device!.CustomerUuid = deviceState.CustomerUuid;
        }

        // DeviceType was set above, and InitWindows and InitAndroid branch on it, so these calls
        // must stay after that assignment.
        InitEnrollmentDetails(deviceEntitlementsRequest, deviceState, defaultProperties);
        InitOsVersion(deviceEntitlementsRequest, defaultProperties);
        InitWindows(deviceEntitlementsRequest, defaultProperties);
        InitAndroid(deviceEntitlementsRequest, deviceState);
    }

    /// <summary>
    /// Initializes the enrollment details for the device.
    /// </summary>
    /// <param name="deviceEntitlementsRequest">The deviceEntitlementsRequest.</param>
    /// <param name="deviceState">The deviceState.</param>
    /// <param name="defaultProperties">The defaultProperties.</param>
    private static void InitEnrollmentDetails(DeviceEntitlementsRequest deviceEntitlementsRequest,
        DeviceStateEntity deviceState, DefaultProperties defaultProperties)
    {
        deviceEntitlementsRequest.EnrollmentCategory = defaultProperties.EnrollmentCategory;
        // Android specific values
        deviceEntitlementsRequest.AndroidEnrollmentTarget = defaultProperties.AndroidEnrollmentTarget;
        deviceEntitlementsRequest.AndroidWorkEnrollmentMode = defaultProperties.AndroidWorkEnrollmentMode;
        deviceEntitlementsRequest.EnrollmentUserUuid = deviceState.EnrollmentUserUuid;
    }

    /// <summary>
    /// Initializes os version for the device.
    /// </summary>
    /// <param name="defaultProperties">The defaultProperties.</param>
    private static void InitOsVersion(DeviceEntitlementsRequest deviceEntitlementsRequest,
        DefaultProperties defaultProperties)
    {
        deviceEntitlementsRequest.OSBuildNumber = defaultProperties.DeviceOsBuildVersion;
        deviceEntitlementsRequest.OSVersionMajor = defaultProperties.DeviceOsMajorVersion;
        deviceEntitlementsRequest.OSVersionMinor = defaultProperties.DeviceOsMinorVersion;
    }

    /// <summary>
    /// Initializes Windows specific values
    /// </summary>
    /// <param name="deviceEntitlementsRequest"></param>
    /// <param name="defaultProperties"></param>
    private static void InitWindows(DeviceEntitlementsRequest deviceEntitlementsRequest,
        DefaultProperties defaultProperties)
    {
        // Uses an exact, case-sensitive string comparison. Other device types leave OsVersion
        // unset.
        if (deviceEntitlementsRequest.DeviceType == "WIN_RT")
        {
            deviceEntitlementsRequest.OsVersion = defaultProperties.OsVersion.ToString(3);
        }
    }

    /// <summary>
    /// Initializes android specific values
    /// </summary>
    /// <param name="deviceEntitlementsRequest"></param>
    /// <param name="deviceState"></param>
    private static void InitAndroid(DeviceEntitlementsRequest deviceEntitlementsRequest,
        DeviceStateEntity deviceState)
    {
        if (deviceEntitlementsRequest.DeviceType.EqualsIgnoreCase("ANDROID"))
        {
            // Reads system_information → system → capabilities as bytes. If the 64-byte fallback
            // array is what comes back, its first byte is zero and the result is false.
            var capability = deviceState.GetAttributeValue(
                "system_information", new byte[64],
                "system", "capabilities");
            deviceEntitlementsRequest.IsDeviceRestrictedToSilentInstall = GetRestrictedToSilentInstall(capability);
        }
    }

    /// <summary>
    /// Gets whether the device is restricted from silent install
    /// </summary>
    /// <param name="capability"></param>
    /// <returns></returns>
    private static bool? GetRestrictedToSilentInstall(byte[]? capability)
    {
        // No capability data yields null, meaning unknown rather than false.
        if (capability == null || capability.Length == 0)
        {
            return null;
        }

        // Tests bit 2 (mask 0x04) of the first byte: 0x05 gives true, and 0x03 gives false.
        var isAgentInstallRestricted = (capability[0] & (0x01 << 2)) > 0;
        return isAgentInstallRestricted;
    }

    private static DeviceOwnershipType GetOwnershipType(string? ownershipText)
    {
        if (string.IsNullOrWhiteSpace(ownershipText))
        {
            return DeviceOwnershipType.Unknown;
        }

        // Matching ignores case, so "CD", "cd" and "CorporateDedicated" all give
        // CorporateDedicated. "n/a" maps to Any, and null, blank or unrecognised text gives
        // Unknown.
        switch (ownershipText.ToLowerInvariant())
        {
            case "cd":
            case "corporatededicated":
            case "c":
                return DeviceOwnershipType.CorporateDedicated;
            case "eo":
            case "employeeowned":
            case "e":
                return DeviceOwnershipType.EmployeeOwned;
            case "cs":
            case "corporateshared":
            case "s":
                return DeviceOwnershipType.CorporateShared;
            case "n/a":
                return DeviceOwnershipType.Any;
            default:
                return DeviceOwnershipType.Unknown;
        }
    }
}
