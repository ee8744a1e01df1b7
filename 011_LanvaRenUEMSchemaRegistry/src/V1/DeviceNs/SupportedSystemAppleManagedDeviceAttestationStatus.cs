/*
 * Lists the results of managed device attestation that a device reports, with UNKNOWN at zero for
 * an unset field; protobuf carries the number and JSON the member name.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedSystemAppleManagedDeviceAttestationStatus", Origin = "device_ns.system.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedSystemAppleManagedDeviceAttestationStatus
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_APPLE_MANAGED_DEVICE_ATTESTATION_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_APPLE_MANAGED_DEVICE_ATTESTATION_STATUS_PENDING_EVALUATION")]
        PENDING_EVALUATION = 1,
        /// <summary>
        /// COMPROMISED and NOT_COMPROMISED are the only decided results, so a check written as not
        /// equal to COMPROMISED also passes UNKNOWN and PENDING_EVALUATION.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_APPLE_MANAGED_DEVICE_ATTESTATION_STATUS_COMPROMISED")]
        COMPROMISED = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_APPLE_MANAGED_DEVICE_ATTESTATION_STATUS_NOT_COMPROMISED")]
        NOT_COMPROMISED = 3,
    }
}
