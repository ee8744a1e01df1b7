namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.supported_workflow_state", SchemaUri = "avro://uem/supported_workflow_state")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedWorkflowState", Origin = "uem.supported_workflow_state.proto")]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SupportedWorkflowState
    {
        [global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_WORKFLOW_STATE_UNKNOWN")]
        UNKNOWN = 0,
    }
}
