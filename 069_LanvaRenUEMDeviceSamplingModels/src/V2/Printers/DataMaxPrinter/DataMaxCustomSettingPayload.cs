namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Text.Json.Serialization;

    /// <summary>
    /// This DataMax CustomSetting payload is used to get or update the DataMax printer custom setting information from UEM..
    /// </summary>
    [DataContract]
    public class DataMaxCustomSettingPayload
    {
        /// <summary>
        /// Gets or sets the KeyValue of DataMax Printer.
        /// </summary>
        [DataMember(Name = "Array", EmitDefaultValue = false)]
        [JsonPropertyName("Array")]
        public List<CustomKeyValuePair> KeyValue { get; set; }
    }
}
