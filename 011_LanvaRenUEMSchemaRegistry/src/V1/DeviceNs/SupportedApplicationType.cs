/*
 * Distinguishes application kinds in a three-member enum, UNKNOWN = 0, WIN32 = 1 and
 * WINDOWS_MODERN = 2, carried by name in JSON and by number in protobuf.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

/// <summary>
/// Since the numbers follow declaration order, a new member must go after WINDOWS_MODERN to keep 1
/// and 2 meaning what they already mean.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedApplicationType", Origin = "device_ns.application.proto")]
public enum SupportedApplicationType
{
    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_TYPE_UNKNOWN"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_TYPE_UNKNOWN")]
    UNKNOWN,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_TYPE_WIN32"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_TYPE_WIN32")]
    WIN32,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_TYPE_WINDOWS_MODERN"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_TYPE_WINDOWS_MODERN")]
    WINDOWS_MODERN,
}
