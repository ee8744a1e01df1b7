/*
 * Holds the default_attribute segment of a device state, mapped from snake_case JSON keys, and
 * derives integer OS version parts from the nested OS version strings. The entitlement request
 * setup reads model, ownership, enrollment, sharing and OS fields from it.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class DefaultProperties
{
    [JsonProperty("ownership")]
    public string OwnershipText { get; set; }

    [JsonProperty("android_enrollment_target")]
    public AndroidDeviceEnrollmentType? AndroidEnrollmentTarget { get; set; }

    [JsonProperty("android_enrollment_mode")]
    public AndroidWorkEnrollmentMode? AndroidWorkEnrollmentMode { get; set; }

    [JsonProperty("os_version")]
    public DeviceStateOsVersion OsVersion { get; set; }

    /// <summary>
    /// A missing OsVersion or missing part falls back to the string "0", giving 0. A non-numeric
    /// part such as "14a" makes int.Parse throw a FormatException each time the property is read.
    /// </summary>
    public int DeviceOsMajorVersion => int.Parse(OsVersion?.MajorVersion ?? "0");

    public int DeviceOsMinorVersion => int.Parse(OsVersion?.MinorVersion ?? "0");

    public int DeviceOsBuildVersion => int.Parse(OsVersion?.BuildNumber ?? "0");

    [JsonProperty("managed_by")]
    public DeviceManagedBy DeviceManagedBy { get; set; }

    [JsonProperty("location_id")]
    public int DeviceLocationId { get; set; }

    [JsonProperty("operating_system_name")]
    public string OperatingSystemName { get; set; }

    [JsonProperty("device_model_name")]
    public string DeviceModelName { get; set; }

    [JsonProperty("friendly_name")]
    public string DeviceFriendlyName { get; set; }

    [JsonProperty("enrollment_category")]
    public EnrollmentCategory EnrollmentCategory { get; set; }

    [JsonProperty("has_interrogator_data")]
    public bool HasInterrogatorData { get; set; }

    [JsonProperty("is_managed")]
    public bool IsManaged { get; set; }

    [JsonProperty("enrollment_date")]
    public DateTime EnrollmentDate { get; set; }

    [JsonProperty("device_user_mode")]
    public DeviceUserMode DeviceUserMode { get; set; }

    /// <summary>
    /// Nullable so that an absent flag stays distinct from false. The entitlement request setup
    /// treats null as not shared.
    /// </summary>
    [JsonProperty("is_shared_device")]
    public bool? IsSharedDevice { get; set; }

    [JsonProperty("hub_version_code")]
    public int? AndroidHubVersionCode { get; set; }

    [JsonProperty("device_enrollment_type")]
    public string DeviceEnrollmentType { get; set; }

    [JsonProperty("model_family_name")]
    public string ModelFamilyName { get; set; }

    [JsonProperty("delivery_stage")]
    public string DeliveryStage { get; set; }
}
