using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using System;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.GooglePubSubSample
{
    /// <summary>
    /// A memory event. CreateTime is a plain DateTime with no ignore condition, so it is always
    /// written, even when it holds its default value.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public sealed class MemoryEvent
    {
        /// <summary>
        /// The number of free bytes in the medium, or for EXTERNAL_STORAGE_UNSUPPORTED, the start of the range for which this event is valid.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<long?>))]
        public long? ByteCount { get; set; }

        /// <summary>
        /// The creation time of the event.
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Only Newtonsoft skips this when null. System.Text.Json writes null for it.
        /// </summary>
        public DateTimeOffset? CreateTimeDateTimeOffset { get; set; }

        /// <summary>
        /// Event type.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string EventType { get; set; }

        /// <summary>
        /// Left out when null, like the other reference members.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ETag { get; set; }
    }
}
