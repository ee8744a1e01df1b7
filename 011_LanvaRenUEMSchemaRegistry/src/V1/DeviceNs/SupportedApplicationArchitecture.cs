/*
 * Lists application CPU architectures as an enum numbered by position, UNKNOWN = 0 through
 * ARM_64BIT = 4, and binds it to System.Text.Json, Newtonsoft.Json and protobuf-net. JSON carries
 * the member name, such as "X86_64BIT", and protobuf carries the number, here 2.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

/// <summary>
/// The Obsolete mark makes every reference to this type raise a compiler warning; its numbers do
/// not line up with SupportedApplicationReportedArchitecture, where 2 is X64_32_BIT rather than
/// X86_64BIT, so a cast between the two enums yields a different member for values 2 to 4.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedApplicationArchitecture", Origin = "device_ns.application.proto")]
[global::System.Obsolete]
public enum SupportedApplicationArchitecture
{
    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_ARCHITECTURE_UNKNOWN"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_ARCHITECTURE_UNKNOWN")]
    UNKNOWN,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_ARCHITECTURE_X86_32BIT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_ARCHITECTURE_X86_32BIT")]
    X86_32BIT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_ARCHITECTURE_X86_64BIT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_ARCHITECTURE_X86_64BIT")]
    X86_64BIT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_ARCHITECTURE_ARM_32BIT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_ARCHITECTURE_ARM_32BIT")]
    ARM_32BIT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_ARCHITECTURE_ARM_64BIT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_ARCHITECTURE_ARM_64BIT")]
    ARM_64BIT,
}
