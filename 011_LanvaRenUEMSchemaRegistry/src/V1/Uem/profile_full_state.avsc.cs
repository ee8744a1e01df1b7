using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using ProtoBuf;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

[Alias("uem.profile_full_state", SchemaUri = "avro://uem/profile_full_state")]
[ProtoContract(Name = "UemProfileFullState", Origin = "uem.profile_full_state.proto", UseProtoMembersOnly = true)]
[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
public sealed class ProfileFullState : IFullStateEvent, IProfileEvent, IEvent, IEquatable<ProfileFullState>, IValidatable, IValidatableInternal
{
    private Guid _TenantUuidField;

    private Guid _ProfileUuidField;

    private IList<AttributeChange> _AttributesField;

    private long _SequenceNumberField;

    private Guid? _CustomerUuidField;

    [Alias("tenant_uuid", IsNullable = false)]
    [ProtoMember(1, Name = "tenant_uuid")]
    [Newtonsoft.Json.JsonProperty("tenant_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    public string SerializedTenantUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
        }
        set
        {
            TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid TenantUuid
    {
        get
        {
            return _TenantUuidField;
        }
        set
        {
            _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
        }
    }

    [Alias("profile_uuid", IsNullable = false)]
    [ProtoMember(2, Name = "profile_uuid")]
    [Newtonsoft.Json.JsonProperty("profile_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("profile_uuid")]
    public string SerializedProfileUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(ProfileUuid) ?? DefaultValue.For<string>();
        }
        set
        {
            ProfileUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid ProfileUuid
    {
        get
        {
            return _ProfileUuidField;
        }
        set
        {
            _ProfileUuidField = Validator.ValidateAndReturn(this, "profile_uuid", value, isNullable: false);
        }
    }

    [Alias("attributes", IsNullable = false)]
    [ProtoMember(3, Name = "attributes")]
    [Newtonsoft.Json.JsonProperty("attributes")]
    [System.Text.Json.Serialization.JsonPropertyName("attributes")]
    public IList<AttributeChange> Attributes
    {
        get
        {
            return _AttributesField;
        }
        set
        {
            _AttributesField = Validator.ValidateAndReturn(this, "attributes", value, isNullable: false);
        }
    }

    [Alias("sequence_number", IsNullable = false)]
    [ProtoMember(4, Name = "sequence_number")]
    [Newtonsoft.Json.JsonProperty("sequence_number")]
    [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
    public long SequenceNumber
    {
        get
        {
            return _SequenceNumberField;
        }
        set
        {
            _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false);
        }
    }

    [Alias("customer_uuid", IsNullable = true)]
    [ProtoMember(5, Name = "customer_uuid")]
    [NullWrappedValue]
    [Newtonsoft.Json.JsonProperty("customer_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
    public string SerializedCustomerUuid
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

    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid? CustomerUuid
    {
        get
        {
            return _CustomerUuidField;
        }
        set
        {
            _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
        }
    }

    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    public static bool operator ==(ProfileFullState left, ProfileFullState right)
        => Object.Equals(left, right);

    public static bool operator !=(ProfileFullState left, ProfileFullState right)
        => !Object.Equals(left, right);

    public bool Equals(ProfileFullState other)
        => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

    public override bool Equals(object obj)
        => Equals(obj as ProfileFullState);

    public override int GetHashCode()
        => GetUniqueKeys().GetHashCode();

    System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        => Validator.ConvertErrorMap(this, null, groupName);

    private object GetUniqueKeys() => new
    {
        TenantUuid = TenantUuid,
        ProfileUuid = ProfileUuid,
        Attributes = CollectionKey.Of(Attributes),
        SequenceNumber = SequenceNumber,
        CustomerUuid = CustomerUuid,
    };

    private void SetUniqueKeys(object value)
    {
        TenantUuid = ((dynamic)value).TenantUuid;
        ProfileUuid = ((dynamic)value).ProfileUuid;
        Attributes = ((dynamic)value).Attributes;
        SequenceNumber = ((dynamic)value).SequenceNumber;
        CustomerUuid = ((dynamic)value).CustomerUuid;
    }
}
