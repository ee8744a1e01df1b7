using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ToshibaPrinter
{
    /// <summary>
    /// Represents the payload structure for Toshiba Z-Mode attributes.
    /// </summary>
    [DataContract]
    public class ToshibaZModePayload
    {
        /// <summary>
        /// Length of label defined for Z-Mode printing
        /// </summary>
        [DataMember(Name = "Zmode.LabelLength")]
        [JsonPropertyName("Zmode.LabelLength")]
        public string LabelLength { get; set; }

        /// <summary>
        /// Label Width
        /// </summary>
        [DataMember(Name = "Zmode.LabelWidth")]
        [JsonPropertyName("Zmode.LabelWidth")]
        public string LabelWidth { get; set; }

        /// <summary>
        /// DPM
        /// </summary>
        [DataMember(Name = "Zmode.DPM")]
        [JsonPropertyName("Zmode.DPM")]
        public string Dpm { get; set; }
    }
}
