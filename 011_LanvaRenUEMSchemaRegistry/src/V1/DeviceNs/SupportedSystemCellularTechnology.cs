/*
 * Lists the cellular technology a device reports; protobuf carries the number and JSON the member
 * name.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedSystemCellularTechnology", Origin = "device_ns.system.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedSystemCellularTechnology
    {
        /// <summary>
        /// Unlike its siblings, this enum has no UNKNOWN: zero is NONE. A field left unset, or a
        /// message that omits it, therefore reads as NONE and cannot be told apart from a device
        /// reported as having no cellular technology.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_CELLULAR_TECHNOLOGY_NONE")]
        NONE = 0,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_CELLULAR_TECHNOLOGY_CDMA")]
        CDMA = 1,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_CELLULAR_TECHNOLOGY_GSM")]
        GSM = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_CELLULAR_TECHNOLOGY_GSM_AND_CDMA")]
        GSM_AND_CDMA = 3,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_CELLULAR_TECHNOLOGY_LTE")]
        LTE = 4,
    }
}
