using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.EpsonPrinter
{
    /// <summary>
    /// Represents the payload structure for Epson printer general information.
    /// </summary>
    [DataContract]
    public class EpsonGeneralDetails
    {
        /// <summary>
        /// Epson Device serial number
        /// </summary>
        [DataMember(Name = "Device.SerialNumber")]
        [JsonPropertyName("Device.SerialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Epson Device firmware version
        /// </summary>
        [DataMember(Name = "Device.FirmwareVersion")]
        [JsonPropertyName("Device.FirmwareVersion")]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Epson Device mac address
        /// </summary>
        [DataMember(Name = "Device.MACAddress")]
        [JsonPropertyName("Device.MACAddress")]
        public string MACAddress { get; set; }

        /// <summary>
        /// Epson Device Hardware version
        /// </summary>
        [DataMember(Name = "Device.HardVersion")]
        [JsonPropertyName("Device.HardVersion")]
        public string HardVersion { get; set; }

        /// <summary>
        /// Epson Device Software version
        /// </summary>
        [DataMember(Name = "Device.SoftVersion")]
        [JsonPropertyName("Device.SoftVersion")]
        public string SoftVersion { get; set; }

        /// <summary>
        /// Epson Device IP Address mostly works for wifi models
        /// </summary>
        [DataMember(Name = "Device.IPAddress")]
        [JsonPropertyName("Device.IPAddress")]
        public string IPAddress { get; set; }

        /// <summary>
        /// Epson Device SubnetMask mostly works for wifi models
        /// </summary>
        [DataMember(Name = "Device.SubnetMask")]
        [JsonPropertyName("Device.SubnetMask")]
        public string SubnetMask { get; set; }

        /// <summary>
        /// Epson Device dafault gateway mostly works for wifi models
        /// </summary>
        [DataMember(Name = "Device.DefaultGateway")]
        [JsonPropertyName("Device.DefaultGateway")]
        public string DefaultGateway { get; set; }

        /// <summary>
        /// Location name
        /// </summary>
        [DataMember(Name = "Device.LocationName")]
        [JsonPropertyName("Device.LocationName")]
        public string LocationName { get; set; }

        /// <summary>
        /// AdministratorName
        /// </summary>
        [DataMember(Name = "Device.AdministratorName")]
        [JsonPropertyName("Device.AdministratorName")]
        public string AdministratorName { get; set; }
    }
}
