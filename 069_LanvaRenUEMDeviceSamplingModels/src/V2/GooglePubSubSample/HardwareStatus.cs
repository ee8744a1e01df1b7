using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.GooglePubSubSample
{
    /// <summary>
    /// One hardware status reading. Each list has one nullable entry per component, and null lists
    /// are omitted on write.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public sealed class HardwareStatus
    {
        /// <summary>
        /// Battery temperatures in Celsius for each battery on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> BatteryTemperatures { get; set; }

        /// <summary>
        /// CPU temperatures in Celsius for each CPU on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> CpuTemperatures { get; set; }

        /// <summary>
        /// CPU usages in percentage for each core available on the device. Usage is 0 for each unused core.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> CpuUsages { get; set; }

        /// <summary>
        /// The time when the sample was taken.
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Not marked to be ignored when null, so System.Text.Json writes it as null. Newtonsoft
        /// still omits it because of ItemNullValueHandling on the class.
        /// </summary>
        public DateTimeOffset? CreateTimeDateTimeOffset { get; set; }

        /// <summary>
        /// Fan speeds in RPM for each fan on the device. Empty array means that there are no fans or fan speed is not supported on the system.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> FanSpeeds { get; set; }

        /// <summary>
        /// GPU temperatures in Celsius for each GPU on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> GpuTemperatures { get; set; }

        /// <summary>
        /// Device skin temperatures in Celsius.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> SkinTemperatures { get; set; }

        /// <summary>
        /// Left out when null, like the other reference members.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ETag { get; set; }
    }
}
