using System;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;
#nullable enable

/// <summary>
/// Record type for uem.user_group_touch.
/// </summary>
[ProtoBuf.ProtoContract(Name = "UemUserGroupTouch", UseProtoMembersOnly = true, Origin = "uem.user_group_touch.proto")]
[Alias("uem.user_group_touch", SchemaUri = "avro://uem/user_group_touch")]
[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
public sealed class UserGroupTouch : System.IEquatable<UserGroupTouch>, IEvent, IUserEvent, IValidatable, IValidatableInternal
{
    System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    #region Transport Layer Property Definitions

    private Guid _TenantUuidField;
    /// <remarks>
    /// Field related to parent interface IEvent.
    /// </remarks>
    [System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public Guid TenantUuid
    {
        get => _TenantUuidField;
        set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
    }

    [Alias("tenant_uuid", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    [Newtonsoft.Json.JsonProperty("tenant_uuid")]
    [ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
    public string SerializedTenantUuid
    {
        get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
        set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
    }

    private Guid _UserGroupUuidField;
    [System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public Guid UserGroupUuid
    {
        get => _UserGroupUuidField;
        set => _UserGroupUuidField = Validator.ValidateAndReturn(this, "user_group_uuid", value, isNullable: false);
    }

    [Alias("user_group_uuid", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("user_group_uuid")]
    [Newtonsoft.Json.JsonProperty("user_group_uuid")]
    [ProtoBuf.ProtoMember(2, Name = "user_group_uuid")]
    public string SerializedUserGroupUuid
    {
        get => ConvertLogicalType.ToSerializedUuid(UserGroupUuid) ?? DefaultValue.For<string>();
        set => UserGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
    }

    private long _SequenceNumberField;
    [Alias("sequence_number", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
    [Newtonsoft.Json.JsonProperty("sequence_number")]
    [ProtoBuf.ProtoMember(3, Name = "sequence_number")]
    public long SequenceNumber
    {
        get => _SequenceNumberField;
        set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false);
    }

    private Guid? _CustomerUuidField;
    /// <remarks>
    /// Field related to parent interface IUserEvent.
    /// </remarks>
    [System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public Guid? CustomerUuid
    {
        get => _CustomerUuidField;
        set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
    }

    [Alias("customer_uuid", IsNullable = true)]
    [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
    [Newtonsoft.Json.JsonProperty("customer_uuid")]
    [ProtoBuf.ProtoMember(4, Name = "customer_uuid")]
    [ProtoBuf.NullWrappedValue]
    public string? SerializedCustomerUuid
    {
        get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
        set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
    }

    #endregion

    public static bool operator ==(UserGroupTouch left, UserGroupTouch right)
    {
        return Equals(left, right);
    }

    public static bool operator !=(UserGroupTouch left, UserGroupTouch right)
    {
        return !Equals(left, right);
    }

    public bool Equals(UserGroupTouch other)
    {
        return other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as UserGroupTouch);
    }

    public override int GetHashCode()
    {
        return GetUniqueKeys().GetHashCode();
    }

    System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
    {
        return Validator.ConvertErrorMap(this, null, groupName);
    }

    private object GetUniqueKeys()
    {
        return new { TenantUuid, UserGroupUuid, SequenceNumber, CustomerUuid };
    }

    private void SetUniqueKeys(dynamic value)
    {
        TenantUuid = value.TenantUuid;
        UserGroupUuid = value.UserGroupUuid;
        SequenceNumber = value.SequenceNumber;
        CustomerUuid = value.CustomerUuid;
    }
}
#nullable restore
