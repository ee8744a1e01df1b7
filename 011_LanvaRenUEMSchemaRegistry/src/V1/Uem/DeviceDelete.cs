namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("uem.device_delete", SchemaUri = "avro://uem/device_delete")]
[ProtoBuf.ProtoContract(Name=@"UemDeviceDelete", Origin="uem.device_delete.proto", UseProtoMembersOnly=true)]
public sealed class DeviceDelete : System.IEquatable<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete>, LanvaRen.UEM.SchemaRegistry.V1.Uem.IDeviceEvent, LanvaRen.UEM.SchemaRegistry.IEvent, LanvaRen.UEM.SchemaRegistry.IValidatable, LanvaRen.UEM.SchemaRegistry.IValidatableInternal {
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Guid TenantUuid { get; set { field = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete, System.Guid>(this, "tenant_uuid", value, false); } }
    [Alias("tenant_uuid", IsNullable=false)]
    [ProtoBuf.ProtoMember(1, Name=@"tenant_uuid")]
    [Newtonsoft.Json.JsonProperty("tenant_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    public string SerializedTenantUuid { get { return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>(); } set { System.Nullable<System.Guid> value_ = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value); TenantUuid = value_.HasValue ? value_.GetValueOrDefault() : LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>(); } }
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Guid ChannelUuid { get; set { field = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete, System.Guid>(this, "channel_uuid", value, false); } }
    [Alias("channel_uuid", IsNullable=false)]
    [ProtoBuf.ProtoMember(2, Name=@"channel_uuid")]
    [Newtonsoft.Json.JsonProperty("channel_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("channel_uuid")]
    public string SerializedChannelUuid { get { return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(ChannelUuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>(); } set { System.Nullable<System.Guid> value_ = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value); ChannelUuid = value_.HasValue ? value_.GetValueOrDefault() : LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>(); } }
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Guid DeviceUuid { get; set { field = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete, System.Guid>(this, "device_uuid", value, false); } }
    [Alias("device_uuid", IsNullable=false)]
    [ProtoBuf.ProtoMember(3, Name=@"device_uuid")]
    [Newtonsoft.Json.JsonProperty("device_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
    public string SerializedDeviceUuid { get { return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>(); } set { System.Nullable<System.Guid> value_ = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value); DeviceUuid = value_.HasValue ? value_.GetValueOrDefault() : LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>(); } }
    [Alias("sequence_number", IsNullable=false)]
    [ProtoBuf.ProtoMember(4, Name=@"sequence_number")]
    [Newtonsoft.Json.JsonProperty("sequence_number")]
    [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
    public long SequenceNumber { get; set { field = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete, long>(this, "sequence_number", value, false); } }
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Nullable<System.Guid> CustomerUuid { get; set { field = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete, System.Nullable<System.Guid>>(this, "customer_uuid", value, true); } }
    [Alias("customer_uuid", IsNullable=true)]
    [ProtoBuf.ProtoMember(5, Name=@"customer_uuid"), ProtoBuf.NullWrappedValue]
    [Newtonsoft.Json.JsonProperty("customer_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
    public string SerializedCustomerUuid { get { return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(CustomerUuid); } set { CustomerUuid = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value); } }

    System.Collections.Generic.IDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new System.Collections.Generic.Dictionary<string, object>();

    public static bool operator ==(LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete left, LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete right) {
        return object.Equals(left, right);
    }

    public static bool operator !=(LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete left, LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete right) {
        return !object.Equals(left, right);
    }

    public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete other) {
        return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    public override bool Equals(object obj) {
        return Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDelete);
    }

    public override int GetHashCode() {
        return GetUniqueKeys().GetHashCode();
    }

    System.Collections.Immutable.IImmutableDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName) {
        return LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, default(string), groupName);
    }

    private object GetUniqueKeys() {
        return new { TenantUuid, ChannelUuid, DeviceUuid, SequenceNumber, CustomerUuid };
    }

    private void SetUniqueKeys(dynamic value) {
        TenantUuid = value.TenantUuid;
        ChannelUuid = value.ChannelUuid;
        DeviceUuid = value.DeviceUuid;
        SequenceNumber = value.SequenceNumber;
        CustomerUuid = value.CustomerUuid;
    }
}
