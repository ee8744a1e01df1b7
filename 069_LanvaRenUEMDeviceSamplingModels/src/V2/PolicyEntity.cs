using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Null members are dropped by both Newtonsoft.Json and, through the per-property attributes,
    /// System.Text.Json.
    /// </summary>
    [Serializable]
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class PolicyEntity
    {
        /// <summary>
        /// Contains status information about policy application that was received from the device.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Logs { get; set; }

        /// <summary>
        /// Identifier that refers to the most recent policy job applied.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<long>))]
        public long PolicyJobId { get; set; }
        /// <summary>
        /// Status of the last policy job applied
        /// </summary>
        [JsonConverter(typeof(NumberConverter<long>))]
        public long Status { get; set; }
        /// <summary>
        /// Number of times the job has been retried.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int>))]
        public int RetryCount { get; set; }
        /// <summary>
        /// Describes whether this policy was forcefully sent to the device (ignoring versions)
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool Force { get; set; }

        /// <summary>
        /// UUID for the Policy assigned.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public Guid Uuid { get; set; }

        /// <summary>
        /// UUID for the Product associated to the Policy
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public Guid ProductUuid { get; set; }

        /// <summary>
        /// Product version associated to the Policy
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int>))]
        public int ProductVersion { get; set; }
    }
}
