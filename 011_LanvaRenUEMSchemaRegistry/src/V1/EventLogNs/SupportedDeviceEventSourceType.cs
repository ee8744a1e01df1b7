namespace LanvaRen.UEM.SchemaRegistry.V1.EventLogNs
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("event_log_ns.supported_device_event_source_type", SchemaUri = "avro://event_log_ns/supported_device_event_source_type")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EventLogSupportedDeviceEventSourceType", Origin = "event_log_ns.supported_device_event_source_type.proto")]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SupportedDeviceEventSourceType
    {
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_DEVICE_EVENT_SOURCE_TYPE_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_DEVICE_EVENT_SOURCE_TYPE_NCD")]
        NCD = 1,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_DEVICE_EVENT_SOURCE_TYPE_EVENT_SOURCE_TYPE_UNIFIED_AGENT")]
        EVENT_SOURCE_TYPE_UNIFIED_AGENT = 2,
    }
}
