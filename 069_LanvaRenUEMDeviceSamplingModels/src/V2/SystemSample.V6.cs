/*
 * Extends the V4 system sample directly, not V5, with device management fields: supervision and
 * lock states, backup, battery, host names, OS display strings and managed device attestation
 * data. Its hash override first appends the V2 fields through the base call. It then appends its
 * own properties, largely in declaration order, and ends with RebootPending, Eid and
 * StatusSoftwareUpdateDeviceID.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2 {
    [Serializable]
    public class SystemSampleV6 : SystemSampleV4
    {
        #region -- property declarations --

        /// <summary>
        /// Like the other attributed booleans in this class, this property is read and written by
        /// the named converter type rather than by the default System.Text.Json handling.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsSupervised{get; set;}
 
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsDeviceLocatorServiceEnabled { get; set; }
 
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsDoNotDisturbInEffect { get; set; }
 
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsActivationLockEnabled { get; set; }
 
        public string EASDeviceIdentifier { get; set; }
 
        public string AppleTvDeviceId { get; set; }
 
        public string ProductName { get; set; }
 
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsCloudBackupEnabled { get; set; }
 
        public DateTime? LastCloudBackupDate { get; set; }
 
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsLostModeEnabled { get; set; }
 
        public string CapacityHash { get; set; }
 
        [JsonConverter(typeof(NumberConverter<float?>))]
        public float? BatteryLevel { get; set; }
 
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsNetworkTethered { get; set; }
 
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? SystemIntegrityProtectionEnabled { get; set; }
 
        public string BuildVersion { get; set; }
 
        public string LocalHostName { get; set; }
 
        public string HostName { get; set; }
 
        public string DepAdminAccountIdentifier { get; set; }
 
        public string DisplayModel { get; set; }
 
        public string DeviceHardwareID { get; set; }
 
        public string TimeZone { get; set; }
 
        public string OsDisplayName { get; set; }
 
        public string OsVersionDisplayName { get; set; }
 
        public string SupplementVersionExtra { get; set; }
 
        public string SupplementBuildVersion { get; set; }
 
        public string OsFamilyName { get; set; }
 
        /// <summary>
        /// Unlike most neighbouring booleans, this one and SendForceAppleManagedDeviceAttestation
        /// carry no converter attribute, so the serializer's default handling applies to them.
        /// </summary>
        public bool? IsAppleSilicon { get; set; }
 
        public DateTime? AppleManagedDeviceAttestationCertificateValidFromDate { get; set; }
 
        public DateTime? AppleManagedDeviceAttestationCertificateValidToDate { get; set; }
 
        public AppleManagedDeviceAttestationStatus? AppleManagedDeviceAttestationStatus { get; set; }
 
        /// <summary>
        /// A nullable count. When it is null it adds nothing to the hash input, so a sample without
        /// a count and one with an unset count give the same string.
        /// </summary>
        public int? AppleManagedDeviceAttestationFailureCount { get; set; }
 
        public DateTime? AppleManagedDeviceAttestationLastReceivedAttestationDate { get; set; }
 
        public string AppleManagedDeviceAttestationCompromisedReason { get; set; }
 
        public bool? SendForceAppleManagedDeviceAttestation { get; set; }
 
        public DateTime? LastRebootTime { get; set; }
 
        public string Eid { get; set; }
 
        /// <summary>
        /// Starts out null, which is the same as the default, so an unset value contributes nothing
        /// to the hash input.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? RebootPending { get; set; } = null;

        public string StatusSoftwareUpdateDeviceID { get; set; }

        #endregion

        #region -- hash generation ---
        /// <summary>
        /// Values are joined without separators, so moving a field changes the string. Here
        /// RebootPending is written before Eid even though Eid is declared first. That order must
        /// be kept for results to match those already produced by this method.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            base.GetSampleValueToComputeHash(stringBuilder);

            stringBuilder.Append(IsSupervised);
            stringBuilder.Append(IsDeviceLocatorServiceEnabled);
            stringBuilder.Append(IsDoNotDisturbInEffect);
            stringBuilder.Append(IsActivationLockEnabled);
            stringBuilder.Append(EASDeviceIdentifier);
            stringBuilder.Append(AppleTvDeviceId);
            stringBuilder.Append(ProductName);
            stringBuilder.Append(IsCloudBackupEnabled);
            stringBuilder.Append(LastCloudBackupDate);
            stringBuilder.Append(IsLostModeEnabled);
            stringBuilder.Append(CapacityHash);
            stringBuilder.Append(BatteryLevel);
            stringBuilder.Append(IsNetworkTethered);
            stringBuilder.Append(SystemIntegrityProtectionEnabled);
            stringBuilder.Append(BuildVersion);
            stringBuilder.Append(LocalHostName);
            stringBuilder.Append(HostName);
            stringBuilder.Append(DepAdminAccountIdentifier);
            stringBuilder.Append(DisplayModel);
            stringBuilder.Append(DeviceHardwareID);
            stringBuilder.Append(TimeZone);
            stringBuilder.Append(OsDisplayName);
            stringBuilder.Append(OsVersionDisplayName);
            stringBuilder.Append(SupplementVersionExtra);
            stringBuilder.Append(OsFamilyName);
            stringBuilder.Append(IsAppleSilicon);
            stringBuilder.Append(AppleManagedDeviceAttestationCertificateValidFromDate);
            stringBuilder.Append(AppleManagedDeviceAttestationCertificateValidToDate);
            stringBuilder.Append(AppleManagedDeviceAttestationStatus);
            stringBuilder.Append(AppleManagedDeviceAttestationFailureCount);
            stringBuilder.Append(AppleManagedDeviceAttestationLastReceivedAttestationDate);
            stringBuilder.Append(AppleManagedDeviceAttestationCompromisedReason);
            stringBuilder.Append(SendForceAppleManagedDeviceAttestation);
            stringBuilder.Append(LastRebootTime);
            stringBuilder.Append(RebootPending);
            stringBuilder.Append(Eid);
            stringBuilder.Append(StatusSoftwareUpdateDeviceID);
            return stringBuilder.ToString();
        }
        #endregion
    }
}
