/*
 * Lists the disk encryption states a device can report, from NOT_ENCRYPTED through in-progress,
 * paused and suspended states to ENCRYPTED and its variants. Like its siblings, it is serialized
 * as a number by protobuf and as the member name by JSON. An unset field reads as UNKNOWN because
 * that member is zero.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedSecurityDiskEncryptionStatus", Origin = "device_ns.security.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedSecurityDiskEncryptionStatus
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_DECRYPTION_IN_PROGRESS")]
        DECRYPTION_IN_PROGRESS = 1,
        /// <summary>
        /// ENCRYPTED and ENCRYPTED_PARTIALLY_PROTECTED are separate values, so a test for equality
        /// with ENCRYPTED matches neither the partial state nor ENCRYPTED_WITH_INVALID_KEY at 14.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_ENCRYPTED")]
        ENCRYPTED = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_ENCRYPTED_PARTIALLY_PROTECTED")]
        ENCRYPTED_PARTIALLY_PROTECTED = 3,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_ENCRYPTION_IN_PROGRESS")]
        ENCRYPTION_IN_PROGRESS = 4,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_NOT_ENCRYPTED")]
        NOT_ENCRYPTED = 5,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_SUSPENDED")]
        SUSPENDED = 6,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_SUSPENDED_SCHEDULED")]
        SUSPENDED_SCHEDULED = 7,
        /// <summary>
        /// The numbers follow no order of progress: DISABLED at 8 and ENABLED at 10 sit between
        /// unrelated states, so a greater-than or range comparison on this enum has no meaning.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_DISABLED")]
        DISABLED = 8,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_PENDING")]
        PENDING = 9,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_ENABLED")]
        ENABLED = 10,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_DECRYPTION_RESTART_PENDING")]
        DECRYPTION_RESTART_PENDING = 11,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_ENCRYPTION_PAUSED")]
        ENCRYPTION_PAUSED = 12,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_DECRYPTION_PAUSED")]
        DECRYPTION_PAUSED = 13,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_DISK_ENCRYPTION_STATUS_ENCRYPTED_WITH_INVALID_KEY")]
        ENCRYPTED_WITH_INVALID_KEY = 14,
    }

}
