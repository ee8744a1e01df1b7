namespace LanvaRen.UEM.SyncML.Generator.Profiles.Enum
{
    /// <summary>
    /// Antivirus payload keys and the Defender policy node names they are written to. A key that
    /// is itself a node name stands for both; the Allow*, Disable* and other node-only names are
    /// the targets of keys with a different name.
    /// </summary>
    public static class AntivirusSetting
    {
        // Payload keys.
        public const string RealTimeMonitoring = nameof(RealTimeMonitoring);
        public const string ArchiveScanning = nameof(ArchiveScanning);
        public const string EmailScanning = nameof(EmailScanning);
        public const string UiLockdown = nameof(UiLockdown);
        public const string BehaviorMonitoring = nameof(BehaviorMonitoring);
        public const string IntrusionPreventionSystem = nameof(IntrusionPreventionSystem);
        public const string ScanMappedNetworkDrives = nameof(ScanMappedNetworkDrives);
        public const string RemovableDriveScanning = nameof(RemovableDriveScanning);
        public const string QuarantinePurgeItemsAfterDelay = nameof(QuarantinePurgeItemsAfterDelay);
        public const string ScanAvgCpuLoadFactor = nameof(ScanAvgCpuLoadFactor);
        public const string CatchupFullScan = nameof(CatchupFullScan);
        public const string CatchupQuickScan = nameof(CatchupQuickScan);
        public const string ExclusionType = nameof(ExclusionType);
        public const string ExclusionTypeValue = nameof(ExclusionTypeValue);
        public const string FullScanRequired = nameof(FullScanRequired);
        public const string FullScanTime = nameof(FullScanTime);
        public const string FullScanScheduleDay = nameof(FullScanScheduleDay);
        public const string QuickScanRequired = nameof(QuickScanRequired);
        public const string QuickScanTime = nameof(QuickScanTime);

        // Keys named as their policy node.
        public const string CloudBlockLevel = nameof(CloudBlockLevel);
        public const string CloudExtendedTimeout = nameof(CloudExtendedTimeout);
        public const string EnableLowCPUPriority = nameof(EnableLowCPUPriority);
        public const string AllowCloudProtection = nameof(AllowCloudProtection);
        public const string SubmitSamplesConsent = nameof(SubmitSamplesConsent);
        public const string PUAProtection = nameof(PUAProtection);
        public const string AllowIOAVProtection = nameof(AllowIOAVProtection);
        public const string AllowScriptScanning = nameof(AllowScriptScanning);
        public const string AllowOnAccessProtection = nameof(AllowOnAccessProtection);
        public const string AllowScanningNetworkFiles = nameof(AllowScanningNetworkFiles);
        public const string RealTimeScanDirection = nameof(RealTimeScanDirection);
        public const string SignatureUpdateInterval = nameof(SignatureUpdateInterval);
        public const string SignatureUpdateFileSharesSources = nameof(SignatureUpdateFileSharesSources);
        public const string SignatureUpdateFallbackOrder = nameof(SignatureUpdateFallbackOrder);
        public const string CheckForSignaturesBeforeRunningScan = nameof(CheckForSignaturesBeforeRunningScan);

        // Policy node names.
        public const string AllowRealtimeMonitoring = nameof(AllowRealtimeMonitoring);
        public const string AllowArchiveScanning = nameof(AllowArchiveScanning);
        public const string AllowEmailScanning = nameof(AllowEmailScanning);
        public const string AllowUserUIAccess = nameof(AllowUserUIAccess);
        public const string AllowBehaviorMonitoring = nameof(AllowBehaviorMonitoring);
        public const string AllowIntrusionPreventionSystem = nameof(AllowIntrusionPreventionSystem);
        public const string AllowFullScanOnMappedNetworkDrives = nameof(AllowFullScanOnMappedNetworkDrives);
        public const string AllowFullScanRemovableDriveScanning = nameof(AllowFullScanRemovableDriveScanning);
        public const string DaysToRetainCleanedMalware = nameof(DaysToRetainCleanedMalware);
        public const string AvgCPULoadFactor = nameof(AvgCPULoadFactor);
        public const string DisableCatchupFullScan = nameof(DisableCatchupFullScan);
        public const string DisableCatchupQuickScan = nameof(DisableCatchupQuickScan);
        public const string ExcludedPaths = nameof(ExcludedPaths);
        public const string ExcludedExtensions = nameof(ExcludedExtensions);
        public const string ExcludedProcesses = nameof(ExcludedProcesses);
        public const string ScanParameter = nameof(ScanParameter);
        public const string SchduleFullScanTime = "ScheduleScanTime";
        public const string SchduleFullScanDay = "ScheduleScanDay";
        public const string ScheduleQuickScanTime = nameof(ScheduleQuickScanTime);
        public const string ThreatSeverityDefaultAction = nameof(ThreatSeverityDefaultAction);
    }

    /// <summary>
    /// Exclusion type tokens of the ExclusionType setting ("1|3" and so on).
    /// </summary>
    public static class ConsolidatedExclusions
    {
        public const string Paths = "1";
        public const string Extensions = "2";
        public const string Processes = "3";
    }

    /// <summary>
    /// Payload keys holding the default action for each threat severity.
    /// </summary>
    public static class ThreatSeverity
    {
        public const string Low = "LowThreatDefaultAction";
        public const string Moderate = "ModerateThreatDefaultAction";
        public const string High = "HighThreatDefaultAction";
        public const string Severe = "SevereThreatDefaultAction";
    }

    /// <summary>
    /// Values of the Defender ScanParameter node.
    /// </summary>
    public enum ScanParameterValue
    {
        QuickScheduled = 1,
        FullScheduled = 2
    }
}
