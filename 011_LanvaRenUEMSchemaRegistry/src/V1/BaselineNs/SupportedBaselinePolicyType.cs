namespace LanvaRen.UEM.SchemaRegistry.V1.BaselineNs;

[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "BaselineSupportedBaselinePolicyType", Origin = "baseline_ns.policy.proto")]
public enum SupportedBaselinePolicyType
{
    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_UNKNOWN"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_UNKNOWN")]
    UNKNOWN,

    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_ADMX"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_ADMX")]
    ADMX,

    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_ADVANCED_AUDIT"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_ADVANCED_AUDIT")]
    ADVANCED_AUDIT,

    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_LOCAL_SECURITY"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_LOCAL_SECURITY")]
    LOCAL_SECURITY,

    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_WINDOWS_FIREWALL"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_WINDOWS_FIREWALL")]
    WINDOWS_FIREWALL,

    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_WINDOWS_REGISTRY"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_WINDOWS_REGISTRY")]
    WINDOWS_REGISTRY,

    /// <summary>
    /// Value: "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_WINDOWS_SERVICE"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "BASELINE_NS_SUPPORTED_BASELINE_POLICY_TYPE_WINDOWS_SERVICE")]
    WINDOWS_SERVICE,
}
