namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.VpnXSD
{
    using System.Xml.Serialization;

    /// <summary>
    /// Custom configuration handed to the tunnel plugin: connection flags, port, the per-app
    /// rules, routes and the domains resolved through the tunnel. Lists are written as a wrapper
    /// element holding one Application, Route or Domain element per entry.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class CustomCofiguration
    {
        public bool AlwaysOn { get; set; }

        public bool lockDown { get; set; }

        public int Port { get; set; }

        public bool FullDeviceEnabled { get; set; }

        public string DeviceUid { get; set; }

        [XmlArrayItem("Application", IsNullable = false)]
        public CustomCofigurationApplication[] AwApplicationList { get; set; }

        [XmlArrayItem("Route", IsNullable = false)]
        public CustomCofigurationRoute[] RouteList { get; set; }

        [XmlArrayItem("Domain", IsNullable = false)]
        public CustomCofigurationDomain[] TunnelDomainResolution { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class CustomCofigurationApplication
    {
        public string Type { get; set; }

        public string name { get; set; }

        public string RoutingPolicyType { get; set; }

        public string Protocol { get; set; }

        public string RemotePortRanges { get; set; }

        public string RemoteAddressRanges { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class CustomCofigurationRoute
    {
        public string Address { get; set; }

        public string PrefixSize { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class CustomCofigurationDomain
    {
        public string url { get; set; }
    }
}
