/*
 * Declares plain settings containers for several profile types, each derived from
 * BaseProfileEntity and holding only auto-properties with no behaviour. Most BIOS properties carry
 * a DCMAttribute naming either a GetSet key, with a ValueForTrue for flags, or a Class and Get
 * pair for values that are only read. The other classes hold strings, numbers, enums and flags
 * that the code that builds or consumes them interprets. None of the classes validates or relates
 * one property to another.
 */
using System;
using System.Collections.Generic;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Utilities;

namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
    /// <summary>
    /// Carries a single flag and nothing else.
    /// </summary>
    public class AwServiceLockDownProfileEntity: BaseProfileEntity
    {
        public bool RevokeAwServiceAccess { get; set; }   
    }
    
    /// <summary>
    /// Groups BIOS-level settings with device inventory values; settings use GetSet keys, inventory
    /// values use Class and Get pairs.
    /// </summary>
    public class BiosProfileEntity : BaseProfileEntity
    {
        /// <summary>
        /// Has no DCMAttribute, so unlike the toggles below it is not bound to any GetSet key.
        /// </summary>
        public string BiosPassword { get; set; }

        /// <summary>
        /// Nullable so that null, meaning not set, stays distinct from false; this key records 1 as
        /// its value for true.
        /// </summary>
        [DCMAttribute(GetSet = "Trusted Platform Module", ValueForTrue = 1)]
        public bool? TpmChip { get; set; }

        /// <summary>
        /// Records 2 as its value for true, unlike Trusted Platform Module and Trusted Execution,
        /// which record 1, so the number cannot be assumed to be the same for every key.
        /// </summary>
        [DCMAttribute(GetSet = "Processor Virtualization Technology", ValueForTrue = 2)]
        public bool? CpuVirtualization { get; set; }

        [DCMAttribute(GetSet = "Trusted Execution", ValueForTrue = 1)]
        public bool? TrustedExecution { get; set; }

        [DCMAttribute(GetSet = "VT for Direct IO", ValueForTrue = 2)]
        public bool? VirtualizationIo { get; set; }

        /// <summary>
        /// Plain string with no attribute, unlike the chassis values further down.
        /// </summary>
        public string BiosVersion { get; set; }

        [DCMAttribute(GetSet = "Secure Boot", ValueForTrue = 2)]
        public bool? SecureBoot { get; set; }        

        [DCMAttribute(GetSet = "Wireless LAN", ValueForTrue = 2)]
        public bool? WirelessLan { get; set; }

        [DCMAttribute(GetSet = "Cellular Radio", ValueForTrue = 2)]
        public bool? CellularRadio { get; set; }

        [DCMAttribute(GetSet = "Bluetooth Devices", ValueForTrue = 2)]
        public bool? Bluetooth { get; set; }

        [DCMAttribute(GetSet = "GPS Radio", ValueForTrue = 2)]
        public bool? Gps { get; set; }

        [DCMAttribute(GetSet = "SMART Errors", ValueForTrue = 2)]
        public bool? SmartReporting { get; set; }

        /// <summary>
        /// Enum-valued rather than a flag, so its attribute carries no ValueForTrue.
        /// </summary>
        [DCMAttribute(GetSet = "Primary Battery Charge Configuration")]
        public BatteryChargeConfiguration? PrimaryBatteryCharge { get; set; }

        /// <summary>
        /// Has a start limit and a matching stop limit below; both are nullable ints, and the code
        /// does not check that start is below stop.
        /// </summary>
        [DCMAttribute(GetSet = "Primary Battery Custom Charge Start Limit")]
        public int? PrimaryBatteryCustomChargeStartLimit { get; set; }

        [DCMAttribute(GetSet = "Primary Battery Custom Charge Stop Limit")]
        public int? PrimaryBatteryCustomChargeStopLimit { get; set; }

        /// <summary>
        /// Switch for the weekly schedule; each day below has three time values.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift", ValueForTrue = 2)]
        public bool? PeakShift { get; set; }

        /// <summary>
        /// The start, end and charge-start properties for Monday all share this one GetSet key and
        /// the PeakShiftSchedule flag, so the key alone does not tell them apart.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Mon", PeakShiftSchedule = true)]
        public DateTime? MondayPeakShiftStart { get; set; }

        /// <summary>
        /// Same key as the Monday start; only the property name distinguishes it.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Mon", PeakShiftSchedule = true)]
        public DateTime? MondayPeakShiftEnd { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Mon", PeakShiftSchedule = true)]
        public DateTime? MondayPeakShiftChargeStart { get; set; }
        /// <summary>
        /// Tuesday through Sunday repeat Monday's pattern of three DateTime values under one key
        /// per day.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Tue", PeakShiftSchedule = true)]
        public DateTime? TuesdayPeakShiftStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Tue", PeakShiftSchedule = true)]
        public DateTime? TuesdayPeakShiftEnd { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Tue", PeakShiftSchedule = true)]
        public DateTime? TuesdayPeakShiftChargeStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Wed", PeakShiftSchedule = true)]
        public DateTime? WednesdayPeakShiftStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Wed", PeakShiftSchedule = true)]
        public DateTime? WednesdayPeakShiftEnd { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Wed", PeakShiftSchedule = true)]
        public DateTime? WednesdayPeakShiftChargeStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Thu", PeakShiftSchedule = true)]
        public DateTime? ThursdayPeakShiftStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Thu", PeakShiftSchedule = true)]
        public DateTime? ThursdayPeakShiftEnd { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Thu", PeakShiftSchedule = true)]
        public DateTime? ThursdayPeakShiftChargeStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Fri", PeakShiftSchedule = true)]
        public DateTime? FridayPeakShiftStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Fri", PeakShiftSchedule = true)]
        public DateTime? FridayPeakShiftEnd { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Fri", PeakShiftSchedule = true)]
        public DateTime? FridayPeakShiftChargeStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Sat", PeakShiftSchedule = true)]
        public DateTime? SaturdayPeakShiftStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Sat", PeakShiftSchedule = true)]
        public DateTime? SaturdayPeakShiftEnd { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Sat", PeakShiftSchedule = true)]
        public DateTime? SaturdayPeakShiftChargeStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Sun", PeakShiftSchedule = true)]
        public DateTime? SundayPeakShiftStart { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Sun", PeakShiftSchedule = true)]
        public DateTime? SundayPeakShiftEnd { get; set; }
        [DCMAttribute(GetSet = "Peak Shift Sun", PeakShiftSchedule = true)]
        public DateTime? SundayPeakShiftChargeStart { get; set; }

        /// <summary>
        /// Single threshold shared by every day of the schedule, not set per day.
        /// </summary>
        [DCMAttribute(GetSet = "Peak Shift Battery Threshold")]
        public int? PeakShiftBatteryThreshold { get; set; }

        /// <summary>
        /// Uses Class and Get instead of GetSet, and none of these chassis values carries a
        /// ValueForTrue.
        /// </summary>
        [DCMAttribute(Class="DCIM_Chassis", Get = "Manufacturer")]
        public string Manufacturer { get; set; }

        [DCMAttribute(Class = "DCIM_Chassis", Get = "Model")]
        public string Model { get; set; }

        [DCMAttribute(Class = "DCIM_Chassis", Get = "Tag")]
        public string AssetTag { get; set; }
        
        /// <summary>
        /// Date values are nullable, so an unknown date stays null rather than becoming
        /// DateTime.MinValue.
        /// </summary>
        [DCMAttribute(Class = "DCIM_Chassis", Get = "ManufactureDate")]
        public DateTime? ManufactureDate { get; set; }

        [DCMAttribute(Class = "DCIM_Chassis", Get = "FirstPowerOnDate")]
        public DateTime? FirstPowerOnDate { get; set; }

        /// <summary>
        /// Read from a different class than the chassis values above.
        /// </summary>
        [DCMAttribute(Class = "DCIM_AssetWarrantyInformation", Get = "EndDate")]
        public DateTime? WarrantyEndDate { get; set; }

        /// <summary>
        /// Its Get lists two comma-separated names in one string, while the result is held as a
        /// single string.
        /// </summary>
        [DCMAttribute(Class = "DCIM_Battery", Get = "DesignCapacity,FullChargeCapacity")]
        public string BatteryHealthStatus { get; set; }

        /// <summary>
        /// The file name and the content that follows are plain strings with no attribute.
        /// </summary>
        public string ConfigurationPackageFileName { get; set; }

        public string ConfigurationPackageFileContent { get; set; }

        /// <summary>
        /// This and BiosAttributes are free-form strings with no structure enforced here.
        /// </summary>
        public string SystemProperties { get; set; }

        public string BiosAttributes { get; set; }

    }
    /// <summary>
    /// Holds certificate material as strings plus an enum store location and store.
    /// </summary>
    public class CredentialProfileEntity : BaseProfileEntity
    {
        public string CertificateData { get; set; }
        public string CertificateType { get; set; }
        public string CertificateName { get; set; }
        public string CertificateThumbprint { get; set; }
        /// <summary>
        /// Stored as plain text on the entity, like the certificate data itself.
        /// </summary>
        public string CertificatePassword { get; set; }

        /// <summary>
        /// Gets or sets the certificate store location.
        /// </summary>
        /// <value>
        /// The store location.
        /// </value>
        public CertificateLocation StoreLocation { get; set; }

        /// <summary>
        /// Gets or sets the certificate store.
        /// </summary>
        /// <value>
        /// The store.
        /// </value>
        public CertificateStore CertificateStore { get; set; }

    }
    
    /// <summary>
    /// Describes one custom query definition: what to run, how its result is typed, and when and
    /// how it runs.
    /// </summary>
    public class CustomQueryEntity : BaseProfileEntity
    {
        /// <summary>
        /// Non-nullable int, so an unset id reads as 0.
        /// </summary>
        public int Id { get; set; }

        public string QueryType { get; set; }

        public string AttributeGroup { get; set; }

        public string CommandDefinition { get; set; }

        /// <summary>
        /// Non-nullable, so an unset limit is 0 rather than absent.
        /// </summary>
        public int MaxLength { get; set; }

        public string ValueDataType { get; set; }

        /// <summary>
        /// Nullable flags, so null means not specified, separate from false.
        /// </summary>
        public bool? IncludeInSmartGroups { get; set; }

        public bool? UseAsLookupValue { get; set; }

        public ExecutionContext ExecutionContext { get; set; }

        /// <summary>
        /// Plain int with no unit stated here; unset reads as 0.
        /// </summary>
        public int Timeout { get; set; }

        public CustomQuerySampleTriggerType SampleTrigger { get; set; }

        /// <summary>
        /// Null until assigned; the class never creates an empty list itself.
        /// </summary>
        public List<CustomQueryEvent> SubscribedEvents { get; set; }

        public string Category { get; set; }

        public string Uuid { get; set; }

        /// <summary>
        /// Enum kept apart from ExecutionContext, so the two can be set independently.
        /// </summary>
        public ExecutionArchitecture ExecutionArchitecture { get; set; }
    }
    /// <summary>
    /// Pairs one install string with one remove string.
    /// </summary>
    public class CustomSettingsProfileEntity : BaseProfileEntity
    {
        public string CustomSettingsInstall { get; set; }

        public string CustomSettingsRemove { get; set; }
    }

    /// <summary>
    /// Every property here is a string, so flags, days, times and load factors are held as text and
    /// not parsed in this class.
    /// </summary>
    public class DefenderProfileEntity : BaseProfileEntity
    {
        public string RealtimeMonitoring { get; set; }
        public string FullScanRequired { get; set; }
        public string FullScanScheduleDay { get; set; }
        /// <summary>
        /// The unusual "TIme" casing is the property name as written; the quick and remediation
        /// variants below use it as well.
        /// </summary>
        public string FullScanTIme { get; set; }
        public string QuickScanRequired { get; set; }
        public string QuickScanScheduleDay { get; set; }
        public string QuickScanTIme { get; set; }
        public string RemediationScanRequired { get; set; }
        public string RemediationScanScheduleDay { get; set; }
        public string RemediationScanTIme { get; set; }
        public string UnknownThreatDefaultAction { get; set; }
        public string LowThreatDefaultAction { get; set; }
        public string ModerateThreatDefaultAction { get; set; }
        public string HighThreatDefaultAction { get; set; }
        public string SevereThreatDefaultAction { get; set; }
        public string ArchiveScanning { get; set; }
        public string RemovableDriveScanning { get; set; }
        public string EmailScanning { get; set; }
        public string UiLockdown { get; set; }
        /// <summary>
        /// Numeric in meaning but kept as a string like everything else in the class.
        /// </summary>
        public string ScanAvgCpuLoadFactor { get; set; }
        public string QuarantinePurgeItemsAfterDelay { get; set; }
        public string ScanOnlyIfIdleEnabled { get; set; }
        public string CatchupFullScan { get; set; }
        public string CatchupQuickScan { get; set; }
        public string BehaviorMonitoring { get; set; }
        public string PrivacyMode { get; set; }
        public string IntrusionPreventionSystem { get; set; }
        public string ScanMappedNetworkDrives { get; set; }
        public string SetScanInterval { get; set; }
        /// <summary>
        /// Only one exclusion type and one value can be held, not a list.
        /// </summary>
        public string ExclusionType { get; set; }
        public string ExclusionTypeValue { get; set; }
        public string SetSignatureUpdateInterval { get; set; }
        public string SignatureUpdateScheduleDay { get; set; }
        public string SignatureUpdateIntervalTime { get; set; }
    }

    /// <summary>
    /// Describes one file move: a source, a destination, an expected hash and an unzip flag.
    /// </summary>
    public class DemProfileEntity : BaseProfileEntity
    {
        public string Source { get; set; }

        public string Destination { get; set; }

        public string FileHash { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value is false.
        /// </summary>
        public bool Unzip { get; set; }
    }
    /// <summary>
    /// All settings are strings, with separate private-network and public-network variants of most
    /// of them.
    /// </summary>
    public class FirewallProfileEntity : BaseProfileEntity
    {
        public string UseWindowsRecommendedSettings { get; set; }
        public string EnableFirewallForPrivateNetwork { get; set; }
        public string EnableFirewallForPublicNetwork { get; set; }
        public string BlockAllConnectionsToAllAppsForPrivateNetwork { get; set;}
        public string BlockAllConnectionsToAllAppsForPublicNetwork { get; set; }
        public string BlockConnectionsNotInAllowedListForPublicNetwork { get; set; }
        public string BlockConnectionsNotInAllowedListForPrivateNetwork { get;set; }

        public string NotifyUserWhenFirewallBlocksNewAppForPrivateNetwork { get; set;}
        public string NotifyUserWhenFirewallBlocksNewAppForPublicNetwork { get; set; }
    }

    /// <summary>
    /// Holds cloud credentials and identifiers as plain strings.
    /// </summary>
    public class IntelCloudProfileEntity : BaseProfileEntity
    {
        /// <summary>
        /// Client ID created for AMT feature activation in Intel Cloud Integration
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Username from the app password created in Intel Cloud Integration 
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// App password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Device ID created for this device in Intel Cloud Integration.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Only property in the class without a summary comment; a plain string like the others.
        /// </summary>
        public string IntelCloudUrl { get; set; }
    }

    /// <summary>
    /// Schedule settings are ints and filters are booleans; the catalog is the only string
    /// property.
    /// </summary>
    public class OemUpdateProfileEntity: BaseProfileEntity
    {
        /// <summary>
        /// Compile-time constant marker for the default catalog; nothing in this class assigns it
        /// to Catalog.
        /// </summary>
        public const string DcuDefaultCatalog = "$DELL$";

        /// <summary>
        /// The schedule fields are plain ints whose meanings are not defined here; unset reads as
        /// 0.
        /// </summary>
        public int ScheduledExecution { get; set; }

        public int ScheduledFrequency { get; set; }

        public int ScheduledDays { get; set; }

        public int ScheduledHour { get; set; }

        public int ScheduledMinute { get; set; }

        public int AutomationMode { get; set; }

        public int ScheduledRebootWait { get; set; }

        /// <summary>
        /// Criticality filters; each defaults to false when unset.
        /// </summary>
        public bool FilterCriticality_Urgent { get; set; }

        public bool FilterCriticality_Recommended { get; set; }

        public bool FilterCriticality_Optional { get; set; }

        /// <summary>
        /// Update-type filters are separate booleans rather than one flags enum.
        /// </summary>
        public bool FilterUpdateType_Driver { get; set; }

        public bool FilterUpdateType_Application { get; set; }

        public bool FilterUpdateType_Bios { get; set; }

        public bool FilterUpdateType_Firmware { get; set; }

        public bool FilterUpdateType_Utility { get; set; }

        public bool FilterUpdateType_Other { get; set; }

        /// <summary>
        /// Device-category filters are likewise independent booleans, each false by default.
        /// </summary>
        public bool FilterDeviceCategory_Audio { get; set; }

        public bool FilterDeviceCategory_Chipset { get; set; }

        public bool FilterDeviceCategory_Input { get; set; }

        public bool FilterDeviceCategory_Network { get; set; }

        public bool FilterDeviceCategory_Storage { get; set; }

        public bool FilterDeviceCategory_Video { get; set; }

        public bool FilterDeviceCategory_Other { get; set; }

        /// <summary>
        /// Free text, separate from the constant above.
        /// </summary>
        public string Catalog { get; set; }
    }
}
