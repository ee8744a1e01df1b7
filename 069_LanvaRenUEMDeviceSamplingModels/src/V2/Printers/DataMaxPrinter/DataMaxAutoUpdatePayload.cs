namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter
{
    using System.Runtime.Serialization;
    using System.Text.Json.Serialization;

    /// <summary>
    /// This DataMax AutoUpdate payload is used to update DataMax printer information from UEM.
    /// </summary>
    [DataContract]
    public class DataMaxAutoUpdatePayload
    {
        /// <summary>
        /// Gets or sets the UpdateType value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.UpdateType")]
        [JsonPropertyName("sys.AutoUpdate.UpdateType")]
        public string UpdateType { get; set; }

        /// <summary>
        /// Gets or set the Config Filename of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.ConfigFilename")]
        [JsonPropertyName("sys.AutoUpdate.ConfigFilename")]
        public string ConfigFilename { get; set; }

        /// <summary>
        /// Gets or sets the TFTP_SerIP_Addr value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.TFTP_SerIP_Addr")]
        [JsonPropertyName("sys.AutoUpdate.TFTP_SerIP_Addr")]
        public string TFTPSerIPAddr { get; set; }

        /// <summary>
        /// Gets or sets the TFTP_SerPort value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.TFTP_SerPort")]
        [JsonPropertyName("sys.AutoUpdate.TFTP_SerPort")]
        public string TFTPSerPort { get; set; }

        /// <summary>
        /// Gets or sets the value of BeeperEnabled of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.BeeperEnabled")]
        [JsonPropertyName("sys.AutoUpdate.BeeperEnabled")]
        public string BeeperEnabled { get; set; }

        /// <summary>
        /// Gets or sets the SC_FileFormat value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.SC_FileFormat")]
        [JsonPropertyName("sys.AutoUpdate.SC_FileFormat")]
        public string SCFileFormat { get; set; }

        /// <summary>
        /// Gets or sets the PrintStatus value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.PrintStatus")]
        [JsonPropertyName("sys.AutoUpdate.PrintStatus")]
        public string PrintStatus { get; set; }

        /// <summary>
        /// Gets or sets the FTP_UserName value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.FTP_UserName")]
        [JsonPropertyName("sys.AutoUpdate.FTP_UserName")]
        public string FTPUserName { get; set; }

        /// <summary>
        /// Gets or sets the FTP_PASSWORD value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.FTP_PASSWORD")]
        [JsonPropertyName("sys.AutoUpdate.FTP_PASSWORD")]
        public string FTPPassword { get; set; }

        /// <summary>
        /// Gets or sets the FTP_Server value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.FTP_Server")]
        [JsonPropertyName("sys.AutoUpdate.FTP_Server")]
        public string FTPServer { get; set; }

        /// <summary>
        /// Gets or sets the FTP_ServerPort value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.FTP_ServerPort")]
        [JsonPropertyName("sys.AutoUpdate.FTP_ServerPort")]
        public string FTPServerPort { get; set; }

        /// <summary>
        /// Gets or sets the PrintSerIP_Addr value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.PrintSerIP_Addr")]
        [JsonPropertyName("sys.AutoUpdate.PrintSerIP_Addr")]
        public string PrintSerIPAddr { get; set; }

        /// <summary>
        /// Gets or sets the PrintSerName value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.PrintSerName")]
        [JsonPropertyName("sys.AutoUpdate.PrintSerName")]
        public string PrintSerName { get; set; }

        /// <summary>
        /// Gets or sets the PrintSerPort value of DataMax Printer.
        /// </summary>
        [DataMember(Name = "sys.AutoUpdate.PrintSerPort")]
        [JsonPropertyName("sys.AutoUpdate.PrintSerPort")]
        public string PrintSerPort { get; set; }
    }
}
