namespace LanvaRen.UEM.SchemaRegistry.V1.RpsNs
{
    using System.CodeDom.Compiler;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "RpsPartnerServiceTypes", Origin = "rps_ns.partner_service.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum PartnerServiceTypes
    {
        [global::ProtoBuf.ProtoEnum(Name = "RPS_NS_PARTNER_SERVICE_TYPES_DEDICATED")]
        DEDICATED = 0,
        [global::ProtoBuf.ProtoEnum(Name = "RPS_NS_PARTNER_SERVICE_TYPES_SHARED")]
        SHARED = 1,
    }
}
