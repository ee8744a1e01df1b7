/*
 * Holds a device's system attributes and maps them to protobuf and to JSON through both
 * Newtonsoft.Json and System.Text.Json, with Alias giving each member its snake_case schema name.
 * Each value assigned through a shown property reaches Validator.ValidateAndReturn along with the
 * instance, the schema name and a nullability flag, and the property stores whatever that call
 * returns. Dates and the enterprise version live in typed properties that are excluded from JSON
 * and protobuf. A string companion prefixed Serialized is what goes on the wire: its getter
 * converts the typed value to text, and its setter parses text back through the typed setter.
 */
#nullable disable
using LanvaRen.UEM.Messaging;
using ProtoBuf;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("device_ns.system", SchemaUri = "avro://device_ns/system")]
    [ProtoContract(Name = "DeviceSystem", Origin = "device_ns.system.proto", UseProtoMembersOnly = true)]
    public sealed partial class System : global::System.IEquatable<System>, IDeviceEntity
    {
        /// <summary>
        /// Backing storage for the properties. Each shown setter stores the value returned by
        /// Validator.ValidateAndReturn rather than the raw input. Nullable value types such as
        /// bool? and int? let an unset value be told apart from false or zero. This enum field is
        /// non-nullable, so it holds the enum's zero value until it is assigned.
        /// </summary>
        private SupportedSystemProcessorArchitecture _ProcessorArchitectureField;
        /// <summary>
        /// Unlike the enum above, this member is declared nullable in its Alias, and its setter
        /// passes true as the nullability flag.
        /// </summary>
        private SystemCapability _CapabilityField;
        private SupportedSystemCellularTechnology? _CellularTechnologyField;
        /// <summary>
        /// The global:: prefix is required because the enclosing class is named System, which would
        /// otherwise hide the System namespace inside this type. Date fields like this one are not
        /// serialized directly; each is reached through a Serialized string companion property that
        /// converts it.
        /// </summary>
        private global::System.DateTimeOffset? _CoverageEndDateField;
        private global::System.DateTimeOffset? _CoverageStartDateField;
        private string _DisplayModelField;
        private string _EasDeviceIdentifierField;
        private string _EnterpriseVersionDescriptionField;
        /// <summary>
        /// Held as System.Version. It is turned to and from text by SerializedEnterpriseVersion,
        /// which is the member that JSON and protobuf actually read and write.
        /// </summary>
        private global::System.Version _EnterpriseVersionField;
        private string _EnterpriseBrandNameField;
        private global::System.DateTimeOffset? _EstimatedPurchaseDateField;
        private string _HardwareIdentifierField;
        private bool? _IsActivationLockEnabledField;
        private bool? _IsCloudBackupEnabledField;
        private bool? _IsCompromisedField;
        private bool? _IsCpuVirtualizedField;
        private bool? _IsIntegrityProtectionEnabledField;
        private bool? _IsIoVirtualizedField;
        private bool? _IsOfflineGeofencingSupportedField;
        private bool? _IsSecurityPatchUpdatedField;
        private bool? _IsSupervisedField;
        private global::System.DateTimeOffset? _LastCloudBackupAtField;
        private global::System.DateTimeOffset? _ManufacturedAtField;
        private string _ManufacturerNameField;
        /// <summary>
        /// The OS version is stored in parts: three nullable ints for build, major and minor, and a
        /// string for the revision. Each part is validated and serialized as its own schema field.
        /// </summary>
        private int? _OsVersionBuildField;
        private int? _OsVersionMajorField;
        private int? _OsVersionMinorField;
        private string _OsVersionRevisionField;
        private global::System.DateTimeOffset? _RegisteredAtField;
        private bool? _SecureBootField;
        private global::System.DateTimeOffset? _SecurityPatchAppliedAtField;
        private string _SerialNumberField;
        private global::System.DateTimeOffset? _UpdateReceivedAtField;
        private global::System.DateTimeOffset? _WarrantyEndDateField;
        private string _WarrantyNoteField;
        private string _WarrantyPurchaseCountryField;
        private string _WarrantyStatusField;
        private global::System.DateTimeOffset? _WarrantyUpdatedAtField;
        private bool? _IsDeviceOwnerModeEnabledField;
        private bool? _IsAndroidWorkEnabledField;
        private bool? _IsDeviceRestrictedToInstallAppsSilentlyField;
        private string _OsDisplayNameField;
        private string _OsVersionDisplayNameField;
        private string _OemInfoField;
        private string _OsVersionDisplayStringField;
        private bool? _IsDeviceReassignmentPausedField;
        private string _OsFamilyNameField;
        /// <summary>
        /// SystemApple, and SystemWindows below, are reference types, so these fields start as null
        /// on a new instance until a value is assigned.
        /// </summary>
        private SystemApple _AppleField;
        private SystemOnboardingStatus? _OnboardingStatusField;
        private SupportedSystemLicenseTypeEligibility? _LicenseTypeEligibilityField;
        private global::System.DateTimeOffset? _LastRebootAtField;
        private bool? _RebootPendingField;
        private SupportedInstallationType? _InstallationTypeField;
        private SystemWindows _WindowsField;
        private SupportedFocusedEnrollmentStatus? _FocusedEnrollmentStatusField;
        private string _ComputerSidField;
        private string _EidField;
        private int? _HubVersionCodeField;
        private string _FirmwareVersionField;
        private SupportedSystemMediaSupply? _MediaSupplyField;
        private bool? _IsCoverOpenField;
        /// <summary>
        /// These fields use long?, which gives a 64-bit range, and null stays distinct from zero.
        /// </summary>
        private long? _TotalLabelCountField;
        private long? _TotalPrintLengthField;
        private long? _JobsPrintedField;
        private long? _JobsToPrintField;
        private string _MediaLowWarningField;
        private string _MediaPartNumberField;
        private long? _UserLabelCountField;
        private long? _NetMediaLengthField;
        private long? _NetRibbonLengthField;
        private string _FirmwareDateField;
        /// <summary>
        /// A nullable single-precision float, so null stays distinct from 0.0.
        /// </summary>
        private float? _HeadTemperatureCelsiusField;
        private string _HeadLatchField;
        private string _DevicePauseField;
        private bool? _IsPaperOutField;
        private bool? _IsRibbonOutField;
        private bool? _IsHeadTooHotField;
        private bool? _IsCutterJammedField;
        private bool? _IsPrinterPausedField;
        private bool? _IsBatteryLowField;
        private bool? _IsMediaLowField;
        private string _SupplementalBuildVersionField;
        private bool? _IsDeviceLocatorEnabledField;

        /// <summary>
        /// The only shown member with IsNullable = false, and its setter passes false as the last
        /// ValidateAndReturn argument to match. Protobuf field 1, both JSON names and the Alias
        /// must all carry the same schema name; renaming one without the others splits the formats
        /// apart.
        /// </summary>
        [Alias("processor_architecture", IsNullable = false)]
        [ProtoMember(1, Name="processor_architecture")]
        [JsonProperty("processor_architecture")]
        [JsonPropertyName("processor_architecture")]
        public SupportedSystemProcessorArchitecture ProcessorArchitecture { get { return _ProcessorArchitectureField; } set { _ProcessorArchitectureField = Validator.ValidateAndReturn(this, "processor_architecture", value, false); } }

        /// <summary>
        /// Fields 1 to 3 carry no NullWrappedValue attribute, so protobuf-net writes them
        /// unwrapped. From field 4 onward the members are wrapped, which lets a null value be
        /// represented distinctly on the wire.
        /// </summary>
        [Alias("capability", IsNullable = true)]
        [ProtoMember(2, Name="capability")]
        [JsonProperty("capability")]
        [JsonPropertyName("capability")]
        public SystemCapability Capability { get { return _CapabilityField; } set { _CapabilityField = Validator.ValidateAndReturn(this, "capability", value, true); } }

        /// <summary>
        /// A nullable enum. Assigning null still goes through the validator, with the nullability
        /// flag set to true as the Alias declares.
        /// </summary>
        [Alias("cellular_technology", IsNullable = true)]
        [ProtoMember(3, Name="cellular_technology")]
        [JsonProperty("cellular_technology")]
        [JsonPropertyName("cellular_technology")]
        public SupportedSystemCellularTechnology? CellularTechnology { get { return _CellularTechnologyField; } set { _CellularTechnologyField = Validator.ValidateAndReturn(this, "cellular_technology", value, true); } }

        /// <summary>
        /// Both JSON ignore attributes hide this typed date, and it has no ProtoMember. Because the
        /// contract sets UseProtoMembersOnly, protobuf skips it too, so SerializedCoverageEndDate
        /// is the only serialized form. The schema name "coverage_end_date" lets validation report
        /// against the same name used on the wire.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? CoverageEndDate { get { return _CoverageEndDateField; } set { _CoverageEndDateField = Validator.ValidateAndReturn(this, "coverage_end_date", value, true); } }

        /// <summary>
        /// Trace: when protobuf reads field 4 or JSON reads "coverage_end_date", the text reaches
        /// this setter. FromSerializedIso8601Utc parses it, and the result is assigned to
        /// CoverageEndDate, whose setter validates it and stores it in _CoverageEndDateField.
        /// Writing runs the other way, through ToSerializedIso8601Utc on the stored value.
        /// </summary>
        [Alias("coverage_end_date", IsNullable = true)]
        [ProtoMember(4, Name="coverage_end_date")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("coverage_end_date")]
        [JsonPropertyName("coverage_end_date")]
        public global::System.String SerializedCoverageEndDate {
            // Computed from the typed property on every read, and no string is kept. The
            // DateTimeOffset value is therefore the single source of truth for both directions.
            get { return ConvertLogicalType.ToSerializedIso8601Utc(this.CoverageEndDate); }
            // Assigning through CoverageEndDate rather than the backing field keeps validation in
            // force for values that arrive as text.
            set { this.CoverageEndDate = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }

        /// <summary>
        /// Same split as the coverage end date: the typed value is used by code, and the string
        /// companion on field 5 is used by serializers.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? CoverageStartDate { get { return _CoverageStartDateField; } set { _CoverageStartDateField = Validator.ValidateAndReturn(this, "coverage_start_date", value, true); } }

        [Alias("coverage_start_date", IsNullable = true)]
        [ProtoMember(5, Name="coverage_start_date")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("coverage_start_date")]
        [JsonPropertyName("coverage_start_date")]
        public global::System.String SerializedCoverageStartDate {
            // Converted fresh on each read, so a change made through CoverageStartDate shows up
            // here at once.
            get { return ConvertLogicalType.ToSerializedIso8601Utc(this.CoverageStartDate); }
            set { this.CoverageStartDate = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }

        /// <summary>
        /// From here, string members also carry NullWrappedValue, so protobuf-net wraps the value
        /// and a null string can be represented on the wire. The same applies to the nullable bools
        /// and ints below.
        /// </summary>
        [Alias("display_model", IsNullable = true)]
        [ProtoMember(6, Name="display_model")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("display_model")]
        [JsonPropertyName("display_model")]
        public string DisplayModel { get { return _DisplayModelField; } set { _DisplayModelField = Validator.ValidateAndReturn(this, "display_model", value, true); } }

        [Alias("eas_device_identifier", IsNullable = true)]
        [ProtoMember(7, Name="eas_device_identifier")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("eas_device_identifier")]
        [JsonPropertyName("eas_device_identifier")]
        public string EasDeviceIdentifier { get { return _EasDeviceIdentifierField; } set { _EasDeviceIdentifierField = Validator.ValidateAndReturn(this, "eas_device_identifier", value, true); } }

        /// <summary>
        /// A free-text companion to EnterpriseVersion. It is stored as a plain string on field 8
        /// and is not parsed.
        /// </summary>
        [Alias("enterprise_version_description", IsNullable = true)]
        [ProtoMember(8, Name="enterprise_version_description")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("enterprise_version_description")]
        [JsonPropertyName("enterprise_version_description")]
        public string EnterpriseVersionDescription { get { return _EnterpriseVersionDescriptionField; } set { _EnterpriseVersionDescriptionField = Validator.ValidateAndReturn(this, "enterprise_version_description", value, true); } }

        /// <summary>
        /// Typed as System.Version and hidden from JSON. It reaches the wire as text on field 9,
        /// using ToSerializedVersion and FromSerializedVersion instead of the date converters.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.Version EnterpriseVersion { get { return _EnterpriseVersionField; } set { _EnterpriseVersionField = Validator.ValidateAndReturn(this, "enterprise_version", value, true); } }

        [Alias("enterprise_version", IsNullable = true)]
        [ProtoMember(9, Name="enterprise_version")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("enterprise_version")]
        [JsonPropertyName("enterprise_version")]
        public global::System.String SerializedEnterpriseVersion {
            // Converts the current EnterpriseVersion to text on each read; nothing is cached.
            get { return ConvertLogicalType.ToSerializedVersion(this.EnterpriseVersion); }
            // Like the date setters, the parsed value goes through EnterpriseVersion's setter,
            // which validates it under "enterprise_version" before storing.
            set { this.EnterpriseVersion = ConvertLogicalType.FromSerializedVersion(value); }
        }

        [Alias("enterprise_brand_name", IsNullable = true)]
        [ProtoMember(10, Name="enterprise_brand_name")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("enterprise_brand_name")]
        [JsonPropertyName("enterprise_brand_name")]
        public string EnterpriseBrandName { get { return _EnterpriseBrandNameField; } set { _EnterpriseBrandNameField = Validator.ValidateAndReturn(this, "enterprise_brand_name", value, true); } }

        /// <summary>
        /// A typed date whose serialized form is SerializedEstimatedPurchaseDate on field 11,
        /// following the same pattern as the coverage dates.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? EstimatedPurchaseDate { get { return _EstimatedPurchaseDateField; } set { _EstimatedPurchaseDateField = Validator.ValidateAndReturn(this, "estimated_purchase_date", value, true); } }

        [Alias("estimated_purchase_date", IsNullable = true)]
        [ProtoMember(11, Name="estimated_purchase_date")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("estimated_purchase_date")]
        [JsonPropertyName("estimated_purchase_date")]
        public global::System.String SerializedEstimatedPurchaseDate {
            get { return ConvertLogicalType.ToSerializedIso8601Utc(this.EstimatedPurchaseDate); }
            // Parsed text is routed through EstimatedPurchaseDate, so validation runs under
            // "estimated_purchase_date".
            set { this.EstimatedPurchaseDate = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }

        [Alias("hardware_identifier", IsNullable = true)]
        [ProtoMember(12, Name="hardware_identifier")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("hardware_identifier")]
        [JsonPropertyName("hardware_identifier")]
        public string HardwareIdentifier { get { return _HardwareIdentifierField; } set { _HardwareIdentifierField = Validator.ValidateAndReturn(this, "hardware_identifier", value, true); } }

        /// <summary>
        /// The boolean flags on fields 13 to 21 are bool?, so an unknown state stays null rather
        /// than reading as false. Each is wrapped so that null survives a protobuf round trip.
        /// </summary>
        [Alias("is_activation_lock_enabled", IsNullable = true)]
        [ProtoMember(13, Name="is_activation_lock_enabled")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("is_activation_lock_enabled")]
        [JsonPropertyName("is_activation_lock_enabled")]
        public bool? IsActivationLockEnabled { get { return _IsActivationLockEnabledField; } set { _IsActivationLockEnabledField = Validator.ValidateAndReturn(this, "is_activation_lock_enabled", value, true); } }

        [Alias("is_cloud_backup_enabled", IsNullable = true)]
        [ProtoMember(14, Name="is_cloud_backup_enabled")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("is_cloud_backup_enabled")]
        [JsonPropertyName("is_cloud_backup_enabled")]
        public bool? IsCloudBackupEnabled { get { return _IsCloudBackupEnabledField; } set { _IsCloudBackupEnabledField = Validator.ValidateAndReturn(this, "is_cloud_backup_enabled", value, true); } }

        [Alias("is_compromised", IsNullable = true)]
        [ProtoMember(15, Name="is_compromised")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("is_compromised")]
        [JsonPropertyName("is_compromised")]
        public bool? IsCompromised { get { return _IsCompromisedField; } set { _IsCompromisedField = Validator.ValidateAndReturn(this, "is_compromised", value, true); } }

        [Alias("is_cpu_virtualized", IsNullable = true)]
        [ProtoMember(16, Name="is_cpu_virtualized")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("is_cpu_virtualized")]
        [JsonPropertyName("is_cpu_virtualized")]
        public bool? IsCpuVirtualized { get { return _IsCpuVirtualizedField; } set { _IsCpuVirtualizedField = Validator.ValidateAndReturn(this, "is_cpu_virtualized", value, true); } }

        [Alias("is_integrity_protection_enabled", IsNullable = true)]
        [ProtoMember(17, Name="is_integrity_protection_enabled")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("is_integrity_protection_enabled")]
        [JsonPropertyName("is_integrity_protection_enabled")]
        public bool? IsIntegrityProtectionEnabled { get { return _IsIntegrityProtectionEnabledField; } set { _IsIntegrityProtectionEnabledField = Validator.ValidateAndReturn(this, "is_integrity_protection_enabled", value, true); } }

        [Alias("is_io_virtualized", IsNullable = true)]
        [ProtoMember(18, Name="is_io_virtualized")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("is_io_virtualized")]
        [JsonPropertyName("is_io_virtualized")]
        public bool? IsIoVirtualized { get { return _IsIoVirtualizedField; } set { _IsIoVirtualizedField = Validator.ValidateAndReturn(this, "is_io_virtualized", value, true); } }

        [Alias("is_offline_geofencing_supported", IsNullable = true)]
        [ProtoMember(19, Name="is_offline_geofencing_supported")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("is_offline_geofencing_supported")]
        [JsonPropertyName("is_offline_geofencing_supported")]
        public bool? IsOfflineGeofencingSupported { get { return _IsOfflineGeofencingSupportedField; } set { _IsOfflineGeofencingSupportedField = Validator.ValidateAndReturn(this, "is_offline_geofencing_supported", value, true); } }

        [Alias("is_security_patch_updated", IsNullable = true)]
        [ProtoMember(20, Name="is_security_patch_updated")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("is_security_patch_updated")]
        [JsonPropertyName("is_security_patch_updated")]
        public bool? IsSecurityPatchUpdated { get { return _IsSecurityPatchUpdatedField; } set { _IsSecurityPatchUpdatedField = Validator.ValidateAndReturn(this, "is_security_patch_updated", value, true); } }

        [Alias("is_supervised", IsNullable = true)]
        [ProtoMember(21, Name="is_supervised")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("is_supervised")]
        [JsonPropertyName("is_supervised")]
        public bool? IsSupervised { get { return _IsSupervisedField; } set { _IsSupervisedField = Validator.ValidateAndReturn(this, "is_supervised", value, true); } }

        /// <summary>
        /// A typed timestamp that is JSON-ignored and has no ProtoMember. It is written and read
        /// through SerializedLastCloudBackupAt on field 22.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? LastCloudBackupAt { get { return _LastCloudBackupAtField; } set { _LastCloudBackupAtField = Validator.ValidateAndReturn(this, "last_cloud_backup_at", value, true); } }

        [Alias("last_cloud_backup_at", IsNullable = true)]
        [ProtoMember(22, Name="last_cloud_backup_at")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("last_cloud_backup_at")]
        [JsonPropertyName("last_cloud_backup_at")]
        public global::System.String SerializedLastCloudBackupAt {
            get { return ConvertLogicalType.ToSerializedIso8601Utc(this.LastCloudBackupAt); }
            // Text parsed here is stored only after LastCloudBackupAt's setter has validated it.
            set { this.LastCloudBackupAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }

        /// <summary>
        /// A typed timestamp whose serialized companion is SerializedManufacturedAt on field 23.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? ManufacturedAt { get { return _ManufacturedAtField; } set { _ManufacturedAtField = Validator.ValidateAndReturn(this, "manufactured_at", value, true); } }

        [Alias("manufactured_at", IsNullable = true)]
        [ProtoMember(23, Name="manufactured_at")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("manufactured_at")]
        [JsonPropertyName("manufactured_at")]
        public global::System.String SerializedManufacturedAt {
            get { return ConvertLogicalType.ToSerializedIso8601Utc(this.ManufacturedAt); }
            // Setting the string assigns the parsed value through ManufacturedAt, so both paths
            // share one validation call.
            set { this.ManufacturedAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }

        [Alias("manufacturer_name", IsNullable = true)]
        [ProtoMember(24, Name="manufacturer_name")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("manufacturer_name")]
        [JsonPropertyName("manufacturer_name")]
        public string ManufacturerName { get { return _ManufacturerNameField; } set { _ManufacturerNameField = Validator.ValidateAndReturn(this, "manufacturer_name", value, true); } }

        /// <summary>
        /// The numeric OS version parts are separate nullable ints on fields 25 to 27. Any of them
        /// can be null independently of the others.
        /// </summary>
        [Alias("os_version_build", IsNullable = true)]
        [ProtoMember(25, Name="os_version_build")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("os_version_build")]
        [JsonPropertyName("os_version_build")]
        public int? OsVersionBuild { get { return _OsVersionBuildField; } set { _OsVersionBuildField = Validator.ValidateAndReturn(this, "os_version_build", value, true); } }

        [Alias("os_version_major", IsNullable = true)]
        [ProtoMember(26, Name="os_version_major")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("os_version_major")]
        [JsonPropertyName("os_version_major")]
        public int? OsVersionMajor { get { return _OsVersionMajorField; } set { _OsVersionMajorField = Validator.ValidateAndReturn(this, "os_version_major", value, true); } }

        [Alias("os_version_minor", IsNullable = true)]
        [ProtoMember(27, Name="os_version_minor")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("os_version_minor")]
        [JsonPropertyName("os_version_minor")]
        public int? OsVersionMinor { get { return _OsVersionMinorField; } set { _OsVersionMinorField = Validator.ValidateAndReturn(this, "os_version_minor", value, true); } }

        /// <summary>
        /// Unlike the three numeric parts, the revision is a string, so it can hold text that is
        /// not a number.
        /// </summary>
        [Alias("os_version_revision", IsNullable = true)]
        [ProtoMember(28, Name="os_version_revision")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("os_version_revision")]
        [JsonPropertyName("os_version_revision")]
        public string OsVersionRevision { get { return _OsVersionRevisionField; } set { _OsVersionRevisionField = Validator.ValidateAndReturn(this, "os_version_revision", value, true); } }

        /// <summary>
        /// A typed registration timestamp that is serialized only through SerializedRegisteredAt on
        /// field 29.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? RegisteredAt { get { return _RegisteredAtField; } set { _RegisteredAtField = Validator.ValidateAndReturn(this, "registered_at", value, true); } }

        [Alias("registered_at", IsNullable = true)]
        [ProtoMember(29, Name="registered_at")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("registered_at")]
        [JsonPropertyName("registered_at")]
        public global::System.String SerializedRegisteredAt {
            get { return ConvertLogicalType.ToSerializedIso8601Utc(this.RegisteredAt); }
            // Routes parsed text through RegisteredAt so that validation runs under
            // "registered_at".
            set { this.RegisteredAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }

        /// <summary>
        /// A nullable flag on field 30, wrapped like the other bools so that null stays distinct
        /// from false.
        /// </summary>
        [Alias("secure_boot", IsNullable = true)]
        [ProtoMember(30, Name="secure_boot")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("secure_boot")]
        [JsonPropertyName("secure_boot")]
        public bool? SecureBoot { get { return _SecureBootField; } set { _SecureBootField = Validator.ValidateAndReturn(this, "secure_boot", value, true); } }

        /// <summary>
        /// A typed timestamp that is serialized through SerializedSecurityPatchAppliedAt on field
        /// 31.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? SecurityPatchAppliedAt { get { return _SecurityPatchAppliedAtField; } set { _SecurityPatchAppliedAtField = Validator.ValidateAndReturn(this, "security_patch_applied_at", value, true); } }

        [Alias("security_patch_applied_at", IsNullable = true)]
        [ProtoMember(31, Name="security_patch_applied_at")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("security_patch_applied_at")]
        [JsonPropertyName("security_patch_applied_at")]
        public global::System.String SerializedSecurityPatchAppliedAt {
            get { return ConvertLogicalType.ToSerializedIso8601Utc(this.SecurityPatchAppliedAt); }
            // Parsed text goes through SecurityPatchAppliedAt's setter before it is stored.
            set { this.SecurityPatchAppliedAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }

        /// <summary>
        /// A plain nullable string on field 32. Null and empty are separate values, and the
        /// validator receives the nullability flag true.
        /// </summary>
        [Alias("serial_number", IsNullable = true)]
        [ProtoMember(32, Name="serial_number")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("serial_number")]
        [JsonPropertyName("serial_number")]
        public string SerialNumber { get { return _SerialNumberField; } set { _SerialNumberField = Validator.ValidateAndReturn(this, "serial_number", value, true); } }

        /// <summary>
        /// A typed timestamp whose serialized form is SerializedUpdateReceivedAt on field 33.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? UpdateReceivedAt { get { return _UpdateReceivedAtField; } set { _UpdateReceivedAtField = Validator.ValidateAndReturn(this, "update_received_at", value, true); } }

        [Alias("update_received_at", IsNullable = true)]
        [ProtoMember(33, Name="update_received_at")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("update_received_at")]
        [JsonPropertyName("update_received_at")]
        public global::System.String SerializedUpdateReceivedAt {
            get { return ConvertLogicalType.ToSerializedIso8601Utc(this.UpdateReceivedAt); }
            // Assigns the parsed value through UpdateReceivedAt, so text input is validated like a
            // direct assignment.
            set { this.UpdateReceivedAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }
        }

        /// <summary>
        /// Follows the typed-date pattern: it is JSON-ignored, has no ProtoMember, and is validated
        /// under "warranty_end_date" with the nullability flag set to true.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? WarrantyEndDate { get { return _WarrantyEndDateField; } set { _WarrantyEndDateField = Validator.ValidateAndReturn(this, "warranty_end_date", value, true); } }
    }
}
