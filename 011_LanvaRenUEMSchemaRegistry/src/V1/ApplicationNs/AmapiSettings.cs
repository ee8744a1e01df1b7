/*
 * Holds four settings values: a nullable pre-release version, an auto-update priority and two
 * nullable blob UUIDs. Every setter routes its value through Validator.ValidateAndReturn under the
 * schema field name before storing it. The two Guid properties are hidden from JSON, and string
 * twins carry them for protobuf and JSON instead, converting on every access. Equality and hashing
 * compare all four values together, so two distinct instances with matching values count as equal.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs
{
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using System.Runtime.CompilerServices;
using ProtoBuf;
using ProtoBuf.Meta;
using global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::ProtoBuf.ProtoContractAttribute(Name=@"ApplicationAmapiSettings", Origin=@"application_ns.adp_delivery_android_management_api.proto", UseProtoMembersOnly=true)]
public sealed class AmapiSettings : IEquatable<AmapiSettings>, IApplicationEntity, IEntity, IValidatable, IValidatableInternal
{
    /// <summary>
    /// Backing fields are written only by the property setters, so each stored value is whatever
    /// ValidateAndReturn returned.
    /// </summary>
    private int? _PreReleaseVersionField;
    private SupportedApplicationAutoUpdatePriority _AutoUpdatePriorityField;
    private Guid? _ConfigurationBlobUuidField;
    private Guid? _PolicyBlobUuidField;

  [Alias("pre_release_version", IsNullable = true)]
  [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"pre_release_version", IsRequired = false)]
  [global::ProtoBuf.NullWrappedValueAttribute]
  [Newtonsoft.Json.JsonPropertyAttribute("pre_release_version")]
  [JsonPropertyName("pre_release_version")]
  public int? PreReleaseVersion
  {
    get => _PreReleaseVersionField;
    set => _PreReleaseVersionField = Validator.ValidateAndReturn(
            this, "pre_release_version", value, isNullable: true);
  }

  [Alias("auto_update_priority", IsNullable = false)]
  [global::ProtoBuf.ProtoMemberAttribute(2, Name=@"auto_update_priority")]
  [Newtonsoft.Json.JsonPropertyAttribute("auto_update_priority")]
  [JsonPropertyName("auto_update_priority")]
  public SupportedApplicationAutoUpdatePriority AutoUpdatePriority
  {
    get => _AutoUpdatePriorityField;
    // Passes false for nullability, matching the alias's IsNullable = false for this field.
    set => _AutoUpdatePriorityField = Validator.ValidateAndReturn(
            this, "auto_update_priority", value, false);
  }

  /// <summary>
  /// Serializers skip this Guid form; SerializedConfigurationBlobUuid below is the wire form, as
  /// protobuf member 3.
  /// </summary>
  [Newtonsoft.Json.JsonIgnoreAttribute]
  [JsonIgnore]
  public Guid? ConfigurationBlobUuid
  {
    get => _ConfigurationBlobUuidField;
    set => _ConfigurationBlobUuidField = Validator.ValidateAndReturn(
            this, "configuration_blob_uuid", value, true);
  }

  [Alias("configuration_blob_uuid", IsNullable = true)]
  [global::ProtoBuf.ProtoMemberAttribute(3, Name=@"configuration_blob_uuid")]
  [global::ProtoBuf.NullWrappedValueAttribute]
  [Newtonsoft.Json.JsonPropertyAttribute("configuration_blob_uuid")]
  [JsonPropertyName("configuration_blob_uuid")]
  public string SerializedConfigurationBlobUuid
  {
    // Holds no state of its own: reading converts the current Guid, and writing converts back and
    // goes through the ConfigurationBlobUuid setter and its validation.
    get => ConvertLogicalType.ToSerializedUuid(ConfigurationBlobUuid);
    set => ConfigurationBlobUuid = ConvertLogicalType.FromSerializedUuid(value);
  }

  [Newtonsoft.Json.JsonIgnoreAttribute]
  [JsonIgnore]
  public Guid? PolicyBlobUuid
  {
    get => _PolicyBlobUuidField;
    set => _PolicyBlobUuidField = Validator.ValidateAndReturn(
            this, "policy_blob_uuid", value, true);
  }

  [Alias("policy_blob_uuid", IsNullable = true)]
  [global::ProtoBuf.ProtoMemberAttribute(4, Name=@"policy_blob_uuid")]
  [global::ProtoBuf.NullWrappedValueAttribute]
  [Newtonsoft.Json.JsonPropertyAttribute("policy_blob_uuid")]
  [JsonPropertyName("policy_blob_uuid")]
  public string SerializedPolicyBlobUuid
  {
    get => ConvertLogicalType.ToSerializedUuid(PolicyBlobUuid);
    set => PolicyBlobUuid = ConvertLogicalType.FromSerializedUuid(value);
  }

  /// <summary>
  /// Each instance gets its own empty dictionary when it is constructed.
  /// </summary>
  IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

  /// <summary>
  /// The static object.Equals returns true for two nulls and false when only one side is null,
  /// before calling the virtual Equals.
  /// </summary>
  public static bool operator ==(AmapiSettings left, AmapiSettings right) => Equals(left, right);

  public static bool operator !=(AmapiSettings left, AmapiSettings right) => !Equals(left, right);

  /// <summary>
  /// An example is two instances that both hold PreReleaseVersion 3 with the same other three
  /// values: they compare equal even as different references.
  /// </summary>
  public bool Equals(AmapiSettings other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

  public override bool Equals(object obj) => Equals(obj as AmapiSettings);

  /// <summary>
  /// Uses the same anonymous key as Equals, so equal instances always hash alike.
  /// </summary>
  public override int GetHashCode() => GetUniqueKeys().GetHashCode();

  IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
    Validator.ConvertErrorMap<AmapiSettings>(this, null, groupName);

  /// <summary>
  /// The compiler-generated Equals and GetHashCode of an anonymous type compare each member by
  /// value, which the equality members rely on.
  /// </summary>
  private object GetUniqueKeys() => new
  {
    PreReleaseVersion,
    AutoUpdatePriority,
    ConfigurationBlobUuid,
    PolicyBlobUuid
  };

  private void SetUniqueKeys(dynamic value)
  {
    // The assignments use the public setters, so each value is validated again. At runtime the
    // argument must expose all four members, or the dynamic binder throws.
    PreReleaseVersion = value.PreReleaseVersion;
    AutoUpdatePriority = value.AutoUpdatePriority;
    ConfigurationBlobUuid = value.ConfigurationBlobUuid;
    PolicyBlobUuid = value.PolicyBlobUuid;
  }
}
}
