namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Resource type should not be dependent on Resource.
    ///
    /// Why, Profiles OobResources to include in Workflows.
    /// Workflows does not make sense to have ResourceType of Profiles.
    /// </summary>
    public enum ResourceType
    {
        UNKNOWN = 0,
        APPS,
        WORKFLOWS,
        PROFILES,
        TIME_WINDOW,
        SCRIPTS,
        SENSORS,
        PROVISIONING_PRODUCT,
        UPDATE_POLICY,
        OSUPDATE,
        BOOKS,
        // all type is for Integrity check to get all resources.
        ALL,
        COMPLIANCE_POLICY,
        ASSET,
        DOMAIN_JOIN_CONFIG,
        TARGETED_SYSTEM_UPDATE,
        BASELINE,
        // The app delivery at scale check asks for it (next free number: the code does not settle one).
        ApplicationManifest,
        // The OS update approval override (029) sends it by name (next free number: the code does not settle one).
        SOFTWARE_UPDATE,
        // Types the DSM event publisher maps to the server's event resource types, and the MDM sync the Hub UI
        // can ask for (next free numbers: the code does not settle them).
        Tunnel = 20,
        Apn = 21,
        Wifi = 22,
        SecurityPolicy = 23,
        Certificate = 24,
        Policy = 25,
        Schedule = 26,
        Custom = 27,
        Thresholds = 28,
        AppResource = 29,
        Mdm = 30
    }
}
