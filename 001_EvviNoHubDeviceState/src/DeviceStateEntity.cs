namespace EvviNo.Hub.DeviceState
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Entity for device state.
    /// </summary>
    [Serializable]
    public class DeviceStateEntity
    {
        /// <summary>
        /// Gets or sets the uuid of the device that the state entity belongs to.
        /// </summary>
        [JsonProperty("uuid")]
        public Guid Uuid { get; set; }

        /// <summary>
        /// Gets or sets the reported udid of the device.
        /// </summary>
        [JsonProperty("reported_udid")]
        public string ReportedUdid { get; set; }

        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the tenant uuid of the device.
        /// </summary>
        [JsonProperty("tenant_uuid")]
        public Guid TenantUuid { get; set; }

        /// <summary>
        /// Gets or sets the enrollment user uuid of the device.
        /// </summary>
        [JsonProperty("enrollment_user_uuid")]
        public Guid EnrollmentUserUuid { get; set; }

        /// <summary>
        /// Gets or sets the segments of the device that corresponds to the device state entity.
        /// </summary>
        [JsonProperty("segments")]
        public SafeNameValueMap<DeviceSegmentEntity> Segments { get; set; }
    }
}
