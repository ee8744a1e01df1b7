namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedSystemMediaSupply", Origin = "device_ns.system.proto")]
    public enum SupportedSystemMediaSupply
    {
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_MEDIA_SUPPLY_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_MEDIA_SUPPLY_LOW")]
        LOW,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_MEDIA_SUPPLY_OK")]
        OK,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_MEDIA_SUPPLY_OUT")]
        OUT
    }
}
