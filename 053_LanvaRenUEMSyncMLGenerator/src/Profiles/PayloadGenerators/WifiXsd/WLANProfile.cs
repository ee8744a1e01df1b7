namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.WifiXsd
{
    using System.Xml.Serialization;

    /// <summary>
    /// WLAN profile (http://www.microsoft.com/networking/WLAN/profile/v1), the members the Wi-Fi
    /// generator fills, in schema order.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    [XmlRoot(Namespace = WLANProfile.Namespace, IsNullable = false)]
    public class WLANProfile
    {
        internal const string Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1";

        public string name { get; set; }

        [XmlElement("SSIDConfig")]
        public WLANProfileSSIDConfig[] SSIDConfig { get; set; }

        public WLANProfileConnectionType connectionType { get; set; }

        public WLANProfileConnectionMode connectionMode { get; set; }

        [XmlIgnore]
        public bool connectionModeSpecified { get; set; }

        public WLANProfileMSM MSM { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public class WLANProfileSSIDConfig
    {
        [XmlElement("SSID")]
        public WLANProfileSSIDConfigSSID[] SSID { get; set; }

        public bool nonBroadcast { get; set; }

        [XmlIgnore]
        public bool nonBroadcastSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public class WLANProfileSSIDConfigSSID
    {
        public string name { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public enum WLANProfileConnectionType
    {
        ESS
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public enum WLANProfileConnectionMode
    {
        auto,
        manual
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public class WLANProfileMSM
    {
        public WLANProfileMSMSecurity security { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public class WLANProfileMSMSecurity
    {
        public WLANProfileMSMSecurityAuthEncryption authEncryption { get; set; }

        public WLANProfileMSMSecuritySharedKey sharedKey { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public class WLANProfileMSMSecurityAuthEncryption
    {
        public WLANProfileMSMSecurityAuthEncryptionAuthentication authentication { get; set; }

        public WLANProfileMSMSecurityAuthEncryptionEncryption encryption { get; set; }

        public bool useOneX { get; set; }

        [XmlIgnore]
        public bool useOneXSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public enum WLANProfileMSMSecurityAuthEncryptionAuthentication
    {
        open,
        shared,
        WPA,
        WPAPSK,
        WPA2,
        WPA2PSK
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public enum WLANProfileMSMSecurityAuthEncryptionEncryption
    {
        none,
        WEP,
        TKIP,
        AES
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public class WLANProfileMSMSecuritySharedKey
    {
        public WLANProfileMSMSecuritySharedKeyKeyType keyType { get; set; }

        public bool @protected { get; set; }

        public string keyMaterial { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = WLANProfile.Namespace)]
    public enum WLANProfileMSMSecuritySharedKeyKeyType
    {
        passPhrase
    }
}
