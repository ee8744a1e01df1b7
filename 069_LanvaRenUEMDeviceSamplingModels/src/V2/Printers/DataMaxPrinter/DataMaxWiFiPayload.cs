/*
 * Maps a printer's Wi-Fi settings to flat "sys.WIFI.*" keys so that both System.Text.Json and
 * DataContractSerializer can read and write them. Each property carries the same key in
 * JsonPropertyName and DataMember, so the two serializers agree, and the C# property name plays no
 * part in either wire format. Every value is a string, so ports, flags and addresses pass through
 * unparsed, and a key missing from the input leaves its property null.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter;

/// <summary>
/// With DataContract on the class, the data contract serializer includes only members marked
/// DataMember, so a new property needs that attribute as well as JsonPropertyName to appear in both
/// formats.
/// </summary>
[DataContract]
public class DataMaxWiFiPayload
{
    /// <summary>
    /// Keys are matched exactly, and System.Text.Json is case-sensitive by default unless its
    /// options say otherwise.
    /// </summary>
    [JsonPropertyName("sys.WIFI.EnableStaticDNS")]
    [DataMember(Name = "sys.WIFI.EnableStaticDNS")]
    public string EnableStaticDNS { get; set; }

    [JsonPropertyName("sys.WIFI.PreferredDNS_Server")]
    [DataMember(Name = "sys.WIFI.PreferredDNS_Server")]
    public string PreferredDNSServer { get; set; }

    [JsonPropertyName("sys.WIFI.SecondaryDNS_Server")]
    [DataMember(Name = "sys.WIFI.SecondaryDNS_Server")]
    public string SecondaryDNSServer { get; set; }

    [JsonPropertyName("sys.WIFI.DNS_Suffix")]
    [DataMember(Name = "sys.WIFI.DNS_Suffix")]
    public string DNSSuffix { get; set; }

    /// <summary>
    /// Property names and keys don't always match letter for letter. Renaming a property leaves the
    /// wire format unchanged, but editing a key string changes what is read and written.
    /// </summary>
    [JsonPropertyName("sys.WIFI.InActiveTimeout")]
    [DataMember(Name = "sys.WIFI.InActiveTimeout")]
    public string InActiveTimeout { get; set; }

    /// <summary>
    /// This is a free string, and this class applies no enumeration or validation to it.
    /// </summary>
    [JsonPropertyName("sys.WIFI.IpAddressMethod")]
    [DataMember(Name = "sys.WIFI.IpAddressMethod")]
    public string IpAddressMethod { get; set; }

    [JsonPropertyName("sys.WIFI.PrinterDNS_Name")]
    [DataMember(Name = "sys.WIFI.PrinterDNS_Name")]
    public string PrinterDNSName { get; set; }

    [JsonPropertyName("sys.WIFI.RegisterToDNS")]
    [DataMember(Name = "sys.WIFI.RegisterToDNS")]
    public string RegisterToDNS { get; set; }

    [JsonPropertyName("sys.WIFI.UseDNS_Suffix")]
    [DataMember(Name = "sys.WIFI.UseDNS_Suffix")]
    public string UseDNSSuffix { get; set; }

    /// <summary>
    /// Ports are strings too, so a port value is carried as text and isn't range-checked.
    /// </summary>
    [JsonPropertyName("sys.WIFI.UDP_Port")]
    [DataMember(Name = "sys.WIFI.UDP_Port")]
    public string UDPPort { get; set; }

    [JsonPropertyName("sys.WIFI.TCP_Port")]
    [DataMember(Name = "sys.WIFI.TCP_Port")]
    public string TCPPort { get; set; }

    [JsonPropertyName("sys.WIFI.ConnStatusReport")]
    [DataMember(Name = "sys.WIFI.ConnStatusReport")]
    public string StatusReport { get; set; }

    [JsonPropertyName("sys.WIFI.DHCP_UserClassOption")]
    [DataMember(Name = "sys.WIFI.DHCP_UserClassOption")]
    public string DHCPUserClassOption { get; set; }

    /// <summary>
    /// The static address, mask and gateway are separate strings, and nothing here checks that they
    /// are consistent with each other.
    /// </summary>
    [JsonPropertyName("sys.WIFI.StaticIP_Address")]
    [DataMember(Name = "sys.WIFI.StaticIP_Address")]
    public string StaticIPAddress { get; set; }

    [JsonPropertyName("sys.WIFI.StaticSubnetMask")]
    [DataMember(Name = "sys.WIFI.StaticSubnetMask")]
    public string StaticSubnetMask { get; set; }

    [JsonPropertyName("sys.WIFI.StaticGateway")]
    [DataMember(Name = "sys.WIFI.StaticGateway")]
    public string StaticGateway { get; set; }

    [JsonPropertyName("sys.WIFI.LPD_Port")]
    [DataMember(Name = "sys.WIFI.LPD_Port")]
    public string LPDPort { get; set; }

    [JsonPropertyName("sys.WIFI.LPD_Enable")]
    [DataMember(Name = "sys.WIFI.LPD_Enable")]
    public string LPDEnable { get; set; }

    [JsonPropertyName("sys.WIFI.NetworkType")]
    [DataMember(Name = "sys.WIFI.NetworkType")]
    public string NetworkType { get; set; }

    [JsonPropertyName("sys.WIFI.ESSID")]
    [DataMember(Name = "sys.WIFI.ESSID")]
    public string ESSID { get; set; }

    [JsonPropertyName("sys.WIFI.NetworkAuthenType")]
    [DataMember(Name = "sys.WIFI.NetworkAuthenType")]
    public string NetworkAuthenType { get; set; }

    [JsonPropertyName("sys.WIFI.EAP_Type")]
    [DataMember(Name = "sys.WIFI.EAP_Type")]
    public string EAPType { get; set; }

    [JsonPropertyName("sys.WIFI.Phase2Method")]
    [DataMember(Name = "sys.WIFI.Phase2Method")]
    public string Phase2Method { get; set; }

    [JsonPropertyName("sys.WIFI.UserName")]
    [DataMember(Name = "sys.WIFI.UserName")]
    public string UserName { get; set; }

    [JsonPropertyName("sys.WIFI.Password")]
    [DataMember(Name = "sys.WIFI.Password")]
    public string Password { get; set; }

    [JsonPropertyName("sys.WIFI.PassPhrase")]
    [DataMember(Name = "sys.WIFI.PassPhrase")]
    public string PassPhrase { get; set; }

    [JsonPropertyName("sys.WIFI.WEP_DataEncryption")]
    [DataMember(Name = "sys.WIFI.WEP_DataEncryption")]
    public string WEPDataEncryption { get; set; }

    [JsonPropertyName("sys.WIFI.WEP_AP_Authen")]
    [DataMember(Name = "sys.WIFI.WEP_AP_Authen")]
    public string WEP_AP_Authen { get; set; }

    [JsonPropertyName("sys.WIFI.WEP_SelectedKey")]
    [DataMember(Name = "sys.WIFI.WEP_SelectedKey")]
    public string WEP_SelectedKey { get; set; }

    /// <summary>
    /// These four keys differ only by their "#n" suffix and must stay distinct, since both
    /// serializers reject two members with the same name.
    /// </summary>
    [JsonPropertyName("sys.WIFI.WEP_Key#1")]
    [DataMember(Name = "sys.WIFI.WEP_Key#1")]
    public string WEPKey1 { get; set; }

    [JsonPropertyName("sys.WIFI.WEP_Key#2")]
    [DataMember(Name = "sys.WIFI.WEP_Key#2")]
    public string WEPKey2 { get; set; }

    [JsonPropertyName("sys.WIFI.WEP_Key#3")]
    [DataMember(Name = "sys.WIFI.WEP_Key#3")]
    public string WEPKey3 { get; set; }

    [JsonPropertyName("sys.WIFI.WEP_Key#4")]
    [DataMember(Name = "sys.WIFI.WEP_Key#4")]
    public string WEPKey4 { get; set; }

    [JsonPropertyName("sys.WIFI.SignalIndicator")]
    [DataMember(Name = "sys.WIFI.SignalIndicator")]
    public string SignalIndicator { get; set; }

    [JsonPropertyName("sys.WIFI.PowerSavingMode")]
    [DataMember(Name = "sys.WIFI.PowerSavingMode")]
    public string PowerSavingMode { get; set; }

    [JsonPropertyName("sys.WIFI.GroupCipher")]
    [DataMember(Name = "sys.WIFI.GroupCipher")]
    public string GroupCipher { get; set; }

    [JsonPropertyName("sys.WIFI.RegulatoryDomain")]
    [DataMember(Name = "sys.WIFI.RegulatoryDomain")]
    public string RegulatoryDomain { get; set; }

    [JsonPropertyName("sys.WIFI.RadioPhysicalMode")]
    [DataMember(Name = "sys.WIFI.RadioPhysicalMode")]
    public string RadioPhysicalMode { get; set; }

    [JsonPropertyName("sys.WIFI.MinimumDwellTime")]
    [DataMember(Name = "sys.WIFI.MinimumDwellTime")]
    public string MinimumDwellTime { get; set; }

    [JsonPropertyName("sys.WIFI.MaximumDwellTime")]
    [DataMember(Name = "sys.WIFI.MaximumDwellTime")]
    public string MaximumDwellTime { get; set; }

    [JsonPropertyName("sys.WIFI.ScanChannelSelection")]
    [DataMember(Name = "sys.WIFI.ScanChannelSelection")]
    public string ScanChannelSelection { get; set; }

    /// <summary>
    /// The property is bound to the key spelled HexadecimalPassPha, and serialization uses the key
    /// string rather than the property name, as UseClientCertifica below also shows.
    /// </summary>
    [JsonPropertyName("sys.WIFI.HexadecimalPassPha")]
    [DataMember(Name = "sys.WIFI.HexadecimalPassPha")]
    public string HexadecimalPassPhase { get; set; }

    [JsonPropertyName("sys.WIFI.UseHexadecimalPass")]
    [DataMember(Name = "sys.WIFI.UseHexadecimalPass")]
    public string UseHexadecimalPass { get; set; }

    [JsonPropertyName("sys.WIFI.WIFI_TestingMode")]
    [DataMember(Name = "sys.WIFI.WIFI_TestingMode")]
    public string WIFITestingMode { get; set; }

    [JsonPropertyName("sys.WIFI.UseClientCertifica")]
    [DataMember(Name = "sys.WIFI.UseClientCertifica")]
    public string UseClientCertificate { get; set; }

    /// <summary>
    /// The Active* values are separate keys beside the Static* ones, and this model keeps the two
    /// sets independent without linking them.
    /// </summary>
    [JsonPropertyName("sys.WIFI.ActiveIP_Address")]
    [DataMember(Name = "sys.WIFI.ActiveIP_Address")]
    public string ActiveIPAddress { get; set; }

    [JsonPropertyName("sys.WIFI.ActiveSubnetMask")]
    [DataMember(Name = "sys.WIFI.ActiveSubnetMask")]
    public string ActiveSubnetMask { get; set; }

    [JsonPropertyName("sys.WIFI.ActiveGateway")]
    [DataMember(Name = "sys.WIFI.ActiveGateway")]
    public string ActiveGateway { get; set; }

    /// <summary>
    /// SSL_Port keeps an underscore in its property name, unlike TCPPort and UDPPort, but only the
    /// key matters to serialization.
    /// </summary>
    [JsonPropertyName("sys.WIFI.SSL_Port")]
    [DataMember(Name = "sys.WIFI.SSL_Port")]
    public string SSL_Port { get; set; }
}
