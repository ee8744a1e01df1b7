namespace LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("user_group_ns.supported_management_permission", SchemaUri = "avro://user_group_ns/supported_management_permission")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UserGroupSupportedManagementPermission", Origin = "user_group_ns.supported_management_permission.proto")]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SupportedManagementPermission
    {
        [global::ProtoBuf.ProtoEnum(Name = "USER_GROUP_NS_SUPPORTED_MANAGEMENT_PERMISSION_UNKNOWN")]
        UNKNOWN = 0,
    }
}
