/*
 * Holds update policy setting names as string constants, grouped into common settings, Windows 10
 * and later settings, and phone settings. Every value matches its constant name exactly. Being
 * public const, the values are compiled into code that references them, so a changed value takes
 * effect there only after a rebuild.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    /// <summary>
    /// Profiles related SyncML constants are kept seperate for SyncML.Generator as Build.Common project 
    /// cannot be referenced in this project.
    /// </summary>
    public static class AutomaticUpdatesPayloadConstant
    {
        // Common constants. They can be used by all the operations.
        public const string UpdatesAreManagedBy = "UpdatesAreManagedBy";
        /// <summary>
        /// WSUSServerUrl and ServerUrl are separate keys, as are WindowsUpdateSource and
        /// UpdateSource; picking the wrong one of a pair yields a different setting string.
        /// </summary>
        public const string WSUSServerUrl = "WSUSServerUrl"; //WUfB profile
        public const string ImportantUpdates = "ImportantUpdates";
        public const string WindowsUpdateSource = "WindowsUpdateSource";
        public const string ServerUrl = "ServerUrl";
        public const string UpdateSource = "UpdateSource";
        public const string DeferNewFeatures = "DeferNewFeatures";
        public const string DeferNewUpdates = "DeferNewUpdates";
        public const string PostponeDeferrals = "PostponeDeferrals";
        /// <summary>
        /// The InDays suffix is part of the key; DeferNewFeatures and DeferNewUpdates above are
        /// separate, shorter keys.
        /// </summary>
        public const string DeferFeatureUpdatesPeriodInDays = "DeferFeatureUpdatesPeriodInDays";
        public const string DeferQualityUpdatesPeriodInDays = "DeferQualityUpdatesPeriodInDays";
        /// <summary>
        /// These differ from PauseFeatureUpdatesStartTimeString and
        /// PauseQualityUpdatesStartTimeString, which sit in the Windows 10 group further down.
        /// </summary>
        public const string PauseFeatureUpdates = "PauseFeatureUpdates";
        public const string PauseQualityUpdates = "PauseQualityUpdates";

        /// <summary>
        /// Install schedule and restart keys; ActiveHoursMaxRange sits here while ActiveHoursStart
        /// and ActiveHoursEnd are in the Windows 10 group.
        /// </summary>
        public const string ScheduleInstallDay = "ScheduleInstallDay";
        public const string ScheduleInstallTime = "ScheduleInstallTime";
        public const string ActiveHoursMaxRange = "ActiveHoursMaxRange";
        /// <summary>
        /// AutoRestartDeadlinePeriod and EngagedRestartDeadline have feature-update variants
        /// further down whose keys add InDaysForFeatureUpdates or ForFeatureUpdates.
        /// </summary>
        public const string AutoRestartDeadlinePeriod = "AutoRestartDeadlinePeriod";
        public const string AutoRestartNotificationSchedule = "AutoRestartNotificationSchedule";
        public const string AutoRestartRequiredNotificationDismissal = "AutoRestartRequiredNotificationDismissal";
        public const string EngagedRestartDeadline = "EngagedRestartDeadline";
        public const string EngagedRestartSnoozeSchedule = "EngagedRestartSnoozeSchedule";
        public const string ScheduleRestartWarning = "ScheduleRestartWarning";
        public const string ScheduleImminentRestartWarning = "ScheduleImminentRestartWarning";

        /// <summary>
        /// Detection, dual scan and peer caching keys; several differ by only a word or two, such
        /// as DeliveryOptimizationMaxCacheSize and MaximumAllowedCacheSize.
        /// </summary>
        public const string DetectionFrequency = "DetectionFrequency";
        public const string AllowDualScanForDeferralPolicies = "AllowDualScanForDeferralPolicies";
        /// <summary>
        /// IgnoreMOAppDownloadLimit is listed here, while IgnoreMOUpdateDownloadLimit is in the
        /// phone-only group at the end.
        /// </summary>
        public const string IgnoreMOAppDownloadLimit = "IgnoreMOAppDownloadLimit";
        public const string LimitPeerUsageToMembersWithTheSameGroupId = "LimitPeerUsageToMembersWithTheSameGroupId";
        public const string DriveLocationUsedForPeerCache = "DriveLocationUsedForPeerCache";
        /// <summary>
        /// The DeliveryOptimization keys share a prefix, unlike the Minimum and Maximum peer
        /// caching keys after them.
        /// </summary>
        public const string DeliveryOptimizationDownloadMode = "DeliveryOptimizationDownloadMode";
        public const string DeliveryOptimizationMaxCacheAge = "DeliveryOptimizationMaxCacheAge";
        public const string DeliveryOptimizationMaxCacheSize = "DeliveryOptimizationMaxCacheSize";
        public const string DeliveryOptimizationMaxUploadBandwidth = "DeliveryOptimizationMaxUploadBandwidth";
        public const string AllowVpnPeerCaching = "AllowVpnPeerCaching";
        public const string MaximumAllowedCacheSize = "MaximumAllowedCacheSize";
        public const string MinimumBatteryRequiredForPeerUploads = "MinimumBatteryRequiredForPeerUploads";
        public const string MinimumDiskSizeForDeviceToUsePeerCaching = "MinimumDiskSizeForDeviceToUsePeerCaching";
        public const string MinimumRAMForDeviceToUsePeerCaching = "MinimumRAMForDeviceToUsePeerCaching";
        public const string MinimumContentFileSizeThatCanUsePeerCaching = "MinimumContentFileSizeThatCanUsePeerCaching";
        public const string MaximumDownloadBandwidthThatADeviceWillUse = "MaximumDownloadBandwidthThatADeviceWillUse";
        public const string MaximumDownloadBandwidthAsAPercentageOfTotalAvailable = "MaximumDownloadBandwidthAsAPercentageOfTotalAvailable";
        public const string MinimumQosForBackgroundDownloads = "MinimumQosForBackgroundDownloads";
        public const string MonthlyUploadDataCap = "MonthlyUploadDataCap";
        public const string GroupIds = "GroupIds";
        /// <summary>
        /// This and the next thirteen constants are AutoApprove keys, one per update category, each
        /// string exactly as its name is spelled.
        /// </summary>
        public const string AutoApproveApplicationUpdates = "AutoApproveApplicationUpdates";
        public const string AutoApproveConnectorUpdates = "AutoApproveConnectorUpdates";
        public const string AutoApproveCriticalUpdates = "AutoApproveCriticalUpdates";
        public const string AutoApproveDefinationUpdates = "AutoApproveDefinationUpdates";
        public const string AutoApproveDeveloperKitUpdates = "AutoApproveDeveloperKitUpdates";
        public const string AutoApproveFeaturePackUpdates = "AutoApproveFeaturePackUpdates";
        public const string AutoApproveGuidanceUpdates = "AutoApproveGuidanceUpdates";
        public const string AutoApproveSecurityUpdates = "AutoApproveSecurityUpdates";
        public const string AutoApproveServicePackUpdates = "AutoApproveServicePackUpdates";
        public const string AutoApproveToolUpdates = "AutoApproveToolUpdates";
        public const string AutoApproveUpdateRollups = "AutoApproveUpdateRollups";
        public const string AutoApproveGeneralUpdates = "AutoApproveGeneralUpdates";
        public const string AutoApproveDrivers = "AutoApproveDrivers";
        public const string AutoApproveFeatureUpdates = "AutoApproveFeatureUpdates";

        //Only Windows 10 and above specific constants below
        public const string ActiveHoursEnd = "ActiveHoursEnd";
        /// <summary>
        /// ActiveHoursStart follows ActiveHoursEnd here, so pair them by name rather than by
        /// position.
        /// </summary>
        public const string ActiveHoursStart = "ActiveHoursStart";
        public const string ExcludeWUDriversInQualityUpdate = "ExcludeWUDriversInQualityUpdate";
        public const string AllowMUUpdate = "AllowMUUpdate";
        public const string AllowUpdateService = "AllowUpdateService";
        public const string InstallSignedUpdatesFromThirdPartyEntities = "InstallSignedUpdatesFromThirdPartyEntities";
        /// <summary>
        /// InsiderBuilds and UpdateBranch appear only in this Windows 10 and later group.
        /// </summary>
        public const string InsiderBuilds = "InsiderBuilds";
        public const string AutoRestartDeadlinePeriodInDaysForFeatureUpdates = "AutoRestartDeadlinePeriodInDaysForFeatureUpdates";
        public const string EngagedRestartDeadlineForFeatureUpdates = "EngagedRestartDeadlineForFeatureUpdates";
        public const string EngagedRestartSnoozeScheduleForFeatureUpdates = "EngagedRestartSnoozeScheduleForFeatureUpdates";
        public const string UpdateBranch = "UpdateBranch";

        /// <summary>
        /// AutoApprovedUpdates below differs from the AutoApprove prefix of the keys above by one
        /// letter, so the two are not interchangeable.
        /// </summary>
        public const string AutoUpdates = "AutoUpdates";
        public const string RequireUpdateApproval = "RequireUpdateApproval";
        public const string PeerToPeerUpdates = "PeerToPeerUpdates";
        public const string AutoApprovedUpdates = "AutoApprovedUpdates";
        public const string PauseFeatureUpdatesStartTimeString = "PauseFeatureUpdatesStartTimeString";
        public const string PauseQualityUpdatesStartTimeString = "PauseQualityUpdatesStartTimeString";

        // Only Windows Phone specific constants
        public const string IgnoreMOUpdateDownloadLimit = "IgnoreMOUpdateDownloadLimit";

    }
}
