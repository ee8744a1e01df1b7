/*
 * Reports baseline compliance as an enum with UNKNOWN = 0, COMPLIANT = 1 and NON_COMPLIANT = 2,
 * written by member name through both JSON libraries and by number through protobuf-net.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

/// <summary>
/// An unset value is 0 and so reads as UNKNOWN, not COMPLIANT, which keeps a missing result from
/// looking like a pass.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedBaselineComplianceStatus", Origin = "device_ns.baseline.proto")]
public enum SupportedBaselineComplianceStatus
{
    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_BASELINE_COMPLIANCE_STATUS_UNKNOWN"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_BASELINE_COMPLIANCE_STATUS_UNKNOWN")]
    UNKNOWN,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_BASELINE_COMPLIANCE_STATUS_COMPLIANT"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_BASELINE_COMPLIANCE_STATUS_COMPLIANT")]
    COMPLIANT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_BASELINE_COMPLIANCE_STATUS_NON_COMPLIANT"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_BASELINE_COMPLIANCE_STATUS_NON_COMPLIANT")]
    NON_COMPLIANT,
}
