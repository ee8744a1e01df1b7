/*
 * Holds Windows Defender policy setting names as string constants beside the path prefix they
 * belong under. Because they are public const, their values are copied into referencing code at
 * build time, so a changed value needs that code rebuilt.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    /// <summary>
    /// Profiles related SyncML constants are kept seperate for SyncML.Generator as Build.Common project 
    /// cannot be referenced in this project.
    /// </summary>
    public static class AntivirusPayloadConstants
    {

        /// <summary>
        /// The trailing slash lets a name be appended directly, giving for example
        /// ./Vendor/MSFT/Policy/Config/Defender/AllowRealtimeMonitoring.
        /// </summary>
        public const string DefenderPrefix = "./Vendor/MSFT/Policy/Config/Defender/";


        /// <summary>
        /// Several constant names differ from their values; the value, not the name, is the setting
        /// string.
        /// </summary>
        public const string RealTimeMonitoring = "AllowRealtimeMonitoring";
        public const string FullScanScheduleDay = "ScheduleScanDay";
        public const string FullScanTime = "ScheduleScanTime";
        public const string QuickScanTime = "ScheduleQuickScanTime";
        public const string ScanAvgCpuLoadFactor = "AvgCPULoadFactor";
        public const string UiLockdown = "AllowUserUIAccess";
        /// <summary>
        /// The value carries a Disable prefix the name lacks, so name and setting read in opposite
        /// senses; CatchupQuickScan is the same.
        /// </summary>
        public const string CatchupFullScan = "DisableCatchupFullScan";
        public const string CatchupQuickScan = "DisableCatchupQuickScan";
        public const string BehaviorMonitoring = "AllowBehaviorMonitoring";
        public const string IntrusionPreventionSystem = "AllowIntrusionPreventionSystem";
        public const string EmailScanning = "AllowEmailScanning";
        public const string ScanMappedNetworkDrives = "AllowFullScanOnMappedNetworkDrives";
        public const string ArchiveScanning = "AllowArchiveScanning";
        public const string RemovableDriveScanning = "AllowFullScanRemovableDriveScanning";
        /// <summary>
        /// Name and value differ entirely here, as with UiLockdown and ScanAvgCpuLoadFactor; match
        /// device settings by value.
        /// </summary>
        public const string QuarantinePurgeItemsAfterDelay = "DaysToRetainCleanedMalware";
        public const string CloudBlockLevel = "CloudBlockLevel";
        public const string CloudExtendedTimeout = "CloudExtendedTimeout";
        public const string EnableLowCPUPriority = "EnableLowCPUPriority";
        public const string PUAProtection = "PUAProtection";
        public const string AllowIOAVProtection = "AllowIOAVProtection";
        public const string AllowOnAccessProtection = "AllowOnAccessProtection";
        public const string AllowCloudProtection = "AllowCloudProtection";
        public const string SubmitSamplesConsent = "SubmitSamplesConsent";
        public const string AllowScriptScanning = "AllowScriptScanning";
        public const string AllowScanningNetworkFiles = "AllowScanningNetworkFiles";
        public const string RealTimeScanDirection = "RealTimeScanDirection";
    }
}
