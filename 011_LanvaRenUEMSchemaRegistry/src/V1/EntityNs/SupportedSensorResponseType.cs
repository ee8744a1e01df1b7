namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("entity_ns.supported_sensor_response_type", SchemaUri = "avro://entity_ns/supported_sensor_response_type")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EntitySupportedSensorResponseType", Origin = "entity_ns.supported_sensor_response_type.proto")]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SupportedSensorResponseType
    {
        [global::ProtoBuf.ProtoEnum(Name = "ENTITY_NS_SUPPORTED_SENSOR_RESPONSE_TYPE_UNKNOWN")]
        UNKNOWN = 0,
    }
}
