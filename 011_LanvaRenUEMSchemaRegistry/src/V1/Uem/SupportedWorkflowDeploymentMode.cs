namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.supported_workflow_deployment_mode", SchemaUri = "avro://uem/supported_workflow_deployment_mode")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedWorkflowDeploymentMode", Origin = "uem.supported_workflow_deployment_mode.proto")]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SupportedWorkflowDeploymentMode
    {
        [global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_WORKFLOW_DEPLOYMENT_MODE_UNKNOWN")]
        UNKNOWN = 0,
    }
}
