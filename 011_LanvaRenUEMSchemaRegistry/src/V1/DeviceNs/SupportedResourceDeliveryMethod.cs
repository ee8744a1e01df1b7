/*
 * Lists the two named ways a supported resource is delivered, DDM and MDM, plus UNKNOWN at zero
 * for an unset field.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("device_ns.supported_resource_delivery_method", SchemaUri = "avro://device_ns/supported_resource_delivery_method")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedResourceDeliveryMethod", Origin = "device_ns.supported_resource_delivery_method.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedResourceDeliveryMethod
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_RESOURCE_DELIVERY_METHOD_UNKNOWN")]
        UNKNOWN = 0,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_RESOURCE_DELIVERY_METHOD_DDM")]
        DDM = 1,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_RESOURCE_DELIVERY_METHOD_MDM")]
        MDM = 2,
    }

}
