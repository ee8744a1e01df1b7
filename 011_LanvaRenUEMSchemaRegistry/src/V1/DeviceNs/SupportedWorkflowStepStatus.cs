namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::System.CodeDom.Compiler;
    using global::Avro.Specific;
    using global::ProtoBuf;
    [global::Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "DeviceSupportedWorkflowStepStatus", Origin = "device_ns.workflow_step.proto")]
    public enum SupportedWorkflowStepStatus
    {
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_UNKNOWN")]
        UNKNOWN,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_CONDITION_NOT_MET")]
        CONDITION_NOT_MET,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_NOT_EVALUATED")]
        NOT_EVALUATED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_IN_PROGRESS")]
        IN_PROGRESS,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_COMPLETED")]
        COMPLETED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_FAILED")]
        FAILED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_BLOCKED")]
        BLOCKED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_WAITING_FOR_EVENT")]
        WAITING_FOR_EVENT,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_WAITING_FOR_SCHEDULE")]
        WAITING_FOR_SCHEDULE,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_WAITING_TO_BE_RETRIED")]
        WAITING_TO_BE_RETRIED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_WAITING_FOR_TIME_WINDOW")]
        WAITING_FOR_TIME_WINDOW,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_VERSION_CONFLICT_RESOLUTION")]
        VERSION_CONFLICT_RESOLUTION,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_COMPLETED_WITH_EXCEPTION")]
        COMPLETED_WITH_EXCEPTION,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_CONDITION_EVALUATION_FAILED")]
        CONDITION_EVALUATION_FAILED,
        [ProtoEnum(Name = "DEVICE_NS_SUPPORTED_WORKFLOW_STEP_STATUS_CONDITION_EVALUATION_BLOCKED")]
        CONDITION_EVALUATION_BLOCKED
    }
}
