namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    using System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [Alias("entity_ns.supported_apple_os_x_delivery_stage", SchemaUri = "avro://entity_ns/supported_apple_os_x_delivery_stage")]
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "EntitySupportedAppleOsXDeliveryStage", Origin = "entity_ns.supported_apple_os_x_delivery_stage.proto")]
    public enum SupportedAppleOsXDeliveryStage
    {
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_ONBOARDING")]
        SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_ONBOARDING,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_RESOURCE")]
        SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_RESOURCE
    }
}
