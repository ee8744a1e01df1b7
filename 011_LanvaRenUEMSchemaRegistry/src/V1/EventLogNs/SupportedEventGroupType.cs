#pragma warning disable 1591
#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.EventLogNs;

[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("event_log_ns.supported_event_group_type", SchemaUri = "avro://event_log_ns/supported_event_group_type")]
[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EventLogSupportedEventGroupType", Origin = "event_log_ns.supported_event_group_type.proto")]
[System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
public enum SupportedEventGroupType
{
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_GROUP_TYPE_UNKNOWN")]
    UNKNOWN = 0,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_GROUP_TYPE_ALL")]
    ALL = 1,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_GROUP_TYPE_DEVICE_EVENT")]
    DEVICE_EVENT = 2,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_GROUP_TYPE_CONSOLE_EVENT")]
    CONSOLE_EVENT = 3,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_GROUP_TYPE_CUSTOM_EVENT")]
    CUSTOM_EVENT = 4,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_GROUP_TYPE_SYSTEM_EVENT")]
    SYSTEM_EVENT = 5,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_GROUP_TYPE_PACKAGE")]
    PACKAGE = 6,
}
