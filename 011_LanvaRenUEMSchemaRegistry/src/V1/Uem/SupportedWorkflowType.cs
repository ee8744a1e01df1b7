namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.supported_workflow_type", SchemaUri = "avro://uem/supported_workflow_type")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedWorkflowType", Origin = "uem.supported_workflow_type.proto")]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SupportedWorkflowType
    {
        [global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_WORKFLOW_TYPE_UNKNOWN")]
        UNKNOWN = 0,
    }
}
