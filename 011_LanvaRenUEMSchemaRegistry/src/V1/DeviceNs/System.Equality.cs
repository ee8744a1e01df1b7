/*
 * Adds three nullable properties to the partial System device type and gives it value equality,
 * hashing and a validation entry point. Each property setter passes the incoming value through
 * Validator.ValidateAndReturn under its wire name and stores what comes back in a backing field.
 * Equality and hashing both compare an anonymous object built from the listed property values. Two
 * instances are therefore equal exactly when every listed property matches, and properties not on
 * that list never affect comparisons. Validate turns the instance's error map into an immutable
 * result for a named group.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    public sealed partial class System : global::System.IEquatable<System>, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// One name, is_media_low, is given to the alias, protobuf, Newtonsoft and System.Text.Json
        /// attributes, so every serializer reads and writes the same key; tag 81 identifies the
        /// field in protobuf data.
        /// </summary>
        [Alias("is_media_low", IsNullable = true)]
        [ProtoMember(81, Name = "is_media_low")]
        [NullWrappedValue]
        [JsonProperty("is_media_low")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_media_low")]
        public bool? IsMediaLow
        {
            get => _IsMediaLowField;
            set {
                // The field receives the validator's return value rather than the raw input, so
                // whatever the validator yields is what the getter later returns.
                _IsMediaLowField = Validator.ValidateAndReturn<System, bool?>(
                    this, "is_media_low", value, true);
            }
        }

        [Alias("supplemental_build_version", IsNullable = true)]
        [ProtoMember(82, Name = "supplemental_build_version")]
        [NullWrappedValue]
        [JsonProperty("supplemental_build_version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("supplemental_build_version")]
        public string SupplementalBuildVersion
        {
            get => _SupplementalBuildVersionField;
            set {
                _SupplementalBuildVersionField = Validator.ValidateAndReturn<System, string>(
                    this, "supplemental_build_version", value, true);
            }
        }

        [Alias("is_device_locator_enabled", IsNullable = true)]
        [ProtoMember(83, Name = "is_device_locator_enabled")]
        [NullWrappedValue]
        [JsonProperty("is_device_locator_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_device_locator_enabled")]
        public bool? IsDeviceLocatorEnabled
        {
            get => _IsDeviceLocatorEnabledField;
            set {
                _IsDeviceLocatorEnabledField = Validator.ValidateAndReturn<System, bool?>(
                    this, "is_device_locator_enabled", value, true);
            }
        }
        /// <summary>
        /// Object.Equals handles null on either side before calling the overridden Equals, so
        /// comparing two null references gives true and no NullReferenceException is thrown.
        /// </summary>
        public static bool operator==(System left, System right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator!=(System left, System right)
        {
            return !Object.Equals(left, right);
        }

        /// <summary>
        /// The null check runs before GetUniqueKeys is called on other; the anonymous objects then
        /// compare property by property, so instances differing only in IsMediaLow (true versus
        /// null) are unequal.
        /// </summary>
        public bool Equals(System other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <summary>
        /// The as cast yields null for any non-System object, which makes the call return false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as System);
        }

        /// <summary>
        /// The anonymous object's hash combines the same properties that Equals compares, keeping
        /// the two consistent; changing any listed property changes the hash, so an instance stored
        /// as a dictionary or set key must not be mutated.
        /// </summary>
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        /// <summary>
        /// Each instance gets its own dictionary, reachable only through the internal interface.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap<System>(this, null, groupName);
        }

        /// <summary>
        /// The member list here defines identity: a property left off this list is ignored by
        /// Equals, GetHashCode and the equality operators.
        /// </summary>
        private object GetUniqueKeys() => new
        {
            ProcessorArchitecture,
            Capability,
            CellularTechnology,
            CoverageEndDate,
            CoverageStartDate,
            DisplayModel,
            EasDeviceIdentifier,
            EnterpriseVersionDescription,
            EnterpriseVersion,
            EnterpriseBrandName,
            EstimatedPurchaseDate,
            HardwareIdentifier,
            IsActivationLockEnabled,
            IsCloudBackupEnabled,
            IsCompromised,
            IsCpuVirtualized,
            IsIntegrityProtectionEnabled,
            IsIoVirtualized,
            IsOfflineGeofencingSupported,
            IsSecurityPatchUpdated,
            IsSupervised,
            LastCloudBackupAt,
            ManufacturedAt,
            ManufacturerName,
            OsVersionBuild,
            OsVersionMajor,
            OsVersionMinor,
            OsVersionRevision,
            RegisteredAt,
            SecureBoot,
            SecurityPatchAppliedAt,
            SerialNumber,
            UpdateReceivedAt,
            WarrantyEndDate,
            WarrantyNote,
            WarrantyPurchaseCountry,
            WarrantyStatus,
            WarrantyUpdatedAt,
            IsDeviceOwnerModeEnabled,
            IsAndroidWorkEnabled,
            IsDeviceRestrictedToInstallAppsSilently,
            OsDisplayName,
            OsVersionDisplayName,
            OemInfo,
            OsVersionDisplayString,
            IsDeviceReassignmentPaused,
            OsFamilyName,
            Apple,
            OnboardingStatus,
            LicenseTypeEligibility,
            LastRebootAt,
            RebootPending,
            InstallationType,
            Windows,
            FocusedEnrollmentStatus,
            ComputerSid,
            Eid,
            HubVersionCode,
            FirmwareVersion,
            MediaSupply,
            IsCoverOpen,
            TotalLabelCount,
            TotalPrintLength,
            JobsPrinted,
            JobsToPrint,
            MediaLowWarning,
            MediaPartNumber,
            UserLabelCount,
            NetMediaLength,
            NetRibbonLength,
            FirmwareDate,
            HeadTemperatureCelsius,
            HeadLatch,
            DevicePause,
            IsPaperOut,
            IsRibbonOut,
            IsHeadTooHot,
            IsCutterJammed,
            IsPrinterPaused,
            IsBatteryLow,
            IsMediaLow,
            SupplementalBuildVersion,
            IsDeviceLocatorEnabled
        };
    }
}
