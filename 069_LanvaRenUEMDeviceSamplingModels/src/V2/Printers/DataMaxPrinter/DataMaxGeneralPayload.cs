namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
    using System.Runtime.Serialization;
    using System.Text.Json.Serialization;
    /// <summary>
    /// This DataMax general payload is used to get DataMax Printer information from UEM.
    /// </summary>
    [DataContract]
    public class DataMaxGeneralPayload
    {
        /// <summary>
        /// Gets or sets the PrinterName of DataMax Printer.
        /// </summary>
        [JsonPropertyName("PrinterInfo.PrinterName")]
        [DataMember(Name = "PrinterInfo.PrinterName")]
        public string PrinterName { get; set; }

        /// <summary>
        /// Gets or sets the ModelNumber of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.ModelNumber")]
        [JsonPropertyName("PrinterInfo.ModelNumber")]
        public string ModelNumber { get; set; }

        /// <summary>
        /// Gets or sets the PrinterSerialNo of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.PrinterSerial#")]
        [JsonPropertyName("PrinterInfo.PrinterSerial#")]
        public string PrinterSerialNo { get; set; }

        /// <summary>
        /// Gets or sets the DateTime of DataMax Printer.
        /// </summary>
        [JsonPropertyName("PrinterInfo.DateTime")]
        [DataMember(Name = "PrinterInfo.DateTime")]
        public string DateTime { get; set; }

        /// <summary>
        /// Gets or sets the Boot1Version of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.Boot1Version")]
        [JsonPropertyName("PrinterInfo.Boot1Version")]
        public string Boot1Version { get; set; }

        /// <summary>
        /// Gets or sets the  Boot1Architecture of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.Boot1Architecture")]
        [JsonPropertyName("PrinterInfo.Boot1Architecture")]
        public string Boot1Architecture { get; set; }

        /// <summary>
        /// Gets or sets the Boot2Version of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.Boot2Version")]
        [JsonPropertyName("PrinterInfo.Boot2Version")]
        public string Boot2Version { get; set; }

        /// <summary>
        /// Gets or sets the Boot2Architecture of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.Boot2Architecture")]
        [JsonPropertyName("PrinterInfo.Boot2Architecture")]
        public string Boot2Architecture { get; set; }

        /// <summary>
        /// Gets or sets the VersionInfo of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.VersionInfo")]
        [JsonPropertyName("PrinterInfo.VersionInfo")]
        public string VersionInfo { get; set; }

        /// <summary>
        /// Gets or sets the  FirmwareBuild of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.FirmwareBuild")]
        [JsonPropertyName("PrinterInfo.FirmwareBuild")]
        public string FirmwareBuild { get; set; }

        /// <summary>
        /// Gets or sets the WIFI_MAC_Address of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.WIFI_MAC_Address")]
        [JsonPropertyName("PrinterInfo.WIFI_MAC_Address")]
        public string WIFIMACAddress { get; set; }

        /// <summary>
        /// Gets or sets the WIFIType of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.WIFI_Type")]
        [JsonPropertyName("PrinterInfo.WIFI_Type")]
        public string WIFIType { get; set; }

        /// <summary>
        /// Gets or sets the Odometer of DataMax Printer.
        /// </summary>
        [JsonPropertyName("PrinterInfo.Odometer")]
        [DataMember(Name = "PrinterInfo.Odometer")]
        public string Odometer { get; set; }

        /// <summary>
        /// Gets or sets the BluetoothDeviceAddress of DataMax Printer.
        /// </summary>
        [DataMember(Name = "PrinterInfo.BluetoothDeviceAddress")]
        [JsonPropertyName("PrinterInfo.BluetoothDeviceAddress")]
        public string BluetoothDeviceAddress { get; set; }
    }
}
