namespace LanvaRen.UEM.SchemaRegistry.V1.EventNs
{
    using System.CodeDom.Compiler;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EventSupportedAttributeChangeType", Origin = "event_ns.attribute_change.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedAttributeChangeType
    {
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_NS_SUPPORTED_ATTRIBUTE_CHANGE_TYPE_NONE")]
        NONE = 0,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_NS_SUPPORTED_ATTRIBUTE_CHANGE_TYPE_CREATE")]
        CREATE = 1,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_NS_SUPPORTED_ATTRIBUTE_CHANGE_TYPE_DELETE")]
        DELETE = 2,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_NS_SUPPORTED_ATTRIBUTE_CHANGE_TYPE_REPLACE")]
        REPLACE = 3,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_NS_SUPPORTED_ATTRIBUTE_CHANGE_TYPE_UPDATE")]
        UPDATE = 4,
    }
}
