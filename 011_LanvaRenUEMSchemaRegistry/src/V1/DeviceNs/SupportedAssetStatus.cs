/*
 * Tracks an asset's install state as an enum numbered by position, UNKNOWN = 0, INSTALLED = 1,
 * INSTALL_FAILED = 2 and PENDING_INSTALL = 3, carried by member name in JSON and by number in
 * protobuf.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

/// <summary>
/// The Obsolete mark makes each reference to this type raise a compiler warning; a field left at
/// its default holds 0 and so reads as UNKNOWN rather than any real install state.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedAssetStatus", Origin = "device_ns.asset.proto")]
[global::System.Obsolete]
public enum SupportedAssetStatus
{
    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_ASSET_STATUS_UNKNOWN"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_ASSET_STATUS_UNKNOWN")]
    UNKNOWN,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_ASSET_STATUS_INSTALLED"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_ASSET_STATUS_INSTALLED")]
    INSTALLED,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_ASSET_STATUS_INSTALL_FAILED"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_ASSET_STATUS_INSTALL_FAILED")]
    INSTALL_FAILED,

    /// <summary>
    /// Value: "DEVICE_NS_SUPPORTED_ASSET_STATUS_PENDING_INSTALL"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_ASSET_STATUS_PENDING_INSTALL")]
    PENDING_INSTALL,
}
