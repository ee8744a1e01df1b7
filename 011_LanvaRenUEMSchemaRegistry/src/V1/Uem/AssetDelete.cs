namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

using System.CodeDom.Compiler; // Generated Code
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json;
using Newtonsoft.Json;
using LanvaRen.UEM.Messaging;
using global::Avro;
using global::Avro.Specific;
using ProtoBuf;
using JsonPropertyNameAttribute = System.Text.Json.Serialization.JsonPropertyNameAttribute;

[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("uem.asset_delete", SchemaUri = "avro://uem/asset_delete")]
[ProtoContract(UseProtoMembersOnly = true, Name = "UemAssetDelete", Origin = "uem.asset_delete.proto")]
public sealed class AssetDelete : IAssetEvent, IEquatable<AssetDelete>, IEvent, IValidatable, IValidatableInternal
{
  private Guid _TenantUuidField;

  [Alias("tenant_uuid", IsNullable = false)]
  [ProtoMember(1, Name = "tenant_uuid")]
  [JsonProperty("tenant_uuid")]
  [JsonPropertyName("tenant_uuid")]
  public string SerializedTenantUuid
  {
    get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
    set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
  }

  [JsonIgnore]
  [System.Text.Json.Serialization.JsonIgnore]
  public Guid TenantUuid { get => _TenantUuidField; set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false); }

  private Guid _AssetUuidField;

  [Alias("asset_uuid", IsNullable = false)]
  [ProtoMember(2, Name = "asset_uuid")]
  [JsonProperty("asset_uuid")]
  [JsonPropertyName("asset_uuid")]
  public string SerializedAssetUuid
  {
    get => ConvertLogicalType.ToSerializedUuid(this.AssetUuid) ?? DefaultValue.For<string>();
    set => this.AssetUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
  }

  [JsonIgnore]
  [System.Text.Json.Serialization.JsonIgnore]
  public Guid AssetUuid { get => _AssetUuidField; set => _AssetUuidField = Validator.ValidateAndReturn(this, "asset_uuid", value, false); }

  private long _SequenceNumberField;

  [Alias("sequence_number", IsNullable = false)]
  [ProtoMember(3, Name = "sequence_number")]
  [JsonProperty("sequence_number")]
  [JsonPropertyName("sequence_number")]
  public long SequenceNumber { get => _SequenceNumberField; set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false); }

  private Guid? _CustomerUuidField;

  [Alias("customer_uuid", IsNullable = true)]
  [ProtoMember(4, Name = "customer_uuid")]
  /* Wrapped to store null value */
  [NullWrappedValue]
  [JsonProperty("customer_uuid")]
  [JsonPropertyName("customer_uuid")]
  public string SerializedCustomerUuid
  {
    get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
    set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
  }

  [JsonIgnore]
  [System.Text.Json.Serialization.JsonIgnore]
  public Guid? CustomerUuid { get => _CustomerUuidField; set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true); }

  public static bool operator ==(AssetDelete left, AssetDelete right) =>
    object.Equals(left, right);

  public static bool operator !=(AssetDelete left, AssetDelete right) =>
    !object.Equals(left, right);

  public bool Equals(AssetDelete other) =>
    other is AssetDelete && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

  public override bool Equals(object obj) =>
    Equals(obj as AssetDelete);

  public override int GetHashCode() =>
    this.GetUniqueKeys().GetHashCode();

  IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

  IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
    Validator.ConvertErrorMap(this, null, groupName);

  private object GetUniqueKeys() =>
    new { this.TenantUuid, this.AssetUuid, this.SequenceNumber, this.CustomerUuid };

  private void SetUniqueKeys(dynamic value)
  {
    this.TenantUuid = value.TenantUuid;
    this.AssetUuid = value.AssetUuid;
    this.SequenceNumber = value.SequenceNumber;
    this.CustomerUuid = value.CustomerUuid;
  }
}
