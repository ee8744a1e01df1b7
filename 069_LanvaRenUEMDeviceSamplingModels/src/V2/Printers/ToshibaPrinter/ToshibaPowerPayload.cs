using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ToshibaPrinter
{
    /// <summary>
    /// Represents the payload structure for Toshiba power attributes.
    /// </summary>
    [DataContract]
    public class ToshibaPowerPayload
    {
        /// <summary>
        /// Automatically shift to the mode for saving time-lapse
        /// </summary>
        [DataMember(Name = "Power.PowerSaveTime")]
        [JsonPropertyName("Power.PowerSaveTime")]
        public string PowerSaveTime { get; set; }

        /// <summary>
        /// Power-off time-lapse
        /// </summary>
        [DataMember(Name = "Power.AutoPoweroffTime")]
        [JsonPropertyName("Power.AutoPoweroffTime")]
        public string AutoPoweroffTime { get; set; }

        /// <summary>
        /// Time-lapse until LCD backlight OFF
        /// </summary>
        [DataMember(Name = "Power.LCDBackLightoffTime")]
        [JsonPropertyName("Power.LCDBackLightoffTime")]
        public string LcdBackLightoffTime { get; set; }

        /// <summary>
        /// Power-off time-lapse after error status
        /// </summary>
        [DataMember(Name = "Power.PoweroffAfterError")]
        [JsonPropertyName("Power.PoweroffAfterError")]
        public string PoweroffAfterError { get; set; }

        /// <summary>
        /// Auto charge when connected to power supply
        /// </summary>
        [DataMember(Name = "Power.BatteryChargeMode")]
        [JsonPropertyName("Power.BatteryChargeMode")]
        public string BatteryChargeMode { get; set; }
    }
}
