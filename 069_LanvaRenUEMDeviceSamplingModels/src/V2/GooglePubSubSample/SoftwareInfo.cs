using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.GooglePubSubSample
{
    /// <summary>
    /// Software running on the device.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public sealed class SoftwareInfo
    {
        /// <summary>
        /// The user-visible Android version string, for example "14".
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string AndroidVersion { get; set; }

        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string AndroidBuildNumber { get; set; }

        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<int?>))]
        public int? AndroidDevicePolicyVersionCode { get; set; }

        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string AndroidDevicePolicyVersionName { get; set; }

        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string BootloaderVersion { get; set; }

        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string DeviceKernelVersion { get; set; }

        /// <summary>
        /// An IETF BCP 47 language code for the primary locale on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string PrimaryLanguageCode { get; set; }

        /// <summary>
        /// Security patch level, for example "2024-06-01".
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string SecurityPatchLevel { get; set; }

        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ETag { get; set; }
    }
}
