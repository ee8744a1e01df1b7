/*
 * Enumerates application sources as an enum numbered by position from UNKNOWN = 0 to
 * ADHOC_CODE_SIGNED = 4, bound to System.Text.Json, Newtonsoft.Json and protobuf-net.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

/// <summary>
/// JSON sends the member name, so DEVICE_BASED_VPP is written as "DEVICE_BASED_VPP" rather than the
/// prefixed ProtoEnum name, and protobuf sends its position, 2; an unset field holds 0 and reads as
/// UNKNOWN, and moving members would renumber values already stored.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedApplicationSource", Origin = "device_ns.application.proto")]
public enum SupportedApplicationSource
{
    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SOURCE_UNKNOWN"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SOURCE_UNKNOWN")]
    UNKNOWN,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SOURCE_APP_STORE_VENDABLE"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SOURCE_APP_STORE_VENDABLE")]
    APP_STORE_VENDABLE,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SOURCE_DEVICE_BASED_VPP"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SOURCE_DEVICE_BASED_VPP")]
    DEVICE_BASED_VPP,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SOURCE_BETA_APP"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SOURCE_BETA_APP")]
    BETA_APP,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SOURCE_ADHOC_CODE_SIGNED"
    /// </summary>
    [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SOURCE_ADHOC_CODE_SIGNED")]
    ADHOC_CODE_SIGNED,
}
