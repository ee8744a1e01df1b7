namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.supported_workflow_target", SchemaUri = "avro://uem/supported_workflow_target")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedWorkflowTarget", Origin = "uem.supported_workflow_target.proto")]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SupportedWorkflowTarget
    {
        [global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_WORKFLOW_TARGET_UNKNOWN")]
        UNKNOWN = 0,
    }
}
