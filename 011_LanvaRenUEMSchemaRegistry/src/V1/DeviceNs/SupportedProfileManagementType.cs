/*
 * Lists how a device's supported profiles are managed, imperative or declarative, with UNKNOWN at
 * zero as the value of an unset field; protobuf carries the number and both JSON libraries carry
 * the member name, so neither may change.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedProfileManagementType", Origin = "device_ns.profile.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedProfileManagementType
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_MANAGEMENT_TYPE_UNKNOWN")]
        UNKNOWN = 0,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_MANAGEMENT_TYPE_IMPERATIVE")]
        IMPERATIVE = 1,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_MANAGEMENT_TYPE_DECLARATIVE")]
        DECLARATIVE = 2,
    }

}
