namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    /// <summary>
    /// Network Adapter Type Enum..
    /// </summary>
    public enum NetWorkAdapterType
    {
        /// <summary>Wifi Adapter.</summary>
        WLAN_CLASS = 0,

        /// <summary>Ethernet Adapter.</summary>
        ETHERNET_CRADLE_CLASS,

        /// <summary>Mobile broadband Network Adapter.</summary>
        WWAN_CLASS,

        /// <summary>ActiveSync Network Adapter.</summary>
        ACTIVESYNC_CLASS,

        /// <summary>VPN Network Adapter.</summary>
        VPN_CLASS,
        Any,
        EitherVPNorWiFi,
        // Names the callers use for the members above.
        WiFi = WLAN_CLASS,
        Ethernet = ETHERNET_CRADLE_CLASS,
        VPN = VPN_CLASS,
    }
}
