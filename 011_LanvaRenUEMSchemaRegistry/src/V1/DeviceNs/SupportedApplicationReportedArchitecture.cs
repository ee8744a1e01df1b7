/*
 * Lists reported application architectures, each pairing an instruction set with a bitness, in an
 * enum numbered by position from UNKNOWN = 0 to ARM64_64_BIT = 6. System.Text.Json and
 * Newtonsoft.Json both write the member name, so ARM64_32_BIT appears as "ARM64_32_BIT", while
 * protobuf-net writes its number, 5. Adding a member anywhere but the end renumbers those after it
 * and changes what stored or sent numbers mean.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

/// <summary>
/// Only 0 and 1 match SupportedApplicationArchitecture by number; 2 is X86_64BIT there but
/// X64_32_BIT here, 3 is ARM_32BIT there but X64_64_BIT here, and 4 is ARM_64BIT there but
/// ARM_32_BIT here, so converting between the two needs member names rather than casts.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedApplicationReportedArchitecture", Origin = "device_ns.application.proto")]
public enum SupportedApplicationReportedArchitecture
{
    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_UNKNOWN"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_UNKNOWN")]
    UNKNOWN,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_X86_32_BIT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_X86_32_BIT")]
    X86_32_BIT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_X64_32_BIT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_X64_32_BIT")]
    X64_32_BIT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_X64_64_BIT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_X64_64_BIT")]
    X64_64_BIT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_ARM_32_BIT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_ARM_32_BIT")]
    ARM_32_BIT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_ARM64_32_BIT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_ARM64_32_BIT")]
    ARM64_32_BIT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_ARM64_64_BIT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_REPORTED_ARCHITECTURE_ARM64_64_BIT")]
    ARM64_64_BIT,
}
