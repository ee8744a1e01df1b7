using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;

// @generated
// This file is auto-generated. Do not edit manually.

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

#pragma warning disable 9113 // Suppress warnings on unused parameter

/// <summary>A message to delete a book instance</summary>
[ProtoBuf.ProtoContract(Name = @"UemBookDelete", UseProtoMembersOnly=true, Origin = @"uem.book_delete.proto")]
[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("uem.book_delete", SchemaUri = "avro://uem/book_delete")]
public sealed class BookDelete : IEquatable<BookDelete>, IBookEvent, IEvent, IValidatable, IValidatableInternal
{
    private System.Guid _TenantUuidField;
    private System.Guid _UuidField;
    private long _SequenceNumberField;
    private System.Guid? _CustomerUuidField;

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
    public System.Guid Uuid
    {
        get
        {
            return _UuidField;
        }
        set
        {
            _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
        }
    }

    [Alias("uuid", IsNullable = false)]
    [ProtoBuf.ProtoMember(2, Name=@"uuid")]
    [Newtonsoft.Json.JsonProperty(@"uuid")]
    [System.Text.Json.Serialization.JsonPropertyName(@"uuid")]
    public string SerializedUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
        }
        set
        {
            var r = ConvertLogicalType.FromSerializedUuid(value);
            Uuid = r != null ? r.GetValueOrDefault() : DefaultValue.For<System.Guid>();
        }
    }

    [Alias("sequence_number", IsNullable = false)]
    [ProtoBuf.ProtoMember(3, Name=@"sequence_number")]
    [Newtonsoft.Json.JsonProperty(@"sequence_number")]
    [System.Text.Json.Serialization.JsonPropertyName(@"sequence_number")]
    public long SequenceNumber
    {
        get
        {
            return _SequenceNumberField;
        }
        set
        {
            _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Guid? CustomerUuid
    {
        get
        {
            return _CustomerUuidField;
        }
        set
        {
            _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }
    }

    [Alias("customer_uuid", IsNullable = true)]
    [ProtoBuf.ProtoMember(4, Name=@"customer_uuid")]
    [ProtoBuf.NullWrappedValue]
    [Newtonsoft.Json.JsonProperty(@"customer_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName(@"customer_uuid")]
    public string? SerializedCustomerUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
        }
        set
        {
            CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }
    }
    System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap
    {
        get;
    } = new global::System.Collections.Generic.Dictionary<string, object>();

    public override int GetHashCode() => GetUniqueKeys().GetHashCode();

    public static bool operator ==(BookDelete? left, BookDelete? right) => object.Equals(left, right);

    public static bool operator !=(BookDelete? left, BookDelete? right) => !object.Equals(left, right);

    public bool Equals(BookDelete? other) => (other is not null) && GetUniqueKeys().Equals(other.GetUniqueKeys());

    public override bool Equals(object? other)
    {
        return Equals(other as BookDelete);
    }

    System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string? groupName = null)
    {
        return Validator.ConvertErrorMap(this, null, groupName);
    }

    private object GetUniqueKeys() => new { TenantUuid, Uuid, SequenceNumber, CustomerUuid };

    private void SetUniqueKeys(dynamic value)
    {
        TenantUuid = value.TenantUuid;
        Uuid = value.Uuid;
        SequenceNumber = value.SequenceNumber;
        CustomerUuid = value.CustomerUuid;
    }
}
#pragma warning restore 9113
