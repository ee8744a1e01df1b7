using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.EpsonPrinter
{
    /// <summary>
    /// Represents the payload structure for Epson printer device attributes.
    /// </summary>
    [DataContract]
    public class EpsonDevicePayload
    {
        /// <summary>
        /// Return To Home, Off, On
        /// </summary>
        [DataMember(Name = "sys.Device.ExtraUpperSpaceReduction")]
        [JsonPropertyName("sys.Device.ExtraUpperSpaceReduction")]
        public string ExtraUpperSpaceReduction { get; set; }

        /// <summary>
        /// Return To Home, Off, On
        /// </summary>
        [DataMember(Name = "sys.Device.ExtraLowerSpaceReduction")]
        [JsonPropertyName("sys.Device.ExtraLowerSpaceReduction")]
        public string ExtraLowerSpaceReduction { get; set; }

        /// <summary>
        /// Off, On
        /// </summary>
        [DataMember(Name = "sys.Device.LineSpaceReductionRate")]
        [JsonPropertyName("sys.Device.LineSpaceReductionRate")]
        public string LineSpaceReductionRate { get; set; }

        /// <summary>
        /// Off, On
        /// </summary>
        [DataMember(Name = "sys.Device.LineFeedReductionRate")]
        [JsonPropertyName("sys.Device.LineFeedReductionRate")]
        public string LineFeedReductionRate { get; set; }

        /// <summary>
        /// Off, On
        /// </summary>
        [DataMember(Name = "sys.Device.BarcodeHeightReductionRate")]
        [JsonPropertyName("sys.Device.BarcodeHeightReductionRate")]
        public string BarcodeHeightReductionRate { get; set; }

        /// <summary>
        /// Normal, Light, Heavy
        /// </summary>
        [DataMember(Name = "sys.Device.PrintDensity")]
        [JsonPropertyName("sys.Device.PrintDensity")]
        public string PrintDensity { get; set; }

        /// <summary>
        /// Light, Medium, Heavy
        /// </summary>
        [DataMember(Name = "sys.Device.MultiTonePrintDensity")]
        [JsonPropertyName("sys.Device.MultiTonePrintDensity")]
        public string MultiTonePrintDensity { get; set; }

        /// <summary>
        /// Slow, Normal, Fast
        /// </summary>
        [DataMember(Name = "sys.Device.PrintSpeed")]
        [JsonPropertyName("sys.Device.PrintSpeed")]
        public string PrintSpeed { get; set; }

        /// <summary>
        /// Off, On, Disable buzzer for ask status
        /// </summary>
        [DataMember(Name = "sys.Device.Buzzer")]
        [JsonPropertyName("sys.Device.Buzzer")]
        public string Buzzer { get; set; }
    }
}
