namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant.WindowsCommandPrefix
{
    /// <summary>
    /// Declaration of mandatory Windows SyncML payload command prefix
    /// which is mandatory for executing SyncML commands on Windows platform.
    /// </summary>
    public static class AutomaticUpdatesPayload
    {
        /// <summary>
        /// Template of Atomic command
        /// </summary>
        public const string AtomicCommad = @"<Atomic><CmdID>{0}</CmdID>{1}</Atomic>";

        /// <summary>
        /// Location URI of Update Node for AU
        /// </summary>
        public const string LocUriForUpdateNode = @"./Vendor/MSFT/Policy/Config/Update";

        /// <summary>
        /// Location URI of Allow Build Preview Node for AU
        /// </summary>
        public const string LocUriForAllowBuildPreview = @"./Vendor/MSFT/Policy/Config/System/AllowBuildPreview";

        /// <summary>
        /// Location URI of Delivery Optimization Node for AU
        /// </summary>
        public const string LocUriForDeliveryOptimizationNode = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization";

        /// <summary>
        /// Location URI of Allow non Microsoft Signed udpate Node for AU
        /// </summary>
        public const string LocUriForAllowNonMicrosoftSignedUpdate = @"./Vendor/MSFT/Policy/Config/Update/AllowNonMicrosoftSignedUpdate";

        /// <summary>
        /// Location URI of Allow Auto update Node for AU
        /// </summary>
        public const string LocUriForAllowAutoUpdate = @"./Vendor/MSFT/Policy/Config/Update/AllowAutoUpdate";

        /// <summary>
        /// Location URI of Allow Update Service node for AU
        /// </summary>
        public const string LocUriForAllowUpdateService = @"./Vendor/MSFT/Policy/Config/Update/AllowUpdateService";

        /// <summary>
        /// Location URI of Update Service URL Node for AU
        /// </summary>
        public const string LocUriForUpdateServiceUrl = @"./Vendor/MSFT/Policy/Config/Update/UpdateServiceUrl";

        /// <summary>
        /// Location URI of Update Branch Readiness Level Node for AU
        /// </summary>
        public const string LocUriForUpdateBranchReadinessLevel = @"./Vendor/MSFT/Policy/Config/Update/BranchReadinessLevel";

        /// <summary>
        /// Location URI of Require Defer Upgrade Policy Node for AU
        /// </summary>
        public const string LocUriForRequireDeferUpgrade = @"./Vendor/MSFT/Policy/Config/Update/RequireDeferUpgrade";

        /// <summary>
        /// Location URI of Defer Upgrade Period for AU
        /// </summary>
        public const string LocUriForDeferUpgradePeriod = @"./Vendor/MSFT/Policy/Config/Update/DeferUpgradePeriod";

        /// <summary>
        /// Location URI of Defer Update Period for AU
        /// </summary>
        public const string LocUriForDeferUpdatePeriod = @"./Vendor/MSFT/Policy/Config/Update/DeferUpdatePeriod";

        /// <summary>
        /// Location URI of pause Deferrals Node for AU
        /// </summary>
        public const string LocUriForPauseDeferrals = @"./Vendor/MSFT/Policy/Config/Update/PauseDeferrals";

        /// <summary>
        /// Location URI of deferred Feature Update Period Node for AU
        /// </summary>
        public const string LocUriForDeferFeatureUpdatesPeriodInDays = @"./Vendor/MSFT/Policy/Config/Update/DeferFeatureUpdatesPeriodInDays";

        /// <summary>
        /// Location URI of deferred Quality Update Period Node for AU
        /// </summary>
        public const string LocUriForDeferQualityUpdatesPeriodInDays = @"./Vendor/MSFT/Policy/Config/Update/DeferQualityUpdatesPeriodInDays";

        /// <summary>
        /// Location URI of pause feature update Node for AU
        /// </summary>
        public const string LocUriForPauseFeatureUpdates = @"./Vendor/MSFT/Policy/Config/Update/PauseFeatureUpdates";

        /// <summary>
        /// Location URI of pause quality update Node for AU
        /// </summary>
        public const string LocUriForPauseQualityUpdates = @"./Vendor/MSFT/Policy/Config/Update/PauseQualityUpdates";

        /// <summary>
        /// Location URI of Active hours end Node for AU
        /// </summary>
        public const string LocUriForActiveHoursEnd = @"./Vendor/MSFT/Policy/Config/Update/ActiveHoursEnd";

        /// <summary>
        /// Location URI of Active hours start Node for AU
        /// </summary>
        public const string LocUriForActiveHoursStart = @"./Vendor/MSFT/Policy/Config/Update/ActiveHoursStart";

        /// <summary>
        /// Location URI of Exclude WU Drivers In Quality Update Node for AU
        /// </summary>
        public const string LocUriForExcludeWUDriversInQualityUpdate = @"./Vendor/MSFT/Policy/Config/Update/ExcludeWUDriversInQualityUpdate";

        /// <summary>
        /// Location URI of Allow MU update Service Node for AU
        /// </summary>
        public const string LocUriForAllowMUUpdate = @"./Vendor/MSFT/Policy/Config/Update/AllowMUUpdateService";

        /// <summary>
        /// Location URI of Schedule Install Day Node for AU
        /// </summary>
        public const string LocUriForScheduledInstallDay = @"./Vendor/MSFT/Policy/Config/Update/ScheduledInstallDay";

        /// <summary>
        /// Location URI of Schedule Install Time Node for AU
        /// </summary>
        public const string LocUriForScheduledInstallTime = @"./Vendor/MSFT/Policy/Config/Update/ScheduledInstallTime";

        /// <summary>
        /// Location URI of Require Update Approval Node for AU
        /// </summary>
        public const string LocUriForRequireUpdateApproval = @"./Vendor/MSFT/Policy/Config/Update/RequireUpdateApproval";

        /// <summary>
		/// Location URI of Pause Feature Updates Start Time Node for AU
		/// </summary>
		public const string LocUriForPauseFeatureUpdatesStartTimeString = @"./Vendor/MSFT/Policy/Config/Update/PauseFeatureUpdatesStartTime";

        /// <summary>
		/// Location URI of Pause Quality Updates Start Time Node for AU
		/// </summary>
		public const string LocUriForPauseQualityUpdatesStartTimeString = @"./Vendor/MSFT/Policy/Config/Update/PauseQualityUpdatesStartTime";

        /// <summary>
        /// Location URI of Active hours max range Node for AU
        /// </summary>
        public const string LocUriForActiveHoursMaxRange = @"./Vendor/MSFT/Policy/Config/Update/ActiveHoursMaxRange";

        /// <summary>
		/// Location URI of Auto Restart Deadline Period Node for AU
		/// </summary>
		public const string LocUriForAutoRestartDeadlinePeriod = @"./Vendor/MSFT/Policy/Config/Update/AutoRestartDeadlinePeriodInDays";

        /// <summary>
		/// Location URI of Auto Restart Deadline Period For Feature Updates Node for AU
		/// </summary>
		public const string LocUriForAutoRestartDeadlinePeriodForFeatureUpdates = @"./Vendor/MSFT/Policy/Config/Update/AutoRestartDeadlinePeriodInDaysForFeatureUpdates";

        /// <summary>
		/// Location URI of Auto Restart Notification Schedule Node for AU
		/// </summary>
		public const string LocUriForAutoRestartNotificationSchedule = @"./Vendor/MSFT/Policy/Config/Update/AutoRestartNotificationSchedule";

        /// <summary>
		/// Location URI of Auto Restart Mandatory Notification Dismissal Node for AU
		/// </summary>
		public const string LocUriForAutoRestartRequiredNotificationDismissal = @"./Vendor/MSFT/Policy/Config/Update/AutoRestartRequiredNotificationDismissal";

        /// <summary>
		/// Location URI of EngagedRestartDeadline Node for AU
		/// </summary>
		public const string LocUriForEngagedRestartDeadline = @"./Vendor/MSFT/Policy/Config/Update/EngagedRestartDeadline";

        /// <summary>
        /// Location URI of EngagedRestartDeadline For Feature Updates Node for AU
        /// </summary>
        public const string LocUriForEngagedRestartDeadlineForFeatureUpdates = @"./Vendor/MSFT/Policy/Config/Update/EngagedRestartDeadlineForFeatureUpdates";

        /// <summary>
		/// Location URI of EngagedRestartSnoozeSchedule Node for AU
		/// </summary>
		public const string LocUriForEngagedRestartSnoozeSchedule = @"./Vendor/MSFT/Policy/Config/Update/EngagedRestartSnoozeSchedule";

        /// <summary>
		/// Location URI of EngagedRestartSnoozeScheduleForFeatureUpdates Node for AU
		/// </summary>
		public const string LocUriForEngagedRestartSnoozeScheduleForFeatureUpdates = @"./Vendor/MSFT/Policy/Config/Update/EngagedRestartSnoozeScheduleForFeatureUpdates";	
        

        /// <summary>
		/// Location URI of AllowDualScanForDeferralPolicies Node for AU
		/// </summary>
		public const string LocUriForAllowDualScanForDeferralPolicies = @"./Vendor/MSFT/Policy/Config/Update/DisableDualScan";

        /// <summary>
        /// Location URI of DODownloadMode Node for AU
        /// </summary>
        public const string LocUriForDoDownloadMode= @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DODownloadMode";


        /// <summary>
        /// Location URI of DOMaxCacheAge Node for AU
        /// </summary>
        public const string LocUriForDoMaxCacheAge= @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMaxCacheAge";

        /// <summary>
        /// Location URI of DOMaxCacheSize Node for AU
        /// </summary>
        public const string LocUriForDoMaxCacheSize= @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMaxCacheSize";

        /// <summary>
        /// Location URI of DOMaxUploadBandwidth Node for AU
        /// </summary>
        public const string LocUriForDoMaxUploadBandwidth= @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMaxUploadBandwidth";

        /// <summary>
		/// Location URI of Approved Updates Node for AU
		/// </summary>
		public const string LocUriForApprovedUpdates = @"./Vendor/MSFT/Update/ApprovedUpdates/{0}";

        /// <summary>
		/// Location URI of AllowVpnPeerCaching Node for AU
		/// </summary>
		public const string LocUriForAllowVpnPeerCaching = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOAllowVPNPeerCaching";

        /// <summary>
		/// Location URI of change minimum battery Node for AU
		/// </summary>
		public const string LocUriForMinimumBatteryRequiredForPeerUploads = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMinBatteryPercentageAllowedToUpload";

        /// <summary>
		/// Location URI of Maximum allowed cache size Node for AU
		/// </summary>
		public const string LocUriForMaximumAllowedCacheSize = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOAbsoluteMaxCacheSize";

        /// <summary>
		/// Location URI of minimum disksize required Node for AU
		/// </summary>
		public const string LocUriForMinimumDiskSizeForDeviceToUsePeerCaching = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMinDiskSizeAllowedToPeer";

        /// <summary>
		/// Location URI of minimum memory required Node for AU
		/// </summary>
		public const string LocUriForMinimumRAMForDeviceToUsePeerCaching = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMinRAMAllowedToPeer";

        /// <summary>
		/// Location URI of Minimum content file sizes Node for AU
		/// </summary>
		public const string LocUriForMinimumContentFileSizeThatCanUsePeerCaching = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMinFileSizeToCache";

        /// <summary>
		/// Location URI of change drive location for Cache Node for AU
		/// </summary>
		public const string LocUriForDriveLocationUsedForPeerCache = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOModifyCacheDrive";

        /// <summary>
		/// Location URI of Maximum download bandwidth Node for AU
		/// </summary>
		public const string LocUriForMaximumDownloadBandwidthThatADeviceWillUse = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMaxDownloadBandwidth";

        /// <summary>
		/// Location URI of Maximum download bandwidth percentage Node for AU
		/// </summary>
		public const string LocUriForMaximumDownloadBandwidthAsAPercentageOfTotalAvailable = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOPercentageMaxDownloadBandwidth";

        /// <summary>
		/// Location URI of Minimum QoS for background downloads Node for AU
		/// </summary>
		public const string LocUriForMinimumQosForBackgroundDownloads = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMinBackgroundQos";

        /// <summary>
		/// Location URI of Monthly upload data cap Node for AU
		/// </summary>
		public const string LocUriForMonthlyUploadDataCap = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMonthlyUploadDataCap";

        /// <summary>
		/// Location URI of Device Group Id for Delivery Optimization Node for AU
		/// </summary>
		public const string LocUriForGroupId = @"./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOGroupId";

        /// <summary>
		/// Classification GUID to auto approve General updates.
		/// </summary>
		public const string ClassificationGuidToAutoApproveGeneralUpdates = @"CD5FFD1E-E932-4E3A-BF74-18BF0B1BBD83";

        /// <summary>
		/// Classification GUID to auto approve Drivers.
		/// </summary>
		public const string ClassificationGuidToAutoApproveDrivers = @"EBFC1FC5-71A4-4F7B-9ACA-3B9A503104A0";

        /// <summary>
		/// Classification GUID to auto approve Feature updates.
		/// </summary>
		public const string ClassificationGuidToAutoApproveFeatureUpdates = @"3689BDC8-B205-4AF4-8D4A-A63924C5E9D5";

        /// <summary>
		/// Location URI of Schedule Restart Warning Node for AU
		/// </summary>
		public const string LocUriForScheduleRestartWarning = @"./Vendor/MSFT/Policy/Config/Update/ScheduleRestartWarning";

        /// <summary>
		/// Location URI of Schedule Imminent RestartWarning Node for AU
		/// </summary>
		public const string LocUriForScheduleImminentRestartWarning = @"./Vendor/MSFT/Policy/Config/Update/ScheduleImminentRestartWarning";

        /// <summary>
		/// Location URI of Update Detection Frequency Node for AU
		/// </summary>
		public const string LocUriForDetectionFrequency = @"./Vendor/MSFT/Policy/Config/Update/DetectionFrequency";

        /// <summary>
		/// Location URI of Ignore MO app download limit Node for AU
		/// </summary>
		public const string LocUriForIgnoreMOAppDownloadLimit = @"./Vendor/MSFT/Policy/Config/Update/IgnoreMOAppDownloadLimit";

        /// <summary>
		/// Classification GUID for Application updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveApplicationUpdates = @"5C9376AB-8CE6-464A-B136-22113DD69801";

        /// <summary>
		/// Classification GUID for Connector updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveConnectorUpdates = @"434DE588-ED14-48F5-8EED-A15E09A991F6";

        /// <summary>
		/// Classification GUID for Critical updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveCriticalUpdates = @"E6CF1350-C01B-414D-A61F-263D14D133B4";

        /// <summary>
		/// Classification GUID for Definition updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveDefinationUpdates = @"E0789628-CE08-4437-BE74-2495B842F43B";

        /// <summary>
		/// Classification GUID for Developer Kit updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveDeveloperKitUpdates = @"E140075D-8433-45C3-AD87-E72345B36078";

        /// <summary>
		/// Classification GUID for Feature pack updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveFeaturePackUpdates = @"B54E7D24-7ADD-428F-8B75-90A396FA584F";

        /// <summary>
		/// Classification GUID for Guidance updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveGuidanceUpdates = @"9511D615-35B2-47BB-927F-F73D8E9260BB";

        /// <summary>
		/// Classification GUID for Security updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveSecurityUpdates = @"0FA1201D-4330-4FA8-8AE9-B877473B6441";

        /// <summary>
		/// Classification GUID for Service Pack updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveServicePackUpdates = @"68C5B0A3-D1A6-4553-AE49-01D3A7827828";

        /// <summary>
		/// Classification GUID for Tool updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveToolUpdates = @"B4832BD8-E735-4761-8DAF-37F882276DAB";

        /// <summary>
		/// Classification GUID for Update Rollup updates
		/// </summary>
		public const string ClassificationGuidToAutoApproveUpdateRollups = @"28BC880E-0592-4CBF-8F95-C79B17911D5F";


        /// <summary>
		/// Default value, not an actual classification type.
		/// </summary>
		public const string ClassificationGuidForUnknown = @"00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// Location URI of Ignore MO update download limit Node for AU
        /// </summary>
        public const string LocUriForIgnoreMOUpdateDownloadLimit = @"./Vendor/MSFT/Policy/Config/Update/IgnoreMOUpdateDownloadLimit";
    }
}
