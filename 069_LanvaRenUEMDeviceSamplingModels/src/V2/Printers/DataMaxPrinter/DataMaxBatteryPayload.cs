namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
    using System.Runtime.Serialization;
    using System.Text.Json.Serialization;

    /// <summary>
    /// This DataMax Battery payload is used to update DataMax printer battery information from UEM
    /// </summary>
    [DataContract]
    public class DataMaxBatteryPayload
    {
        /// <summary>
        /// Gets or sets the StateOfCharge value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.SmartBattery.StateOfCharge")]
        [JsonPropertyName("sys.SmartBattery.StateOfCharge")]
        public string StateOfCharge { get; set; }

        /// <summary>
        ///  Gets or sets the value of AverageCurrent of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.SmartBattery.AverageCurrent")]
        [JsonPropertyName("sys.SmartBattery.AverageCurrent")]
        public string AverageCurrent { get; set; }

        /// <summary>
        ///  Gets or sets the value of Current of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.SmartBattery.Current")]
        [JsonPropertyName("sys.SmartBattery.Current")]
        public string Current { get; set; }

        /// <summary>
        ///  Gets or sets the value of CycleCount of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.SmartBattery.CycleCount")]
        [JsonPropertyName("sys.SmartBattery.CycleCount")]
        public string CycleCount { get; set; }

        /// <summary>
        /// Gets or sets the date and time when battery manufactured.
        /// </summary>
        [DataMember(Name = "sys.SmartBattery.ManufactureDate")]
        [JsonPropertyName("sys.SmartBattery.ManufactureDate")]
        public string ManufactureDate { get; set; }

        /// <summary>
        ///  Gets or sets the value of battery Serial Number of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.SmartBattery.SerialNumber")]
        [JsonPropertyName("sys.SmartBattery.SerialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        ///  Gets or sets the value of battery status of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.SmartBattery.Status")]
        [JsonPropertyName("sys.SmartBattery.Status")]
        public string Status { get; set; }

        /// <summary>
        ///  Gets or sets the value of battery Temperature of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.SmartBattery.Temperature")]
        [JsonPropertyName("sys.SmartBattery.Temperature")]
        public string Temperature { get; set; }

        /// <summary>
        ///  Gets or sets the value of battery Voltage of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.SmartBattery.Voltage")]
        [JsonPropertyName("sys.SmartBattery.Voltage")]
        public string Voltage { get; set; }
    }
}
