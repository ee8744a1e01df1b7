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
[Alias("uem.asset_statistics", SchemaUri = "avro://uem/asset_statistics")]
[ProtoContract(UseProtoMembersOnly = true, Name = "UemAssetStatistics", Origin = "uem.asset_statistics.proto")]
public sealed class AssetStatistics : IAssetEvent, IEquatable<AssetStatistics>, IEvent, IValidatable, IValidatableInternal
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

  private Guid _CustomerUuidField;

  [Alias("customer_uuid", IsNullable = false)]
  [ProtoMember(2, Name = "customer_uuid")]
  [JsonProperty("customer_uuid")]
  [JsonPropertyName("customer_uuid")]
  public string SerializedCustomerUuid
  {
    get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid) ?? DefaultValue.For<string>();
    set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
  }

  [JsonIgnore]
  [System.Text.Json.Serialization.JsonIgnore]
  public Guid CustomerUuid { get => _CustomerUuidField; set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, false); }

  private int _CountField;

  [Alias("count", IsNullable = false)]
  [ProtoMember(3, Name = "count")]
  [JsonProperty("count")]
  [JsonPropertyName("count")]
  public int Count { get => _CountField; set => _CountField = Validator.ValidateAndReturn(this, "count", value, false); }

  public static bool operator ==(AssetStatistics left, AssetStatistics right) =>
    object.Equals(left, right);

  public static bool operator !=(AssetStatistics left, AssetStatistics right) =>
    !object.Equals(left, right);

  public bool Equals(AssetStatistics other) =>
    other is AssetStatistics && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

  public override bool Equals(object obj) =>
    Equals(obj as AssetStatistics);

  public override int GetHashCode() =>
    this.GetUniqueKeys().GetHashCode();

  IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

  IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
    Validator.ConvertErrorMap(this, null, groupName);

  private object GetUniqueKeys() =>
    new { this.TenantUuid, this.CustomerUuid, this.Count };

  private void SetUniqueKeys(dynamic value)
  {
    this.TenantUuid = value.TenantUuid;
    this.CustomerUuid = value.CustomerUuid;
    this.Count = value.Count;
  }
}
