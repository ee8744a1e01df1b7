namespace LanvaRen.UEM.SyncML.Generator.Profiles.Enum
{
    /// <summary>
    /// Windows model families and builds, oldest first. The generators compare members with
    /// &lt; and &gt;=, so the order is meaningful; members naming the same family or build share
    /// a value.
    /// </summary>
    public enum ModelFamily
    {
        WindowsPhone8 = 1,
        WindowsOne = 2,
        Desktop = 3,
        TH1 = 4,
        Win10Desktop = TH1,
        WindowsDesktop10 = TH1,
        Universal = TH1,
        AntivirusSupport = TH1,
        TH2 = 5,
        Windows10MobileUpdate1 = TH2,
        RS1 = 6,
        RS2 = 7,
        RS3 = 8,
        RS4 = 9,
        RS5 = 10,
        AntivirusScanCPUPriorityLevelSupport = RS5,
        RS6 = 11,
        _19H1 = RS6,
        RS7 = 12,
        _20H1 = 13,
        H2 = _20H1,
        WINDOWS_11 = 14
    }
}
