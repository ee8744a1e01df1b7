namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.ProfileBaseXSD
{
    using System.Xml.Serialization;

    /// <summary>
    /// XML namespaces of the EapHost configuration schemas.
    /// </summary>
    public static class EapNamespaces
    {
        public const string EapHostConfig = "http://www.microsoft.com/provisioning/EapHostConfig";
        public const string EapCommon = "http://www.microsoft.com/provisioning/EapCommon";
        public const string BaseEap = "http://www.microsoft.com/provisioning/BaseEapConnectionPropertiesV1";
        public const string EapTlsV1 = "http://www.microsoft.com/provisioning/EapTlsConnectionPropertiesV1";
        public const string EapTlsV2 = "http://www.microsoft.com/provisioning/EapTlsConnectionPropertiesV2";
        public const string MsPeapV1 = "http://www.microsoft.com/provisioning/MsPeapConnectionPropertiesV1";
        public const string MsPeapV2 = "http://www.microsoft.com/provisioning/MsPeapConnectionPropertiesV2";
        public const string MsChapV2 = "http://www.microsoft.com/provisioning/MsChapV2ConnectionPropertiesV1";
        public const string EapTtls = "http://www.microsoft.com/provisioning/EapTtlsConnectionPropertiesV1";
    }

    /// <summary>
    /// EapHostConfig: the EAP method (type, vendor, author) and its configuration.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.EapHostConfig)]
    [XmlRoot(Namespace = EapNamespaces.EapHostConfig, IsNullable = false)]
    public class EapHostConfig
    {
        public EapHostConfigEapMethod EapMethod { get; set; }

        public Config1 Config { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.EapHostConfig)]
    public class EapHostConfigEapMethod
    {
        [XmlElement(Namespace = EapNamespaces.EapCommon)]
        public byte Type { get; set; }

        [XmlElement(Namespace = EapNamespaces.EapCommon)]
        public uint VendorId { get; set; }

        [XmlElement(Namespace = EapNamespaces.EapCommon)]
        public uint VendorType { get; set; }

        [XmlElement(Namespace = EapNamespaces.EapCommon)]
        public uint AuthorId { get; set; }
    }

    /// <summary>
    /// The Config element: either a base EAP method (Eap) or an EAP-TTLS tunnel (EapTtls).
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.EapHostConfig)]
    public class Config1
    {
        [XmlElement("Eap", typeof(BaseEapParameters), Namespace = EapNamespaces.BaseEap)]
        [XmlElement("EapTtls", typeof(EapTtls), Namespace = EapNamespaces.EapTtls)]
        public object Item { get; set; }
    }

    /// <summary>
    /// An Eap element: the method number and its EapType, whose schema follows from Item's type
    /// (EapType for MSCHAPv2, EapType1 for EAP-TLS, EapType2 for PEAP).
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.BaseEap)]
    public class BaseEapParameters
    {
        public string Type { get; set; }

        [XmlElement("EapType", typeof(EapType), Namespace = EapNamespaces.MsChapV2)]
        [XmlElement("EapType", typeof(EapType1), Namespace = EapNamespaces.EapTlsV1)]
        [XmlElement("EapType", typeof(EapType2), Namespace = EapNamespaces.MsPeapV1)]
        public object Item { get; set; }
    }

    /// <summary>
    /// MSCHAPv2 settings.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.MsChapV2)]
    public class EapType
    {
        public bool UseWinLogonCredentials { get; set; }

        [XmlIgnore]
        public bool UseWinLogonCredentialsSpecified { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }

    /// <summary>
    /// EAP-TLS settings.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.EapTlsV1)]
    public class EapType1
    {
        public CredentialsSourceParameters CredentialsSource { get; set; }

        public ServerValidationParameters ServerValidation { get; set; }

        public bool DifferentUsername { get; set; }

        [XmlIgnore]
        public bool DifferentUsernameSpecified { get; set; }

        [XmlElement(Namespace = EapNamespaces.EapTlsV2)]
        public bool PerformServerValidation { get; set; }

        [XmlIgnore]
        public bool PerformServerValidationSpecified { get; set; }

        [XmlElement(Namespace = EapNamespaces.EapTlsV2)]
        public bool AcceptServerName { get; set; }

        [XmlIgnore]
        public bool AcceptServerNameSpecified { get; set; }

        [XmlElement(Namespace = EapNamespaces.EapTlsV2)]
        public TLSExtensions TLSExtensions { get; set; }
    }

    /// <summary>
    /// Where the client certificate comes from: a CertSelection gives CertificateStore, an
    /// (empty) string gives SmartCard.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.EapTlsV1)]
    public class CredentialsSourceParameters
    {
        [XmlElement("CertificateStore", typeof(CertSelection))]
        [XmlElement("SmartCard", typeof(string))]
        public object Item { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.EapTlsV1)]
    public class CertSelection
    {
        public bool SimpleCertSelection { get; set; }

        [XmlIgnore]
        public bool SimpleCertSelectionSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.EapTlsV1)]
    public class ServerValidationParameters
    {
        public bool DisableUserPromptForServerValidation { get; set; }

        [XmlIgnore]
        public bool DisableUserPromptForServerValidationSpecified { get; set; }

        public ServerValidationParametersServerNames ServerNames { get; set; }
    }

    /// <summary>
    /// ServerNames; with no attribute it is written as an empty element, after which the Wi-Fi
    /// generator inserts the TrustedRootCA list.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.EapTlsV1)]
    public class ServerValidationParametersServerNames
    {
        [XmlAttribute]
        public bool AcceptServerName { get; set; }

        [XmlIgnore]
        public bool AcceptServerNameSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.EapTlsV2)]
    public class TLSExtensions
    {
        public bool GroupSmartCardCerts { get; set; }
    }

    /// <summary>
    /// PEAP settings; Eap holds the inner method.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.MsPeapV1)]
    public class EapType2
    {
        public ServerValidationParameters1 ServerValidation { get; set; }

        public bool FastReconnect { get; set; }

        [XmlIgnore]
        public bool FastReconnectSpecified { get; set; }

        public bool InnerEapOptional { get; set; }

        [XmlIgnore]
        public bool InnerEapOptionalSpecified { get; set; }

        [XmlElement(Namespace = EapNamespaces.BaseEap)]
        public BaseEapParameters Eap { get; set; }

        public bool EnableQuarantineChecks { get; set; }

        public bool RequireCryptoBinding { get; set; }

        public PeapExtensionsType PeapExtensions { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType("ServerValidationParameters", Namespace = EapNamespaces.MsPeapV1)]
    public class ServerValidationParameters1
    {
        public bool DisableUserPromptForServerValidation { get; set; }

        [XmlIgnore]
        public bool DisableUserPromptForServerValidationSpecified { get; set; }

        public ServerValidationParametersServerNames1 ServerNames { get; set; }

        public bool PerformServerValidation { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.MsPeapV1)]
    public class ServerValidationParametersServerNames1
    {
        [XmlAttribute]
        public bool AcceptServerName { get; set; }

        [XmlIgnore]
        public bool AcceptServerNameSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.MsPeapV1)]
    public class PeapExtensionsType
    {
        [XmlElement(Namespace = EapNamespaces.MsPeapV2)]
        public bool PerformServerValidation { get; set; }

        [XmlIgnore]
        public bool PerformServerValidationSpecified { get; set; }

        [XmlElement(Namespace = EapNamespaces.MsPeapV2)]
        public bool AcceptServerName { get; set; }

        [XmlIgnore]
        public bool AcceptServerNameSpecified { get; set; }

        [XmlElement(Namespace = EapNamespaces.MsPeapV2)]
        public PeapExtensionsTypeV2 PeapExtensionsV2 { get; set; }

        [XmlElement(Namespace = EapNamespaces.MsPeapV2)]
        public IdentityPrivacyParameters1 IdentityPrivacy { get; set; }
    }

    /// <summary>
    /// Written as an empty PeapExtensionsV2 element; no version 2 extension is set.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.MsPeapV2)]
    public class PeapExtensionsTypeV2
    {
    }

    [System.SerializableAttribute()]
    [XmlType("IdentityPrivacyParameters", Namespace = EapNamespaces.MsPeapV2)]
    public class IdentityPrivacyParameters1
    {
        public bool EnableIdentityPrivacy { get; set; }

        [XmlIgnore]
        public bool EnableIdentityPrivacySpecified { get; set; }
    }

    /// <summary>
    /// EAP-TTLS tunnel: server validation, the inner (phase 2) method and the outer identity.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.EapTtls)]
    public class EapTtls
    {
        public EapTtlsServerValidation ServerValidation { get; set; }

        public EapTtlsPhase2Authentication Phase2Authentication { get; set; }

        public EapTtlsPhase1Identity Phase1Identity { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.EapTtls)]
    public class EapTtlsServerValidation
    {
        public string ServerNames { get; set; }

        public bool DisablePrompt { get; set; }

        [XmlIgnore]
        public bool DisablePromptSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.EapTtls)]
    public class EapTtlsPhase1Identity
    {
        public bool IdentityPrivacy { get; set; }

        [XmlIgnore]
        public bool IdentityPrivacySpecified { get; set; }

        public string AnonymousIdentity { get; set; }
    }

    /// <summary>
    /// The inner method; exactly one member is set: a non-EAP method or an inner EapHostConfig.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = EapNamespaces.EapTtls)]
    public class EapTtlsPhase2Authentication
    {
        public PAPAuthentication PAPAuthentication { get; set; }

        public CHAPAuthentication CHAPAuthentication { get; set; }

        public MSCHAPv2Authentication MSCHAPv2Authentication { get; set; }

        [XmlElement(Namespace = EapNamespaces.EapHostConfig)]
        public EapHostConfig EapHostConfig { get; set; }
    }

    /// <summary>
    /// Selects PAP as the inner method; the element carries no settings.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.EapTtls)]
    public class PAPAuthentication
    {
    }

    /// <summary>
    /// Selects CHAP as the inner method; the element carries no settings.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.EapTtls)]
    public class CHAPAuthentication
    {
    }

    /// <summary>
    /// Selects MSCHAPv2 as the inner method; the element carries no settings.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(Namespace = EapNamespaces.EapTtls)]
    public class MSCHAPv2Authentication
    {
    }
}
