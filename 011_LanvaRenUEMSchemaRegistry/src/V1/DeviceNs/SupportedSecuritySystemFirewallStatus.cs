/*
 * Lists the firewall health values a device reports, with UNKNOWN at zero for an unset field. The
 * names and numbers match the antivirus status enum, but protobuf gives this type the separate
 * name DeviceSupportedSecuritySystemFirewallStatus.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedSecuritySystemFirewallStatus", Origin = "device_ns.security.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedSecuritySystemFirewallStatus
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_FIREWALL_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        /// <summary>
        /// Each value name carries the FIREWALL_STATUS prefix, which keeps it apart from the
        /// same-named antivirus value in the shared device_ns.security.proto schema.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_FIREWALL_STATUS_GOOD")]
        GOOD = 1,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_FIREWALL_STATUS_NOT_MONITORED")]
        NOT_MONITORED = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_FIREWALL_STATUS_POOR")]
        POOR = 3,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_FIREWALL_STATUS_SNOOZE")]
        SNOOZE = 4,
    }

}
