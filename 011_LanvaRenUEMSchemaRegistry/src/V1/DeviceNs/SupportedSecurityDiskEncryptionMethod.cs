/*
 * Lists disk encryption methods by cipher mode and key size, with UNKNOWN at zero. Protobuf stores
 * only the number and JSON stores the member name, so AES_CBC128_BIT is written as that exact
 * string rather than as 1.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedSecurityDiskEncryptionMethod", Origin = "device_ns.security.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedSecurityDiskEncryptionMethod
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_METHOD_UNKNOWN")]
        UNKNOWN = 0,
        /// <summary>
        /// The Origin device_ns.security.proto is shared with the disk encryption status, Play
        /// Integrity, antivirus, auto-update and firewall enums, which is why every value name
        /// carries its full prefix.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_METHOD_AES_CBC128_BIT")]
        AES_CBC128_BIT = 1,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_METHOD_AES_CBC256_BIT")]
        AES_CBC256_BIT = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_METHOD_XTS_AES128_BIT")]
        XTS_AES128_BIT = 3,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_METHOD_XTS_AES256_BIT")]
        XTS_AES256_BIT = 4,
    }

}
