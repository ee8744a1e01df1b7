/*
 * Names the segments a device state is split into, as string constants excluded from coverage.
 * Several nested classes of DeviceStateSegmentKeys share names with these constants, such as
 * DefaultAttributes, Profile, Workflow and TimeWindow, and hold key strings for those names.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    /// <summary>
    /// table with enum name:proposed name
    /// 
    /// SystemInformation:system_information
    /// 
    /// Security:security
    /// 
    /// ProvisionProduct:product_provisioning
    /// 
    /// SDKAttribute:custom_attribute
    /// 
    /// StatusInfo:status_info
    /// 
    /// InstalledApps:application(change as this name needs to be changed)
    /// 
    /// UsersAndAccounts:users_and_accounts
    /// 
    /// Network:network
    /// 
    /// SoftwareUpdate:software_update
    /// 
    /// TelecomSummary:telecom
    /// 
    /// NetworkDataUsed:data_used
    /// 
    /// Passpolicy:password_policy
    /// 
    /// Certificates:certificate
    /// 
    /// CertificateProvisioning:certificate_provisioning
    /// 
    /// GpsSample:gps_location
    /// 
    /// ExposureTag:exposure_app
    /// 
    /// Restrictions:restriction
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class DeviceSegmentNames
    {
        public const string DefaultAttributes = "default_attribute";
        /// <summary>
        /// The constant is named ApplicationList, but the text is application, the same tail as
        /// DeviceSchemaNames.Application.
        /// </summary>
        public const string ApplicationList = "application";
        public const string SystemInformation = "system_information";
        public const string Security = "security";
        public const string ProvisioningProduct = "product_provisioning";
        /// <summary>
        /// Same text as the path tail of DeviceSchemaNames.CustomAttribute.
        /// </summary>
        public const string CustomAttribute = "custom_attribute";
        public const string Profile = "profile";
        public const string UsersAndAccounts = "users_and_accounts";
        public const string Network = "network";
        public const string SoftwareUpdate = "software_update";
        public const string Telecom = "telecom";
        public const string Certificate = "certificate";
        /// <summary>
        /// Workflow and TimeWindow match nested classes in DeviceStateSegmentKeys that both hold
        /// uuid, version and status keys.
        /// </summary>
        public const string Workflow = "workflow";
        public const string TimeWindow = "time_window";
        public const string Labels = "labels";
    }
}
