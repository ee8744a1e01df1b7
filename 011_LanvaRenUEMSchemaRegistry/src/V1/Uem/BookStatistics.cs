using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;

// @generated
// This file is auto-generated. Do not edit manually.

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

#pragma warning disable 9113 // Suppress warnings on unused parameter

/// <summary>A message containing Book related details</summary>
[ProtoBuf.ProtoContract(Name = @"UemBookStatistics", UseProtoMembersOnly=true, Origin = @"uem.book_statistics.proto")]
[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("uem.book_statistics", SchemaUri = "avro://uem/book_statistics")]
public sealed class BookStatistics : IEquatable<BookStatistics>, IBookEvent, IEvent, IValidatable, IValidatableInternal
{
    private System.Guid _TenantUuidField;
    private System.Guid _CustomerUuidField;
    private int _CountField;

    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Guid TenantUuid
    {
        get
        {
            return _TenantUuidField;
        }
        set
        {
            _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }
    }

    [Alias("tenant_uuid", IsNullable = false)]
    [ProtoBuf.ProtoMember(1, Name=@"tenant_uuid")]
    [Newtonsoft.Json.JsonProperty(@"tenant_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName(@"tenant_uuid")]
    public string SerializedTenantUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
        }
        set
        {
            var r = ConvertLogicalType.FromSerializedUuid(value);
            TenantUuid = r != null ? r.GetValueOrDefault() : DefaultValue.For<System.Guid>();
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Guid CustomerUuid
    {
        get
        {
            return _CustomerUuidField;
        }
        set
        {
            _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, false);
        }
    }

    [Alias("customer_uuid", IsNullable = false)]
    [ProtoBuf.ProtoMember(2, Name=@"customer_uuid")]
    [Newtonsoft.Json.JsonProperty(@"customer_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName(@"customer_uuid")]
    public string SerializedCustomerUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>();
        }
        set
        {
            var r = ConvertLogicalType.FromSerializedUuid(value);
            CustomerUuid = r != null ? r.GetValueOrDefault() : DefaultValue.For<System.Guid>();
        }
    }

    [Alias("count", IsNullable = false)]
    [ProtoBuf.ProtoMember(3, Name=@"count")]
    [Newtonsoft.Json.JsonProperty(@"count")]
    [System.Text.Json.Serialization.JsonPropertyName(@"count")]
    public int Count
    {
        get
        {
            return _CountField;
        }
        set
        {
            _CountField = Validator.ValidateAndReturn(this, "count", value, false);
        }
    }
    System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap
    {
        get;
    } = new global::System.Collections.Generic.Dictionary<string, object>();

    public override int GetHashCode() => GetUniqueKeys().GetHashCode();

    public static bool operator ==(BookStatistics? left, BookStatistics? right) => object.Equals(left, right);

    public static bool operator !=(BookStatistics? left, BookStatistics? right) => !object.Equals(left, right);

    public bool Equals(BookStatistics? other) => (other is not null) && GetUniqueKeys().Equals(other.GetUniqueKeys());

    public override bool Equals(object? other)
    {
        return Equals(other as BookStatistics);
    }

    System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string? groupName = null)
    {
        return Validator.ConvertErrorMap(this, null, groupName);
    }

    private object GetUniqueKeys() => new { TenantUuid, CustomerUuid, Count };

    private void SetUniqueKeys(dynamic value)
    {
        TenantUuid = value.TenantUuid;
        CustomerUuid = value.CustomerUuid;
        Count = value.Count;
    }
}
#pragma warning restore 9113
