/*
 * Lists the antivirus health values a device reports, with UNKNOWN at zero as the value of an
 * unset field; protobuf writes the number and both JSON libraries write the member name.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedSecuritySystemAntivirusStatus", Origin = "device_ns.security.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedSecuritySystemAntivirusStatus
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_ANTIVIRUS_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        /// <summary>
        /// GOOD, NOT_MONITORED, POOR and SNOOZE reappear with the same numbers in the firewall
        /// status enum, but the two types are distinct, so a value of one needs an explicit cast to
        /// become the other.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_ANTIVIRUS_STATUS_GOOD")]
        GOOD = 1,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_ANTIVIRUS_STATUS_NOT_MONITORED")]
        NOT_MONITORED = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_ANTIVIRUS_STATUS_POOR")]
        POOR = 3,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_SYSTEM_ANTIVIRUS_STATUS_SNOOZE")]
        SNOOZE = 4,
    }

}
