using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.EpsonPrinter
{
    /// <summary>
    /// Represents the payload structure for Epson printer custom settings attributes.
    /// </summary>
    [DataContract]
    public class EpsonCustomSettingsPayload
    {
        /// <summary>
        /// Json array of printer attribute key-value pairs
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "Array")]
        [JsonPropertyName("Array")]
        public List<CustomKeyValuePair> KeyValue { get; set; }
    }
}
