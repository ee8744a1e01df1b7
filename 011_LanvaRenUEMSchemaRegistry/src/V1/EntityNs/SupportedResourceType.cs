namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("entity_ns.supported_resource_type", SchemaUri = "avro://entity_ns/supported_resource_type")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EntitySupportedResourceType", Origin = "entity_ns.supported_resource_type.proto")]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SupportedResourceType
    {
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_NONE")]
        None = 0,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_APP")]
        App = 1,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_BOOK")]
        Book = 2,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_PROFILE")]
        Profile = 3,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_PROVISIONINGPRODUCT")]
        ProvisioningProduct = 4,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_SCRIPT")]
        Script = 5,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_SENSOR")]
        Sensor = 6,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_TIMEWINDOW")]
        TimeWindow = 7,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_UPDATEPOLICY")]
        UpdatePolicy = 8,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_WORKFLOW")]
        Workflow = 9,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_COMPLIANCEPOLICY")]
        CompliancePolicy = 10,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_ASSET")]
        Asset = 11,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_DOMAINJOINCONFIG")]
        DomainJoinConfig = 12,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_TARGETEDSYSTEMUPDATE")]
        TargetedSystemUpdate = 13,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_BASELINE")]
        Baseline = 14,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_RESOURCE_TYPE_OSUPDATE")]
        OsUpdate = 15,
    }
}
