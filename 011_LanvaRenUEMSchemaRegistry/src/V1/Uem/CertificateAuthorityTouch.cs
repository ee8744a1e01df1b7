using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Messaging;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("uem.certificate_authority_touch", SchemaUri = "avro://uem/certificate_authority_touch")]
[ProtoContract(Name = "UemCertificateAuthorityTouch", Origin = "uem.certificate_authority_touch.proto",
UseProtoMembersOnly = true)]
public sealed class CertificateAuthorityTouch :
    IEquatable<CertificateAuthorityTouch>,
    ICertificateAuthorityEvent,
    IEvent,
    IValidatable,
    IValidatableInternal
{
    private Guid _TenantUuidField;

    /// <summary>
    ///     Gets or Sets TenantUuid
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid TenantUuid
    {
        get => _TenantUuidField;
        set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
    }

    [Alias("tenant_uuid", IsNullable = false)]
    [ProtoMember(1, Name = "tenant_uuid")]
    [JsonProperty("tenant_uuid")]
    [JsonPropertyName("tenant_uuid")]
public string SerializedTenantUuid
    {
        get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<global::System.String>();
        set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
    }

    private Guid _CertificateAuthorityUuidField;

    /// <summary>
    ///     Gets or Sets CertificateAuthorityUuid
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid CertificateAuthorityUuid
    {
        get => _CertificateAuthorityUuidField;
        set => _CertificateAuthorityUuidField = Validator.ValidateAndReturn(this, "certificate_authority_uuid", value, false);
    }

    [Alias("certificate_authority_uuid", IsNullable = false)]
    [ProtoMember(2, Name = "certificate_authority_uuid")]
    [JsonProperty("certificate_authority_uuid")]
    [JsonPropertyName("certificate_authority_uuid")]
public string SerializedCertificateAuthorityUuid
    {
        get => ConvertLogicalType.ToSerializedUuid(CertificateAuthorityUuid) ?? DefaultValue.For<global::System.String>();
        set => CertificateAuthorityUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
    }

    private long _SequenceNumberField;

    /// <summary>
    ///     Gets or Sets SequenceNumber
    /// </summary>
    [Alias("sequence_number", IsNullable = false)]
    [ProtoMember(3, Name = "sequence_number")]
    [JsonProperty("sequence_number")]
    [JsonPropertyName("sequence_number")]
public long SequenceNumber
    {
        get => _SequenceNumberField;
        set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
    }

    private Guid? _CustomerUuidField;

    /// <summary>
    ///     Gets or Sets CustomerUuid
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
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
    [JsonPropertyName("customer_uuid")]
public string SerializedCustomerUuid { get => ConvertLogicalType.ToSerializedUuid(CustomerUuid); set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }

    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    /// <summary>
    ///     Override ==
    /// </summary>
    public static bool operator ==(CertificateAuthorityTouch left, CertificateAuthorityTouch right)
    {
        return Equals(left, right);
    }

    /// <summary>
    ///     Override !=
    /// </summary>
    public static bool operator !=(CertificateAuthorityTouch left, CertificateAuthorityTouch right)
    {
        return !Equals(left, right);
    }

    /// <summary>
    ///     Returns true if CertificateAuthorityTouch instances are equal
    /// </summary>
    /// <param name="other">Instance of CertificateAuthorityTouch to be compared</param>
    /// <returns>Boolean</returns>
    public bool Equals(CertificateAuthorityTouch other)
    {
        return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    /// <summary>
    ///     Returns true if objects are equal
    /// </summary>
    /// <param name="obj">Object to be compared</param>
    /// <returns>Boolean</returns>
    public override bool Equals(object obj)
    {
        return Equals(obj as CertificateAuthorityTouch);
    }

    /// <summary>
    ///     Gets the hash code
    /// </summary>
    /// <returns>Hash code</returns>
    public override int GetHashCode()
    {
        return GetUniqueKeys().GetHashCode();
    }

    IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
    {
        return Validator.ConvertErrorMap(this, null, groupName);
    }

    private object GetUniqueKeys()
    {
        return new
        {
            TenantUuid,
            CertificateAuthorityUuid,
            SequenceNumber,
            CustomerUuid
        };
    }

    private void SetUniqueKeys(object value)
    {
        TenantUuid = (value as dynamic).TenantUuid;
        CertificateAuthorityUuid = (value as dynamic).CertificateAuthorityUuid;
        SequenceNumber = (value as dynamic).SequenceNumber;
        CustomerUuid = (value as dynamic).CustomerUuid;
    }
}
