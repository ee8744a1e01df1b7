namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    using System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [Alias("entity_ns.supported_action_execution_policy", SchemaUri = "avro://entity_ns/supported_action_execution_policy")]
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "EntitySupportedActionExecutionPolicy", Origin = "entity_ns.supported_action_execution_policy.proto")]
    public enum SupportedActionExecutionPolicy
    {
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_EXECUTE_LATER")]
        EXECUTE_LATER,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_EXECUTE_NOW")]
        EXECUTE_NOW,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_NO_OP")]
        NO_OP
    }
}
