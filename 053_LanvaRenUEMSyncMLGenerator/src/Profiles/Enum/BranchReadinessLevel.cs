namespace LanvaRen.UEM.SyncML.Generator.Profiles.Enum
{
    /// <summary>
    /// Values of the Update/BranchReadinessLevel policy node; the integer is what is sent.
    /// </summary>
    public enum BranchReadinessLevel
    {
        Unknown = 0,
        InsiderBuildFast = 2,
        InsiderBuildSlow = 4,
        InsiderBuildRelease = 8,
        SemiAnnualChannelTargeted = 16,
        SemiAnnualChannel = 32
    }
}
