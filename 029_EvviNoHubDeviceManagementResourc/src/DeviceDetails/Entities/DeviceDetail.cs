/*
 * Carries the device attributes exchanged with the management server as JSON. Each property is
 * bound to a fixed snake_case key through JsonProperty, so Newtonsoft.Json reads and writes the
 * server's names rather than the C# names. The class holds no logic, and every value comes from
 * whoever fills or deserializes it.
 */
using System;
using Newtonsoft.Json;

namespace EvviNo.Hub.DeviceManagementResources.DeviceDetails.Entities
{
    public class DeviceDetail
    {
        [JsonProperty("platform")] public string Platform { get; set; }

        [JsonProperty("ownership")] public string Ownership { get; set; }

        /// <summary>
        /// Nullable, so a missing or null is_managed value stays null instead of becoming false;
        /// the other bool? properties here follow the same rule.
        /// </summary>
        [JsonProperty("is_managed")] public bool? IsManaged { get; set; }

        [JsonProperty("managed_by")] public string ManagedBy { get; set; }

        [JsonProperty("os_version")] public string OsVersion { get; set; }

        [JsonProperty("display_model")] public string DisplayModel { get; set; }

        [JsonProperty("friendly_name")] public string FriendlyName { get; set; }

        [JsonProperty("serial_number")] public string SerialNumber { get; set; }

        /// <summary>
        /// Unlike the other numeric fields, this is a non-nullable int. A missing key deserializes
        /// to 0, and serializing always writes a number, never null.
        /// </summary>
        [JsonProperty("licensing_info")] public int LicensingInfo { get; set; }

        /// <summary>
        /// Nullable, so a device that has no enrollment date serializes as null rather than
        /// DateTime.MinValue; UnEnrollmentDate works the same way.
        /// </summary>
        [JsonProperty("enrollment_date")] public DateTime? EnrollmentDate { get; set; }

        [JsonProperty("enrollment_type")] public string EnrollmentType { get; set; }

        [JsonProperty("device_user_mode")] public string DeviceUserMode { get; set; }

        [JsonProperty("hub_version_code")] public string HubVersionCode { get; set; }

        [JsonProperty("is_shared_device")] public bool? IsSharedDevice { get; set; }

        [JsonProperty("is_user_enrolled")] public bool? IsUserEnrolled { get; set; }

        [JsonProperty("model_identifier")] public int? ModelIdentifier { get; set; }

        [JsonProperty("device_model_name")] public string DeviceModelName { get; set; }

        [JsonProperty("un_enrollment_date")] public DateTime? UnEnrollmentDate { get; set; }

        [JsonProperty("enrollment_category")] public string EnrollmentCategory { get; set; }

        [JsonProperty("hardware_identifier")] public string HardwareIdentifier { get; set; }

        [JsonProperty("has_agent_installed")] public bool? HasAgentInstalled { get; set; }

        [JsonProperty("work_profile_status")] public string WorkProfileStatus { get; set; }

        [JsonProperty("device_reported_name")] public string DeviceReportedName { get; set; }

        [JsonProperty("friendly_name_source")] public string FriendlyNameSource { get; set; }

        [JsonProperty("has_interrogator_data")] public bool? HasInterrogatorData { get; set; }

        [JsonProperty("operating_system_name")] public string OperatingSystemName { get; set; }

        [JsonProperty("azure_device_identifier")] public string AzureDeviceIdentifier { get; set; }

        /// <summary>
        /// Kept as a raw nullable int; the class gives no meaning to its values, it only passes
        /// them through.
        /// </summary>
        [JsonProperty("oobe_provisioning_state")] public int? OobeProvisioningState { get; set; }

        [JsonProperty("supports_offline_geofencing")] public bool? SupportsOfflineGeofencing { get; set; }

        [JsonProperty("wipe_device_on_next_checkin")] public bool? WipeDeviceOnNextCheckin { get; set; }

        [JsonProperty("os_version_display_name")]
        public string OsVersionDisplayName { get; set; }

        [JsonProperty("os_display_name")]
        public string OsDisplayName { get; set; }
    }
}
