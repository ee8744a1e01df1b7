namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedTargetedSystemUpdateStatus", Origin = "device_ns.targeted_system_update.proto")]
    public enum SupportedTargetedSystemUpdateStatus
    {
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_DOWNLOAD_COMPLETE")]
        DOWNLOAD_COMPLETE,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_DOWNLOAD_FAILED")]
        DOWNLOAD_FAILED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_DOWNLOAD_IN_PROGRESS")]
        DOWNLOAD_IN_PROGRESS,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_INSTALL_DEFERRED")]
        INSTALL_DEFERRED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_INSTALL_FAILED")]
        INSTALL_FAILED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_INSTALLED")]
        INSTALLED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_NOT_STARTED")]
        NOT_STARTED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_REBOOT_PENDING")]
        REBOOT_PENDING,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_INSTALL_SCHEDULED")]
        INSTALL_SCHEDULED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_TARGETED_SYSTEM_UPDATE_STATUS_INSTALL_IN_PROGRESS")]
        INSTALL_IN_PROGRESS
    }
}
