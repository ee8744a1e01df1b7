namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedSystemLicenseTypeEligibility", Origin = "device_ns.system.proto")]
    public enum SupportedSystemLicenseTypeEligibility
    {
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_LICENSE_TYPE_ELIGIBILITY_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_LICENSE_TYPE_ELIGIBILITY_REDEMPTION_CODE")]
        REDEMPTION_CODE,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_LICENSE_TYPE_ELIGIBILITY_USER_BASED_LICENSE")]
        USER_BASED_LICENSE,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_LICENSE_TYPE_ELIGIBILITY_DEVICE_BASED_LICENSE")]
        DEVICE_BASED_LICENSE
    }
}
