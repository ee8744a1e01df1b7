namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    using System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [Alias("entity_ns.supported_action_execution_policy_reason", SchemaUri = "avro://entity_ns/supported_action_execution_policy_reason")]
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "EntitySupportedActionExecutionPolicyReason", Origin = "entity_ns.supported_action_execution_policy_reason.proto")]
    public enum SupportedActionExecutionPolicyReason
    {
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_REASON_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_REASON_AUTO_DEPLOYMENT_OR_OVERRIDE")]
        AUTO_DEPLOYMENT_OR_OVERRIDE,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_REASON_BLOCKING_POLICY")]
        BLOCKING_POLICY,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_REASON_DELAYED_TILL_ONBOARDING_COMPLETE")]
        DELAYED_TILL_ONBOARDING_COMPLETE,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_REASON_NOT_APPLICABLE_AFTER_ONBOARDING")]
        NOT_APPLICABLE_AFTER_ONBOARDING,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_REASON_NOT_APPLICABLE_IN_CURRENT_STAGE")]
        NOT_APPLICABLE_IN_CURRENT_STAGE,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_REASON_ON_DEMAND_DEPLOYMENT")]
        ON_DEMAND_DEPLOYMENT,
        [ProtoEnum(Name = "ENTITY_NS_SUPPORTED_ACTION_EXECUTION_POLICY_REASON_PRODUCT_PROVISIONING_SUB_RESOURCE")]
        PRODUCT_PROVISIONING_SUB_RESOURCE
    }
}
