namespace LanvaRen.UEM.SyncML.Generator.Profiles.Enum
{
    /// <summary>
    /// The VpnConnectionType setting, given by name or number; 10 is the tunnel, whose
    /// certificates are removed with the profile.
    /// </summary>
    public enum WinRTVpnConnectionType
    {
        CheckPointMobile = 1,
        F5EdgeClient = 2,
        JuniperPulse = 3,
        SonicWallMobileConnect = 4,
        GlobalProtect = 5,
        IKEv2 = 6,
        L2TP = 7,
        PPTP = 8,
        Automatic = 9,
        LanvarenTunnel = 10
    }
}
