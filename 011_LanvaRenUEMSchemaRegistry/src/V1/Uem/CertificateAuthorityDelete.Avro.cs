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
[Alias("uem.certificate_authority_delete", SchemaUri = "avro://uem/certificate_authority_delete")]
[ProtoContract(UseProtoMembersOnly = true, Name = "UemCertificateAuthorityDelete", Origin = "uem.certificate_authority_delete.proto")]
public sealed class CertificateAuthorityDelete : IEquatable<CertificateAuthorityDelete>, ICertificateAuthorityEvent, IEvent, IValidatable, IValidatableInternal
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

    private Guid _CertificateAuthorityUuidField;

    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid CertificateAuthorityUuid
    {
        get => _CertificateAuthorityUuidField;
        set => _CertificateAuthorityUuidField = Validator.ValidateAndReturn(this, "certificate_authority_uuid", value, false);
    }

    [Alias("certificate_authority_uuid", IsNullable = false)]
    [ProtoMember(2, Name = "certificate_authority_uuid")]
    [JsonProperty("certificate_authority_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("certificate_authority_uuid")]
    public string SerializedCertificateAuthorityUuid
    {
        get => ConvertLogicalType.ToSerializedUuid(CertificateAuthorityUuid) ?? DefaultValue.For<string>();
        set => CertificateAuthorityUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
    }

    private long _SequenceNumberField;

    [Alias("sequence_number", IsNullable = false)]
    [ProtoMember(3, Name = "sequence_number")]
    [JsonProperty("sequence_number")]
    [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
    public long SequenceNumber
    {
        get => _SequenceNumberField;
        set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
    }

    private Guid? _CustomerUuidField;

    [JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid? CustomerUuid
    {
        get => _CustomerUuidField;
        set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
    }

    [Alias("customer_uuid", IsNullable = true)]
    [ProtoMember(4, Name = "customer_uuid")]
    [NullWrappedValue]
    [JsonProperty("customer_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
    public string SerializedCustomerUuid
    {
        get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
        set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
    }

    /// <inheritdoc />
    IDictionary<string, object?> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    public static bool operator ==(CertificateAuthorityDelete? left, CertificateAuthorityDelete? right) =>
        Equals(left, right);

    public static bool operator !=(CertificateAuthorityDelete? left, CertificateAuthorityDelete? right) =>
        !Equals(left, right);

    /// <inheritdoc />
    public bool Equals(CertificateAuthorityDelete? other) =>
        other is not null &&
        GetUniqueKeys().Equals(other.GetUniqueKeys());

    public override bool Equals(object? obj) =>
        Equals(obj as CertificateAuthorityDelete);

    public override int GetHashCode() =>
        GetUniqueKeys().GetHashCode();

    /// <inheritdoc />
    IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName) =>
        Validator.ConvertErrorMap(this, null, groupName);

    private object GetUniqueKeys() =>
        new { TenantUuid, CertificateAuthorityUuid, SequenceNumber, CustomerUuid };

    private void SetUniqueKeys(dynamic value)
    {
        TenantUuid = (Guid)value.TenantUuid;
        CertificateAuthorityUuid = (Guid)value.CertificateAuthorityUuid;
        SequenceNumber = (Int64)value.SequenceNumber;
        CustomerUuid = (Guid?)value.CustomerUuid;
    }
}
