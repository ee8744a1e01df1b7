namespace LanvaRen.UEM.SchemaRegistry.V1.BaselineNs;

[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "BaselineSupportedPolicyStatus", Origin = "baseline_ns.policy.proto")]
public enum SupportedPolicyStatus
{
    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_POLICY_STATUS_UNKNOWN"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_POLICY_STATUS_UNKNOWN")]
    UNKNOWN,

    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_POLICY_STATUS_ENABLED"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_POLICY_STATUS_ENABLED")]
    ENABLED,

    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_POLICY_STATUS_DISABLED"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_POLICY_STATUS_DISABLED")]
    DISABLED,

    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_POLICY_STATUS_NOT_CONFIGURED"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_POLICY_STATUS_NOT_CONFIGURED")]
    NOT_CONFIGURED,
}
