namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedWorkflowStatus", Origin = "device_ns.workflow.proto")]
    public enum SupportedWorkflowStatus
    {
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STATUS_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STATUS_CONDITION_NOT_MET")]
        CONDITION_NOT_MET,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STATUS_NOT_EVALUATED")]
        NOT_EVALUATED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STATUS_IN_PROGRESS")]
        IN_PROGRESS,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STATUS_COMPLETED")]
        COMPLETED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STATUS_FAILED")]
        FAILED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STATUS_BLOCKED")]
        BLOCKED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STATUS_COMPLETED_WITH_EXCEPTION")]
        COMPLETED_WITH_EXCEPTION
    }
}
