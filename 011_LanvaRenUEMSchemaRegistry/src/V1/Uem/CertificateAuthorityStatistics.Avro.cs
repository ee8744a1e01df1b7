using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Text.Json;
using Newtonsoft.Json;
using Microsoft.Extensions.DependencyInjection;
using ProtoBuf;
using LanvaRen.UEM.Messaging;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("uem.certificate_authority_statistics", SchemaUri = "avro://uem/certificate_authority_statistics")]
[ProtoContract(UseProtoMembersOnly = true, Name = "UemCertificateAuthorityStatistics", Origin = "uem.certificate_authority_statistics.proto")]
public sealed class CertificateAuthorityStatistics : IEquatable<CertificateAuthorityStatistics>, ICertificateAuthorityEvent, IEvent, IValidatable, IValidatableInternal
{
    private Guid _TenantUuidField;

    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid TenantUuid
    {
        get => _TenantUuidField;
        set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
    }

    [Alias("tenant_uuid", IsNullable = false)]
    [ProtoMember(1, Name = "tenant_uuid")]
    [JsonProperty("tenant_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    public string SerializedTenantUuid
    {
        get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
        set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
    }

    private Guid _CustomerUuidField;

    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid CustomerUuid
    {
        get => _CustomerUuidField;
        set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, false);
    }

    [Alias("customer_uuid", IsNullable = false)]
    [ProtoMember(2, Name = "customer_uuid")]
    [JsonProperty("customer_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
    public string SerializedCustomerUuid
    {
        get => ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>();
        set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
    }

    private Int32 _CountField;

    [Alias("count", IsNullable = false)]
    [ProtoMember(3, Name = "count")]
    [JsonProperty("count")]
    [System.Text.Json.Serialization.JsonPropertyName("count")]
    public Int32 Count
    {
        get => _CountField;
        set => _CountField = Validator.ValidateAndReturn(this, "count", value, false);
    }

    /// <inheritdoc />
    IDictionary<string, object?> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    public static bool operator ==(CertificateAuthorityStatistics? left, CertificateAuthorityStatistics? right) =>
        Equals(left, right);

    public static bool operator !=(CertificateAuthorityStatistics? left, CertificateAuthorityStatistics? right) =>
        !Equals(left, right);

    /// <inheritdoc />
    public bool Equals(CertificateAuthorityStatistics? other) =>
        other is not null &&
        GetUniqueKeys().Equals(other.GetUniqueKeys());

    public override bool Equals(object? obj) =>
        Equals(obj as CertificateAuthorityStatistics);

    public override int GetHashCode() =>
        GetUniqueKeys().GetHashCode();

    /// <inheritdoc />
    IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName) =>
        Validator.ConvertErrorMap(this, null, groupName);

    private object GetUniqueKeys() =>
        new { TenantUuid, CustomerUuid, Count };

    private void SetUniqueKeys(dynamic value)
    {
        TenantUuid = (Guid)value.TenantUuid;
        CustomerUuid = (Guid)value.CustomerUuid;
        Count = (Int32)value.Count;
    }
}
