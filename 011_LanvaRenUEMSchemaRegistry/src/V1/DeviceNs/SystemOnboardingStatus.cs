namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSystemOnboardingStatus", Origin = "device_ns.system.proto")]
    public enum SystemOnboardingStatus
    {
        [ProtoEnum(Name = "DEVICE_NS_SYSTEM_ONBOARDING_STATUS_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "DEVICE_NS_SYSTEM_ONBOARDING_STATUS_NOT_APPLICABLE")]
        NOT_APPLICABLE,
        [ProtoEnum(Name = "DEVICE_NS_SYSTEM_ONBOARDING_STATUS_IN_PROGRESS")]
        IN_PROGRESS,
        [ProtoEnum(Name = "DEVICE_NS_SYSTEM_ONBOARDING_STATUS_COMPLETED")]
        COMPLETED,
        [ProtoEnum(Name = "DEVICE_NS_SYSTEM_ONBOARDING_STATUS_FAILED")]
        FAILED
    }
}
