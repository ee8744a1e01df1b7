/*
 * Declares one part of the partial System device entity: a batch of nullable warranty,
 * operating-system, enrollment and printer-status properties. Each property is tied to one
 * snake_case schema name, which is repeated in its Alias, protobuf, Newtonsoft and
 * System.Text.Json attributes. Each typed setter passes the incoming value, that schema name and
 * true to Validator.ValidateAndReturn, then stores whatever the call returns in a private backing
 * field. Timestamps are held as DateTimeOffset? properties hidden from both JSON serializers. A
 * paired Serialized string property carries their wire attributes and converts through
 * ConvertLogicalType on every get and set, so deserialized strings still pass through the typed
 * setter and its validation.
 */
#nullable disable

#pragma warning disable

using System;
using Newtonsoft.Json;
using ProtoBuf;
using Avro;
using Avro.Specific;
using System.Text.Json.Serialization;
using Avro.IO;
using System.Collections.Immutable;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
		public sealed partial class System : global::System.IEquatable<System>, IDeviceEntity
		{
		    




		    /// <summary>
		    /// Protobuf tags in this part run from 34 to 80 with no gaps. Tags identify fields on
		    /// the wire, so an existing number must not change or be reused, and a new property
		    /// needs a number not already taken anywhere in the class.
		    /// </summary>
		    [Alias("warranty_end_date", IsNullable = true)]
		    [ProtoMember(34, Name = "warranty_end_date"), NullWrappedValue]
		        [JsonProperty("warranty_end_date")]
		        [JsonPropertyName("warranty_end_date")]
		    public string SerializedWarrantyEndDate
		    {
		        // String form of WarrantyEndDate, built with the date-only converters rather than
		        // the UTC timestamp ones used below. Nothing is cached: each get converts the
		        // current typed value. Each set parses the string and assigns WarrantyEndDate, so
		        // JSON or protobuf input goes through that property's setter instead of writing a
		        // field directly.
		        get => ConvertLogicalType.ToSerializedIso8601DateOnly(WarrantyEndDate); set => WarrantyEndDate = ConvertLogicalType.FromSerializedIso8601DateOnly(value);
		    }
		    



		    /// <summary>
		    /// The literal passed to the validator matches the Alias and JSON names. When renaming,
		    /// change all of these together so that the name the validator receives is still the
		    /// field's wire name.
		    /// </summary>
		    [Alias("warranty_note", IsNullable = true)]
		    [ProtoMember(35, Name = "warranty_note"), NullWrappedValue]
		        [JsonProperty("warranty_note")]
		        [JsonPropertyName("warranty_note")]
		    public string WarrantyNote
		    {
    		    // The getter returns the stored field without checking it again. Validation runs
    		    // only on assignment through the property, so code inside the class that writes
    		    // the backing field directly skips the validator.
    		    get => _WarrantyNoteField;
		        // Every setter in this file passes true as the last argument, and every Alias here
		        // declares IsNullable = true. The field receives the value returned by
		        // ValidateAndReturn, which need not be the same object or value that was passed
		        // in.
		        set { _WarrantyNoteField = Validator.ValidateAndReturn(this, @"warranty_note", value, true); }
		    }
		    



		    /// <summary>
		    /// NullWrappedValue is protobuf-net's marker for writing the value inside a wrapper, so
		    /// that null can be carried on the wire separately from an empty or default value.
		    /// Every string and scalar property in this part has it.
		    /// </summary>
		    [Alias("warranty_purchase_country", IsNullable = true)]
		    [ProtoMember(36, Name = "warranty_purchase_country"), NullWrappedValue]
		        [JsonProperty("warranty_purchase_country")]
		        [JsonPropertyName("warranty_purchase_country")]
		    public string WarrantyPurchaseCountry
		    {
    		    get => _WarrantyPurchaseCountryField;
		        set { _WarrantyPurchaseCountryField = Validator.ValidateAndReturn(this, @"warranty_purchase_country", value, true); }
		    }
		    



		    /// <summary>
		    /// Warranty status is a free-form string here, not an enum like onboarding_status
		    /// below. Any limit on its content would have to come from the validator call in the
		    /// setter.
		    /// </summary>
		    [Alias("warranty_status", IsNullable = true)]
		    [ProtoMember(37, Name = "warranty_status"), NullWrappedValue]
		        [JsonProperty("warranty_status")]
		        [JsonPropertyName("warranty_status")]
		    public string WarrantyStatus
		    {
    		    get => _WarrantyStatusField;
		        set { _WarrantyStatusField = Validator.ValidateAndReturn(this, @"warranty_status", value, true); }
		    }
		    



		    /// <summary>
		    /// The typed timestamp has no ProtoMember and is ignored by both JSON serializers, so
		    /// it never reaches the wire on its own; SerializedWarrantyUpdatedAt carries it. Both
		    /// JsonIgnore attributes are fully qualified because each imported library defines one.
		    /// global:: is needed because inside class System the bare name System resolves to this
		    /// class, not to the namespace.
		    /// </summary>
		    [Newtonsoft.Json.JsonIgnore]
            [global::System.Text.Json.Serialization.JsonIgnore]
		    public global::System.DateTimeOffset? WarrantyUpdatedAt
		    {
    		    get => _WarrantyUpdatedAtField;
		        // The validator receives the wire name warranty_updated_at, but it checks the
		        // parsed DateTimeOffset rather than the serialized string.
		        set { _WarrantyUpdatedAtField = Validator.ValidateAndReturn(this, @"warranty_updated_at", value, true); }
		    }

		    /// <summary>
		    /// Tag 38 and the JSON names live on this string property, not on the typed one.
		    /// Serializers therefore read and write only the converted text.
		    /// </summary>
		    [Alias("warranty_updated_at", IsNullable = true)]
		    [ProtoMember(38, Name = "warranty_updated_at"), NullWrappedValue]
		        [JsonProperty("warranty_updated_at")]
		        [JsonPropertyName("warranty_updated_at")]
		    public string SerializedWarrantyUpdatedAt
		    {
		        // Reading formats WarrantyUpdatedAt through the UTC converter on every access.
		        // Writing parses the string and then assigns WarrantyUpdatedAt, so one
		        // deserializer assignment triggers both the conversion and the validator call, in
		        // that order.
		        get => ConvertLogicalType.ToSerializedIso8601Utc(WarrantyUpdatedAt); set => WarrantyUpdatedAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
		    }
		    



		    /// <summary>
		    /// Nullable bool, so an unreported value stays distinct from false. NullWrappedValue
		    /// keeps that three-way distinction on the protobuf wire as well.
		    /// </summary>
		    [Alias("is_device_owner_mode_enabled", IsNullable = true)]
		    [ProtoMember(39, Name = "is_device_owner_mode_enabled"), NullWrappedValue]
		        [JsonProperty("is_device_owner_mode_enabled")]
		        [JsonPropertyName("is_device_owner_mode_enabled")]
		    public bool? IsDeviceOwnerModeEnabled
		    {
    		    get => _IsDeviceOwnerModeEnabledField;
		        set { _IsDeviceOwnerModeEnabledField = Validator.ValidateAndReturn(this, @"is_device_owner_mode_enabled", value, true); }
		    }
		    



		    /// <summary>
		    /// Same nullable-bool pattern as the one above: null, false and true are three separate
		    /// states, and each assignment goes through the validator.
		    /// </summary>
		    [Alias("is_android_work_enabled", IsNullable = true)]
		    [ProtoMember(40, Name = "is_android_work_enabled"), NullWrappedValue]
		        [JsonProperty("is_android_work_enabled")]
		        [JsonPropertyName("is_android_work_enabled")]
		    public bool? IsAndroidWorkEnabled
		    {
    		    get => _IsAndroidWorkEnabledField;
		        set { _IsAndroidWorkEnabledField = Validator.ValidateAndReturn(this, @"is_android_work_enabled", value, true); }
		    }
		    



		    /// <summary>
		    /// The Alias, ProtoMember, JsonProperty and JsonPropertyName names are all the same
		    /// long string. Changing one without the others would give the Newtonsoft,
		    /// System.Text.Json and protobuf paths different field names.
		    /// </summary>
		    [Alias("is_device_restricted_to_install_apps_silently", IsNullable = true)]
		    [ProtoMember(41, Name = "is_device_restricted_to_install_apps_silently"), NullWrappedValue]
		        [JsonProperty("is_device_restricted_to_install_apps_silently")]
		        [JsonPropertyName("is_device_restricted_to_install_apps_silently")]
		    public bool? IsDeviceRestrictedToInstallAppsSilently
		    {
    		    get => _IsDeviceRestrictedToInstallAppsSilentlyField;
		        set { _IsDeviceRestrictedToInstallAppsSilentlyField = Validator.ValidateAndReturn(this, @"is_device_restricted_to_install_apps_silently", value, true); }
		    }
		    



		    /// <summary>
		    /// The os_display_name, os_version_display_name, os_version_display_string and
		    /// os_family_name properties are separate strings. No setter in this file derives one
		    /// from another, so each must be assigned on its own.
		    /// </summary>
		    [Alias("os_display_name", IsNullable = true)]
		    [ProtoMember(42, Name = "os_display_name"), NullWrappedValue]
		        [JsonProperty("os_display_name")]
		        [JsonPropertyName("os_display_name")]
		    public string OsDisplayName
		    {
    		    get => _OsDisplayNameField;
		        set { _OsDisplayNameField = Validator.ValidateAndReturn(this, @"os_display_name", value, true); }
		    }
		    



		    [Alias("os_version_display_name", IsNullable = true)]
		    [ProtoMember(43, Name = "os_version_display_name"), NullWrappedValue]
		        [JsonProperty("os_version_display_name")]
		        [JsonPropertyName("os_version_display_name")]
		    public string OsVersionDisplayName
		    {
    		    get => _OsVersionDisplayNameField;
		        set { _OsVersionDisplayNameField = Validator.ValidateAndReturn(this, @"os_version_display_name", value, true); }
		    }
		    



		    /// <summary>
		    /// Plain nullable string: it is stored as returned by the validator and serialized
		    /// under oem_info.
		    /// </summary>
		    [Alias("oem_info", IsNullable = true)]
		    [ProtoMember(44, Name = "oem_info"), NullWrappedValue]
		        [JsonProperty("oem_info")]
		        [JsonPropertyName("oem_info")]
		    public string OemInfo
		    {
    		    get => _OemInfoField;
		        set { _OemInfoField = Validator.ValidateAndReturn(this, @"oem_info", value, true); }
		    }
		    



		    [Alias("os_version_display_string", IsNullable = true)]
		    [ProtoMember(45, Name = "os_version_display_string"), NullWrappedValue]
		        [JsonProperty("os_version_display_string")]
		        [JsonPropertyName("os_version_display_string")]
		    public string OsVersionDisplayString
		    {
    		    get => _OsVersionDisplayStringField;
		        set { _OsVersionDisplayStringField = Validator.ValidateAndReturn(this, @"os_version_display_string", value, true); }
		    }
		    



		    /// <summary>
		    /// Tag 46 appears between the string properties; tag order follows declaration order in
		    /// this part, not grouping by type.
		    /// </summary>
		    [Alias("is_device_reassignment_paused", IsNullable = true)]
		    [ProtoMember(46, Name = "is_device_reassignment_paused"), NullWrappedValue]
		        [JsonProperty("is_device_reassignment_paused")]
		        [JsonPropertyName("is_device_reassignment_paused")]
		    public bool? IsDeviceReassignmentPaused
		    {
    		    get => _IsDeviceReassignmentPausedField;
		        set { _IsDeviceReassignmentPausedField = Validator.ValidateAndReturn(this, @"is_device_reassignment_paused", value, true); }
		    }
		    



		    [Alias("os_family_name", IsNullable = true)]
		    [ProtoMember(47, Name = "os_family_name"), NullWrappedValue]
		        [JsonProperty("os_family_name")]
		        [JsonPropertyName("os_family_name")]
		    public string OsFamilyName
		    {
    		    get => _OsFamilyNameField;
		        set { _OsFamilyNameField = Validator.ValidateAndReturn(this, @"os_family_name", value, true); }
		    }
		    



		    /// <summary>
		    /// Apple is a nested object with no NullWrappedValue. Because it is a reference type,
		    /// null is already a representable value, and the validator is the only check made on
		    /// the assigned instance.
		    /// </summary>
		    [Alias("apple", IsNullable = true)]
		    [ProtoMember(48, Name = "apple")]
		        [JsonProperty("apple")]
		        [JsonPropertyName("apple")]
		    public SystemApple Apple
		    {
    		    get => _AppleField;
		        set { _AppleField = Validator.ValidateAndReturn(this, @"apple", value, true); }
		    }
		    



		    /// <summary>
		    /// Nullable enum without NullWrappedValue. The same holds for every enum property here:
		    /// license_type_eligibility, installation_type, focused_enrollment_status and
		    /// media_supply.
		    /// </summary>
		    [Alias("onboarding_status", IsNullable = true)]
		    [ProtoMember(49, Name = "onboarding_status")]
		        [JsonProperty("onboarding_status")]
		        [JsonPropertyName("onboarding_status")]
		    public SystemOnboardingStatus? OnboardingStatus
		    {
    		    get => _OnboardingStatusField;
		        set { _OnboardingStatusField = Validator.ValidateAndReturn(this, @"onboarding_status", value, true); }
		    }
		    



		    [Alias("license_type_eligibility", IsNullable = true)]
		    [ProtoMember(50, Name = "license_type_eligibility")]
		        [JsonProperty("license_type_eligibility")]
		        [JsonPropertyName("license_type_eligibility")]
		    public SupportedSystemLicenseTypeEligibility? LicenseTypeEligibility
		    {
    		    get => _LicenseTypeEligibilityField;
		        set { _LicenseTypeEligibilityField = Validator.ValidateAndReturn(this, @"license_type_eligibility", value, true); }
		    }
		    



		    /// <summary>
		    /// Second timestamp pair, built like WarrantyUpdatedAt. The typed value is hidden from
		    /// JSON and has no tag, and SerializedLastRebootAt carries tag 51.
		    /// </summary>
		    [Newtonsoft.Json.JsonIgnore]
            [global::System.Text.Json.Serialization.JsonIgnore]
		    public global::System.DateTimeOffset? LastRebootAt
		    {
    		    get => _LastRebootAtField;
		        set { _LastRebootAtField = Validator.ValidateAndReturn(this, @"last_reboot_at", value, true); }
		    }

		    [Alias("last_reboot_at", IsNullable = true)]
		    [ProtoMember(51, Name = "last_reboot_at"), NullWrappedValue]
		        [JsonProperty("last_reboot_at")]
		        [JsonPropertyName("last_reboot_at")]
		    public string SerializedLastRebootAt
		    {
		        // Converts LastRebootAt on each get. Each set routes the parsed value through the
		        // LastRebootAt setter, so the validator is called with last_reboot_at.
		        get => ConvertLogicalType.ToSerializedIso8601Utc(LastRebootAt); set => LastRebootAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
		    }
		    



		    /// <summary>
		    /// Nullable bool under reboot_pending; null means no value was given, which is kept
		    /// separate from false.
		    /// </summary>
		    [Alias("reboot_pending", IsNullable = true)]
		    [ProtoMember(52, Name = "reboot_pending"), NullWrappedValue]
		        [JsonProperty("reboot_pending")]
		        [JsonPropertyName("reboot_pending")]
		    public bool? RebootPending
		    {
    		    get => _RebootPendingField;
		        set { _RebootPendingField = Validator.ValidateAndReturn(this, @"reboot_pending", value, true); }
		    }
		    



		    /// <summary>
		    /// Nullable enum; null is stored as-is after validation, and there is no wrapper on the
		    /// protobuf side.
		    /// </summary>
		    [Alias("installation_type", IsNullable = true)]
		    [ProtoMember(53, Name = "installation_type")]
		        [JsonProperty("installation_type")]
		        [JsonPropertyName("installation_type")]
		    public SupportedInstallationType? InstallationType
		    {
    		    get => _InstallationTypeField;
		        set { _InstallationTypeField = Validator.ValidateAndReturn(this, @"installation_type", value, true); }
		    }
		    



		    /// <summary>
		    /// Nested object with the same pattern as Apple: no NullWrappedValue, and the
		    /// validator's return value is what gets stored.
		    /// </summary>
		    [Alias("windows", IsNullable = true)]
		    [ProtoMember(54, Name = "windows")]
		        [JsonProperty("windows")]
		        [JsonPropertyName("windows")]
		    public SystemWindows Windows
		    {
    		    get => _WindowsField;
		        set { _WindowsField = Validator.ValidateAndReturn(this, @"windows", value, true); }
		    }
		    



		    [Alias("focused_enrollment_status", IsNullable = true)]
		    [ProtoMember(55, Name = "focused_enrollment_status")]
		        [JsonProperty("focused_enrollment_status")]
		        [JsonPropertyName("focused_enrollment_status")]
		    public SupportedFocusedEnrollmentStatus? FocusedEnrollmentStatus
		    {
    		    get => _FocusedEnrollmentStatusField;
		        set { _FocusedEnrollmentStatusField = Validator.ValidateAndReturn(this, @"focused_enrollment_status", value, true); }
		    }
		    



		    /// <summary>
		    /// String identifier kept exactly as assigned, after validation; no conversion is
		    /// applied.
		    /// </summary>
		    [Alias("computer_sid", IsNullable = true)]
		    [ProtoMember(56, Name = "computer_sid"), NullWrappedValue]
		        [JsonProperty("computer_sid")]
		        [JsonPropertyName("computer_sid")]
		    public string ComputerSid
		    {
    		    get => _ComputerSidField;
		        set { _ComputerSidField = Validator.ValidateAndReturn(this, @"computer_sid", value, true); }
		    }
		    



		    /// <summary>
		    /// Nullable string stored as returned by the validator under the wire name eid.
		    /// </summary>
		    [Alias("eid", IsNullable = true)]
		    [ProtoMember(57, Name = "eid"), NullWrappedValue]
		        [JsonProperty("eid")]
		        [JsonPropertyName("eid")]
		    public string Eid
		    {
    		    get => _EidField;
		        set { _EidField = Validator.ValidateAndReturn(this, @"eid", value, true); }
		    }
		    



		    /// <summary>
		    /// A 32-bit int?, unlike the long? counters further down. Values beyond the int range
		    /// cannot be assigned here.
		    /// </summary>
		    [Alias("hub_version_code", IsNullable = true)]
		    [ProtoMember(58, Name = "hub_version_code"), NullWrappedValue]
		        [JsonProperty("hub_version_code")]
		        [JsonPropertyName("hub_version_code")]
		    public int? HubVersionCode
		    {
    		    get => _HubVersionCodeField;
		        set { _HubVersionCodeField = Validator.ValidateAndReturn(this, @"hub_version_code", value, true); }
		    }
		    



		    [Alias("firmware_version", IsNullable = true)]
		    [ProtoMember(59, Name = "firmware_version"), NullWrappedValue]
		        [JsonProperty("firmware_version")]
		        [JsonPropertyName("firmware_version")]
		    public string FirmwareVersion
		    {
    		    get => _FirmwareVersionField;
		        set { _FirmwareVersionField = Validator.ValidateAndReturn(this, @"firmware_version", value, true); }
		    }
		    



		    /// <summary>
		    /// Nullable enum for the supply kind; the counters and lengths that follow are separate
		    /// long? properties.
		    /// </summary>
		    [Alias("media_supply", IsNullable = true)]
		    [ProtoMember(60, Name = "media_supply")]
		        [JsonProperty("media_supply")]
		        [JsonPropertyName("media_supply")]
		    public SupportedSystemMediaSupply? MediaSupply
		    {
    		    get => _MediaSupplyField;
		        set { _MediaSupplyField = Validator.ValidateAndReturn(this, @"media_supply", value, true); }
		    }
		    



		    [Alias("is_cover_open", IsNullable = true)]
		    [ProtoMember(61, Name = "is_cover_open"), NullWrappedValue]
		        [JsonProperty("is_cover_open")]
		        [JsonPropertyName("is_cover_open")]
		    public bool? IsCoverOpen
		    {
    		    get => _IsCoverOpenField;
		        set { _IsCoverOpenField = Validator.ValidateAndReturn(this, @"is_cover_open", value, true); }
		    }
		    



		    /// <summary>
		    /// Label and job counters use long?, so counts above the int maximum of 2147483647
		    /// still fit.
		    /// </summary>
		    [Alias("total_label_count", IsNullable = true)]
		    [ProtoMember(62, Name = "total_label_count"), NullWrappedValue]
		        [JsonProperty("total_label_count")]
		        [JsonPropertyName("total_label_count")]
		    public long? TotalLabelCount
		    {
    		    get => _TotalLabelCountField;
		        set { _TotalLabelCountField = Validator.ValidateAndReturn(this, @"total_label_count", value, true); }
		    }
		    



		    /// <summary>
		    /// long? length value; no unit conversion is done in this file, so the value is stored
		    /// and serialized exactly as assigned.
		    /// </summary>
		    [Alias("total_print_length", IsNullable = true)]
		    [ProtoMember(63, Name = "total_print_length"), NullWrappedValue]
		        [JsonProperty("total_print_length")]
		        [JsonPropertyName("total_print_length")]
		    public long? TotalPrintLength
		    {
    		    get => _TotalPrintLengthField;
		        set { _TotalPrintLengthField = Validator.ValidateAndReturn(this, @"total_print_length", value, true); }
		    }
		    



		    [Alias("jobs_printed", IsNullable = true)]
		    [ProtoMember(64, Name = "jobs_printed"), NullWrappedValue]
		        [JsonProperty("jobs_printed")]
		        [JsonPropertyName("jobs_printed")]
		    public long? JobsPrinted
		    {
    		    get => _JobsPrintedField;
		        set { _JobsPrintedField = Validator.ValidateAndReturn(this, @"jobs_printed", value, true); }
		    }
		    



		    [Alias("jobs_to_print", IsNullable = true)]
		    [ProtoMember(65, Name = "jobs_to_print"), NullWrappedValue]
		        [JsonProperty("jobs_to_print")]
		        [JsonPropertyName("jobs_to_print")]
		    public long? JobsToPrint
		    {
    		    get => _JobsToPrintField;
		        set { _JobsToPrintField = Validator.ValidateAndReturn(this, @"jobs_to_print", value, true); }
		    }
		    



		    [Alias("media_low_warning", IsNullable = true)]
		    [ProtoMember(66, Name = "media_low_warning"), NullWrappedValue]
		        [JsonProperty("media_low_warning")]
		        [JsonPropertyName("media_low_warning")]
		    public string MediaLowWarning
		    {
    		    get => _MediaLowWarningField;
		        set { _MediaLowWarningField = Validator.ValidateAndReturn(this, @"media_low_warning", value, true); }
		    }
		    



		    [Alias("media_part_number", IsNullable = true)]
		    [ProtoMember(67, Name = "media_part_number"), NullWrappedValue]
		        [JsonProperty("media_part_number")]
		        [JsonPropertyName("media_part_number")]
		    public string MediaPartNumber
		    {
    		    get => _MediaPartNumberField;
		        set { _MediaPartNumberField = Validator.ValidateAndReturn(this, @"media_part_number", value, true); }
		    }
		    



		    [Alias("user_label_count", IsNullable = true)]
		    [ProtoMember(68, Name = "user_label_count"), NullWrappedValue]
		        [JsonProperty("user_label_count")]
		        [JsonPropertyName("user_label_count")]
		    public long? UserLabelCount
		    {
    		    get => _UserLabelCountField;
		        set { _UserLabelCountField = Validator.ValidateAndReturn(this, @"user_label_count", value, true); }
		    }
		    



		    /// <summary>
		    /// net_media_length and net_ribbon_length follow the same long? pattern: nullable,
		    /// wrapped for protobuf and validated on each set.
		    /// </summary>
		    [Alias("net_media_length", IsNullable = true)]
		    [ProtoMember(69, Name = "net_media_length"), NullWrappedValue]
		        [JsonProperty("net_media_length")]
		        [JsonPropertyName("net_media_length")]
		    public long? NetMediaLength
		    {
    		    get => _NetMediaLengthField;
		        set { _NetMediaLengthField = Validator.ValidateAndReturn(this, @"net_media_length", value, true); }
		    }
		    



		    [Alias("net_ribbon_length", IsNullable = true)]
		    [ProtoMember(70, Name = "net_ribbon_length"), NullWrappedValue]
		        [JsonProperty("net_ribbon_length")]
		        [JsonPropertyName("net_ribbon_length")]
		    public long? NetRibbonLength
		    {
    		    get => _NetRibbonLengthField;
		        set { _NetRibbonLengthField = Validator.ValidateAndReturn(this, @"net_ribbon_length", value, true); }
		    }
		    



		    /// <summary>
		    /// FirmwareDate is a plain string, unlike WarrantyEndDate, so no date parsing or
		    /// formatting happens. Any format rule would come only from the validator.
		    /// </summary>
		    [Alias("firmware_date", IsNullable = true)]
		    [ProtoMember(71, Name = "firmware_date"), NullWrappedValue]
		        [JsonProperty("firmware_date")]
		        [JsonPropertyName("firmware_date")]
		    public string FirmwareDate
		    {
    		    get => _FirmwareDateField;
		        set { _FirmwareDateField = Validator.ValidateAndReturn(this, @"firmware_date", value, true); }
		    }
		    



		    /// <summary>
		    /// Single-precision float?, so fractional temperatures are stored with float precision.
		    /// NullWrappedValue keeps null separate from 0 on the protobuf wire.
		    /// </summary>
		    [Alias("head_temperature_celsius", IsNullable = true)]
		    [ProtoMember(72, Name = "head_temperature_celsius"), NullWrappedValue]
		        [JsonProperty("head_temperature_celsius")]
		        [JsonPropertyName("head_temperature_celsius")]
		    public float? HeadTemperatureCelsius
		    {
    		    get => _HeadTemperatureCelsiusField;
		        set { _HeadTemperatureCelsiusField = Validator.ValidateAndReturn(this, @"head_temperature_celsius", value, true); }
		    }
		    



		    /// <summary>
		    /// Head latch state is stored as a string rather than a bool, so its values are not
		    /// limited to true or false in this code.
		    /// </summary>
		    [Alias("head_latch", IsNullable = true)]
		    [ProtoMember(73, Name = "head_latch"), NullWrappedValue]
		        [JsonProperty("head_latch")]
		        [JsonPropertyName("head_latch")]
		    public string HeadLatch
		    {
    		    get => _HeadLatchField;
		        set { _HeadLatchField = Validator.ValidateAndReturn(this, @"head_latch", value, true); }
		    }
		    



		    /// <summary>
		    /// DevicePause is a string, while IsPrinterPaused below is a bool?. They are separate
		    /// fields with separate tags, and no setter keeps the two in step.
		    /// </summary>
		    [Alias("device_pause", IsNullable = true)]
		    [ProtoMember(74, Name = "device_pause"), NullWrappedValue]
		        [JsonProperty("device_pause")]
		        [JsonPropertyName("device_pause")]
		    public string DevicePause
		    {
    		    get => _DevicePauseField;
		        set { _DevicePauseField = Validator.ValidateAndReturn(this, @"device_pause", value, true); }
		    }
		    



		    /// <summary>
		    /// The fault flags is_paper_out, is_ribbon_out, is_head_too_hot, is_cutter_jammed and
		    /// is_battery_low are independent bool? values, and any combination of them can be set.
		    /// </summary>
		    [Alias("is_paper_out", IsNullable = true)]
		    [ProtoMember(75, Name = "is_paper_out"), NullWrappedValue]
		        [JsonProperty("is_paper_out")]
		        [JsonPropertyName("is_paper_out")]
		    public bool? IsPaperOut
		    {
    		    get => _IsPaperOutField;
		        set { _IsPaperOutField = Validator.ValidateAndReturn(this, @"is_paper_out", value, true); }
		    }
		    



		    [Alias("is_ribbon_out", IsNullable = true)]
		    [ProtoMember(76, Name = "is_ribbon_out"), NullWrappedValue]
		        [JsonProperty("is_ribbon_out")]
		        [JsonPropertyName("is_ribbon_out")]
		    public bool? IsRibbonOut
		    {
    		    get => _IsRibbonOutField;
		        set { _IsRibbonOutField = Validator.ValidateAndReturn(this, @"is_ribbon_out", value, true); }
		    }
		    



		    [Alias("is_head_too_hot", IsNullable = true)]
		    [ProtoMember(77, Name = "is_head_too_hot"), NullWrappedValue]
		        [JsonProperty("is_head_too_hot")]
		        [JsonPropertyName("is_head_too_hot")]
		    public bool? IsHeadTooHot
		    {
    		    get => _IsHeadTooHotField;
		        set { _IsHeadTooHotField = Validator.ValidateAndReturn(this, @"is_head_too_hot", value, true); }
		    }
		    



		    [Alias("is_cutter_jammed", IsNullable = true)]
		    [ProtoMember(78, Name = "is_cutter_jammed"), NullWrappedValue]
		        [JsonProperty("is_cutter_jammed")]
		        [JsonPropertyName("is_cutter_jammed")]
		    public bool? IsCutterJammed
		    {
    		    get => _IsCutterJammedField;
		        set { _IsCutterJammedField = Validator.ValidateAndReturn(this, @"is_cutter_jammed", value, true); }
		    }
		    



		    /// <summary>
		    /// Nullable pause flag with tag 79. It is separate from the device_pause string above.
		    /// </summary>
		    [Alias("is_printer_paused", IsNullable = true)]
		    [ProtoMember(79, Name = "is_printer_paused"), NullWrappedValue]
		        [JsonProperty("is_printer_paused")]
		        [JsonPropertyName("is_printer_paused")]
		    public bool? IsPrinterPaused
		    {
    		    get => _IsPrinterPausedField;
		        set { _IsPrinterPausedField = Validator.ValidateAndReturn(this, @"is_printer_paused", value, true); }
		    }
		    



		    /// <summary>
		    /// Tag 80 is the highest in this part; the next property added to the class needs a tag
		    /// that no other part already uses.
		    /// </summary>
		    [Alias("is_battery_low", IsNullable = true)]
		    [ProtoMember(80, Name = "is_battery_low"), NullWrappedValue]
		        [JsonProperty("is_battery_low")]
		        [JsonPropertyName("is_battery_low")]
		    public bool? IsBatteryLow
		    {
    		    get => _IsBatteryLowField;
		        set { _IsBatteryLowField = Validator.ValidateAndReturn(this, @"is_battery_low", value, true); }
		    }

		    
}
}
