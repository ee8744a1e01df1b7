/*
 * Turns automatic-update profile settings into SyncML command XML for a device, covering both
 * install and removal. GenerateInstallPayload selects the payload dictionaries whose PayloadType
 * matches and passes each one to BuildPayloadBody. BuildPayloadBody then takes one of three
 * routes: a short legacy route through AddSettingsToXML, a skip, or a full walk of every key
 * through UpdateXML. UpdateXML hands each key to a per-setting helper, which appends Replace, Add
 * or Delete nodes either to a builder later wrapped in an Atomic block or to a builder placed in
 * front of that block. GenerateRemovePayload emits Delete nodes for what install may have set and
 * resets AllowBuildPreview. The fields commandPattern, payloadSettings, peerToPeerLocURIs and the
 * two pause values are rewritten during each call and read by helpers later in the same call, and
 * every node takes its CmdID from GetTransactionIdentifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
using LanvaRen.UEM.SyncML.Generator.Profiles.Helper;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using static LanvaRen.UEM.SyncML.Generator.Xsd.ProfileBaseCommandProcessor;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    /// <summary>
    /// AutomaticUpdatesPayloadGenerator returns the payload for Automatic Updates profile
    /// </summary>
    public class AutomaticUpdatesPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Value written to AllowUpdateService whenever a server URL is applied, both by
        /// UpdateSourceSetting on the full route and by AddSettingsToXML on the legacy route.
        /// </summary>
        private const int AllowUpdateService = 1;

        /// <summary>
        /// Written to RequireDeferUpgrade only for OS builds below 14393, ahead of the older
        /// deferral and pause period nodes.
        /// </summary>
        private const int RequireDeferUpgrade = 1;

        /// <summary>
        /// This value and DontAllowNonMicrosoftUpdates are the only values written to
        /// AllowNonMicrosoftSignedUpdate by the legacy route: 0 when WindowsUpdateSource converts
        /// to "1", and 1 for any other value.
        /// </summary>
        private const int AllowNonMicrosoftUpdates = 1;

        private const int DontAllowNonMicrosoftUpdates = 0;

        /// <summary>
        /// AllowBuildPreview is reset to this value outside the Atomic block on every full-route
        /// install and on every removal that is not skipped. An InsiderBuilds setting inside the
        /// Atomic block can replace it afterwards, because AddPayloadSettings maps InsiderBuilds to
        /// the same node.
        /// </summary>
        private const int DefaultAllowBuildPreviewValue = 2;

        /// <summary>
        /// Both generate methods filter the profile's payload dictionaries on their "PayloadType"
        /// entry against this string, so dictionaries for other payload types are never read here.
        /// </summary>
        private const string AutomaticUpdatesPayloadType = "com.lanvaren.winrt.automaticupdates";

        /// <summary>
        /// When UpdatesAreManagedBy equals this value, install emits nothing for that group and
        /// removal returns an Atomic element that holds only a CmdID.
        /// </summary>
        private const string ManagedByConnectorValue = "2";

        /// <summary>
        /// Key whose value selects the route in BuildPayloadBody: blank or missing selects the
        /// legacy route, ManagedByConnectorValue selects the skip, and anything else selects the
        /// full route.
        /// </summary>
        private const string UpdateManagedByProperty = "UpdatesAreManagedBy";

        /// <summary>
        /// Whole Update policy subtree. Install deletes it outside the Atomic block before any
        /// update setting is applied, and removal deletes it first, so earlier update policies are
        /// cleared together.
        /// </summary>
        private const string VendorQualityUpdatePolicy = "./Vendor/MSFT/Policy/Config/Update";

        private const string VendorSystem = "./Vendor/MSFT/Policy/Config/System/AllowBuildPreview";

        /// <summary>
        /// Deleted outside the Atomic block on every full-route install. On removal it is deleted
        /// only when the PeerToPeerUpdates key is present with a non-null value.
        /// </summary>
        private const string VendorDeliveryOptimization = "./Vendor/MSFT/Policy/Config/DeliveryOptimization";

        private const string VendorUpdateApprovalRequired = "./Vendor/MSFT/Policy/Config/Update/RequireUpdateApproval";

        /// <summary>
        /// Composite format whose {0} takes a classification GUID. For example,
        /// string.Format(VendorApprovedUpdates, ApplicationClassificationGuid) gives the
        /// ApprovedUpdates child node for that classification.
        /// </summary>
        private const string VendorApprovedUpdates = "./Vendor/MSFT/Update/ApprovedUpdates/{0}";

        private const string VendorUpdateAllowUpdateService = "./Vendor/MSFT/Policy/Config/Update/AllowUpdateService";

        private const string VendorUpdateServiceUrl = "./Vendor/MSFT/Policy/Config/Update/UpdateServiceUrl";

        private const string VendorUpdateAllowNonMicrosoftSignedUpdate = "./Vendor/MSFT/Policy/Config/Update/AllowNonMicrosoftSignedUpdate";

        private const string VendorUpdateAllowAutoUpdate = "./Vendor/MSFT/Policy/Config/Update/AllowAutoUpdate";

        private const string VendorUpdateScheduledInstallDay = "./Vendor/MSFT/Policy/Config/Update/ScheduledInstallDay";

        private const string VendorUpdateScheduledInstallTime = "./Vendor/MSFT/Policy/Config/Update/ScheduledInstallTime";

        private const string VendorUpdateSelectionLevel = "./Vendor/MSFT/Policy/Config/Update/BranchReadinessLevel";

        private const string VendorUpdateDeferralRequired = "./Vendor/MSFT/Policy/Config/Update/RequireDeferUpgrade";

        /// <summary>
        /// The three legacy deferral nodes, together with RequireDeferUpgrade, are written only for
        /// OS builds below 14393, by UpdateSettings.
        /// </summary>
        private const string VendorDeferUpgradePeriod = "./Vendor/MSFT/Policy/Config/Update/DeferUpgradePeriod";

        private const string VendorDeferUpdatePeriod = "./Vendor/MSFT/Policy/Config/Update/DeferUpdatePeriod";

        private const string VendorPauseDeferrals = "./Vendor/MSFT/Policy/Config/Update/PauseDeferrals";

        /// <summary>
        /// The day-based deferral and pause nodes are written only for OS builds 14393 and later,
        /// by UpdateSettingBasedOnOSVersion.
        /// </summary>
        private const string VendorDeferFeatureUpdatesPeriodInDays = "./Vendor/MSFT/Policy/Config/Update/DeferFeatureUpdatesPeriodInDays";

        private const string VendorDeferQualityUpdatesPeriodInDays = "./Vendor/MSFT/Policy/Config/Update/DeferQualityUpdatesPeriodInDays";

        private const string VendorPauseFeatureUpdates = "./Vendor/MSFT/Policy/Config/Update/PauseFeatureUpdates";

        private const string VendorPauseQualityUpdates = "./Vendor/MSFT/Policy/Config/Update/PauseQualityUpdates";

        /// <summary>
        /// A pause start time is written only on RS7 or later, and only when the matching pause
        /// value is non-blank and not "-1".
        /// </summary>
        private const string PauseFeatureUpdatesStartTime = "./Vendor/MSFT/Policy/Config/Update/PauseFeatureUpdatesStartTime";

        private const string PauseQualityUpdatesStartTime = "./Vendor/MSFT/Policy/Config/Update/PauseQualityUpdatesStartTime";

        /// <summary>
        /// Custom format in which T and Z are not format specifiers and are copied literally, and
        /// HH is a 24-hour field, so a parsed 8:30 PM is written as 20:30:00. The clock value is
        /// written as parsed, with no conversion to UTC.
        /// </summary>
        private const string PauseStartTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";

        /// <summary>
        /// These restart, active-hours and detection paths are reached only through
        /// payloadSettings. AddPayloadSettings registers each one according to model family or OS
        /// build, so a setting is written only when the device qualifies.
        /// </summary>
        private const string ActiveHoursMaxRange = "./Vendor/MSFT/Policy/Config/Update/ActiveHoursMaxRange";

        private const string AutoRestartDeadlinePeriodInDays = "./Vendor/MSFT/Policy/Config/Update/AutoRestartDeadlinePeriodInDays";

        private const string AutoRestartNotificationSchedule = "./Vendor/MSFT/Policy/Config/Update/AutoRestartNotificationSchedule";

        private const string AutoRestartRequiredNotificationDismissal = "./Vendor/MSFT/Policy/Config/Update/AutoRestartRequiredNotificationDismissal";

        private const string EngagedRestartDeadline = "./Vendor/MSFT/Policy/Config/Update/EngagedRestartDeadline";

        private const string EngagedRestartSnoozeSchedule = "./Vendor/MSFT/Policy/Config/Update/EngagedRestartSnoozeSchedule";

        private const string ScheduleRestartWarning = "./Vendor/MSFT/Policy/Config/Update/ScheduleRestartWarning";

        private const string ScheduleImminentRestartWarning = "./Vendor/MSFT/Policy/Config/Update/ScheduleImminentRestartWarning";

        private const string DetectionFrequency = "./Vendor/MSFT/Policy/Config/Update/DetectionFrequency";

        private const string IgnoreMOAppDownloadLimit = "./Vendor/MSFT/Policy/Config/Update/IgnoreMOAppDownloadLimit";

        /// <summary>
        /// The profile key is AllowDualScanForDeferralPolicies while the node is DisableDualScan,
        /// so AppendSettingFromDictionary inverts the value before writing it.
        /// </summary>
        private const string AllowDualScanForDeferralPolicies = "./Vendor/MSFT/Policy/Config/Update/DisableDualScan";

        private const string IgnoreMOUpdateDownloadLimit = "./Vendor/MSFT/Policy/Config/Update/IgnoreMOUpdateDownloadLimit";

        private const string ActiveHoursEnd = "./Vendor/MSFT/Policy/Config/Update/ActiveHoursEnd";

        private const string ActiveHoursStart = "./Vendor/MSFT/Policy/Config/Update/ActiveHoursStart";

        private const string ExcludeWUDriversInQualityUpdate = "./Vendor/MSFT/Policy/Config/Update/ExcludeWUDriversInQualityUpdate";

        private const string AllowMUUpdate = "./Vendor/MSFT/Policy/Config/Update/AllowMUUpdateService";

        private const string AutoRestartDeadlinePeriodInDaysForFeatureUpdates = "./Vendor/MSFT/Policy/Config/Update/AutoRestartDeadlinePeriodInDaysForFeatureUpdates";

        private const string EngagedRestartDeadlineForFeatureUpdates = "./Vendor/MSFT/Policy/Config/Update/EngagedRestartDeadlineForFeatureUpdates";

        private const string EngagedRestartSnoozeScheduleForFeatureUpdates = "./Vendor/MSFT/Policy/Config/Update/EngagedRestartSnoozeScheduleForFeatureUpdates";

        /// <summary>
        /// Delivery optimization paths are looked up through peerToPeerLocURIs, keyed by the
        /// profile setting names declared further down. DODownloadMode is also written directly
        /// with 0 when peer-to-peer updates are turned off.
        /// </summary>
        private const string VendorDeliveryDoDownloadMode = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DODownloadMode";

        private const string VendorDeliveryDoMaxCacheAge = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMaxCacheAge";

        private const string VendorDeliveryDoMaxCacheSize = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMaxCacheSize";

        private const string VendorDeliveryDoMaxUploadBandwidth = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMaxUploadBandwidth";

        private const string VendorDeliveryAllowVPNPeerCaching = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOAllowVPNPeerCaching";

        private const string VendorDeliveryDoAbsoluteMaxCacheSize = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOAbsoluteMaxCacheSize";

        private const string VendorDeliveryDoMinBatteryPercentageAllowedToUpload = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMinBatteryPercentageAllowedToUpload";

        private const string VendorDeliveryDoMinDiskSizeAllowedToPeer = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMinDiskSizeAllowedToPeer";

        private const string VendorDeliveryDoMinRAMAllowedToPeer = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMinRAMAllowedToPeer";

        private const string VendorDeliveryDoMinFileSizeToCache = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMinFileSizeToCache";

        private const string VendorDeliveryDoModifyCacheDrive = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOModifyCacheDrive";

        private const string VendorDeliveryDoMaxDownloadBandwidth = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMaxDownloadBandwidth";

        private const string VendorDeliveryDoPercentageMaxDownloadBandwidth = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOPercentageMaxDownloadBandwidth";

        private const string VendorDeliveryDoMinBackgroundQos = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMinBackgroundQos";

        private const string VendorDeliveryDoMonthlyUploadDataCap = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOMonthlyUploadDataCap";

        private const string VendorDeliveryDoGroupId = "./Vendor/MSFT/Policy/Config/DeliveryOptimization/DOGroupId";

        /// <summary>
        /// Classification GUID constants used to build ApprovedUpdates paths. The remove route and
        /// the disabled branches of AutoApproveFeatureUpdates, AutoApproveDrivers and
        /// AutoApproveGeneralUpdates use them. The other install branches take the GUID from
        /// DeviceUpdateClassificationHelper instead.
        /// </summary>
        private const string ApplicationClassificationGuid = "5C9376AB-8CE6-464A-B136-22113DD69801";

        private const string ConnectorsClassificationGuid = "434DE588-ED14-48F5-8EED-A15E09A991F6";

        private const string CriticalUpdatesClassificationGuid = "E6CF1350-C01B-414D-A61F-263D14D133B4";

        private const string DefinitionUpdatesClassificationGuid = "E0789628-CE08-4437-BE74-2495B842F43B";

        private const string DeveloperKitsClassificationGuid = "E140075D-8433-45C3-AD87-E72345B36078";

        private const string FeaturePacksClassificationGuid = "B54E7D24-7ADD-428F-8B75-90A396FA584F";

        private const string GuidanceClassificationGuid = "9511D615-35B2-47BB-927F-F73D8E9260BB";

        private const string SecurityUpdatesClassificationGuid = "0FA1201D-4330-4FA8-8AE9-B877473B6441";

        private const string ServicePacksClassificationGuid = "68C5B0A3-D1A6-4553-AE49-01D3A7827828";

        private const string ToolsClassificationGuid = "B4832BD8-E735-4761-8DAF-37F882276DAB";

        private const string UpdateRollupsClassificationGuid = "28BC880E-0592-4CBF-8F95-C79B17911D5F";

        private const string UpdatesClassificationGuid = "CD5FFD1E-E932-4E3A-BF74-18BF0B1BBD83";

        private const string DriversClassificationGuid = "EBFC1FC5-71A4-4F7B-9ACA-3B9A503104A0";

        private const string FeatureUpdatesClassificationGuid = "3689BDC8-B205-4AF4-8D4A-A63924C5E9D5";

        /// <summary>
        /// Per-classification flags. A classification counts as approved only when its flag is the
        /// text "true", ignoring case. Any other value, or a missing key, counts as off.
        /// </summary>
        private const string AutoApproveApplicationUpdatesKey = "AutoApproveApplicationUpdates";

        private const string AutoApproveConnectorUpdatesKey = "AutoApproveConnectorUpdates";

        private const string AutoApproveCriticalUpdatesKey = "AutoApproveCriticalUpdates";

        private const string AutoApproveDefinationUpdatesKey = "AutoApproveDefinationUpdates";

        private const string AutoApproveDeveloperKitUpdatesKey = "AutoApproveDeveloperKitUpdates";

        private const string AutoApproveFeaturePackUpdatesKey = "AutoApproveFeaturePackUpdates";

        private const string AutoApproveGuidanceUpdatesKey = "AutoApproveGuidanceUpdates";

        private const string AutoApproveSecurityUpdatesKey = "AutoApproveSecurityUpdates";

        private const string AutoApproveServicePackUpdatesKey = "AutoApproveServicePackUpdates";

        private const string AutoApproveToolUpdatesKey = "AutoApproveToolUpdates";

        private const string AutoApproveUpdateRollupsKey = "AutoApproveUpdateRollups";

        private const string AutoApproveGeneralUpdatesKey = "AutoApproveGeneralUpdates";

        private const string AutoApproveDriversKey = "AutoApproveDrivers";

        private const string AutoApproveFeatureUpdatesKey = "AutoApproveFeatureUpdates";

        /// <summary>
        /// Keys handled by the default branch of UpdateXML through payloadSettings. Their values
        /// must parse as integers once "true" and "false" have been turned into "1" and "0".
        /// </summary>
        private const string ActiveHoursMaxRangeKey = "ActiveHoursMaxRange";

        private const string AutoRestartDeadlinePeriodKey = "AutoRestartDeadlinePeriod";

        private const string AutoRestartNotificationScheduleKey = "AutoRestartNotificationSchedule";

        private const string AutoRestartRequiredNotificationDismissalKey = "AutoRestartRequiredNotificationDismissal";

        private const string EngagedRestartDeadlineKey = "EngagedRestartDeadline";

        private const string EngagedRestartSnoozeScheduleKey = "EngagedRestartSnoozeSchedule";

        private const string ScheduleRestartWarningKey = "ScheduleRestartWarning";

        private const string ScheduleImminentRestartWarningKey = "ScheduleImminentRestartWarning";

        private const string DetectionFrequencyKey = "DetectionFrequency";

        private const string IgnoreMOAppDownloadLimitKey = "IgnoreMOAppDownloadLimit";

        private const string AllowDualScanForDeferralPoliciesKey = "AllowDualScanForDeferralPolicies";

        private const string IgnoreMOUpdateDownloadLimitKey = "IgnoreMOUpdateDownloadLimit";

        private const string ActiveHoursEndKey = "ActiveHoursEnd";

        private const string ActiveHoursStartKey = "ActiveHoursStart";

        private const string ExcludeWUDriversInQualityUpdateKey = "ExcludeWUDriversInQualityUpdate";

        private const string AllowMUUpdateKey = "AllowMUUpdate";

        private const string AutoRestartDeadlinePeriodInDaysForFeatureUpdatesKey = "AutoRestartDeadlinePeriodInDaysForFeatureUpdates";

        private const string EngagedRestartDeadlineForFeatureUpdatesKey = "EngagedRestartDeadlineForFeatureUpdates";

        private const string EngagedRestartSnoozeScheduleForFeatureUpdatesKey = "EngagedRestartSnoozeScheduleForFeatureUpdates";

        /// <summary>
        /// These three keys are registered on every device, whatever its model family or OS build.
        /// </summary>
        private const string AllowUpdateServiceKey = "AllowUpdateService";

        private const string InstallSignedUpdatesFromThirdPartyEntitiesKey = "InstallSignedUpdatesFromThirdPartyEntities";

        private const string InsiderBuildsKey = "InsiderBuilds";

        /// <summary>
        /// The values of these two keys are copied into the pauseFeatureUpdates and
        /// pauseQualityUpdates fields at each step of UpdateXML. Blank values and "-1" suppress
        /// both the pause node and its start time.
        /// </summary>
        private const string PauseFeatureUpdatesKey = "PauseFeatureUpdates";

        private const string PauseQualityUpdatesKey = "PauseQualityUpdates";

        private const string UpdateSourceKey = "UpdateSource";

        private const string UpdateBranchKey = "UpdateBranch";

        private const string AutoUpdatesKey = "AutoUpdates";

        private const string RequireUpdateApprovalKey = "RequireUpdateApproval";

        private const string PeerToPeerUpdatesKey = "PeerToPeerUpdates";

        private const string AutoApprovedUpdatesKey = "AutoApprovedUpdates";

        /// <summary>
        /// The setting names for pause start times end in "String". Their values must be accepted
        /// by Convert.ToDateTime, which parses with the current culture.
        /// </summary>
        private const string PauseFeatureUpdatesStartTimeKey = "PauseFeatureUpdatesStartTimeString";

        private const string PauseQualityUpdatesStartTimeKey = "PauseQualityUpdatesStartTimeString";

        /// <summary>
        /// Delivery optimization setting names, mapped to node paths in AddLocUriForP2PSetting.
        /// Which of them are written depends on model family, as decided in
        /// PeerToPeerUpdatesSetting.
        /// </summary>
        private const string DeliveryOptimizationDownloadModeKey = "DeliveryOptimizationDownloadMode";

        private const string DeliveryOptimizationMaxCacheAgeKey = "DeliveryOptimizationMaxCacheAge";

        private const string DeliveryOptimizationMaxCacheSizeKey = "DeliveryOptimizationMaxCacheSize";

        private const string DeliveryOptimizationMaxUploadBandwidthKey = "DeliveryOptimizationMaxUploadBandwidth";

        private const string AllowVpnPeerCachingKey = "AllowVpnPeerCaching";

        private const string MaximumAllowedCacheSizeKey = "MaximumAllowedCacheSize";

        private const string MinimumBatteryRequiredForPeerUploadsKey = "MinimumBatteryRequiredForPeerUploads";

        private const string MinimumDiskSizeForDeviceToUsePeerCachingKey = "MinimumDiskSizeForDeviceToUsePeerCaching";

        private const string MinimumRAMForDeviceToUsePeerCachingKey = "MinimumRAMForDeviceToUsePeerCaching";

        private const string MinimumContentFileSizeThatCanUsePeerCachingKey = "MinimumContentFileSizeThatCanUsePeerCaching";

        private const string MinimumQosForBackgroundDownloadsKey = "MinimumQosForBackgroundDownloads";

        private const string MonthlyUploadDataCapKey = "MonthlyUploadDataCap";

        private const string MaximumDownloadBandwidthThatADeviceWillUseKey = "MaximumDownloadBandwidthThatADeviceWillUse";

        private const string MaximumDownloadBandwidthAsAPercentageOfTotalAvailableKey = "MaximumDownloadBandwidthAsAPercentageOfTotalAvailable";

        /// <summary>
        /// When this flag is "true" (ignoring case) on an RS7 or later device, GroupIds is added to
        /// the delivery optimization settings that get written.
        /// </summary>
        private const string LimitPeerUsageToMembersWithTheSameGroupIdKey = "LimitPeerUsageToMembersWithTheSameGroupId";

        private const string GroupIdsKey = "GroupIds";

        /// <summary>
        /// Written as a string value, and only on RS7 or later when it is non-blank. Unlike the
        /// other delivery optimization keys, it is appended before the list is processed.
        /// </summary>
        private const string DriveLocationUsedForPeerCacheKey = "DriveLocationUsedForPeerCache";

        /// <summary>
        /// AutoUpdates value that additionally triggers writing the scheduled install day and time,
        /// each when present.
        /// </summary>
        private const string AutoUpdatesAutoInstallAndScheduleSelectionValue = "3";

        /// <summary>
        /// The profile key names differ from the node names: "ScheduleInstallDay" feeds
        /// ScheduledInstallDay, and "ScheduleInstallTime" feeds ScheduledInstallTime.
        /// </summary>
        private const string ScheduledInstallDayKey = "ScheduleInstallDay";

        private const string ScheduledInstallTimeKey = "ScheduleInstallTime";

        /// <summary>
        /// UpdateSource options. "1" allows BranchReadinessLevel to be written on builds 14393 and
        /// later, and "2" allows the server URL to be written.
        /// </summary>
        private const string LatestUpdatesFromMicrosoftValue = "1";

        private const string WindowsUpdateServerValue = "2";

        /// <summary>
        /// UpdateBranch options, turned into BranchReadinessLevel members by
        /// GetBranchReadinessStringValue. On build 18362 or later, "2" is rewritten to "1" before
        /// that lookup.
        /// </summary>
        private const string SemiAnnualChannelTargetedValue = "1";

        private const string SemiAnnualChannelValue = "2";

        private const string PreviewBuildsValue = "3";

        private const string PreviewBuildsSkipAheadValue = "4";

        private const string CurrentBranchValue = "5";

        /// <summary>
        /// Legacy deferral keys, read only for OS builds below 14393.
        /// </summary>
        private const string DeferNewFeaturesKey = "DeferNewFeatures";

        private const string DeferNewUpdatesKey = "DeferNewUpdates";

        private const string PostponeDeferralsKey = "PostponeDeferrals";

        /// <summary>
        /// Day-based deferral keys, read only for OS builds 14393 and later. They are written
        /// whenever they are non-blank.
        /// </summary>
        private const string DeferFeatureUpdatesPeriodInDaysKey = "DeferFeatureUpdatesPeriodInDays";

        private const string DeferQualityUpdatesPeriodInDaysKey = "DeferQualityUpdatesPeriodInDays";

        /// <summary>
        /// Read only when UpdateSource is "2".
        /// </summary>
        private const string ServerUrlKey = "ServerUrl";

        /// <summary>
        /// These three keys are the only ones the legacy route in AddSettingsToXML acts on.
        /// </summary>
        private const string WSUSServerUrlKey = "WSUSServerUrl";

        private const string ImportantUpdatesKey = "ImportantUpdates";

        private const string WindowsUpdateSourceKey = "WindowsUpdateSource";

        /// <summary>
        /// ImportantUpdates options, which map to AllowAutoUpdate values as follows: "1" gives 1,
        /// "2" gives 0, "3" gives 5, and any other value gives 2.
        /// </summary>
        private const string AcceptRecommendedImportantUpdatesFromWindowsUpdateOption = "1";

        private const string DoNotAcceptRecommendedImportantUpdatesFromWindowsUpdateOption = "2";

        private const string ReceiveNotificationWithoutAutoInstallation = "3";

        /// <summary>
        /// A WindowsUpdateSource value equal to this option writes DontAllowNonMicrosoftUpdates.
        /// Any other value writes AllowNonMicrosoftUpdates.
        /// </summary>
        private const string WindowsUpdateOnlySourceOption = "1";

        /// <summary>
        /// Supplies the identifier part of every CmdID, through GetTransactionIdentifier and
        /// through the Atomic wrapper in BuildPayloadBody.
        /// </summary>
        private readonly ITransactionProvider transactionProvider;

        /// <summary>
        /// Set from the PauseQualityUpdates key at each step of UpdateXML, and null when that key
        /// is absent. It is read by the start-time case and by UpdateSettingBasedOnOSVersion, so it
        /// reflects the group currently being processed.
        /// </summary>
        private string pauseQualityUpdates;

        private string pauseFeatureUpdates;

        /// <summary>
        /// Maps profile keys to policy paths for the default branch of UpdateXML.
        /// AddPayloadSettings rebuilds it for each group according to the device.
        /// </summary>
        private readonly Dictionary<string, string> payloadSettings = new Dictionary<string, string>();

        /// <summary>
        /// Maps delivery optimization keys to node paths. AddLocUriForP2PSetting rebuilds it
        /// whenever peer-to-peer updates are on, and it must be filled before
        /// GetXmlForPeerToPeerSettings indexes it.
        /// </summary>
        private readonly Dictionary<string, string> peerToPeerLocURIs = new Dictionary<string, string>(); 

        /// <summary>
        /// CmdID prefix copied from ProfileContext.CommandPrefix at the start of each generate
        /// call. An empty value gives bare identifiers.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// {ctor} for AutomaticUpdatesPayloadGenerator
        /// </summary>
        public AutomaticUpdatesPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // When no provider is passed, a new TransactionProvider is created, and all CmdIDs
            // then come from that instance.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Indicates that the remove payload is cacheable.
        /// </summary>
        public bool IsRemovePayloadCacheable => true;

        /// <summary>
        /// Generates the Install command for AutomaticUpdatesProfile.
        /// </summary>
        /// <param name="profileContextData">The profileContextData(profile details) used to generate XML.</param>
        /// <param name="deviceContext">The deviceContext(device details) </param>
        /// <returns>XML payload</returns>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Must be set before any node is built, because every identifier drawn below reads it.
            commandPattern = profileContextData.CommandPrefix;
            var commands = new StringBuilder();
            // Devices below RS4 get an empty string, because no group is processed for them.
            if (deviceContext.ModelFamily >= ModelFamily.RS4)
            {
                // Each entry is a setting-name-to-value dictionary. Indexing "PayloadType" throws
                // KeyNotFoundException for an entry that lacks that key, and the filter runs
                // lazily as the loop advances.
                var automaticUpdatesPayloadSettings = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == AutomaticUpdatesPayloadType);

                foreach (var payloadSettings in automaticUpdatesPayloadSettings)
                {
                    // Each group's output, including its own delete nodes and its Atomic block, is
                    // appended after the previous group's output. Groups that BuildPayloadBody
                    // skips add nothing.
                    commands.Append(BuildPayloadBody(payloadSettings, deviceContext));
                }
            }
            
            // Empty when no dictionary matched the payload type or every group was skipped.
            return commands.ToString();
        }

        /// <summary>
        /// Generates the Remove command for AutomaticUpdatesProfile.
        /// </summary>
        /// <param name="profileContextData">The profileContextData(profile details) used to generate XML.</param>
        /// <param name="deviceContext">The deviceContext(device details) </param>
        /// <returns>XML payload</returns>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Must be set before the first identifier is drawn, exactly as on the install route.
            commandPattern = profileContextData.CommandPrefix;
            var commands = new StringBuilder();
            // First throws InvalidOperationException when no entry has the matching type. Only the
            // first matching group is considered on removal, even when install processed several.
            var automaticUpdateSetting =
                profileContextData.ProfilePayloadSettings.ProfilePayload.First(
                    x => x["PayloadType"] == AutomaticUpdatesPayloadType);
            // When the key is absent, the full removal proceeds, whereas install treats a missing
            // key as the legacy route.
            if (automaticUpdateSetting.ContainsKey("UpdatesAreManagedBy"))
            {
                // For an empty value or "2", the method returns an Atomic element carrying only a
                // CmdID. That element is not passed through FormatPayload.
                if (string.IsNullOrEmpty(automaticUpdateSetting["UpdatesAreManagedBy"]) || automaticUpdateSetting["UpdatesAreManagedBy"].Equals(ManagedByConnectorValue))
                {
                    return $"<Atomic><CmdID>{GetTransactionIdentifier()}</CmdID></Atomic>";
                }
            }

            // The Update subtree is deleted first and AllowBuildPreview is reset to 2 next. The
            // optional deletes follow in a fixed order, each drawing its own identifier.
            commands.Append(PayloadXsdHelper.DeleteNodeSerializer(VendorQualityUpdatePolicy, GetTransactionIdentifier()));
            // Calls ReplaceNodeSerializer directly with four arguments instead of going through
            // GetCmdNode.
            commands.Append(ReplaceNodeSerializer(DefaultAllowBuildPreviewValue, VendorSystem, MetaDataTypeEnum.Integer, GetTransactionIdentifier()));
            
            // IsSettingNotNull counts an empty string as set, so a PeerToPeerUpdates key that is
            // present but empty still deletes the delivery optimization subtree.
            if (IsSettingNotNull(automaticUpdateSetting,"PeerToPeerUpdates"))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(VendorDeliveryOptimization, GetTransactionIdentifier()));
            }

            // Each pause node is deleted whenever its key is present, whatever value the key
            // holds.
            if (IsSettingNotNull(automaticUpdateSetting, "PauseFeatureUpdates"))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(VendorPauseFeatureUpdates, GetTransactionIdentifier()));
            }

            if (IsSettingNotNull(automaticUpdateSetting, "PauseQualityUpdates"))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(VendorPauseQualityUpdates, GetTransactionIdentifier()));
            }

            // This check needs the text "true", ignoring case, so a value such as "1" skips the
            // approval deletes here.
            if (IsSettingValueEnabled(automaticUpdateSetting,"AutoApprovedUpdates"))
            {
                var removeCmdNode = GetAutoApprovedRemovePayload(automaticUpdateSetting);
                commands.Append(removeCmdNode);
            }

            // The joined Delete and Replace nodes pass through FormatPayload once, as a single
            // string.
            return FormatPayload(commands.ToString());
        }

        /// <summary>
        /// Always deletes RequireUpdateApproval first, then deletes the ApprovedUpdates child of
        /// each classification whose flag is "true". For example, a group with only
        /// AutoApproveSecurityUpdates set to "true" yields two Delete nodes.
        /// </summary>
        private StringBuilder GetAutoApprovedRemovePayload(Dictionary<string,string> settings)
        {
            StringBuilder commands = new StringBuilder();
            commands.Append(PayloadXsdHelper.DeleteNodeSerializer(VendorUpdateApprovalRequired, GetTransactionIdentifier()));

            // The classifications are checked in the same order AutoApprovedUpdatesSetting uses on
            // install, and each enabled one draws its own identifier.
            if (IsSettingValueEnabled(settings, AutoApproveApplicationUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, ApplicationClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveConnectorUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, ConnectorsClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveCriticalUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, CriticalUpdatesClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveDefinationUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, DefinitionUpdatesClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveDeveloperKitUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, DeveloperKitsClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveFeaturePackUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, FeaturePacksClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveGuidanceUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, GuidanceClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveSecurityUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, SecurityUpdatesClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveServicePackUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, ServicePacksClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveToolUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, ToolsClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveUpdateRollupsKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, UpdateRollupsClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveGeneralUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, UpdatesClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveDriversKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, DriversClassificationGuid), GetTransactionIdentifier()));
            }

            if (IsSettingValueEnabled(settings, AutoApproveFeatureUpdatesKey))
            {
                commands.Append(PayloadXsdHelper.DeleteNodeSerializer(string.Format(VendorApprovedUpdates, FeatureUpdatesClassificationGuid), GetTransactionIdentifier()));
            }

            return commands;
        }

        /// <summary>
        /// Builds the payload based on the settings specifeid in each payload group.
        /// </summary>
        /// <param name="payloadGroup">Triggered setting group which contains key, value pair where key is the profile setting name and value is the corresponding setting value.</param>
        /// <param name="deviceContext">The device details</param>
        /// <returns>payload body</returns>
        private string BuildPayloadBody(Dictionary<string, string> payloadGroup, DeviceContext deviceContext)
        {
            // Collects the nodes that are later wrapped in the Atomic block.
            var xml = new StringBuilder();
            // Collects nodes that end up in front of the Atomic block: the three resets below, the
            // RequireUpdateApproval delete, and all classification approval nodes.
            var xmlForSettingsOutsideAtomic = new StringBuilder();
            // These three nodes are built before UpdatesAreManagedBy is checked, and the legacy
            // and skip routes return without using them.
            xmlForSettingsOutsideAtomic.Append(GetDeleteCmdNode(VendorQualityUpdatePolicy));
            xmlForSettingsOutsideAtomic.Append(GetCmdNode(DefaultAllowBuildPreviewValue, VendorSystem,
                MetaDataTypeEnum.Integer, false));
            xmlForSettingsOutsideAtomic.Append(GetDeleteCmdNode(VendorDeliveryOptimization));

            // TryGetValue leaves the variable null when the key is missing, and the blank check
            // below then selects the legacy route.
            payloadGroup.TryGetValue(UpdateManagedByProperty, out string updatesAreManagedByProperty);
            if (string.IsNullOrWhiteSpace(updatesAreManagedByProperty))
            {
                // The legacy route returns only the WSUSServerUrl, ImportantUpdates and
                // WindowsUpdateSource nodes, with no Atomic block and no leading deletes.
                return AddSettingsToXML(payloadGroup);
            }
            if (updatesAreManagedByProperty.Equals(ManagedByConnectorValue))
            {
                return string.Empty;
            }

            // Must run before UpdateXML, because the default branch there looks keys up in
            // payloadSettings.
            AddPayloadSettings(deviceContext);
            UpdateXML(payloadGroup, xml, xmlForSettingsOutsideAtomic, deviceContext);
            // Follows the same prefix rule as GetTransactionIdentifier. The Atomic block's
            // identifier is drawn only after every inner node has taken its own.
            var transactionId = string.IsNullOrEmpty(commandPattern) ?
                                transactionProvider.GetTransactionIdentifier : 
                                string.Format("{0}.{1}", commandPattern, transactionProvider.GetTransactionIdentifier);
            // Example: with prefix "7" and identifier "20", the body becomes
            // <Atomic><CmdID>7.20</CmdID>…</Atomic>, where the inner nodes keep their own CmdIDs.
            xml =  new StringBuilder(string.Format("<Atomic><CmdID>{0}</CmdID>{1}</Atomic>", transactionId, xml));
            // The outside nodes come first in the output, in the order they were appended, and the
            // Atomic block follows them.
            xml = xmlForSettingsOutsideAtomic.Append(xml);
            return FormatPayload(xml.ToString());
        }

        private void AddPayloadSettings(DeviceContext deviceContext)
        {
            // Cleared because the field is reused across groups and calls. Dictionary.Add throws
            // ArgumentException for a key that is already present.
            payloadSettings.Clear();
            // RS7 or later registers twelve restart-notification, detection-frequency, dual-scan
            // and download-limit settings.
            if (deviceContext.ModelFamily >= ModelFamily.RS7)
            {
                payloadSettings.Add(ActiveHoursMaxRangeKey, ActiveHoursMaxRange);
                payloadSettings.Add(AutoRestartDeadlinePeriodKey, AutoRestartDeadlinePeriodInDays);
                payloadSettings.Add(AutoRestartNotificationScheduleKey, AutoRestartNotificationSchedule);
                payloadSettings.Add(AutoRestartRequiredNotificationDismissalKey, AutoRestartRequiredNotificationDismissal);
                payloadSettings.Add(EngagedRestartDeadlineKey, EngagedRestartDeadline);
                payloadSettings.Add(EngagedRestartSnoozeScheduleKey, EngagedRestartSnoozeSchedule);
                payloadSettings.Add(ScheduleRestartWarningKey, ScheduleRestartWarning);
                payloadSettings.Add(ScheduleImminentRestartWarningKey, ScheduleImminentRestartWarning);
                payloadSettings.Add(DetectionFrequencyKey, DetectionFrequency);
                payloadSettings.Add(IgnoreMOAppDownloadLimitKey, IgnoreMOAppDownloadLimit);
                payloadSettings.Add(AllowDualScanForDeferralPoliciesKey, AllowDualScanForDeferralPolicies);
                payloadSettings.Add(IgnoreMOUpdateDownloadLimitKey, IgnoreMOUpdateDownloadLimit);
            }

            // The OS build is compared as a number, so build 14393 and every later build qualify
            // for the active-hours, driver-exclusion and service settings.
            if (deviceContext.OSBuildVersion >= 14393)
            {
                payloadSettings.Add(ActiveHoursEndKey, ActiveHoursEnd);
                payloadSettings.Add(ActiveHoursStartKey, ActiveHoursStart);
                payloadSettings.Add(ExcludeWUDriversInQualityUpdateKey, ExcludeWUDriversInQualityUpdate);
                payloadSettings.Add(AllowMUUpdateKey, AllowMUUpdate);
            }

            // _19H1 or later adds the three feature-update restart settings.
            if (deviceContext.ModelFamily >= ModelFamily._19H1)
            {
                payloadSettings.Add(AutoRestartDeadlinePeriodInDaysForFeatureUpdatesKey, AutoRestartDeadlinePeriodInDaysForFeatureUpdates);
                payloadSettings.Add(EngagedRestartDeadlineForFeatureUpdatesKey, EngagedRestartDeadlineForFeatureUpdates);
                payloadSettings.Add(EngagedRestartSnoozeScheduleForFeatureUpdatesKey, EngagedRestartSnoozeScheduleForFeatureUpdates);
            }

            payloadSettings.Add(AllowUpdateServiceKey, VendorUpdateAllowUpdateService);
            payloadSettings.Add(InstallSignedUpdatesFromThirdPartyEntitiesKey, VendorUpdateAllowNonMicrosoftSignedUpdate);
            payloadSettings.Add(InsiderBuildsKey, VendorSystem);
        }

        /// <summary>
        /// Walks every key of the group, turns boolean text into "1" or "0", and dispatches on the
        /// key. Nodes go into xml, inside the Atomic block, or into xmlForSettingsOutsideAtomic,
        /// ahead of it, depending on the setting.
        /// </summary>
        private void UpdateXML(Dictionary<string, string> payloadGroup, StringBuilder xml, StringBuilder xmlForSettingsOutsideAtomic, DeviceContext deviceContext)
        {
            foreach (var payloadSetting in payloadGroup)
            {
                // The conversion ignores case. For example, "True" becomes "1", "FALSE" becomes
                // "0", and "30" passes through unchanged.
                var settingNotFalse = payloadSetting.Value.ToLower().Equals("false") ? "0" : payloadSetting.Value;
                var data = payloadSetting.Value.ToLower().Equals("true") ? "1" : settingNotFalse;

                // Read before the switch at every step, so both pause fields already hold this
                // group's values when any case reads them, whatever order the dictionary yields
                // its keys in.
                payloadGroup.TryGetValue(PauseFeatureUpdatesKey, out pauseFeatureUpdates);
                payloadGroup.TryGetValue(PauseQualityUpdatesKey, out pauseQualityUpdates);
                switch (payloadSetting.Key)
                {
                    // Only the server URL is handled here. The branch readiness level that depends
                    // on UpdateSource is written from the UpdateBranch case.
                    case UpdateSourceKey:
                        UpdateSourceSetting(payloadGroup, xml, data);
                        break;
                    // Deferral and pause nodes are emitted only through this case, so a group
                    // without an UpdateBranch key writes none of them.
                    case UpdateBranchKey:
                        UpdateBranchSetting(payloadGroup, xml, data, deviceContext.OSBuildVersion);
                        break;
                    // Receives the raw value, because AutoUpdatesSetting does its own conversion
                    // and compares the raw text with "3".
                    case AutoUpdatesKey:
                        AutoUpdatesSetting(payloadGroup, xml, payloadSetting.Value);
                        break;
                    // The existing node is deleted ahead of the Atomic block and then added inside
                    // it. The value must parse as an integer, and "true" arrives here as 1.
                    case RequireUpdateApprovalKey:
                        xmlForSettingsOutsideAtomic.Append(GetDeleteCmdNode(VendorUpdateApprovalRequired));
                        xml.Append(GetAddCmdNode(int.Parse(data), VendorUpdateApprovalRequired, MetaDataTypeEnum.Integer));
                        break;
                    // Peer-to-peer nodes go inside the Atomic block, unlike the auto-approval
                    // nodes.
                    case PeerToPeerUpdatesKey:
                        PeerToPeerUpdatesSetting(xml, data, payloadGroup, deviceContext.ModelFamily);
                        break;
                    // All classification approval nodes go ahead of the Atomic block.
                    case AutoApprovedUpdatesKey:
                        AutoApprovedUpdatesSetting(xmlForSettingsOutsideAtomic, data, payloadGroup);
                        break;
                    // Needs RS7 or later and a pause value that is neither blank nor "-1".
                    // Otherwise no start-time node is written, even when a date is supplied.
                    case PauseFeatureUpdatesStartTimeKey:
                        if (deviceContext.ModelFamily < ModelFamily.RS7 || string.IsNullOrWhiteSpace(pauseFeatureUpdates) || pauseFeatureUpdates.Equals("-1"))
                        {
                            break;
                        }
                        xml.Append(GetCmdNode(Convert.ToDateTime(data).ToString(PauseStartTimeFormat), PauseFeatureUpdatesStartTime, MetaDataTypeEnum.String));
                        break;
                    case PauseQualityUpdatesStartTimeKey:
                        if (deviceContext.ModelFamily < ModelFamily.RS7 || string.IsNullOrWhiteSpace(pauseQualityUpdates) || pauseQualityUpdates.Equals("-1"))
                        {
                            break;
                        }
                        xml.Append(GetCmdNode(Convert.ToDateTime(data).ToString(PauseStartTimeFormat), PauseQualityUpdatesStartTime, MetaDataTypeEnum.String));
                        break;
                        
                    // Keys read by other cases, such as ServerUrl, ScheduleInstallDay, the
                    // deferral keys, the AutoApprove flags and the delivery optimization keys,
                    // also fall through to here. They are ignored because payloadSettings does not
                    // hold them.
                    default:
                        AppendSettingFromDictionary(payloadSetting.Key, data, xml);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes a Replace node for a key only when payloadSettings holds it, using the registered
        /// path and the value as an integer.
        /// </summary>
        private void AppendSettingFromDictionary(string key, string data, StringBuilder xml)
        {
            if (payloadSettings.ContainsKey(key))
            {
                // int.Parse throws FormatException for a value that is not an integer once
                // true/false conversion has run.
                int val = int.Parse(data);

                // Inverts the value for the dual-scan node: "0" becomes 1 and any other value
                // becomes 0. For example, "true" arrives as "1" and is written as 0.
                if (key.Equals(AllowDualScanForDeferralPoliciesKey))
                {
                    val = data == "0" ? 1 : 0;
                }

                xml.Append(GetCmdNode(val, payloadSettings[key],
                    MetaDataTypeEnum.Integer));
            }
        }

        /// <summary>
        /// Called with the converted value, so anything other than "0" turns approvals on,
        /// including "1" from "true". When approvals are on, each of the fourteen helpers below
        /// appends exactly one node, either an Add or a Delete. When the value is "0", none are
        /// appended.
        /// </summary>
        private void AutoApprovedUpdatesSetting(StringBuilder xmlForSettingsOutsideAtomic, string data, Dictionary<string, string> payloadGroup)
        {
            if (!data.Equals("0"))
            {
                var approvedClassifications = new List<DeviceUpdateClassification>();
                // Supplies the classification records whose GUIDs build the Add paths. Each
                // helper's First call throws when its classification is not in this list.
                var listOfClassifications = DeviceUpdateClassificationHelper.GetDeviceUpdateClassifications();
                AutoApproveApplicationUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveConnectorUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications, approvedClassifications);
                AutoApproveCriticalUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications, approvedClassifications);
                AutoApproveDefinationUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveDeveloperKitUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveFeaturePackUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveGuidanceUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveSecurityUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveServicePackUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveToolUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveUpdateRollups(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveGeneralUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveDrivers(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
                AutoApproveFeatureUpdates(xmlForSettingsOutsideAtomic, payloadGroup, listOfClassifications,
                    approvedClassifications);
            }
        }

        /// <summary>
        /// Shared pattern for every classification helper: a flag of "true" adds an empty
        /// Node-typed Add at the ApprovedUpdates child, strips empty Data elements and records the
        /// classification. Any other value, or a missing flag, deletes that child instead.
        /// </summary>
        private void AutoApproveFeatureUpdates(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveFeatureUpdatesKey, out string settingNotFalse);
            // For example, "TRUE" gives "1" and takes the add branch, while "yes", "1" or a
            // missing key gives "0" and takes the delete branch.
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.FeatureUpdates)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                // The replacement runs over the whole builder, so it removes every "<Data />"
                // already appended there, not only the one in the node just added.
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.FeatureUpdates));
                return;
            }
            // The delete branch uses the FeatureUpdatesClassificationGuid constant instead of
            // looking the GUID up in the list.
            xmlForSettingsOutsideAtomic.Append(GetDeleteCmdNode(string.Format(VendorApprovedUpdates, FeatureUpdatesClassificationGuid)));
        }

        /// <summary>
        /// Follows the AutoApproveFeatureUpdates pattern for the Drivers classification. Its delete
        /// branch also uses a constant GUID, DriversClassificationGuid.
        /// </summary>
        private void AutoApproveDrivers(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications,
            List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveDriversKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Drivers)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Drivers));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(
                GetDeleteCmdNode(string.Format(VendorApprovedUpdates, DriversClassificationGuid)));
        }

        /// <summary>
        /// Follows the same pattern for the Updates classification, read from the
        /// AutoApproveGeneralUpdates flag. Its delete branch uses the UpdatesClassificationGuid
        /// constant.
        /// </summary>
        private void AutoApproveGeneralUpdates(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications,
            List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveGeneralUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Updates)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Updates));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(
                GetDeleteCmdNode(string.Format(VendorApprovedUpdates, UpdatesClassificationGuid)));
        }

        /// <summary>
        /// Follows the same pattern for UpdateRollups. Here the delete branch takes its GUID from
        /// the classification list, just as the add branch does.
        /// </summary>
        private void AutoApproveUpdateRollups(StringBuilder xmlForSettingsOutsideAtomic, Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveUpdateRollupsKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.UpdateRollups)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.UpdateRollups));
                return;
            }
            xmlForSettingsOutsideAtomic.Append(GetDeleteCmdNode(string.Format(VendorApprovedUpdates,listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.UpdateRollups).UpdateClassificationGuid)));
        }

        /// <summary>
        /// Follows the same pattern for Tools, taking the GUID from the list in both branches.
        /// </summary>
        private void AutoApproveToolUpdates(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveToolUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Tools)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Tools));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(
                GetDeleteCmdNode(string.Format(VendorApprovedUpdates, listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Tools).UpdateClassificationGuid)));
        }

        /// <summary>
        /// Follows the same pattern for ServicePacks, taking the GUID from the list in both
        /// branches.
        /// </summary>
        private void AutoApproveServicePackUpdates(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveServicePackUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.ServicePacks)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.ServicePacks));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(
                GetDeleteCmdNode(string.Format(VendorApprovedUpdates, listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.ServicePacks).UpdateClassificationGuid)));
        }

        /// <summary>
        /// Follows the same pattern for SecurityUpdates, taking the GUID from the list in both
        /// branches.
        /// </summary>
        private void AutoApproveSecurityUpdates(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveSecurityUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.SecurityUpdates)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.SecurityUpdates));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(
                GetDeleteCmdNode(string.Format(VendorApprovedUpdates, listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.SecurityUpdates).UpdateClassificationGuid)));
        }

        /// <summary>
        /// Follows the same pattern for Guidance, taking the GUID from the list in both branches.
        /// </summary>
        private void AutoApproveGuidanceUpdates(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveGuidanceUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Guidance)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Guidance));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(
                GetDeleteCmdNode(string.Format(VendorApprovedUpdates, listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Guidance).UpdateClassificationGuid)));
        }

        /// <summary>
        /// Follows the same pattern for FeaturePacks, taking the GUID from the list in both
        /// branches.
        /// </summary>
        private void AutoApproveFeaturePackUpdates(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveFeaturePackUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.FeaturePacks)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.FeaturePacks));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(
                GetDeleteCmdNode(string.Format(VendorApprovedUpdates, listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.FeaturePacks).UpdateClassificationGuid)));
        }

        /// <summary>
        /// Follows the same pattern for DeveloperKits, taking the GUID from the list in both
        /// branches.
        /// </summary>
        private void AutoApproveDeveloperKitUpdates(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveDeveloperKitUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.DeveloperKits)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.DeveloperKits));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(
                GetDeleteCmdNode(string.Format(VendorApprovedUpdates, listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.DeveloperKits).UpdateClassificationGuid)));
        }

        /// <summary>
        /// Follows the same pattern for DefinitionUpdates, read from the
        /// AutoApproveDefinationUpdates flag, and takes the GUID from the list in both branches.
        /// </summary>
        private void AutoApproveDefinationUpdates(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveDefinationUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.DefinitionUpdates)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.DefinitionUpdates));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(
                GetDeleteCmdNode(string.Format(VendorApprovedUpdates, listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.DefinitionUpdates).UpdateClassificationGuid)));
        }

        private void AutoApproveCriticalUpdates(StringBuilder xmlForSettingsOutsideAtomic,
            Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveCriticalUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.CriticalUpdates)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.CriticalUpdates));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(
                GetDeleteCmdNode(string.Format(VendorApprovedUpdates, listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.CriticalUpdates).UpdateClassificationGuid)));
        }

        /// <summary>
        /// Follows the same pattern for Connectors, converting the listed GUID with ToString before
        /// formatting it into the path.
        /// </summary>
        private void AutoApproveConnectorUpdates(StringBuilder xmlForSettingsOutsideAtomic, Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveConnectorUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Connectors)
                            .UpdateClassificationGuid.ToString()), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Connectors));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(GetDeleteCmdNode(string.Format(VendorApprovedUpdates, listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Connectors).UpdateClassificationGuid.ToString())));
        }

        /// <summary>
        /// Follows the same pattern for Application, converting the listed GUID with ToString in
        /// both branches.
        /// </summary>
        private void AutoApproveApplicationUpdates(StringBuilder xmlForSettingsOutsideAtomic, Dictionary<string, string> payloadGroup, List<DeviceUpdateClassification> listOfClassifications, List<DeviceUpdateClassification> listOfApprovedClassifications)
        {
            payloadGroup.TryGetValue(AutoApproveApplicationUpdatesKey, out string settingNotFalse);
            var data = settingNotFalse != null && settingNotFalse.ToLower().Equals("true") ? "1" : "0";
            if (!data.Equals("0"))
            {
                xmlForSettingsOutsideAtomic.Append(GetAddCmdNode(string.Empty,
                    string.Format(VendorApprovedUpdates,
                        listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Application)
                            .UpdateClassificationGuid), MetaDataTypeEnum.Node));
                xmlForSettingsOutsideAtomic.Replace("<Data />", string.Empty);
                listOfApprovedClassifications.Add(
                    listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Application));
                return;
            }

            xmlForSettingsOutsideAtomic.Append(GetDeleteCmdNode(string.Format(VendorApprovedUpdates, listOfClassifications.First(x => x.UpdateClassification == UpdateClassification.Application).UpdateClassificationGuid.ToString())));
        }

        /// <summary>
        /// When peer-to-peer updates are on, this builds the list of delivery optimization keys
        /// allowed for the model family and writes each key the group supplies. When they are off,
        /// it writes only DODownloadMode as 0.
        /// </summary>
        private void PeerToPeerUpdatesSetting(StringBuilder xml, string data, Dictionary<string, string> payloadGroup, ModelFamily model)
        {
            if (!data.Equals("0"))
            {
                // Must come before any lookup below, because both the drive-location write and
                // GetXmlForPeerToPeerSettings index peerToPeerLocURIs.
                AddLocUriForP2PSetting();
                var deliveryOptimizationSettings = new List<string>
                {
                    DeliveryOptimizationDownloadModeKey,
                    DeliveryOptimizationMaxCacheAgeKey,
                    DeliveryOptimizationMaxCacheSizeKey
                };
                // The upload bandwidth key is added only for families below _20H1.
                if (model < ModelFamily._20H1)
                {
                    deliveryOptimizationSettings.Add(DeliveryOptimizationMaxUploadBandwidthKey);
                }
                // For a family that is RS7 or later and below _20H1, the list holds 3 + 1 + 8 + 2
                // = 14 keys, plus GroupIds when group limiting is on. For a family at _20H1 or
                // later that is also at RS7 or later, the list holds 3 + 8 = 11 keys.
                if (model >= ModelFamily.RS7)
                {
                    deliveryOptimizationSettings.Add(AllowVpnPeerCachingKey);
                    deliveryOptimizationSettings.Add(MaximumAllowedCacheSizeKey);
                    deliveryOptimizationSettings.Add(MinimumBatteryRequiredForPeerUploadsKey);
                    deliveryOptimizationSettings.Add(MinimumDiskSizeForDeviceToUsePeerCachingKey);
                    deliveryOptimizationSettings.Add(MinimumRAMForDeviceToUsePeerCachingKey);
                    deliveryOptimizationSettings.Add(MinimumContentFileSizeThatCanUsePeerCachingKey);
                    deliveryOptimizationSettings.Add(MinimumQosForBackgroundDownloadsKey);
                    deliveryOptimizationSettings.Add(MonthlyUploadDataCapKey);
                    // The two download bandwidth keys need both RS7 or later and a family below
                    // _20H1.
                    if (model < ModelFamily._20H1)
                    {
                        deliveryOptimizationSettings.Add(MaximumDownloadBandwidthThatADeviceWillUseKey);
                        deliveryOptimizationSettings.Add(MaximumDownloadBandwidthAsAPercentageOfTotalAvailableKey);
                    }
                    // GroupIds is added only when the limit flag reads "true", ignoring case.
                    // Without it, a supplied GroupIds value is not written.
                    payloadGroup.TryGetValue(LimitPeerUsageToMembersWithTheSameGroupIdKey, out string groupIdsSettingValue);
                    if (groupIdsSettingValue != null && groupIdsSettingValue.Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        deliveryOptimizationSettings.Add(GroupIdsKey);
                    }
                    // The cache drive is written as a string straight into the Atomic body, ahead
                    // of all list-driven nodes.
                    payloadGroup.TryGetValue(DriveLocationUsedForPeerCacheKey, out string peerCacheSettingValue);
                    if (!string.IsNullOrWhiteSpace(peerCacheSettingValue))
                    {
                        xml.Append(GetCmdNode(peerCacheSettingValue, peerToPeerLocURIs[DriveLocationUsedForPeerCacheKey], MetaDataTypeEnum.String));
                    }
                }

                // Keys are written in list order, and a key the group does not supply produces
                // nothing.
                AppendDeliveryOptimizationSettings(deliveryOptimizationSettings, xml, payloadGroup);

                return;
            }

            // Turning peer-to-peer updates off writes only this one node. The other delivery
            // optimization nodes are left as they are.
            xml.Append(GetCmdNode(0, VendorDeliveryDoDownloadMode, MetaDataTypeEnum.Integer));
        }

        private void AppendDeliveryOptimizationSettings(List<string> deliveryOptimizationSettings, StringBuilder xml, Dictionary<string, string> payloadGroup)
        {
            foreach (var setting in deliveryOptimizationSettings)
            {
                xml.Append(GetXmlForPeerToPeerSettings(payloadGroup, setting));
            }
        }

        /// <summary>
        /// Cleared first because Add throws on a duplicate key and the field survives across
        /// groups. It then holds sixteen key-to-path entries, which cover every key
        /// PeerToPeerUpdatesSetting can put in its list.
        /// </summary>
        private void AddLocUriForP2PSetting()
        {
            peerToPeerLocURIs.Clear();
            peerToPeerLocURIs.Add(DeliveryOptimizationDownloadModeKey, VendorDeliveryDoDownloadMode);
            peerToPeerLocURIs.Add(DeliveryOptimizationMaxCacheAgeKey, VendorDeliveryDoMaxCacheAge);
            peerToPeerLocURIs.Add(DeliveryOptimizationMaxCacheSizeKey, VendorDeliveryDoMaxCacheSize);
            peerToPeerLocURIs.Add(DeliveryOptimizationMaxUploadBandwidthKey, VendorDeliveryDoMaxUploadBandwidth);
            peerToPeerLocURIs.Add(AllowVpnPeerCachingKey, VendorDeliveryAllowVPNPeerCaching);
            peerToPeerLocURIs.Add(MaximumAllowedCacheSizeKey, VendorDeliveryDoAbsoluteMaxCacheSize);
            peerToPeerLocURIs.Add(MinimumBatteryRequiredForPeerUploadsKey, VendorDeliveryDoMinBatteryPercentageAllowedToUpload);
            peerToPeerLocURIs.Add(MinimumDiskSizeForDeviceToUsePeerCachingKey, VendorDeliveryDoMinDiskSizeAllowedToPeer);
            peerToPeerLocURIs.Add(MinimumRAMForDeviceToUsePeerCachingKey, VendorDeliveryDoMinRAMAllowedToPeer);
            peerToPeerLocURIs.Add(MinimumContentFileSizeThatCanUsePeerCachingKey, VendorDeliveryDoMinFileSizeToCache);
            peerToPeerLocURIs.Add(DriveLocationUsedForPeerCacheKey, VendorDeliveryDoModifyCacheDrive);
            peerToPeerLocURIs.Add(MaximumDownloadBandwidthThatADeviceWillUseKey, VendorDeliveryDoMaxDownloadBandwidth);
            peerToPeerLocURIs.Add(MaximumDownloadBandwidthAsAPercentageOfTotalAvailableKey, VendorDeliveryDoPercentageMaxDownloadBandwidth);
            peerToPeerLocURIs.Add(MinimumQosForBackgroundDownloadsKey, VendorDeliveryDoMinBackgroundQos);
            peerToPeerLocURIs.Add(MonthlyUploadDataCapKey, VendorDeliveryDoMonthlyUploadDataCap);
            peerToPeerLocURIs.Add(GroupIdsKey, VendorDeliveryDoGroupId);
        }

        private string GetXmlForPeerToPeerSettings(Dictionary<string, string> payloadGroup, string setting)
        {
            var xml = new StringBuilder();
            payloadGroup.TryGetValue(setting, out string providedSetting);
            // Lowercasing here is culture-invariant. A missing key leaves both values null, and
            // the blank check below then writes nothing.
            var settingNotFalse = providedSetting != null && providedSetting.ToLowerInvariant().Equals("false") ? "0" : providedSetting;
            var data = providedSetting != null && providedSetting.ToLowerInvariant().Equals("true") ? "1" : settingNotFalse;
            // The indexer throws KeyNotFoundException for a setting that has no registered path.
            var locUri = peerToPeerLocURIs[setting];
            if (!string.IsNullOrWhiteSpace(data) && !string.IsNullOrWhiteSpace(locUri))
            {
                if (setting.Equals(GroupIdsKey))
                {
                    // Only the text before the first comma is sent. For example, "g1,g2" writes
                    // "g1".
                    xml.Append(GetCmdNode(data.Split(',')[0], locUri, MetaDataTypeEnum.String));
                }
                else
                {
                    // Every other delivery optimization value must parse as an integer, so "true"
                    // is written as 1 and a value such as "10" as 10.
                    xml.Append(GetCmdNode(int.Parse(data), locUri, MetaDataTypeEnum.Integer));
                }
            }

            return xml.ToString();
        }


        /// <summary>
        /// Writes AllowAutoUpdate from the converted value and, for the schedule option, the
        /// install day and time when each is present.
        /// </summary>
        private void AutoUpdatesSetting(Dictionary<string, string> payloadGroup, StringBuilder xml, string settingValue)
        {
            var settingNotFalse = settingValue.ToLower().Equals("false") ? "0" : settingValue;
            var data = settingValue.ToLower().Equals("true") ? "1" : settingNotFalse;
            // int.Parse throws for text that is not boolean and not an integer. For example, "3"
            // is written as 3.
            xml.Append(GetCmdNode(int.Parse(data), VendorUpdateAllowAutoUpdate, MetaDataTypeEnum.Integer));
            // The comparison uses the raw value, so only the exact text "3" triggers the schedule
            // nodes.
            if (settingValue.Equals(AutoUpdatesAutoInstallAndScheduleSelectionValue))
            {
                payloadGroup.TryGetValue(ScheduledInstallDayKey, out string scheduledInstallDay);
                payloadGroup.TryGetValue(ScheduledInstallTimeKey, out string scheduledInstallTime);
                if (!string.IsNullOrWhiteSpace(scheduledInstallDay))
                {
                    // The day and the time are each written independently, when non-blank, and
                    // each must parse as an integer.
                    xml.Append(GetCmdNode(int.Parse(scheduledInstallDay), VendorUpdateScheduledInstallDay, MetaDataTypeEnum.Integer));
                }
                if (!string.IsNullOrWhiteSpace(scheduledInstallTime))
                {
                    xml.Append(GetCmdNode(int.Parse(scheduledInstallTime), VendorUpdateScheduledInstallTime, MetaDataTypeEnum.Integer));
                }
            }
        }

        /// <summary>
        /// Writes BranchReadinessLevel when the conditions allow it, then always continues to the
        /// deferral and pause nodes through UpdateSettings.
        /// </summary>
        private void UpdateBranchSetting(Dictionary<string, string> payloadGroup, StringBuilder xml, string updateBranch, int osBuildVersion)
        {
            payloadGroup.TryGetValue(UpdateSourceKey, out string updateSource);
            // When UpdateSource is missing, no readiness level is written, but the deferral and
            // pause settings still run.
            if (updateSource != null)
            {
                // The readiness level is written only when UpdateSource is "1" and the build is
                // 14393 or later.
                if (updateSource.Equals(LatestUpdatesFromMicrosoftValue) && osBuildVersion >= 14393)
                {
                    // Example: branch "2" on build 18362 becomes "1" and maps to
                    // SemiAnnualChannelTargeted, while on build 17134 it stays "2" and maps to
                    // SemiAnnualChannel.
                    if (updateBranch.Equals(SemiAnnualChannelValue) && osBuildVersion >= 18362)
                    {
                        updateBranch = SemiAnnualChannelTargetedValue;
                    }

                    var val = GetBranchReadinessStringValue(updateBranch);
                    // The enum member is written as its integer value, and Unknown is written too
                    // when the branch text matched no option.
                    xml.Append(GetCmdNode((int)val, VendorUpdateSelectionLevel, MetaDataTypeEnum.Integer));
                }
            }

            UpdateSettings(payloadGroup, xml, osBuildVersion);
        }
        
        /// <summary>
        /// Chooses the deferral scheme by OS build. The two build checks are complementary, so
        /// exactly one scheme runs.
        /// </summary>
        private void UpdateSettings(Dictionary<string, string> payloadGroup, StringBuilder xml, int osBuildVersion)
        {
            // Below 14393, RequireDeferUpgrade is always written. Each legacy period follows it
            // when it is non-blank and not "-1".
            if (osBuildVersion < 14393)
            {
                payloadGroup.TryGetValue(DeferNewFeaturesKey, out string deferFeaturePeriod);
                payloadGroup.TryGetValue(DeferNewUpdatesKey, out string deferQualityPeriod);
                payloadGroup.TryGetValue(PostponeDeferralsKey, out string postponeDeferrals);
                xml.Append(GetCmdNode(RequireDeferUpgrade, VendorUpdateDeferralRequired,
                    MetaDataTypeEnum.Integer));
                if (!string.IsNullOrWhiteSpace(deferFeaturePeriod) && !deferFeaturePeriod.Equals("-1"))
                {
                    xml.Append(GetCmdNode(int.Parse(deferFeaturePeriod), VendorDeferUpgradePeriod,
                        MetaDataTypeEnum.Integer));
                }

                if (!string.IsNullOrWhiteSpace(deferQualityPeriod) && !deferQualityPeriod.Equals("-1"))
                {
                    xml.Append(GetCmdNode(int.Parse(deferQualityPeriod), VendorDeferUpdatePeriod,
                        MetaDataTypeEnum.Integer));
                }

                if (!string.IsNullOrWhiteSpace(postponeDeferrals) && !postponeDeferrals.Equals("-1"))
                {
                    xml.Append(GetCmdNode(int.Parse(postponeDeferrals), VendorPauseDeferrals,
                        MetaDataTypeEnum.Integer));
                }
            }

            // Builds 14393 and later take the day-based deferral and pause nodes instead.
            if (osBuildVersion >= 14393)
            {
                UpdateSettingBasedOnOSVersion(payloadGroup, xml);
            }
        }

        /// <summary>
        /// Relies on the pause fields that UpdateXML set earlier for this group. The deferral day
        /// values are written whenever they are non-blank, while the pause values are additionally
        /// skipped when they are "-1".
        /// </summary>
        private void UpdateSettingBasedOnOSVersion(Dictionary<string, string> payloadGroup, StringBuilder xml)
        {
            payloadGroup.TryGetValue(DeferFeatureUpdatesPeriodInDaysKey, out string deferFeatureUpdatesPeriodInDays);
            payloadGroup.TryGetValue(DeferQualityUpdatesPeriodInDaysKey, out string deferQualityUpdatesPeriodInDays);
            if (!string.IsNullOrWhiteSpace(deferFeatureUpdatesPeriodInDays))
            {
                xml.Append(GetCmdNode(int.Parse(deferFeatureUpdatesPeriodInDays), VendorDeferFeatureUpdatesPeriodInDays, MetaDataTypeEnum.Integer));
            }

            if (!string.IsNullOrWhiteSpace(deferQualityUpdatesPeriodInDays))
            {
                xml.Append(GetCmdNode(int.Parse(deferQualityUpdatesPeriodInDays), VendorDeferQualityUpdatesPeriodInDays, MetaDataTypeEnum.Integer));
            }

            if (!string.IsNullOrWhiteSpace(pauseFeatureUpdates) && !pauseFeatureUpdates.Equals("-1"))
            {
                xml.Append(GetCmdNode(int.Parse(pauseFeatureUpdates), VendorPauseFeatureUpdates, MetaDataTypeEnum.Integer));
            }

            if (!string.IsNullOrWhiteSpace(pauseQualityUpdates) && !pauseQualityUpdates.Equals("-1"))
            {
                xml.Append(GetCmdNode(int.Parse(pauseQualityUpdates), VendorPauseQualityUpdates, MetaDataTypeEnum.Integer));
            }
        }

        /// <summary>
        /// Maps the branch option text to a BranchReadinessLevel member. Any other text, such as
        /// "6" or an empty string, gives Unknown.
        /// </summary>
        private BranchReadinessLevel GetBranchReadinessStringValue(string updateBranch)
        {
            switch (updateBranch)
            {
                case SemiAnnualChannelTargetedValue:
                    {
                        return BranchReadinessLevel.SemiAnnualChannelTargeted;
                    }

                case SemiAnnualChannelValue:
                    {
                        return BranchReadinessLevel.SemiAnnualChannel;
                    }

                case PreviewBuildsValue:
                    {
                        return BranchReadinessLevel.InsiderBuildFast;
                    }

                case PreviewBuildsSkipAheadValue:
                    {
                        return BranchReadinessLevel.InsiderBuildSlow;
                    }

                case CurrentBranchValue:
                    {
                        return BranchReadinessLevel.InsiderBuildRelease;
                    }
                default:
                    return BranchReadinessLevel.Unknown;
            }
        }

        /// <summary>
        /// Acts only on source "2" with a non-blank ServerUrl, writing AllowUpdateService as 1 and
        /// then the URL as a string.
        /// </summary>
        private void UpdateSourceSetting(Dictionary<string, string> payloadGroup, StringBuilder xml, string updateSourceValue)
        {
            if (updateSourceValue.Equals(WindowsUpdateServerValue))
            {
                payloadGroup.TryGetValue(ServerUrlKey, out string serverUrl);
                if (!string.IsNullOrWhiteSpace(serverUrl))
                {
                    xml.Append(GetCmdNode(AllowUpdateService, VendorUpdateAllowUpdateService, MetaDataTypeEnum.Integer));
                    xml.Append(GetCmdNode(serverUrl, VendorUpdateServiceUrl, MetaDataTypeEnum.String));
                }
            }
        }

        /// <summary>
        /// Legacy route: only WSUSServerUrl, ImportantUpdates and WindowsUpdateSource produce
        /// nodes, and every other key is ignored. No Atomic block or leading deletes are added
        /// here.
        /// </summary>
        private string AddSettingsToXML(Dictionary<string, string> payloadGroup)
        {
            var xml = new StringBuilder();
            foreach (var payloadSetting in payloadGroup)
            {
                // Same true/false conversion as UpdateXML. Only the WindowsUpdateSource case uses
                // the converted value.
                var settingNotFalse = payloadSetting.Value.ToLower().Equals("false") ? "0" : payloadSetting.Value;
                var data = payloadSetting.Value.ToLower().Equals("true") ? "1" : settingNotFalse;

                switch (payloadSetting.Key)
                {
                    // AllowUpdateService and the URL are written from the raw value, with no blank
                    // check.
                    case WSUSServerUrlKey:
                        xml.Append(GetCmdNode(AllowUpdateService, VendorUpdateAllowUpdateService, MetaDataTypeEnum.Integer));
                        xml.Append(GetCmdNode(payloadSetting.Value, VendorUpdateServiceUrl, MetaDataTypeEnum.String));
                        break;
                    case ImportantUpdatesKey:
                        // Compares the raw value, so "true" falls to the default case and writes
                        // 2.
                        switch (payloadSetting.Value)
                        {
                            case AcceptRecommendedImportantUpdatesFromWindowsUpdateOption:
                                xml.Append(GetCmdNode(1, VendorUpdateAllowAutoUpdate, MetaDataTypeEnum.Integer));
                                break;
                            case DoNotAcceptRecommendedImportantUpdatesFromWindowsUpdateOption:
                                xml.Append(GetCmdNode(0, VendorUpdateAllowAutoUpdate, MetaDataTypeEnum.Integer));
                                break;
                            case ReceiveNotificationWithoutAutoInstallation:
                                xml.Append(GetCmdNode(5, VendorUpdateAllowAutoUpdate, MetaDataTypeEnum.Integer));
                                break;
                            default:
                                xml.Append(GetCmdNode(2, VendorUpdateAllowAutoUpdate, MetaDataTypeEnum.Integer));
                                break;
                        }

                        break;
                    case WindowsUpdateSourceKey:
                        // Compares the converted value, so both "1" and "true" write 0, and any
                        // other value writes 1.
                        xml.Append(data.Equals(WindowsUpdateOnlySourceOption) ?
                            GetCmdNode(DontAllowNonMicrosoftUpdates, VendorUpdateAllowNonMicrosoftSignedUpdate, MetaDataTypeEnum.Integer) :
                            GetCmdNode(AllowNonMicrosoftUpdates, VendorUpdateAllowNonMicrosoftSignedUpdate, MetaDataTypeEnum.Integer));
                        break;
                }
            }
            // The legacy nodes pass through FormatPayload as one string.
            return FormatPayload(xml.ToString());
        }

        /// <summary>
        /// Helper to construct payload by calling function AddNodeSerializer in ProfileBaseCommandProcessor class.
        /// </summary>
        /// <param name="data">value for the specified setting</param>
        /// <param name="locUri">Node of the Syncml that need to be configure on the device.</param>
        /// <param name="type">Type of data that need to be configure on the device.</param>
        /// <param name="isEncodingRequired">Boolean value to check encoding type.</param>
        /// <returns>Payload for the specified data and locUri.</returns>
        private string GetAddCmdNode(object data, string locUri, MetaDataTypeEnum type, bool isEncodingRequired = false)
        {
            // Used only for the RequireUpdateApproval and classification approval nodes. All other
            // settings go through GetCmdNode.
            var transactionIdentifier = GetTransactionIdentifier();
            return AddNodeSerializer(data, locUri, type, isEncodingRequired, transactionIdentifier);
        }

        /// <summary>
        /// Helper to construct remove node payload by calling function DeleteNodeSerializer in PayloadXsdHelper class.
        /// </summary>
        /// <param name="data">LocUri Data that needs to be deleted.</param>
        /// <returns>Payload for the specified data and locUri.</returns>
        private string GetDeleteCmdNode(string data)
        {
            // Each delete draws its own identifier, so building a delete node advances the
            // provider just as any other node does.
            var transactionIdentifier = GetTransactionIdentifier();
            return PayloadXsdHelper.DeleteNodeSerializer(data, transactionIdentifier);
        }

        /// <summary>
        /// Helper to construct payload by calling function ReplaceNodeSerializer in ProfileBaseCommandProcessor class.
        /// </summary>
        /// <param name="data">value for the specified setting</param>
        /// <param name="locUri">Node of the Syncml that need to be configure on the device.</param>
        /// <param name="type">Type of data that need to be configure on the device.</param>
        /// <param name="isEncodingRequired">Boolean value to check encoding type.</param>
        /// <returns>Payload for the specified data and locUri.</returns>
        private string GetCmdNode(object data, string locUri, MetaDataTypeEnum type, bool isEncodingRequired = false) => ReplaceNodeSerializer(data, locUri, type, isEncodingRequired, GetTransactionIdentifier());

        private bool IsSettingNotNull(Dictionary<string,string> payloadSettings, string key)
        {
            // Only a missing key or a null value counts as unset, so an empty string counts as
            // set.
            return payloadSettings.ContainsKey(key) && payloadSettings[key] != null;
        }

        private bool IsSettingValueEnabled(Dictionary<string, string> payloadSettings, string key)
        {
            // Compares with "true", ignoring case. "1", "yes" or an empty value count as not
            // enabled.
            return payloadSettings.ContainsKey(key) && payloadSettings[key].Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Method to get transaction identifier
        /// </summary>
        /// <returns>Return trnasaction identifier</returns>
        private string GetTransactionIdentifier()
        {
            // Example: with commandPattern "7" and a provider identifier of "12", the result is
            // "7.12". With an empty pattern it is just "12".
            return string.IsNullOrEmpty(commandPattern) ? 
                transactionProvider.GetTransactionIdentifier: 
                $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}";
        }

    }
}
