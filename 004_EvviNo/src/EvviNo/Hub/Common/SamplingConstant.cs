/*
 * Collects fixed lengths, registry value names, bit flags, XML names and WMI query strings used
 * when sampling device and application data. The strings are names that must match registry
 * values, XML nodes or WMI classes exactly. The integers are lengths, bit flags and single codes.
 * Nothing here is computed, and each member is a compile-time constant.
 */
namespace EvviNo.Hub.Common
{
    public class SamplingConstant
    {
        public const int SampleMessageLength = 96;

        public const int DataMessage = 128; // THE MAX PAYLOAD

        // Environment Variable Constant
        public const string ApplicationEstimatedSize = "EstimatedSize";

        public const string ApplicationSize = "Size";

        public const string ApplicationVersion = "DisplayVersion";

        public const string ApplicationName = "DisplayName";

        public const string ApplicationSystemComponent = "SystemComponent";

        public const string WindowsInstaller = "WindowsInstaller";

        public const string ParentKeyName = "ParentKeyName";

        public const int ApplicationFixedLength = 16;

        public const string AppxPackageID = "PackageID";

        public const string AppxPackageFamilyName = "PackageFamilyName";

        public const string CertificateSubjectName = "CertificateSubjectName";

        public const string CertificatePublicKey = "CertificatePublicKey";

        public const string StoreLocation = "StoreLocation";

        public const string CertificateStore = "CertificateStore";

        public const string CertificateThumbprint = "CertificateThumbprint";

        public const string CertificateData = "CertificateData";

        /// <summary>
        /// The BitLocker flags are distinct powers of two, so a status can combine them with | and
        /// test each with &amp;: 1 | 32 gives 33, and 33 &amp; 32 is non-zero. No flag here uses 2.
        /// </summary>
        public const int BitLockerEncrypted = 1;

        public const int SystemEncryption = 4;

        public const int FullDiskEncryption = 8;

        public const int DecryptionOrEncryption = 16;

        public const int InProgress = 32;

        // Custom Attribute

        public const string CustomAttributeProfileType = "com.windowspc.getregistryinfo.managed";
        public const string CustomAttributeInputPath = "Profiles";
        public const string CustomAttributeCachePath = "CustomAttributes";
        public const string CustomAttributeOutputFilename = "services.exe.xml";
        /// <summary>
        /// XML names are case-sensitive, so these lowercase strings match only nodes spelled
        /// exactly the same way.
        /// </summary>
        public const string Attribute = "attribute";
        public const string Attributes = "attributes";
        public const string Name = "name";
        public const string Value = "value";
        public const string Characteristic = "characteristic";
        public const string Type = "type";

        // Predefined Custom Attribute Names

        public const string DeviceModel = @"Device Model";

        public const string SerialNumber = @"Serial Number";

        public const string Bluetooth = @"bluetooth";

        public const string DefaultMacAddress = "00000000";

        // Adoption Kit SDK constants
        public const string DcimSysmanPath = @"\\localhost\ROOT\dcim\sysman";
        public const string SelectDcimBattery = @"SELECT * FROM DCIM_Battery";
        public const string SelectDcimBiosElement = @"SELECT * FROM DCIM_BIOSElement";
        public const string SelectDcimBiosEnumeration = @"SELECT * FROM DCIM_BIOSEnumeration";
        public const string SelectDcimChassis = @"SELECT * FROM DCIM_Chassis";
        public const string SelectDcimAssetWarrantyInformation = @"SELECT * FROM DCIM_AssetWarrantyInformation";

        // PeakShiftSchedulePropertyNameSuffix
        public const string PeakShiftScheduleChargeStartPropertyNameSuffix = @"ChargeStart";
        public const string PeakShiftScheduleEndPropertyNameSuffix = @"End";
        public const string PeakShiftScheduleStartPropertyNameSuffix = @"Start";

        // Battery Limits Names
        public const string PrimaryBatteryCustomChargeStartLimitName = @"PrimaryBatteryCustomChargeStartLimit";
        public const string PrimaryBatteryCustomChargeStopLimitName = @"PrimaryBatteryCustomChargeStopLimit";

        // AppxService
        public const string DummyUserAppName = @"HUBW_Dummy_User_App";

        public const int AppSampleSourceHub = 2;

        // IDmApp2

        /// <summary>
        /// Install date; expected format: yyyyMMdd; may be empty
        /// </summary>
        public const string InstallDate = @"InstallDate";

        /// <summary>
        /// Application publisher; may be empty
        /// </summary>
        public const string Publisher = @"Publisher";

        /// <summary>
        /// Installation path; may be empty
        /// </summary>
        public const string InstallLocation = @"InstallLocation";

        /// <summary>
        /// Uninstall command line; may be empty
        /// </summary>
        public const string UninstallString = @"UninstallString";

        /// <summary>
        /// Silent uninstall command line; may be empty
        /// </summary>
        public const string QuietUninstallString = @"QuietUninstallString";

        /// <summary>
        /// Application language; integer, 0 if unknown
        /// </summary>
        public const string Language = @"Language";

        /// <summary>
        /// Windows component indicator; integer, 1 if value is a Windows compnent
        /// </summary>
        public const int SystemComponentValue = 1;
    }
}
