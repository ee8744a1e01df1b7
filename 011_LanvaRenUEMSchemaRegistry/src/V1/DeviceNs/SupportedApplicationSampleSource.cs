/*
 * Names the sources an application sample can come from, as an enum numbered by position from
 * UNKNOWN = 0 through BEACON = 5, with MDM = 1. The attributes let System.Text.Json and
 * Newtonsoft.Json carry each value as its member name and let protobuf-net carry it as that
 * number. New members belong at the end, since a member placed earlier would renumber every later
 * one and change the meaning of numbers already stored or sent.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

/// <summary>
/// Both JSON converters also accept integer input by default, so 4 and "MAC_OS_MUNKI" read back as
/// the same member.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedApplicationSampleSource", Origin = "device_ns.application.proto")]
public enum SupportedApplicationSampleSource
{
    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_UNKNOWN"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_UNKNOWN")]
    UNKNOWN,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_MDM"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_MDM")]
    MDM,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_LANVAREN_WINDOWS_PROTECTION_AGENT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_LANVAREN_WINDOWS_PROTECTION_AGENT")]
    LANVAREN_WINDOWS_PROTECTION_AGENT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_WINDOWS_APP_DEPLOYMENT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_WINDOWS_APP_DEPLOYMENT")]
    WINDOWS_APP_DEPLOYMENT,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_MAC_OS_MUNKI"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_MAC_OS_MUNKI")]
    MAC_OS_MUNKI,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_BEACON"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_APPLICATION_SAMPLE_SOURCE_BEACON")]
    BEACON,
}
