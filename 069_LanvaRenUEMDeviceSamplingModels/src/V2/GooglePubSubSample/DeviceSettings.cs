using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.GooglePubSubSample
{
    /// <summary>
    /// Android device settings. Nulls are left out on write by both Newtonsoft
    /// (ItemNullValueHandling) and System.Text.Json (the per-property JsonIgnore), so an unset
    /// setting is absent rather than written as null.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public sealed class DeviceSettings
    {
        /// <summary>
        /// Whether the device has ADB access enabled.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? AdbEnabled { get; set; }

        /// <summary>
        /// Whether development settings enabled on device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? DevelopmentSettingsEnabled { get; set; }

        /// <summary>
        /// The encryption status.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string EncryptionStatus { get; set; }

        /// <summary>
        /// Whether the device is secured with a screen lock. The admin is able to see the metadata of each type of screen lock via getScreenLockComplexity().
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsDeviceSecure { get; set; }

        /// <summary>
        /// Deprecated. Please use encryptionStatus instead. Encryption status from DevicePolicyManager.getStorageEncryptionStatus().
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsEncrypted { get; set; }

        /// <summary>
        /// Deprecated. Please use nonComplianceDetails instead. Whether installation of apps from sources other than Google Play is enabled.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? UnknownSourcesEnabled { get; set; }

        /// <summary>
        /// Whether package verifier is enabled.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? VerifyAppsEnabled { get; set; }

        /// <summary>
        /// ETag has no System.Text.Json converter. Like the other members, it is left out when
        /// null.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ETag { get; set; }
    }
}
