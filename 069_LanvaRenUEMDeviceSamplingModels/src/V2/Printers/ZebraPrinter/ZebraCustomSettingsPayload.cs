using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter
{
    /// <summary>
    /// Zebra custom device payload
    /// </summary>
    [DataContract]
    public class ZebraCustomSettingsPayload
    {
        /// <summary>
        /// Gets or sets CustomSettings
        /// </summary>
        [JsonPropertyName("CustomSettings")]
        [DataMember(Name = "CustomSettings")]
        public string CustomSettings { get; set; }
    }
}
