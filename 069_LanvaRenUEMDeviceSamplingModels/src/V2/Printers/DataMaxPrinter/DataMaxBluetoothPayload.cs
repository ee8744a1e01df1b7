namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
    using System.Runtime.Serialization;
    using System.Text.Json.Serialization;

    /// <summary>
    /// This DataMax bluetooth payload is used to get or update the DataMax printer bluetooth information from UEM..
    /// </summary>
    [DataContract]
    public class DataMaxBluetoothPayload
    {
        /// <summary>
        /// Gets or sets the DeviceName of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.Bluetooth.DeviceName")]
        [JsonPropertyName("sys.Bluetooth.DeviceName")]
        public string DeviceName { get; set; }

        /// <summary>
        ///  Gets or sets the value of Discoverable of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.Bluetooth.Discoverable")]
        [JsonPropertyName("sys.Bluetooth.Discoverable")]
        public string Discoverable { get; set; }

        /// <summary>
        ///  Gets or sets the value of Connectable of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.Bluetooth.Connectable")]
        [JsonPropertyName("sys.Bluetooth.Connectable")]
        public string Connectable { get; set; }

        /// <summary>
        ///  Gets or sets the value of Bondable of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.Bluetooth.Bondable")]
        [JsonPropertyName("sys.Bluetooth.Bondable")]
        public string Bondable { get; set; }

        /// <summary>
        ///  Gets or sets the value of AuthenticationReq of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.Bluetooth.AuthenticationReq")]
        [JsonPropertyName("sys.Bluetooth.AuthenticationReq")]
        public string AuthenticationReq { get; set; }

        /// <summary>
        ///  Gets or sets the value of Encryption of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.Bluetooth.Encryption")]
        [JsonPropertyName("sys.Bluetooth.Encryption")]
        public string Encryption { get; set; }

        /// <summary>
        ///  Gets or sets the value of Passkey of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.Bluetooth.Passkey")]
        [JsonPropertyName("sys.Bluetooth.Passkey")]
        public string Passkey { get; set; }

        /// <summary>
        ///  Gets or sets the value of InactiveDisconnect of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.Bluetooth.InactiveDisconnect")]
        [JsonPropertyName("sys.Bluetooth.InactiveDisconnect")]
        public string InactiveDisconnect { get; set; }

        /// <summary>
        ///  Gets or sets the value of PowerDownTime of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.Bluetooth.PowerDownTime")]
        [JsonPropertyName("sys.Bluetooth.PowerDownTime")]
        public string PowerDownTime { get; set; }

        /// <summary>
        ///  Gets or sets the value of BluetoothDeviceAddress of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.Bluetooth.DeviceAddress")]
        [JsonPropertyName("sys.Bluetooth.DeviceAddress")]
        public string BluetoothDeviceAddress { get; set; }
    }
}
