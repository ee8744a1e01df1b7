/*
 * Lists the automatic update settings a device reports, from updates disabled, through prompting
 * before download or install, to fully automatic install. Protobuf stores the number and JSON
 * stores the full member name, so these long names are part of the stored format, and renaming one
 * breaks JSON readers.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedSecuritySystemAutoUpdateStatus", Origin = "device_ns.security.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedSecuritySystemAutoUpdateStatus
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_AUTO_UPDATE_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_AUTO_UPDATE_STATUS_CHECK_UPDATES_INSTALL_UPDATE_ON_PROMPT")]
        CHECK_UPDATES_INSTALL_UPDATE_ON_PROMPT = 1,
        /// <summary>
        /// DISABLE_UPDATES sits at 2 between two prompt-based settings, so the numbers do not order
        /// the settings by how much is automatic.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_AUTO_UPDATE_STATUS_DISABLE_UPDATES")]
        DISABLE_UPDATES = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_AUTO_UPDATE_STATUS_DOWNLOAD_UPDATES_INSTALL_UPDATE_ON_PROMPT")]
        DOWNLOAD_UPDATES_INSTALL_UPDATE_ON_PROMPT = 3,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_AUTO_UPDATE_STATUS_INSTALL_UPDATES_AUTOMATICALLY")]
        INSTALL_UPDATES_AUTOMATICALLY = 4,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_AUTO_UPDATE_STATUS_INSTALL_UPDATES_AUTOMATICALLY_BUT_LET_USER_SCHEDULE")]
        INSTALL_UPDATES_AUTOMATICALLY_BUT_LET_USER_SCHEDULE = 5,
        /// <summary>
        /// The last two members shorten AUTOMATICALLY to AUTO in both the C# name and the ProtoEnum
        /// name, and both JSON converters write and read exactly those spellings.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_AUTO_UPDATE_STATUS_INSTALL_UPDATES_AUTO_AND_PREVENT_USER_FROM_MODIFYING")]
        INSTALL_UPDATES_AUTO_AND_PREVENT_USER_FROM_MODIFYING = 6,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_AUTO_UPDATE_STATUS_INSTALL_UPDATES_AUTO_AND_RESTART_AT_SPECIFIED_TIME")]
        INSTALL_UPDATES_AUTO_AND_RESTART_AT_SPECIFIED_TIME = 7,
    }

}
