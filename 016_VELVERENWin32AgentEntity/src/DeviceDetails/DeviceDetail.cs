/*
 * Data holder for one device's details, implementing IDeviceDetail; with no JsonProperty
 * attributes, Newtonsoft uses the property names as JSON keys.
 */
using Newtonsoft.Json;
using System;

namespace VELVEREN.Win32.Agent.Entity.DeviceDetails
{
    public class DeviceDetail : IDeviceDetail
    {

        public string Platform { get; set; }

        public string Ownership { get; set; }

        /// <summary>
        /// Nullable bools keep three states, so null means not reported rather than false.
        /// </summary>
        public bool? IsManaged { get; set; }

        public string ManagedBy { get; set; }

        public string OsVersion { get; set; }

        public string DisplayModel { get; set; }

        public string FriendlyName{ get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// LicensingInfo is a plain int and reads 0 when not set.
        /// </summary>
        public int LicensingInfo { get; set; }

        /// <summary>
        /// EnrollmentDate and UnEnrollmentDate are nullable, so a device never enrolled or
        /// unenrolled can hold null.
        /// </summary>
        public DateTime? EnrollmentDate{ get; set; }

        public string EnrollmentType { get; set; }
        public string DeviceUserMode { get; set; }

        public string HubVersionCode { get; set; }

        public bool? IsSharedDevice { get; set; }

        public bool? IsUserEnrolled { get; set; }

        public int? ModelIdentifier { get; set; }

        public string DeviceModelName { get; set; }

        public DateTime? UnEnrollmentDate { get; set; }
        public string EnrollmentCategory { get; set; }
        public string HardwareIdentifier { get; set; }
        public bool? HasAgentInstalled { get; set; }
        public string WorkProfileStatus { get; set; }

        public string DeviceReportedName { get; set; }

        public string FriendlyNameSource { get; set; }

        public bool? HasInterrogatorData { get; set; }

        public string OperatingSystemName { get; set; }

        public string AzureDeviceIdentifier { get; set; }

        /// <summary>
        /// OobeProvisioningState and ModelIdentifier are nullable ints, unlike LicensingInfo.
        /// </summary>
        public int? OobeProvisioningState { get; set; }

        public bool? SupportsOfflineGeofencing { get; set; }

        public bool? WipeDeviceOnNextCheckin { get; set; }

        /// <summary>
        /// OsDisplayName and OsVersionDisplayName sit beside OsVersion and OperatingSystemName;
        /// each is set on its own, and this type derives none from another.
        /// </summary>
        public string OsDisplayName { get; set; }

        public string OsVersionDisplayName { get; set; }
    }
}
