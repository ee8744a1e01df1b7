namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedTargetedSystemUpdateStatusDetail", Origin = "device_ns.targeted_system_update.proto")]
    public enum SupportedTargetedSystemUpdateStatusDetail
    {
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_DETAIL_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_DETAIL_NONE")]
        NONE,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_DETAIL_NETWORK_UNAVAILABLE")]
        NETWORK_UNAVAILABLE,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_DETAIL_URL_EXPIRED")]
        URL_EXPIRED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_DETAIL_NOT_APPLICABLE")]
        NOT_APPLICABLE
    }
}
