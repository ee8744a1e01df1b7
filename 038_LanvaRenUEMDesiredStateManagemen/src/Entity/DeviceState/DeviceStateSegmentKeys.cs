/*
 * Defines the key strings used inside device state segments, grouped into one nested static class
 * per area and excluded from coverage. Keys are scoped by class, so the same text can appear in
 * more than one segment, as revision does in OsVersion and SystemInformation. Inside
 * DefaultAttributes and SystemInformation, several constants also share one string. Because these
 * are const, each use is inlined at compile time, so a changed value reaches callers in other
 * assemblies only after they are rebuilt.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    [ExcludeFromCodeCoverage]
    public static class DeviceStateSegmentKeys
    {
        /// <summary>
        /// Same name as DeviceSegmentNames.DefaultAttributes. This class holds more duplicate
        /// values than any other here; see the notes below.
        /// </summary>
        public static class DefaultAttributes
        {
            public const string FriendlyName = "friendly_name";
            public const string FriendlyNameSource = "friendly_name_source";
            public const string CompromisedStatus = "compromised_status";
            public const string CompromisedStatusLastSeen = "compromised_status_last_seen";
            public const string DeviceModelName = "device_model_name";
            /// <summary>
            /// The key text is model_family_name, without the device_ prefix that the constant name
            /// has.
            /// </summary>
            public const string DeviceModelFamilyName = "model_family_name";
            public const string DeliveryStage = "delivery_stage";
            public const string OperatingSystemName = "operating_system_name";
            public const string SerialNumber = "serial_number";
            public const string PhoneNumber = "phone_number";
            public const string AgentInstalled = "has_agent_installed";
            public const string Ownership = "ownership";
            /// <summary>
            /// Imei maps to hardware_identifier, the same text as
            /// SystemInformation.HardwareIdentifier.
            /// </summary>
            public const string Imei = "hardware_identifier";
            /// <summary>
            /// A separate key from HasInterrogatorData further down, whose text is
            /// has_interrogator_data.
            /// </summary>
            public const string InterrogatorDataSatus = "interrogator_data_status";
            public const string OSversion = "os_version";
            public const string DisplayModel = "display_model";
            public const string ModelIdentifier = "model_identifier";
            /// <summary>
            /// ManagedBy and DeviceManagedBy further down both hold managed_by. Either one
            /// addresses the same key, and a switch cannot list both as case labels because
            /// duplicate constant cases do not compile.
            /// </summary>
            public const string ManagedBy = "managed_by";
            public const string DeviceReportedName = "device_reported_name";
            /// <summary>
            /// LocationId and LocationName both hold device_location_name, so despite the Id suffix
            /// this reads the same key as LocationName.
            /// </summary>
            public const string LocationId = "device_location_name";
            /// <summary>
            /// EnrollmentType and AppleDeviceEnrollmentType share enrollment_type;
            /// DeviceEnrollmentType is a separate key, device_enrollment_type.
            /// </summary>
            public const string EnrollmentType = "enrollment_type";
            public const string EnrollmentDate = "enrollment_date";
            public const string UnEnrollmentDate = "un_enrollment_date";
            public const string TimeMachineBackupStatus = "time_machine_backup_status";
            public const string TimeMachineBackupOn = "time_machine_backup_on";
            public const string DeviceUserMode = "device_user_mode";
            public const string IsSharedDevice = "is_shared_device";
            public const string LocationName = "device_location_name";
            public const string IsLostModeEnabled = "is_lost_mode_enabled";
            public const string IsAwProtectionAgentEnrolled = "is_protection_agent_enrolled";
            public const string RequireWNSReconfiguration = "require_wns_reconfiguration";
            public const string IsManaged = "is_managed";
            public const string HubVersionCode = "hub_version_code";
            /// <summary>
            /// The text manufacturer_name is distinct from Manufacturer (manufacturer) and from
            /// SystemInformation.DeviceManufacturerName (device_manufacturer_identifier), so these
            /// are three different keys.
            /// </summary>
            public const string DeviceManufacturerName = "manufacturer_name";
            public const string AndroidWorkEnrollmentMode = "android_enrollment_mode";
            /// <summary>
            /// WorkProfileStatus and AndroidWorkCopeProfileStatus both hold work_profile_status.
            /// </summary>
            public const string WorkProfileStatus = "work_profile_status";
            public const string EnrollmentCategory = "enrollment_category";
            /// <summary>
            /// WipeNextcheckin (wipe_next_checkin) and WipeNextCheckin
            /// (wipe_device_on_next_checkin) differ only in letter case yet name different keys. C#
            /// treats them as two members, so pick by exact spelling.
            /// </summary>
            public const string WipeNextcheckin = "wipe_next_checkin";
            public const string IsUserEnrolled = "is_user_enrolled";
            public const string DeviceCategoryName = "device_category_name";
            public const string AndroidDeviceEnrollmentTarget = "android_enrollment_target";
            /// <summary>
            /// Despite the Id suffix, the key text is enrollment_category_name; EnrollmentCategory
            /// above is the separate key enrollment_category.
            /// </summary>
            public const string EnrollmentCategoryId = "enrollment_category_name";
            public const string EnrollmentToken = "enrollment_token";
            public const string AndroidWorkCopeProfileStatus = "work_profile_status";
            public const string DeviceManagedBy = "managed_by";
            public const string UnifiedAgentVersion = "unified_agent_version";
            public const string AppleDeviceEnrollmentType = "enrollment_type";
            public const string OobeProvisioningStatus = "oobe_provisioning_status";
            public const string Tags = "tags";
            /// <summary>
            /// OsPlatform is platform here, while SystemInformation.Platform is platform_type, so
            /// the two classes use different keys for platform.
            /// </summary>
            public const string OsPlatform = "platform";
            public const string WipeNextCheckin = "wipe_device_on_next_checkin";
            public const string HasInterrogatorData = "has_interrogator_data";
            public const string OobeProvisioningState = "oobe_provisioning_state";
            public const string LicensingInfo = "licensing_info";
            public const string Manufacturer = "manufacturer";
            public const string MdmManaged = "is_mdm_managed";
            /// <summary>
            /// oem_info is also the value of SystemInformation.OemInfo; the text is identical in
            /// both classes.
            /// </summary>
            public const string OemInfo = "oem_info";
            public const string DeviceEnrollmentType = "device_enrollment_type";
            public const string DeviceProductName = "device_product_name";
        }
        /// <summary>
        /// Parts of an OS version. BuildNumber's key is build_version, and revision is also the
        /// text of SystemInformation.ProcessorRevision.
        /// </summary>
        public static class OsVersion
        {
            public const string MajorVersion = "major_version";
            public const string MinorVersion = "minor_version";
            public const string BuildNumber = "build_version";
            public const string Revision = "revision";
        }
        public static class Application
        {
            public const string ClientDeployment = "client_deployment";
            public const string ApplicationDeploymentParameters = "application_deployment_parameters";
        }

        public static class Profile
        {
            public const string Identifier = "identifier";
        }

        /// <summary>
        /// Keys for system, processor, memory, battery, BIOS, warranty and area fields. Many are
        /// bare generic words (total, available, model, major, minor, level, type) that are unique
        /// only within this class.
        /// </summary>
        public static class SystemInformation
        {
            public const string System = "system";
            public const string DeviceOnboarding = "onboarding";
            public const string Processor = "processor";
            /// <summary>
            /// Processor keys drop the processor_ prefix except processor_address_width, so
            /// architecture, type, instruction_set, level and revision appear bare.
            /// </summary>
            public const string ProcessorArchitecture = "architecture";
            public const string ProcessorAddressWidth = "processor_address_width";
            public const string ProcessorType = "type";
            public const string ProcessorInstructionSet = "instruction_set";
            public const string ProcessorLevel = "level";
            public const string ProcessorRevision = "revision";
            public const string OemInfo = "oem_info";
            /// <summary>
            /// Same text as DefaultAttributes.Imei, hardware_identifier.
            /// </summary>
            public const string HardwareIdentifier = "hardware_identifier";
            public const string DeviceModelDetailIdentifier = "device_model_detail_identifier";
            public const string IsSupervised = "is_supervised";
            /// <summary>
            /// The key is device_manufacturer_identifier, unlike
            /// DefaultAttributes.DeviceManufacturerName, whose key is manufacturer_name.
            /// </summary>
            public const string DeviceManufacturerName = "device_manufacturer_identifier";
            public const string CellularTechnology = "cellular_technology";
            /// <summary>
            /// IsDeviceLocatorEnabled and IsDeviceLocatorServiceEnabled further down both hold
            /// is_device_locator_enabled.
            /// </summary>
            public const string IsDeviceLocatorEnabled = "is_device_locator_enabled";
            public const string WarrantyStatus = "warranty_status";
            /// <summary>
            /// Coverage dates carry a warranty_coverage_ prefix; WarrantyEndData further down is a
            /// separate key, warranty_end_date.
            /// </summary>
            public const string CoverageStartDate = "warranty_coverage_start_date";
            public const string CoverageEndDate = "warranty_coverage_end_date";
            public const string BatteryLevel = "battery_level";
            public const string IsNetworkTethered = "is_network_tethered";
            public const string HostName = "host_name";
            public const string LocalHostName = "local_host_name";
            public const string AppleTvDeviceId = "apple_tv_device_id";
            public const string SystemIntegrityProtectionEnabled = "integrity_protection_enabled";
            public const string IsDeviceDndEnabled = "is_device_dnd_enabled";
            public const string LastCloudBackupDate = "last_cloud_backup_date";
            public const string IsCloudBackupEnabled = "is_cloud_backup_enabled";
            public const string Load = "load";
            /// <summary>
            /// Each physical memory size has a matching _unit key beside it, e.g.
            /// total_physical_memory and total_physical_memory_unit.
            /// </summary>
            public const string TotalPhysicalMemory = "total_physical_memory";
            public const string TotalPhysicalMemoryUnit = "total_physical_memory_unit";
            public const string AvailablePhysicalMemory = "available_physical_memory";
            public const string AvailablePhysicalMemoryUnit = "available_physical_memory_unit";
            public const string TotalVirtual = "total_virtual";
            /// <summary>
            /// The word order is reversed from TotalVirtual: the key is virtual_memory_available,
            /// not available_virtual.
            /// </summary>
            public const string AvailableVirtual = "virtual_memory_available";
            public const string BatteryLifePercent = "battery_life_percent";
            public const string BatteryTemperature = "battery_temperature";
            /// <summary>
            /// The MV in the constant name is not in the key text, which is battery_voltage.
            /// </summary>
            public const string BatteryVoltageMV = "battery_voltage";
            public const string BackupBatteryLifePercent = "backup_battery_life_percent";
            public const string BackupBatteryVoltage = "backup_battery_voltage";
            public const string ACLineStatus = "ac_line_status";
            public const string TotalPageFile = "total_page_file";
            public const string AvailablePageFile = "available_page_file";
            public const string BatteryFlag = "battery_flag";
            public const string BatteryLifeTime = "battery_lifetime";
            public const string BatteryFullLifeTime = "battery_full_lifetime";
            public const string BackupBatteryFlag = "backup_battery_flag";
            public const string BackupBatteryLifeTime = "backup_battery_lifetime";
            public const string BackupBatteryFullLifeTime = "backup_battery_full_lifetime";
            public const string BatteryCurrent = "battery_current";
            public const string BatteryAverageCurrent = "battery_average_current";
            public const string BatteryAverageInterval = "battery_average_interval";
            public const string BatterymAHourConsumed = "battery_ma_hour_consumed";
            public const string BatteryHealth = "battery_health";
            public const string BatteryHealthPercentage = "battery_health_percentage";
            public const string BatteryChargeCycle = "battery_charge_cycle";
            public const string BatteryManufactureDate = "battery_manufacture_date";
            public const string BatterySerialNumber = "battery_serial_number";
            public const string BatteryPartNumber = "battery_part_number";
            /// <summary>
            /// DeviceCapacity and AvailableDeviceCapacity use the bare keys total and available.
            /// </summary>
            public const string DeviceCapacity = "total";
            public const string AvailableDeviceCapacity = "available";
            public const string IsDeviceLocatorServiceEnabled = "is_device_locator_enabled";
            public const string LicenseTypeEligibility = "license_type_eligibility";
            public const string Capabilities = "capabilities";
            /// <summary>
            /// BIOS keys drop the bios_ prefix except bios_version: BiosModel is just model, and
            /// BiosCustomValues is custom_values.
            /// </summary>
            public const string BiosSecureBoot = "secure_boot";
            public const string BiosBootMode = "boot_mode";
            public const string LegacyOptionRoms = "legacy_option_roms";
            public const string CpuVirtualization = "cpu_virtualization";
            public const string TrustedExecution = "trusted_execution";
            public const string VirtualizationIo = "virtualization_io";
            public const string CellularRadioEnabled = "is_cellular_radio_enabled";
            public const string GpsEnabled = "is_gps_enabled";
            public const string SmartReportingEnabled = "is_smart_reporting_enabled";
            public const string PrimaryBatteryCharge = "primary_battery_charge";
            public const string PrimaryBatteryCustomChargeStartLimit = "primary_battery_custom_charge_start_limit";
            public const string PrimaryBatteryCustomChargeStopLimit = "primary_battery_custom_charge_stop_limit";
            public const string PeakShiftBatteryThreshold = "peak_shift_battery_threshold";
            /// <summary>
            /// PeakShift is the key is_peak_shift_enabled. The day keys below follow one pattern,
            /// &lt;day&gt;_peak_shift_start, _end and _charge_start, from monday through sunday,
            /// giving 21 keys in all.
            /// </summary>
            public const string PeakShift = "is_peak_shift_enabled";
            public const string MondayPeakShiftStart = "monday_peak_shift_start";
            public const string MondayPeakShiftEnd = "monday_peak_shift_end";
            public const string MondayPeakShiftChargeStart = "monday_peak_shift_charge_start";
            public const string TuesdayPeakShiftStart = "tuesday_peak_shift_start";
            public const string TuesdayPeakShiftEnd = "tuesday_peak_shift_end";
            public const string TuesdayPeakShiftChargeStart = "tuesday_peak_shift_charge_start";
            public const string WednesdayPeakShiftStart = "wednesday_peak_shift_start";
            public const string WednesdayPeakShiftEnd = "wednesday_peak_shift_end";
            public const string WednesdayPeakShiftChargeStart = "wednesday_peak_shift_charge_start";
            public const string ThursdayPeakShiftStart = "thursday_peak_shift_start";
            public const string ThursdayPeakShiftEnd = "thursday_peak_shift_end";
            public const string ThursdayPeakShiftChargeStart = "thursday_peak_shift_charge_start";
            public const string FridayPeakShiftStart = "friday_peak_shift_start";
            public const string FridayPeakShiftEnd = "friday_peak_shift_end";
            public const string FridayPeakShiftChargeStart = "friday_peak_shift_charge_start";
            public const string SaturdayPeakShiftStart = "saturday_peak_shift_start";
            public const string SaturdayPeakShiftEnd = "saturday_peak_shift_end";
            public const string SaturdayPeakShiftChargeStart = "saturday_peak_shift_charge_start";
            public const string SundayPeakShiftStart = "sunday_peak_shift_start";
            public const string SundayPeakShiftEnd = "sunday_peak_shift_end";
            public const string SundayPeakShiftChargeStart = "sunday_peak_shift_charge_start";
            public const string WarrantyEndData = "warranty_end_date";
            public const string FirstPowerOnDate = "first_power_on_date";
            public const string ManufactureDate = "manufacture_date";
            public const string BatteryHealthStatus = "battery_health_status";
            public const string BiosModel = "model";
            public const string AssetTag = "asset_tag";
            public const string BiosVersion = "bios_version";
            public const string BiosCustomValues = "custom_values";
            public const string BiosConfigurationPackages = "configuration_packages";
            public const string EASDeviceIdentifier = "eas_device_identifier";
            public const string DeviceCompromised = "device_compromised";
            public const string Platform = "platform_type";
            /// <summary>
            /// area_uid and area_change_type are prefixed, but AreaMajor and AreaMinor are the bare
            /// keys major and minor.
            /// </summary>
            public const string AreaUid = "area_uid";
            public const string AreaMajor = "major";
            public const string AreaMinor = "minor";
            public const string AreaChangeType = "area_change_type";
            public const string IsActivationLockEnabled = "is_activation_lock_enabled";
            public const string ActivationLockBypassCode = "activation_lock_bypass_code";
        }

        /// <summary>
        /// Workflow and TimeWindow share the uuid, version and status texts. They differ in the
        /// list key (workflows vs time_windows) and the timestamp key (last_modified_on vs
        /// last_updated_on).
        /// </summary>
        public static class Workflow
        {
            public const string Workflows = "workflows";
            public const string Uuid = "uuid";
            public const string Version = "version";
            public const string Status = "status";
            public const string LastModifiedOn = "last_modified_on";
            public const string Name = "name";
            /// <summary>
            /// Same text as PropertyBagKeys.ConfigBundleId, just as Version here matches
            /// PropertyBagKeys.Version.
            /// </summary>
            public const string ConfigBundleId = "config_bundle_id";
        }

        public static class TimeWindow
        {
            public const string TimeWindows = "time_windows";
            public const string Uuid = "uuid";
            public const string Version = "version";
            public const string Status = "status";
            public const string LastUpdatedOn = "last_updated_on";
        }

        public static class SoftwareUpdatePolicy
        {
            public const string ScheduleOsUpdates = "schedule_os_updates";
            public const string TargetedSystemUpdates = "targeted_system_updates";
        }
    }
}
