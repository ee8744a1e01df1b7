namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [Alias("device_ns.supported_system_processor_architecture", SchemaUri = "avro://device_ns/supported_system_processor_architecture")]
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedSystemProcessorArchitecture", Origin = "device_ns.supported_system_processor_architecture.proto")]
    public enum SupportedSystemProcessorArchitecture
    {
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_PROCESSOR_ARCHITECTURE_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_PROCESSOR_ARCHITECTURE_X86")]
        X86,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_PROCESSOR_ARCHITECTURE_X64")]
        X64,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_PROCESSOR_ARCHITECTURE_ARM")]
        ARM,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_PROCESSOR_ARCHITECTURE_ARM64")]
        ARM64,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SYSTEM_PROCESSOR_ARCHITECTURE_INTEL_ITANIUM_64")]
        INTEL_ITANIUM_64
    }
}
