namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.EpsonPrinter
{
    using System.Runtime.Serialization;
    using System.Text.Json.Serialization;

    /// <summary>
    ///     This Epson WiFi payload is used to set Epson devices WiFi information from LanvaRen.
    /// </summary>
    [DataContract]
    public class EpsonWifiPayload
    {
        /// <summary>
        ///     Gets or sets the CommunicationStandard enum of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.CommunicationStandard")]
        [DataMember(Name = "sys.Wifi.CommunicationStandard")]
        public string CommunicationStandard { get; set; }

        /// <summary>
        ///     Gets or sets the NetworkMode of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.NetworkMode")]
        [DataMember(Name = "sys.Wifi.NetworkMode")]
        public string NetworkMode { get; set; }

        /// <summary>
        ///     Gets or sets the SSID of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Ssid")]
        [DataMember(Name = "sys.Wifi.Ssid")]
        public string SSID { get; set; }

        /// <summary>
        ///     Gets or sets the Channel of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Channel")]
        [DataMember(Name = "sys.Wifi.Channel")]
        public string Channel { get; set; }

        /// <summary>
        ///     Gets or sets the Encryption type of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.EncryptionType")]
        [DataMember(Name = "sys.Wifi.EncryptionType")]
        public string EncryptionType { get; set; }

        /// <summary>
        ///     Gets or sets the PowerSave enum of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.PowerSave")]
        [DataMember(Name = "sys.Wifi.PowerSave")]
        public string PowerSave { get; set; }

        /// <summary>
        ///     Gets or sets the WPA Pre Shared Key of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Wpapsk")]
        [DataMember(Name = "sys.Wifi.Wpapsk")]
        public string WPAPreSharedKey { get; set; }

        /// <summary>
        ///     Gets or sets the Default WEP Key of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.DefaultWEPKey")]
        [DataMember(Name = "sys.Wifi.DefaultWEPKey")]
        public string DefaultWEPKey { get; set; }

        /// <summary>
        ///     Gets or sets the WEP Key1 of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Wep1")]
        [DataMember(Name = "sys.Wifi.Wep1")]
        public string WEPKey1 { get; set; }

        /// <summary>
        ///     Gets or sets the WEP Key2 of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Wep2")]
        [DataMember(Name = "sys.Wifi.Wep2")]
        public string WEPKey2 { get; set; }

        /// <summary>
        ///     Gets or sets the WEP Key3 of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Wep3")]
        [DataMember(Name = "sys.Wifi.Wep3")]
        public string WEPKey3 { get; set; }

        /// <summary>
        ///     Gets or sets the WEP Key4 of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Wep4")]
        [DataMember(Name = "sys.Wifi.Wep4")]
        public string WEPKey4 { get; set; }

        /// <summary>
        ///     Gets or sets the Authenticate Algorithm of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.AuthenticationAlgorithm")]
        [DataMember(Name = "sys.Wifi.AuthenticationAlgorithm")]
        public string AuthenticationAlgorithm { get; set; }

        /// <summary>
        ///     Gets or sets the EAP Type of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.EapType")]
        [DataMember(Name = "sys.Wifi.EapType")]
        public string EAPType { get; set; }

        /// <summary>
        ///     Gets or sets the ESPON Server ID.
        /// </summary>
        [JsonPropertyName("sys.Wifi.ServerID")]
        [DataMember(Name = "sys.Wifi.ServerID")]
        public string ServerID { get; set; }

        /// <summary>
        ///     Gets or sets the ESPON Anonymous Name.
        /// </summary>
        [JsonPropertyName("sys.Wifi.AnonymousName")]
        [DataMember(Name = "sys.Wifi.AnonymousName")]
        public string AnonymousName { get; set; }

        /// <summary>
        ///     Gets or sets the User ID of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.UserID")]
        [DataMember(Name = "sys.Wifi.UserID")]
        public string UserID { get; set; }

        /// <summary>
        ///     Gets or sets the Password of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Password")]
        [DataMember(Name = "sys.Wifi.Password")]
        public string Password { get; set; }

        /// <summary>
        ///     Gets or sets the ClientCertificate of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.ClientCertificate")]
        [DataMember(Name = "sys.Wifi.ClientCertificate")]
        public string ClientCertificate { get; set; }

        /// <summary>
        ///     Gets or sets the CA Certificate of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.CACertificate")]
        [DataMember(Name = "sys.Wifi.CACertificate")]
        public string CACertificate { get; set; }

        /// <summary>
        ///     Gets or sets the Encryption Strength of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.EncryptionStrength")]
        [DataMember(Name = "sys.Wifi.EncryptionStrength")]
        public string EncryptionStrength { get; set; }

        /// <summary>
        ///     Gets or sets the ESPON Server Certificate.
        /// </summary>
        [JsonPropertyName("sys.Wifi.ServerCertificate")]
        [DataMember(Name = "sys.Wifi.ServerCertificate")]
        public string ServerCertificate { get; set; }

        /// <summary>
        ///     Gets or sets the SSL/TLS Encryption Strength of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.SsltlsEncryptionStrength")]
        [DataMember(Name = "sys.Wifi.SsltlsEncryptionStrength")]
        public string SsltlsEncryptionStrength { get; set; }

        /// <summary>
        ///     Gets or sets the Redirect HTTP to HTTPS of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.RedirectHttptoHttps")]
        [DataMember(Name = "sys.Wifi.RedirectHttptoHttps")]
        public string RedirectHttptoHttps { get; set; }

        /// <summary>
        ///     Gets or sets the IP Address will get or set in ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.AcquireIPAddress")]
        [DataMember(Name = "sys.Wifi.AcquireIPAddress")]
        public string AcquireIPAddress { get; set; }

        /// <summary>
        ///     Gets or sets the IP Address of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.IPAddress")]
        [DataMember(Name = "sys.Wifi.IPAddress")]
        public string IPAddress { get; set; }

        /// <summary>
        ///     Gets or sets the Subnet mask of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.SubnetMask")]
        [DataMember(Name = "sys.Wifi.SubnetMask")]
        public string SubnetMask { get; set; }

        /// <summary>
        ///     Gets or sets the Default Gateway of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.DefaultGateway")]
        [DataMember(Name = "sys.Wifi.DefaultGateway")]
        public string DefaultGateway { get; set; }

        /// <summary>
        ///     Gets or sets the APIPA of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Apipa")]
        [DataMember(Name = "sys.Wifi.Apipa")]
        public string Apipa { get; set; }

        /// <summary>
        ///     Gets or sets the Acquire DNS Automatically enum of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.AcquireDnsAutomatically")]
        [DataMember(Name = "sys.Wifi.AcquireDnsAutomatically")]
        public string AcquireDnsAutomatically { get; set; }

        /// <summary>
        ///     Gets or sets the DNS Servr Addresses of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.DnsServerAddresses")]
        [DataMember(Name = "sys.Wifi.DnsServerAddresses")]
        public string DnsServerAddresses { get; set; }

        /// <summary>
        ///     Gets or sets the Acquire Host and DNS Name of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.AcquireHostAndDnsName")]
        [DataMember(Name = "sys.Wifi.AcquireHostAndDnsName")]
        public string AcquireHostAndDnsName { get; set; }

        /// <summary>
        ///     Gets or sets the Host Name of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.HostName")]
        [DataMember(Name = "sys.Wifi.HostName")]
        public string HostName { get; set; }

        /// <summary>
        ///     Gets or sets the Domain Name of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.DomainName")]
        [DataMember(Name = "sys.Wifi.DomainName")]
        public string DomainName { get; set; }

        /// <summary>
        ///     Gets or sets the Register NI Address to DNS enum of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.RegisterNiAddresstoDns")]
        [DataMember(Name = "sys.Wifi.RegisterNiAddresstoDns")]
        public string RegisterNiAddresstoDns { get; set; }

        /// <summary>
        ///     Gets or sets the Community Read Only enum of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.CommunityReadOnly")]
        [DataMember(Name = "sys.Wifi.CommunityReadOnly")]
        public string CommunityReadOnly { get; set; }

        /// <summary>
        ///     Gets or sets the Community Read Write of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.CommunityReadWrite")]
        [DataMember(Name = "sys.Wifi.CommunityReadWrite")]
        public string CommunityReadWrite { get; set; }

        /// <summary>
        ///     Gets or sets the IP Trap 1 of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.IPTrap1")]
        [DataMember(Name = "sys.Wifi.IPTrap1")]
        public string IPTrap1 { get; set; }

        /// <summary>
        ///     Gets or sets the ESPON Address.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Address")]
        [DataMember(Name = "sys.Wifi.Address")]
        public string Address { get; set; }

        /// <summary>
        ///     Gets or sets the ESPON Community.
        /// </summary>
        [JsonPropertyName("sys.Wifi.Community")]
        [DataMember(Name = "sys.Wifi.Community")]
        public string Community { get; set; }

        /// <summary>
        ///     Gets or sets the Use Time Server enum of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.UseTimeServer")]
        [DataMember(Name = "sys.Wifi.UseTimeServer")]
        public string UseTimeServer { get; set; }

        /// <summary>
        ///     Gets or sets the Time Server Address of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.TimeServerAddress")]
        [DataMember(Name = "sys.Wifi.TimeServerAddress")]
        public string TimeServerAddress { get; set; }

        /// <summary>
        ///     Gets or sets the Update Interval of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.UpdateInterval")]
        [DataMember(Name = "sys.Wifi.UpdateInterval")]
        public string UpdateInterval { get; set; }

        /// <summary>
        ///     Gets or sets the LPR enum of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.LPR")]
        [DataMember(Name = "sys.Wifi.LPR")]
        public string LPR { get; set; }

        /// <summary>
        ///     Gets or sets the Raw enum of ESPON Printer.
        /// </summary>
        [JsonPropertyName("sys.Wifi.RAW")]
        [DataMember(Name = "sys.Wifi.RAW")]
        public string RAW { get; set; }
    }
}
