/*
 * Holds a device's total internal storage and total RAM in bytes, each a nullable long that is
 * read and written through NumberConverter for System.Text.Json.
 */
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.GooglePubSubSample
{
    /// <summary>
    /// Newtonsoft.Json drops null members through this attribute, matching the WhenWritingNull rule
    /// each property carries for System.Text.Json.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public sealed class MemoryInfo
    {
        /// <summary>
        /// Total internal storage on the device in bytes.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<long?>))]
        public long? TotalInternalStorage { get; set; }

        /// <summary>
        /// Total RAM on device in bytes.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<long?>))]
        public long? TotalRam { get; set; }

        /// <summary>
        /// Every property here, ETag included, is written only when set, so an instance with
        /// nothing set serializes to an empty JSON object.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ETag { get; set; }
    }
}
