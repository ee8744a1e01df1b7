namespace LanvaRen.UEM.SyncML.Generator.Profiles.Enum
{
    /// <summary>
    /// Windows Update classifications; DeviceUpdateClassificationHelper maps each one to its
    /// name and GUID.
    /// </summary>
    public enum UpdateClassification
    {
        Unknown,
        Application,
        Connectors,
        CriticalUpdates,
        DefinitionUpdates,
        DeveloperKits,
        FeaturePacks,
        Guidance,
        SecurityUpdates,
        ServicePacks,
        Tools,
        UpdateRollups,
        Updates,
        Drivers,
        FeatureUpdates
    }
}
