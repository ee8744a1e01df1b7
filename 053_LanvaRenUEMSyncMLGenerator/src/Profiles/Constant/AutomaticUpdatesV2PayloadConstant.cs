/*
 * Holds the string names used for the Windows automatic updates V2 payload as compile-time
 * constants. They cover a group of Enable switches, individual update and scheduling settings, and
 * delivery optimization settings prefixed DO. Several pairs have a partner suffixed _Key or _Value
 * that carries a different string from its base constant. Because every member is const, the C#
 * compiler copies each value into the assemblies that use it, so changing a value needs those
 * assemblies rebuilt. Several values differ from their names in casing or wording, so the value,
 * not the name, is what must match.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    /// <summary>
    /// Class that contains all constants related to Windows AutomaticUpdates V2 profile payload.
    /// </summary>
    public static class AutomaticUpdatesV2PayloadConstant
    {
        /// <summary>
        /// Source of Windows Update node on client.
        /// </summary>
        public const string WindowsUpdateSource = "WindowsUpdateSource";

        /// <summary>
        /// Node that enables configuring device behaviors in following automatic update flows: Scanning, Downloading, and Installing.
        /// </summary>
        public const string EnableDeviceBehavior = "EnableDeviceBehavior";

        /// <summary>
        /// Node that enables configuring device scheduling in following ways: allow auto update and either AuSchedInstallDay or By_Time_Main. 
        /// </summary>
        public const string EnableDeviceScheduling = "EnableDeviceScheduling";

        /// <summary>
        /// Node that enables configuring the behavior that the device should adopt when installing the update.
        /// </summary>
        public const string EnableUpdateBehavior = "EnableUpdateBehavior";

        /// <summary>
        /// Node that allows to configure the enhanced requirements for Feature Updates and manual rollback within 10 days.
        /// </summary>
        public const string EnableDefinition = "EnableDefinition";

        /// <summary>
        /// Node that allows to configure the Group, Caching & Download options, Download Times and Bandwidth, Other Settings Peering and Uploading for Delivery Optimization for Business.
        /// </summary>
        public const string EnableDeliveryOptimization = "EnableDeliveryOptimization";

        /// <summary>
        /// Node that allows to configure OS version
        /// </summary>
        public const string EnableOSVersion = "EnableOsVersion";

        /// <summary>
        /// Node that allows to configure Download Scheduling
        /// </summary>
        public const string EnableDOScheduling = "EnableDOScheduling";

        /// <summary>
        /// EnableDOScheduling and EnableDeliveryOptimizationNetworking repeat their names as their
        /// values, but this value drops the Enable prefix, so the text that must match is
        /// DOHttpSource.
        /// </summary>
        public const string EnableDOHttpSource = "DOHttpSource";

        public const string EnableDeliveryOptimizationNetworking = "EnableDeliveryOptimizationNetworking";

        /// <summary>
        /// As with EnableDOHttpSource, the value lacks the Enable prefix and is
        /// DeliveryOptimizationStorage.
        /// </summary>
        public const string EnableDeliveryOptimizationStorage = "DeliveryOptimizationStorage";

        /// <summary>
        /// AllowAutoUpdateSwitch and AllowAutoUpdate are separate strings, so under an exact
        /// comparison a value that matches one never matches the other.
        /// </summary>
        public const string AllowAutoUpdateSwitch = "AllowAutoUpdateSwitch";

        public const string ConfigureDeadlineNoAutoReboot = "ConfigureDeadlineNoAutoReboot";

        public const string IntelligentActiveHours = "IntelligentActiveHours";

        public const string AllowAutoWindowsUpdateDownloadOverMeteredNetwork = "AllowAutoWindowsUpdateDownloadOverMeteredNetwork";

        public const string DetectionFrequency = "DetectionFrequency";

        public const string DisableDualScan = "DisableDualScan";

        public const string IgnoreMOAppDownloadLimit = "IgnoreMOAppDownloadLimit";

        public const string IgnoreMOUpdateDownloadLimit = "IgnoreMOUpdateDownloadLimit";

        public const string TargetProductVersion = "TargetProductVersion";

        public const string TargetReleaseVersion = "TargetReleaseVersion";

        public const string AllowMUUpdateService = "AllowMUUpdateService";

        public const string ConfigureFeatureUpdateUninstallPeriod = "ConfigureFeatureUpdateUninstallPeriod";

        public const string DeferFeatureUpdatesPeriodInDays = "DeferFeatureUpdatesPeriodInDays";

        public const string DeferQualityUpdatesPeriodInDays = "DeferQualityUpdatesPeriodInDays";

        public const string ExcludeWUDriversInQualityUpdate = "ExcludeWUDriversInQualityUpdate";

        public const string DisableWUfBSafeguards = "DisableWUfBSafeguards";

        public const string AllowNonMicrosoftSignedUpdate = "AllowNonMicrosoftSignedUpdate";

        public const string AllowAutoUpdate = "AllowAutoUpdate";

        public const string AllowUpdateService = "AllowUpdateService";

        public const string ConfigureDeadlineForFeatureUpdates = "ConfigureDeadlineForFeatureUpdates";

        public const string ConfigureDeadlineForQualityUpdates = "ConfigureDeadlineForQualityUpdates";

        public const string ConfigureDeadlineGracePeriod = "ConfigureDeadlineGracePeriod";

        public const string ActiveHoursStart = "ActiveHoursStart";

        public const string ActiveHoursMaxRange = "ActiveHoursMaxRange";

        /// <summary>
        /// ScheduleInstallDay and ScheduledInstallDay, declared further down, are two distinct
        /// strings that differ only by the d after Schedule, so one cannot stand in for the other
        /// in a lookup.
        /// </summary>
        public const string ScheduleInstallDay = "ScheduleInstallDay";

        public const string ScheduledInstallEveryWeek = "ScheduledInstallEveryWeek";

        public const string ScheduledInstallFirstWeek = "ScheduledInstallFirstWeek";

        public const string ScheduledInstallSecondWeek = "ScheduledInstallSecondWeek";

        public const string ScheduledInstallThirdWeek = "ScheduledInstallThirdWeek";

        public const string ScheduledInstallFourthWeek = "ScheduledInstallFourthWeek";

        public const string ScheduledInstallTime = "ScheduledInstallTime";

        /// <summary>
        /// UpdateServiceUrlAlternate begins with this value, so a prefix test such as StartsWith on
        /// UpdateServiceUrl would also accept the alternate name; only an exact comparison
        /// separates them.
        /// </summary>
        public const string UpdateServiceUrl = "UpdateServiceUrl";

        public const string SetProxyBehaviorForUpdateDetection = "SetProxyBehaviorForUpdateDetection";

        /// <summary>
        /// The same text, AllowTelemetry, is also declared in RestrictionPayloadConstants, so the
        /// string alone does not show which of the two profiles a value belongs to.
        /// </summary>
        public const string AllowTelemetry = "AllowTelemetry";

        public const string BranchReadinessLevel = "BranchReadinessLevel";

        public const string ManagePreviewBuilds = "ManagePreviewBuilds";

        public const string DOCachingSource = "DOCachingSource";

        public const string DOCacheHostSource = "DOCacheHostSource";

        public const string DOCacheHost = "DOCacheHost";

        public const string DODownloadMode = "DODownloadMode";

        public const string DOGroupId = "DOGroupId";

        public const string DOGroupIdSource = "DOGroupIdSource";

        public const string DOMaxCacheAge = "DOMaxCacheAge";

        public const string DOMaxCacheSize = "DOMaxCacheSize";

        public const string DOAbsoluteMaxCacheSize = "DOAbsoluteMaxCacheSize";

        public const string DOModifyCacheDrive = "DOModifyCacheDrive";

        public const string DOAllowVPNPeerCaching = "DOAllowVPNPeerCaching";

        /// <summary>
        /// Partner of DOAllowVPNPeerCaching. The base constant holds DOAllowVPNPeerCaching while
        /// this _Key member holds the differently spelled WUDOAllowVpnPeerCaching, so mapping one
        /// to the other must use both constants rather than derive one from the other's text.
        /// </summary>
        public const string DOAllowVPNPeerCaching_Key = "WUDOAllowVpnPeerCaching";

        public const string DOMinFileSizeToCache = "DOMinFileSizeToCache";

        public const string DODelayForegroundDownloadFromHttp = "DODelayForegroundDownloadFromHttp";

        public const string DODelayBackgroundDownloadFromHttp = "DODelayBackgroundDownloadFromHttp";

        public const string DODelayCacheServerFallbackForeground = "DODelayCacheServerFallbackForeground";

        public const string DODelayCacheServerFallbackBackground = "DODelayCacheServerFallbackBackground";

        public const string DOMaxForegroundDownloadBandwidth = "DOMaxForegroundDownloadBandwidth";

        public const string DOMaxBackgroundDownloadBandwidth = "DOMaxBackgroundDownloadBandwidth";

        public const string DOMinBackgroundQos = "DOMinBackgroundQos";

        /// <summary>
        /// Same pattern as the VPN peer caching pair: DOMinBackgroundQos maps to
        /// MinimumQosForBackgroundDownloads, which no simple string rule on the base name produces.
        /// </summary>
        public const string DOMinBackgroundQos_Key = "MinimumQosForBackgroundDownloads";

        public const string DOMonthlyUploadDataCap = "DOMonthlyUploadDataCap";

        /// <summary>
        /// Here the _Key value is the base value with the DO prefix removed: DOMonthlyUploadDataCap
        /// becomes MonthlyUploadDataCap.
        /// </summary>
        public const string DOMonthlyUploadDataCap_Key = "MonthlyUploadDataCap";

        public const string DORestrictPeerSelectionBy = "DORestrictPeerSelectionBy";

        public const string DOMinBatteryPercentageAllowedToUpload = "DOMinBatteryPercentageAllowedToUpload";

        public const string DOMinDiskSizeAllowedToPeer = "DOMinDiskSizeAllowedToPeer";

        public const string DOMinRAMAllowedToPeer = "DOMinRAMAllowedToPeer";

        /// <summary>
        /// Differs from ScheduleInstallDay only by the letter d; each is its own key.
        /// </summary>
        public const string ScheduledInstallDay = "ScheduledInstallDay"; 

        public const string PauseFeatureUpdates = "PauseFeatureUpdates"; 

        public const string PauseQualityUpdates = "PauseQualityUpdates"; 

        public const string PauseUpdates = "PauseUpdates"; 

        public const string SetDisablePauseUXAccess = "SetDisablePauseUXAccess"; 

        public const string SetDisableUXWUAccess = "SetDisableUXWUAccess"; 

        public const string SetEDURestart = "SetEDURestart"; 

        /// <summary>
        /// The base constant holds the text with the String suffix,
        /// PauseFeatureUpdatesStartTimeString, while its _Value partner holds
        /// PauseFeatureUpdatesStartTime without it, so the two must not be swapped.
        /// </summary>
        public const string PauseFeatureUpdatesStartTime = "PauseFeatureUpdatesStartTimeString";

        public const string PauseFeatureUpdatesStartTime_Value = "PauseFeatureUpdatesStartTime";

        /// <summary>
        /// Same arrangement for quality updates: the base constant ends in String and the _Value
        /// partner does not.
        /// </summary>
        public const string PauseQualityUpdatesStartTime = "PauseQualityUpdatesStartTimeString";

        public const string PauseQualityUpdatesStartTime_Value = "PauseQualityUpdatesStartTime";

        public const string UpdateServiceUrlAlternate = "UpdateServiceUrlAlternate";

        /// <summary>
        /// The eight bandwidth-hour constants use two naming sets, In and Out and From and To, each
        /// for background and foreground downloads. All eight values are distinct, and none is a
        /// prefix of another.
        /// </summary>
        public const string SetHoursToLimitBackgroundDownloadBandwidthIn = "SetHoursToLimitBackgroundDownloadBandwidthIn";

        public const string SetHoursToLimitBackgroundDownloadBandwidthOut = "SetHoursToLimitBackgroundDownloadBandwidthOut";

        public const string SetHoursToLimitForegroundDownloadBandwidthIn = "SetHoursToLimitForegroundDownloadBandwidthIn";

        public const string SetHoursToLimitForegroundDownloadBandwidthOut = "SetHoursToLimitForegroundDownloadBandwidthOut";

        public const string SetHoursToLimitBackgroundDownloadBandwidthFrom = "SetHoursToLimitBackgroundDownloadBandwidthFrom";

        public const string SetHoursToLimitBackgroundDownloadBandwidthTo = "SetHoursToLimitBackgroundDownloadBandwidthTo";

        public const string SetHoursToLimitForegroundDownloadBandwidthFrom = "SetHoursToLimitForegroundDownloadBandwidthFrom";

        public const string SetHoursToLimitForegroundDownloadBandwidthTo = "SetHoursToLimitForegroundDownloadBandwidthTo";

        /// <summary>
        /// Node that allows to configure enhanced requirements for maintenance
        /// </summary>
        public const string RollbackQualityUpdate_Key = "RollbackQualityUpdate";

        /// <summary>
        /// Paired with RollbackQualityUpdate_Key above. The _Key holds RollbackQualityUpdate while
        /// this base constant holds only QualityUpdate, so the two cannot be interchanged.
        /// </summary>
        public const string RollbackQualityUpdate = "QualityUpdate";

        /// <summary>
        /// Node that allows to configure enhanced requirements for maintenance
        /// </summary>
        public const string RollbackFeatureUpdate_Key = "RollbackFeatureUpdate";

        /// <summary>
        /// Same pairing for feature updates: the _Key holds RollbackFeatureUpdate and this constant
        /// holds FeatureUpdate. FeatureUpdate also occurs inside other values here, such as
        /// ConfigureDeadlineForFeatureUpdates, and QualityUpdate inside
        /// DeferQualityUpdatesPeriodInDays, so only an exact comparison isolates these two.
        /// </summary>
        public const string RollbackFeatureUpdate = "FeatureUpdate";

        public const string AllowOOBEUpdates = "AllowOOBEUpdates";
    }
}
