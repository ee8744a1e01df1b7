/*
 * Holds one application as reported for a device, mapped to the same snake_case field names for
 * protobuf-net, Newtonsoft.Json, System.Text.Json and the registry's own Alias metadata. Most
 * setters pass the incoming value through Validator.ValidateAndReturn with that field name and a
 * nullability flag, and store whatever it returns. A Guid and two timestamps are kept typed and
 * exposed to serializers through string twins. Two properties are computed on read and ignore
 * writes. Identity, equality and hashing rest on the BundleIdentifier, Version and ApplicationUuid
 * triple, while ordering compares a SHA-256 hash built from that same triple.
 */
#pragma warning disable 1591
#pragma warning disable 8981

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

using global::System;
using global::System.Linq;
using global::System.Collections.Generic;
using global::System.Collections.Immutable;
using global::System.Text.Json;
using global::System.Text.Json.Serialization;
using Newtonsoft.Json;
using LanvaRen.UEM.Messaging;
using global::Avro;
using global::Avro.Specific;

using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;


/// <summary>
/// UseProtoMembersOnly makes protobuf-net serialize only properties tagged with ProtoMember. The
/// typed ApplicationUuid, InstalledAt and InstallReportedAt carry no tag, so on the wire they
/// travel only through their Serialized* string twins.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[ProtoBuf.ProtoContract(Name = @"DeviceApplication", Origin = "device_ns.application.proto", UseProtoMembersOnly = true)]
[Alias("device_ns.application", SchemaUri = "avro://device_ns/application")]
public sealed class Application :
    global::System.IComparable<Application>,
    IEquatable<Application>,
    IDeviceEntity,
    IEntity,
    IHasDefinedUniqueKeys,
    IValidatable,
    IValidatableInternal
{
  /// <summary>
  /// IsEnriched has no ProtoMember, so protobuf skips it. It has no JsonIgnore either, so both JSON
  /// serializers still write it under its default property name. It is also the only settable
  /// property that bypasses Validator.
  /// </summary>
  public bool IsEnriched { get; set; }

  #region Properties
  [Alias("resource_match_hash", IsNullable = false)]
  [ProtoBuf.ProtoMember(1, Name=@"resource_match_hash")]
  [Newtonsoft.Json.JsonProperty("resource_match_hash")]
  [global::System.Text.Json.Serialization.JsonPropertyName("resource_match_hash")]
  public byte[] ResourceMatchHash
  {
    // The hash is rebuilt from the three unique-key fields on every read rather than stored.
    // Changing BundleIdentifier, Version or ApplicationUuid therefore changes this value, and with
    // it the result of CompareTo.
    get => ComputedValue.Sha256Bytes(BundleIdentifier, Version, ApplicationUuid);
    // The empty private setter lets deserializers assign the member without failing. Any incoming
    // hash is discarded, and the next read recomputes it from the key fields.
    private set { }
  }
    
  private string _BundleIdentifierField;
  [Alias("bundle_identifier", IsNullable = false)]
  [ProtoBuf.ProtoMember(2, Name=@"bundle_identifier")]
  [Newtonsoft.Json.JsonProperty("bundle_identifier")]
  [global::System.Text.Json.Serialization.JsonPropertyName("bundle_identifier")]
  public string BundleIdentifier 
  {
    get => _BundleIdentifierField;
    // The stored value is the return of ValidateAndReturn, not the raw argument. The name string
    // matches the Alias, and the boolean matches its IsNullable (false here, true for the optional
    // fields below).
    set => _BundleIdentifierField = Validator.ValidateAndReturn(this, @"bundle_identifier", value, false);
  }

  private bool? _IsInstalledField;
  [Alias("is_installed", IsNullable = true)]
  [ProtoBuf.ProtoMember(3, Name=@"is_installed")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("is_installed")]
  [global::System.Text.Json.Serialization.JsonPropertyName("is_installed")]
  public bool? IsInstalled 
  {
    get => _IsInstalledField;
    set => _IsInstalledField = Validator.ValidateAndReturn(this, @"is_installed", value, true);
  }

  private bool? _IsSystemAppField;
  [Alias("is_system_app", IsNullable = true)]
  [ProtoBuf.ProtoMember(4, Name=@"is_system_app")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("is_system_app")]
  [global::System.Text.Json.Serialization.JsonPropertyName("is_system_app")]
  public bool? IsSystemApp 
  {
    get => _IsSystemAppField;
    set => _IsSystemAppField = Validator.ValidateAndReturn(this, @"is_system_app", value, true);
  }

  private bool? _IsInstalledViaProvisioningProductField;
  [Alias("is_installed_via_provisioning_product", IsNullable = true)]
  [ProtoBuf.ProtoMember(5, Name=@"is_installed_via_provisioning_product")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("is_installed_via_provisioning_product")]
  [global::System.Text.Json.Serialization.JsonPropertyName("is_installed_via_provisioning_product")]
  public bool? IsInstalledViaProvisioningProduct 
  {
    get => _IsInstalledViaProvisioningProductField;
    set => _IsInstalledViaProvisioningProductField = Validator.ValidateAndReturn(this, @"is_installed_via_provisioning_product", value, true);
  }

  private bool? _IsDeviceScopeField;
  [Alias("is_device_scope", IsNullable = true)]
  [ProtoBuf.ProtoMember(6, Name=@"is_device_scope")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("is_device_scope")]
  [global::System.Text.Json.Serialization.JsonPropertyName("is_device_scope")]
  public bool? IsDeviceScope 
  {
    get => _IsDeviceScopeField;
    set => _IsDeviceScopeField = Validator.ValidateAndReturn(this, @"is_device_scope", value, true);
  }

  private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedApplicationType _TypeField;
  [Alias("type", IsNullable = false)]
  [ProtoBuf.ProtoMember(7, Name=@"type")]
  [Newtonsoft.Json.JsonProperty("type")]
  [global::System.Text.Json.Serialization.JsonPropertyName("type")]
  public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedApplicationType Type 
  {
    get => _TypeField;
    // Type is non-nullable and is one of the three inputs to the computed InferredType, along with
    // IsSystemApp and IsInstalledViaProvisioningProduct.
    set => _TypeField = Validator.ValidateAndReturn(this, @"type", value, false);
  }

  private double? _DynamicSizeKilobytesField;
  [Alias("dynamic_size_kilobytes", IsNullable = true)]
  [ProtoBuf.ProtoMember(8, Name=@"dynamic_size_kilobytes")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("dynamic_size_kilobytes")]
  [global::System.Text.Json.Serialization.JsonPropertyName("dynamic_size_kilobytes")]
  public double? DynamicSizeKilobytes 
  {
    get => _DynamicSizeKilobytesField;
    set => _DynamicSizeKilobytesField = Validator.ValidateAndReturn(this, @"dynamic_size_kilobytes", value, true);
  }

  /// <summary>
  /// ApplicationUuid is ignored by both JSON serializers and has no protobuf tag. It is still the
  /// third unique key and feeds ResourceMatchHash.
  /// </summary>
  private global::System.Guid? _ApplicationUuidField;
  [Newtonsoft.Json.JsonIgnore]
  [global::System.Text.Json.Serialization.JsonIgnore]
  public global::System.Guid? ApplicationUuid 
  {
    get => _ApplicationUuidField;
    set => _ApplicationUuidField = Validator.ValidateAndReturn(this, @"application_uuid", value, true);
  }

  [Alias("application_uuid", IsNullable = true)]
  [ProtoBuf.ProtoMember(9, Name=@"application_uuid")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("application_uuid")]
  [global::System.Text.Json.Serialization.JsonPropertyName("application_uuid")]
  public string SerializedApplicationUuid
  {
    // Each read converts the current ApplicationUuid to its string form, so the twin never holds
    // separate state.
    get =>  ConvertLogicalType.ToSerializedUuid(ApplicationUuid);
    // Parsing goes through the ApplicationUuid setter, so the result is validated under
    // "application_uuid" just like a direct assignment.
    set => ApplicationUuid = ConvertLogicalType.FromSerializedUuid(value);
  }

  private ApplicationManagement _ManagementField;
  [Alias("management", IsNullable = true)]
  [ProtoBuf.ProtoMember(10, Name=@"management")]
  [Newtonsoft.Json.JsonProperty("management")]
  [global::System.Text.Json.Serialization.JsonPropertyName("management")]
  public ApplicationManagement Management 
  {
    get => _ManagementField;
    set => _ManagementField = Validator.ValidateAndReturn(this, @"management", value, true);
  }

  private string _VersionField;
  [Alias("version", IsNullable = true)]
  [ProtoBuf.ProtoMember(11, Name=@"version")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("version")]
  [global::System.Text.Json.Serialization.JsonPropertyName("version")]
  public string Version 
  {
    get => _VersionField;
    set => _VersionField = Validator.ValidateAndReturn(this, @"version", value, true);
  }

  private int? _VersionCodeField;
  [Alias("version_code", IsNullable = true)]
  [ProtoBuf.ProtoMember(12, Name=@"version_code")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("version_code")]
  [global::System.Text.Json.Serialization.JsonPropertyName("version_code")]
  public int? VersionCode 
  {
    get => _VersionCodeField;
    set => _VersionCodeField = Validator.ValidateAndReturn(this, @"version_code", value, true);
  }

  private string _ReportedNameField;
  [Alias("reported_name", IsNullable = true)]
  [ProtoBuf.ProtoMember(13, Name=@"reported_name")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("reported_name")]
  [global::System.Text.Json.Serialization.JsonPropertyName("reported_name")]
  public string ReportedName 
  {
    get => _ReportedNameField;
    set => _ReportedNameField = Validator.ValidateAndReturn(this, @"reported_name", value, true);
  }

  private string _ReportedVersionField;
  [Alias("reported_version", IsNullable = true)]
  [ProtoBuf.ProtoMember(14, Name=@"reported_version")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("reported_version")]
  [global::System.Text.Json.Serialization.JsonPropertyName("reported_version")]
  public string ReportedVersion 
  {
    get => _ReportedVersionField;
    set => _ReportedVersionField = Validator.ValidateAndReturn(this, @"reported_version", value, true);
  }

  private SupportedApplicationSampleSource _SampleSourceField;
  [Alias("sample_source", IsNullable = false)]
  [ProtoBuf.ProtoMember(15, Name=@"sample_source")]
  [Newtonsoft.Json.JsonProperty("sample_source")]
  [global::System.Text.Json.Serialization.JsonPropertyName("sample_source")]
  public SupportedApplicationSampleSource SampleSource 
  {
    get => _SampleSourceField;
    set => _SampleSourceField = Validator.ValidateAndReturn(this, @"sample_source", value, false);
  }

  private string _VersionIdentifierField;
  [Alias("version_identifier", IsNullable = true)]
  [ProtoBuf.ProtoMember(16, Name=@"version_identifier")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("version_identifier")]
  [global::System.Text.Json.Serialization.JsonPropertyName("version_identifier")]
  public string VersionIdentifier 
  {
    get => _VersionIdentifierField;
    set => _VersionIdentifierField = Validator.ValidateAndReturn(this, @"version_identifier", value, true);
  }

  private string _DistributorIdentifierField;
  [Alias("distributor_identifier", IsNullable = true)]
  [ProtoBuf.ProtoMember(17, Name=@"distributor_identifier")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("distributor_identifier")]
  [global::System.Text.Json.Serialization.JsonPropertyName("distributor_identifier")]
  public string DistributorIdentifier 
  {
    get => _DistributorIdentifierField;
    set => _DistributorIdentifierField = Validator.ValidateAndReturn(this, @"distributor_identifier", value, true);
  }

  private global::System.DateTimeOffset? _InstalledAtField;
  [Newtonsoft.Json.JsonIgnore]
  [global::System.Text.Json.Serialization.JsonIgnore]
  public global::System.DateTimeOffset? InstalledAt 
  {
    get => _InstalledAtField;
    set => _InstalledAtField = Validator.ValidateAndReturn(this, @"installed_at", value, true);
  }

  [Alias("installed_at", IsNullable = true)]
  [ProtoBuf.ProtoMember(18, Name=@"installed_at")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("installed_at")]
  [global::System.Text.Json.Serialization.JsonPropertyName("installed_at")]
  public string SerializedInstalledAt
  {
    // This twin uses the date-only ISO 8601 converter, whereas install_reported_at below uses the
    // UTC converter. The two timestamps are therefore serialized in different forms.
    get =>  ConvertLogicalType.ToSerializedIso8601DateOnly(InstalledAt);
    // The parsed value is assigned through InstalledAt, so validation under "installed_at" runs on
    // deserialization too.
    set => InstalledAt = ConvertLogicalType.FromSerializedIso8601DateOnly(value);
  }

  private string _ReportedPublisherField;
  [Alias("reported_publisher", IsNullable = true)]
  [ProtoBuf.ProtoMember(19, Name=@"reported_publisher")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("reported_publisher")]
  [global::System.Text.Json.Serialization.JsonPropertyName("reported_publisher")]
  public string ReportedPublisher 
  {
    get => _ReportedPublisherField;
    set => _ReportedPublisherField = Validator.ValidateAndReturn(this, @"reported_publisher", value, true);
  }

  private string _InstallationPathField;
  [Alias("installation_path", IsNullable = true)]
  [ProtoBuf.ProtoMember(20, Name=@"installation_path")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("installation_path")]
  [global::System.Text.Json.Serialization.JsonPropertyName("installation_path")]
  public string InstallationPath 
  {
    get => _InstallationPathField;
    set => _InstallationPathField = Validator.ValidateAndReturn(this, @"installation_path", value, true);
  }

  private string _InstalledLocaleField;
  [Alias("installed_locale", IsNullable = true)]
  [ProtoBuf.ProtoMember(21, Name=@"installed_locale")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("installed_locale")]
  [global::System.Text.Json.Serialization.JsonPropertyName("installed_locale")]
  public string InstalledLocale 
  {
    get => _InstalledLocaleField;
    set => _InstalledLocaleField = Validator.ValidateAndReturn(this, @"installed_locale", value, true);
  }

  private SupportedApplicationArchitecture _ReportedArchitectureField;
  /// <summary>
  /// Obsolete makes any use of this member from other code raise a compiler warning. It is still
  /// serialized as member 22 under both JSON names.
  /// </summary>
  [Obsolete]
  [Alias("reported_architecture", IsNullable = false)]
  [ProtoBuf.ProtoMember(22, Name=@"reported_architecture")]
  [Newtonsoft.Json.JsonProperty("reported_architecture")]
  [global::System.Text.Json.Serialization.JsonPropertyName("reported_architecture")]
  public SupportedApplicationArchitecture ReportedArchitecture 
  {
    get => _ReportedArchitectureField;
    set => _ReportedArchitectureField = Validator.ValidateAndReturn(this, @"reported_architecture", value, false);
  }

  private SupportedApplicationType _ReportedTypeField;
  [Alias("reported_type", IsNullable = false)]
  [ProtoBuf.ProtoMember(23, Name=@"reported_type")]
  [Newtonsoft.Json.JsonProperty("reported_type")]
  [global::System.Text.Json.Serialization.JsonPropertyName("reported_type")]
  public SupportedApplicationType ReportedType 
  {
    get => _ReportedTypeField;
    set => _ReportedTypeField = Validator.ValidateAndReturn(this, @"reported_type", value, false);
  }

  private string _UninstallCommandStringField;
  [Alias("uninstall_command_string", IsNullable = true)]
  [ProtoBuf.ProtoMember(24, Name=@"uninstall_command_string")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("uninstall_command_string")]
  [global::System.Text.Json.Serialization.JsonPropertyName("uninstall_command_string")]
  public string UninstallCommandString 
  {
    get => _UninstallCommandStringField;
    set => _UninstallCommandStringField = Validator.ValidateAndReturn(this, @"uninstall_command_string", value, true);
  }

  private string _QuietUninstallCommandStringField;
  [Alias("quiet_uninstall_command_string", IsNullable = true)]
  [ProtoBuf.ProtoMember(25, Name=@"quiet_uninstall_command_string")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("quiet_uninstall_command_string")]
  [global::System.Text.Json.Serialization.JsonPropertyName("quiet_uninstall_command_string")]
  public string QuietUninstallCommandString 
  {
    get => _QuietUninstallCommandStringField;
    set => _QuietUninstallCommandStringField = Validator.ValidateAndReturn(this, @"quiet_uninstall_command_string", value, true);
  }

  private ApplicationWindows _WindowsField;
  [Alias("windows", IsNullable = true)]
  [ProtoBuf.ProtoMember(26, Name=@"windows")]
  [Newtonsoft.Json.JsonProperty("windows")]
  [global::System.Text.Json.Serialization.JsonPropertyName("windows")]
  public ApplicationWindows Windows 
  {
    get => _WindowsField;
    set => _WindowsField = Validator.ValidateAndReturn(this, @"windows", value, true);
  }

  private double? _BundleSizeKilobytesField;
  [Alias("bundle_size_kilobytes", IsNullable = true)]
  [ProtoBuf.ProtoMember(27, Name=@"bundle_size_kilobytes")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("bundle_size_kilobytes")]
  [global::System.Text.Json.Serialization.JsonPropertyName("bundle_size_kilobytes")]
  public double? BundleSizeKilobytes 
  {
    get => _BundleSizeKilobytesField;
    set => _BundleSizeKilobytesField = Validator.ValidateAndReturn(this, @"bundle_size_kilobytes", value, true);
  }

  private bool? _IsUpdateAvailableField;
  [Alias("is_update_available", IsNullable = true)]
  [ProtoBuf.ProtoMember(28, Name=@"is_update_available")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("is_update_available")]
  [global::System.Text.Json.Serialization.JsonPropertyName("is_update_available")]
  public bool? IsUpdateAvailable 
  {
    get => _IsUpdateAvailableField;
    set => _IsUpdateAvailableField = Validator.ValidateAndReturn(this, @"is_update_available", value, true);
  }

  private SupportedApplicationSource? _SourceField;
  [Alias("source", IsNullable = true)]
  [ProtoBuf.ProtoMember(29, Name=@"source")]
  [Newtonsoft.Json.JsonProperty("source")]
  [global::System.Text.Json.Serialization.JsonPropertyName("source")]
  public SupportedApplicationSource? Source 
  {
    get => _SourceField;
    // Source is a nullable enum but, unlike the other nullable value fields, carries no
    // NullWrappedValue.
    set => _SourceField = Validator.ValidateAndReturn(this, @"source", value, true);
  }

  [Alias("inferred_type", IsNullable = true)]
  [ProtoBuf.ProtoMember(30, Name=@"inferred_type")]
  [Newtonsoft.Json.JsonProperty("inferred_type")]
  [global::System.Text.Json.Serialization.JsonPropertyName("inferred_type")]
  public ApplicationInferredType? InferredType 
  {
    // The inferred type is computed on every read from Type, IsSystemApp and
    // IsInstalledViaProvisioningProduct, so it always reflects the current values of those three.
    get => ComputedValue.GetInferredApplicationType(Type, IsSystemApp, IsInstalledViaProvisioningProduct);
    // Writes are accepted and discarded, so a deserialized inferred_type never overrides the
    // computed one.
    private set { }
  }

  private global::System.DateTimeOffset? _InstallReportedAtField;
  [Newtonsoft.Json.JsonIgnore]
  [global::System.Text.Json.Serialization.JsonIgnore]
  public global::System.DateTimeOffset? InstallReportedAt 
  {
    get => _InstallReportedAtField;
    set => _InstallReportedAtField = Validator.ValidateAndReturn(this, @"install_reported_at", value, true);
  }

  [Alias("install_reported_at", IsNullable = true)]
  [ProtoBuf.ProtoMember(31, Name=@"install_reported_at")]
  [ProtoBuf.NullWrappedValue]
  [Newtonsoft.Json.JsonProperty("install_reported_at")]
  [global::System.Text.Json.Serialization.JsonPropertyName("install_reported_at")]
  public string SerializedInstallReportedAt
  {
    // The UTC converter is used here, in contrast with the date-only form of installed_at.
    get =>  ConvertLogicalType.ToSerializedIso8601Utc(InstallReportedAt);
    // Assigning through InstallReportedAt keeps validation under "install_reported_at" in effect
    // during deserialization.
    set => InstallReportedAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
  }

  #endregion

  #region AvroValidatable implementation
  /// <summary>
  /// ErrorMap is a per-instance dictionary created with the object and reachable only through
  /// IValidatableInternal. It shares the instance's lifetime, so it is not reset between
  /// validations by anything shown here.
  /// </summary>
  IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
  #endregion

  #region Equatability

  /// <summary>
  /// Both operators use the static object.Equals. It returns true for two nulls and false when
  /// exactly one side is null, and only otherwise calls the virtual Equals(object) below.
  /// </summary>
  public static bool operator == (Application left, Application right) => object.Equals(left, right);
  public static bool operator != (Application left, Application right) => !object.Equals(left, right);

  /// <summary>
  /// Ordering compares hash bytes, not names or versions, so sorted order bears no relation to
  /// alphabetical bundle order.
  /// </summary>
  public int CompareTo(Application other)
  {
    // A null other sorts before this instance, so null entries come first in an ascending sort.
    if (other == null) return +1;
    var temp = 0;
    // StructuralComparer walks the two byte arrays element by element; the first differing byte
    // decides the sign.
    temp = global::System.Collections.StructuralComparisons.StructuralComparer.Compare(this.ResourceMatchHash, other.ResourceMatchHash);
    if (temp != 0) return temp;
    return 0;
  }

  /// <summary>
  /// The `other != null` check goes through the overloaded operator, and object.Equals returns
  /// false for a null argument without calling back into this method. The boxed key tuples are then
  /// compared component by component. For example, two instances with bundle "com.a", Version "1.0"
  /// and a null ApplicationUuid are equal even if every other field differs.
  /// </summary>
  public bool Equals(Application other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
  public override bool Equals(object obj) => Equals(obj as Application);
  /// <summary>
  /// The hash comes from the same tuple as Equals, which keeps the two consistent. Changing a key
  /// field while the instance sits in a hash-based collection leaves it filed under the old hash,
  /// where lookups will miss it.
  /// </summary>
  public override int GetHashCode() => GetUniqueKeys().GetHashCode();
  #endregion

  #region AvroValidate implementation
  /// <summary>
  /// Validation delegates to Validator.ConvertErrorMap with this instance, a null second argument
  /// and the caller's group name, and returns that result as an immutable dictionary.
  /// </summary>
  IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<Application>(this, null, groupName);
  #endregion

  #region Hashable implementation
  /// <summary>
  /// The key is a value tuple in the fixed order BundleIdentifier, Version, ApplicationUuid. That
  /// is also the order in which ResourceMatchHash receives them.
  /// </summary>
  object GetUniqueKeys() => (BundleIdentifier, Version, ApplicationUuid);
  /// <summary>
  /// The value is read dynamically by member name, so any object exposing those three members is
  /// accepted. Each assignment goes through its validating setter, and ResourceMatchHash changes as
  /// a result.
  /// </summary>
  void SetUniqueKeys(object value) {
    BundleIdentifier = ((dynamic)value).BundleIdentifier;
    Version = ((dynamic)value).Version;
    ApplicationUuid = ((dynamic)value).ApplicationUuid;
  }
  #endregion
}
#pragma warning restore 8981
#pragma warning restore 1591
