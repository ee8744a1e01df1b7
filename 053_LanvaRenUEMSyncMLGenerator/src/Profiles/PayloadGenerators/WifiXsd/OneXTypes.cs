namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.WifiXsd
{
    using System.Xml.Serialization;
    using LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.ProfileBaseXSD;

    /// <summary>
    /// The EAP method configuration carried inside a OneX block.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = OneXNamespace.Value)]
    public class OneXEAPConfig
    {
        [XmlElement(Namespace = EapNamespaces.EapHostConfig)]
        public EapHostConfig EapHostConfig { get; set; }
    }

    internal static class OneXNamespace
    {
        public const string Value = "http://www.microsoft.com/networking/OneX/v1";
    }

    // OneX value types, written as the schema's numbers or names. The values the Wi-Fi
    // generator sets are listed; types it never sets (their *Specified flag stays false, so they
    // stay out of the XML) hold the Windows default only.

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = OneXNamespace.Value)]
    public enum OneXAuthMode
    {
        machine,
        user
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = OneXNamespace.Value)]
    public enum OneXAuthPeriod
    {
        [XmlEnum("1")]
        Item1
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = OneXNamespace.Value)]
    public enum OneXMaxAuthFailures
    {
        [XmlEnum("100")]
        Item100
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = OneXNamespace.Value)]
    public enum OneXHeldPeriod
    {
        [XmlEnum("1")]
        Item1
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = OneXNamespace.Value)]
    public enum OneXStartPeriod
    {
        [XmlEnum("5")]
        Item5
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = OneXNamespace.Value)]
    public enum OneXMaxStart
    {
        [XmlEnum("3")]
        Item3
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = OneXNamespace.Value)]
    public enum OneXSupplicantMode
    {
        compliant
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = OneXNamespace.Value)]
    public enum OneXSingleSignOnType
    {
        preLogon
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true, Namespace = OneXNamespace.Value)]
    public enum OneXSingleSignOnMaxDelay
    {
        [XmlEnum("10")]
        Item10
    }
}
