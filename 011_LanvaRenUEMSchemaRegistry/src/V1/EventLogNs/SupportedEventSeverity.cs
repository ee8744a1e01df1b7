#pragma warning disable 1591
#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.EventLogNs;

[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("event_log_ns.supported_event_severity", SchemaUri = "avro://event_log_ns/supported_event_severity")]
[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EventLogSupportedEventSeverity", Origin = "event_log_ns.supported_event_severity.proto")]
[System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
public enum SupportedEventSeverity
{
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_SEVERITY_UNKNOWN")]
    UNKNOWN = 0,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_SEVERITY_EMERGENCY")]
    EMERGENCY = 1,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_SEVERITY_ALERT")]
    ALERT = 2,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_SEVERITY_CRITICAL")]
    CRITICAL = 3,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_SEVERITY_ERROR")]
    ERROR = 4,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_SEVERITY_WARNING")]
    WARNING = 5,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_SEVERITY_NOTICE")]
    NOTICE = 6,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_SEVERITY_INFORMATION")]
    INFORMATION = 7,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_SEVERITY_DEBUG")]
    DEBUG = 8,
    INFO = INFORMATION,
    WARN = WARNING,
    ERROR_SEVERITY = ERROR,
}
