namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("entity_ns.supported_win_rt_delivery_stage", SchemaUri = "avro://entity_ns/supported_win_rt_delivery_stage")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EntitySupportedWinRtDeliveryStage", Origin = "entity_ns.supported_win_rt_delivery_stage.proto")]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SupportedWinRtDeliveryStage
    {
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_WIN_RT_DELIVERY_STAGE_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_WIN_RT_DELIVERY_STAGE_SUPPORTED_WIN_RT_DELIVERY_STAGE_ONBOARDING")]
        SUPPORTED_WIN_RT_DELIVERY_STAGE_ONBOARDING = 1,
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_WIN_RT_DELIVERY_STAGE_SUPPORTED_WIN_RT_DELIVERY_STAGE_RESOURCE")]
        SUPPORTED_WIN_RT_DELIVERY_STAGE_RESOURCE = 2,
    }
}
