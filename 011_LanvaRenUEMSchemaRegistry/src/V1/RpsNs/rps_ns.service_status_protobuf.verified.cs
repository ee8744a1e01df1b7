namespace LanvaRen.UEM.SchemaRegistry.V1.RpsNs
{
    using System.CodeDom.Compiler;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "RpsServiceStatuses", Origin = "rps_ns.partner_service.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum ServiceStatuses
    {
        [global::ProtoBuf.ProtoEnum(Name = "RPS_NS_SERVICE_STATUSES_DEVELOPMENT")]
        DEVELOPMENT = 0,
        [global::ProtoBuf.ProtoEnum(Name = "RPS_NS_SERVICE_STATUSES_TESTING")]
        TESTING = 1,
        [global::ProtoBuf.ProtoEnum(Name = "RPS_NS_SERVICE_STATUSES_SNEAK_PEEK")]
        SNEAK_PEEK = 2,
        [global::ProtoBuf.ProtoEnum(Name = "RPS_NS_SERVICE_STATUSES_ROLLOUT")]
        ROLLOUT = 3,
        [global::ProtoBuf.ProtoEnum(Name = "RPS_NS_SERVICE_STATUSES_PRODUCTION")]
        PRODUCTION = 4,
    }
}
