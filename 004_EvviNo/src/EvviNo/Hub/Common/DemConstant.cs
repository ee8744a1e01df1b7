namespace EvviNo.Hub.Common
{
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    /// <summary>
    /// The dem constant.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class DemConstant
    {
        public const string DemRegistryPath = @"SOFTWARE\Renvivan\DEM";

        public const string DemInstallStateRegistryPath = @"SOFTWARE\Renvivan\DEM\Agent\State";

        public const string DemAgentConfigurationRegistryPath = @"SOFTWARE\Renvivan\DEM\Agent\Configuration";
        #region Paths info

        /// <summary>
        /// Calculated once, the first time the type is used, under CommonApplicationData (usually
        /// C:\ProgramData). The file paths below are built from it.
        /// </summary>
        public static readonly string DemConfigRootPath = Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
            "LanvaRen",
            "EnvMgmt");

        /// <summary>
        /// Path.Combine adds separators between the parts, for example
        /// ...\LanvaRen\EnvMgmt\FlexRepository\NoAD\NoAD.xml.
        /// </summary>
        public static readonly string DemNoAdConfigFilePath = Path.Combine(
            DemConfigRootPath,
            @"FlexRepository",
            @"NoAD",
            @"NoAD.xml");

        public static readonly string DemGlobalPrivilegeElevationConfigFilePath = Path.Combine(
            DemConfigRootPath,
            @"FlexRepository",
            @"PrivilegeElevation",
            @"Global",
            @"Config.xml");

        /// <summary>
        /// The DEM config file path registry value name.
        /// </summary>
        public const string DemConfigFilePathRegistryValueName = "ConfigFilePath";

        /// <summary>
        /// The DEM version registry value name.
        /// </summary>
        public const string DemVersionRegistryValueName = "DemVersion";

        /// <summary>
        /// The reboot request time value name.
        /// </summary>
        public const string RebootRequestTimeValueName = "RebootRequestTime";

        /// <summary>
        /// The DEM installer path.
        /// </summary>
        public const string DemInstallerPath = @"Dem";

        /// <summary>
        /// The Dem Upgrade Code.
        /// </summary>
        public const string DemUpgradeCode = @"{205A19F0-B194-43A2-A3DE-B635379738EB}";
        #endregion

        #region Evvino constant
        /// <summary>
        /// DemInstallSubAction, DemInstallAttributeName and DemInstallEventType all have the same
        /// text but are used for different purposes, so they can be changed independently.
        /// </summary>
        public const string DemInstallSubAction = "DEMInstallationStatus";

        public const string DemInstallAttributeName = "DEMInstallationStatus";

        public const string DemToastGroup = "DemToastGroup";

        /// <summary>
        /// This is a string and not a number, so it is passed as text.
        /// </summary>
        public const string DemToastIcon = "1";

        public const string DemInstallEventType = "DEMInstallationStatus";

        public const string DemPrivilegeElevationEventType = "DemPrivilegeElevation";

        #endregion
    }
}
