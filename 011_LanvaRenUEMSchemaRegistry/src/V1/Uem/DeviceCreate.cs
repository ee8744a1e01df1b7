namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("uem.device_create", SchemaUri = "avro://uem/device_create")]
[ProtoBuf.ProtoContract(Name=@"UemDeviceCreate", Origin="uem.device_create.proto", UseProtoMembersOnly=true)]
public sealed class DeviceCreate : System.IEquatable<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceCreate>, LanvaRen.UEM.SchemaRegistry.V1.Uem.IDeviceEvent, LanvaRen.UEM.SchemaRegistry.IEvent, LanvaRen.UEM.SchemaRegistry.IValidatable, LanvaRen.UEM.SchemaRegistry.IValidatableInternal {
    [Alias("device", IsNullable=false)]
    [ProtoBuf.ProtoMember(1, Name=@"device")]
    [Newtonsoft.Json.JsonProperty("device")]
    [System.Text.Json.Serialization.JsonPropertyName("device")]
    public LanvaRen.UEM.SchemaRegistry.V1.Uem.Device Device { get; set { field = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceCreate, LanvaRen.UEM.SchemaRegistry.V1.Uem.Device>(this, "device", value, false); } }
    [Alias("sequence_number", IsNullable=false)]
    [ProtoBuf.ProtoMember(2, Name=@"sequence_number")]
    [Newtonsoft.Json.JsonProperty("sequence_number")]
    [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
    public long SequenceNumber { get; set { field = LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceCreate, long>(this, "sequence_number", value, false); } }

    System.Collections.Generic.IDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new System.Collections.Generic.Dictionary<string, object>();

    public static bool operator ==(LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceCreate left, LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceCreate right) {
        return object.Equals(left, right);
    }

    public static bool operator !=(LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceCreate left, LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceCreate right) {
        return !object.Equals(left, right);
    }

    public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceCreate other) {
        return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    public override bool Equals(object obj) {
        return Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceCreate);
    }

    public override int GetHashCode() {
        return GetUniqueKeys().GetHashCode();
    }

    System.Collections.Immutable.IImmutableDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName) {
        return LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, default(string), groupName);
    }

    private object GetUniqueKeys() {
        return new { this.Device, SequenceNumber };
    }

    private void SetUniqueKeys(dynamic value) {
        this.Device = value.Device;
        SequenceNumber = value.SequenceNumber;
    }
}
