namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
    using System.Runtime.Serialization;
    using System.Text.Json.Serialization;

    /// <summary>
    /// This DataMax GeneralNetwork payload is used to get or update the DataMax printer general network informaion from UEM.
    /// </summary>
    [DataContract]
    public class DataMaxGeneralNetworkPayload
    {
        /// <summary>
        /// Gets or sets the ActiveInterface of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.ActiveInterface")]
        [JsonPropertyName("sys.GeneralNetwork.ActiveInterface")]
        public string ActiveInterface { get; set; }

        /// <summary>
        ///  Gets or sets the value of NetworkPassword of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.NetworkPassword")]
        [JsonPropertyName("sys.GeneralNetwork.NetworkPassword")]
        public string NetworkPassword { get; set; }

        /// <summary>
        ///  Gets or sets the value of SNMPEnable of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.SNMP_Enable")]
        [JsonPropertyName("sys.GeneralNetwork.SNMP_Enable")]
        public string SNMPEnable { get; set; }

        /// <summary>
        ///  Gets or sets the value of TelnetEnable of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.TelnetEnable")]
        [JsonPropertyName("sys.GeneralNetwork.TelnetEnable")]
        public string TelnetEnable { get; set; }

        /// <summary>
        ///  Gets or sets the value of FTPServerEnable of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.FTP_ServerEnable")]
        [JsonPropertyName("sys.GeneralNetwork.FTP_ServerEnable")]
        public string FTPServerEnable { get; set; }

        /// <summary>
        ///  Gets or sets the value of HTTPServerEnable of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.HTTP_ServerEnable")]
        [JsonPropertyName("sys.GeneralNetwork.HTTP_ServerEnable")]
        public string HTTPServerEnable { get; set; }

        /// <summary>
        ///  Gets or sets the value of LPDPrintEnable of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.LPD_PrintEnable")]
        [JsonPropertyName("sys.GeneralNetwork.LPD_PrintEnable")]
        public string LPDPrintEnable { get; set; }

        /// <summary>
        ///  Gets or sets the value of TCPPrintEnable of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.TCP_PrintEnable")]
        [JsonPropertyName("sys.GeneralNetwork.TCP_PrintEnable")]
        public string TCPPrintEnable { get; set; }

        /// <summary>
        ///  Gets or sets the value of NetCenterEnable of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.NetCenterEnable")]
        [JsonPropertyName("sys.GeneralNetwork.NetCenterEnable")]
        public string NetCenterEnable { get; set; }

        /// <summary>
        ///  Gets or sets the value of GratuitousARPPeriod of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.GratuitousARP_Period")]
        [JsonPropertyName("sys.GeneralNetwork.GratuitousARP_Period")]
        public string GratuitousARPPeriod { get; set; }

        /// <summary>
        ///  Gets or sets the value of WiFiOptionType of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.GeneralNetwork.WIFI_OPTION_TYPE")]
        [JsonPropertyName("sys.GeneralNetwork.WIFI_OPTION_TYPE")]
        public string WiFiOptionType { get; set; }
    }
}
