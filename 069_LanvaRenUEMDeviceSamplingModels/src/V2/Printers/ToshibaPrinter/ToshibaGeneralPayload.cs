using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ToshibaPrinter
{
    /// <summary>
    /// Represents the payload structure for Toshiba general information.
    /// </summary>
    [DataContract]
    public class ToshibaGeneralPayload
    {
        /// <summary>
        /// Firmware  version  number
        /// </summary>
        [DataMember(Name = "General.FirmwareVersion")]
        [JsonPropertyName("General.FirmwareVersion")]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Battery  capacity  charging  percentage
        /// </summary>
        [DataMember(Name = "General.BatteryLevel")]
        [JsonPropertyName("General.BatteryLevel")]
        public string BatteryLevel { get; set; }

        /// <summary>
        /// Current  print  method
        /// </summary>
        [DataMember(Name = "General.PrintMethod")]
        [JsonPropertyName("General.PrintMethod")]
        public string PrintMethod { set; get; }
    }
}
