namespace EvviNo.Hub.DeviceState
{
    using Newtonsoft.Json;

    /// <summary>
    /// Entity for device state segments.
    /// </summary>
    public sealed class DeviceSegmentEntity
    {
        /// <summary>
        /// Gets or sets the attributes of the segment.
        /// </summary>
        [JsonProperty("attributes")]
        public SafeNameValueMap<object> Attributes { get; set; }
    }
}
