using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using System;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.GooglePubSubSample
{
    /// <summary>
    /// A power management event, such as a battery level change or the device booting.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public sealed class PowerManagementEvent
    {
        /// <summary>
        /// For BATTERY_LEVEL_COLLECTED events, the battery level as a percentage.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<float?>))]
        public float? BatteryLevel { get; set; }

        /// <summary>
        /// The creation time of the event.
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Event type.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string EventType { get; set; }

        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ETag { get; set; }
    }
}
