using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.GooglePubSubSample
{
    /// <summary>
    /// Static hardware details and temperature thresholds. Each threshold list holds one nullable
    /// entry per component, and a null list is omitted from the JSON.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public sealed class HardwareInfo
    {
        /// <summary>
        /// Battery shutdown temperature thresholds in Celsius for each battery on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> BatteryShutdownTemperatures { get; set; }

        /// <summary>
        /// Battery throttling temperature thresholds in Celsius for each battery on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> BatteryThrottlingTemperatures { get; set; }

        /// <summary>
        /// Brand of the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Brand { get; set; }

        /// <summary>
        /// CPU shutdown temperature thresholds in Celsius for each CPU on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> CpuShutdownTemperatures { get; set; }

        /// <summary>
        /// CPU throttling temperature thresholds in Celsius for each CPU on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> CpuThrottlingTemperatures { get; set; }

        /// <summary>
        /// Baseband version of the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string DeviceBasebandVersion { get; set; }

        /// <summary>
        /// An ID that uniquely identifies the device, persisted across factory resets. Devices with the same enterprise-specific ID belong to the same user.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string EnterpriseSpecificId { get; set; }

        /// <summary>
        /// GPU shutdown temperature thresholds in Celsius for each GPU on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> GpuShutdownTemperatures { get; set; }

        /// <summary>
        /// GPU throttling temperature thresholds in Celsius for each GPU on the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> GpuThrottlingTemperatures { get; set; }

        /// <summary>
        /// Name of the hardware.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Hardware { get; set; }

        /// <summary>
        /// Manufacturer of the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Manufacturer { get; set; }

        /// <summary>
        /// The model of the device.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Model { get; set; }

        /// <summary>
        /// The device serial number if available.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Device skin shutdown temperature thresholds in Celsius.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> SkinShutdownTemperatures { get; set; }

        /// <summary>
        /// Device skin throttling temperature thresholds in Celsius.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IList<float?> SkinThrottlingTemperatures { get; set; }

        /// <summary>
        /// ETag is the same name as the one in GoogleDevicePubSubSample's ignored set, so it may be
        /// excluded there. Whether that applies to this nested type depends on how DeptHash walks
        /// the object.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ETag { get; set; }
    }
}
