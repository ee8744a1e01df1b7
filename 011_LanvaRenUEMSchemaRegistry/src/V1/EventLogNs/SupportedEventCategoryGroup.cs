#pragma warning disable 1591
#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.EventLogNs;

[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("event_log_ns.supported_event_category_group", SchemaUri = "avro://event_log_ns/supported_event_category_group")]
[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EventLogSupportedEventCategoryGroup", Origin = "event_log_ns.supported_event_category_group.proto")]
[System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
public enum SupportedEventCategoryGroup
{
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_UNKNOWN")]
    UNKNOWN = 0,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_INTERACTION")]
    INTERACTION = 1,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_INFORMATION")]
    INFORMATION = 2,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_CUSTOM")]
    CUSTOM = 3,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_SESSION_MANAGEMENT")]
    SESSION_MANAGEMENT = 4,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_ADMINISTRATION")]
    ADMINISTRATION = 5,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_CONFIGURATION")]
    CONFIGURATION = 6,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_PREFERENCES")]
    PREFERENCES = 7,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_EXTERNAL_SYSTEMS_INTEGRATION")]
    EXTERNAL_SYSTEMS_INTEGRATION = 8,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_ENROLLMENT")]
    ENROLLMENT = 9,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_SECURITY")]
    SECURITY = 10,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_BULK")]
    BULK = 11,
    [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_EVENT_CATEGORY_GROUP_CATEGORY_CONFIG_DEVICE_OR_APP_OS")]
    CATEGORY_CONFIG_DEVICE_OR_APP_OS = 12,
    // The download progress event log uses it (next free number: the code does not settle one).
    SoftwareMgmt = 13,
}
