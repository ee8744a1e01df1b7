namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("entity_ns.supported_resource_assignment_type", SchemaUri = "avro://entity_ns/supported_resource_assignment_type")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EntitySupportedResourceAssignmentType", Origin = "entity_ns.supported_resource_assignment_type.proto")]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SupportedResourceAssignmentType
    {
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_ASSIGNMENT_TYPE_UNKNOWN")]
        Unknown = 0,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_ASSIGNMENT_TYPE_AUTO")]
        AUTO = 1,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_ASSIGNMENT_TYPE_COMPLIANCE")]
        COMPLIANCE = 2,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_ASSIGNMENT_TYPE_CUSTOM")]
        CUSTOM = 3,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_ASSIGNMENT_TYPE_INTERACTIVE")]
        INTERACTIVE = 4,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_ASSIGNMENT_TYPE_ON_DEMAND")]
        ON_DEMAND = 5,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_ASSIGNMENT_TYPE_OPTIONAL")]
        OPTIONAL = 6,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_ASSIGNMENT_TYPE_ONBOARDING")]
        ONBOARDING = 7,
    }
}
