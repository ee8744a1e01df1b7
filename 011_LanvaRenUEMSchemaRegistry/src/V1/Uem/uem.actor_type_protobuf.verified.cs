namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System.CodeDom.Compiler;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemActorTypes", Origin = "uem.event_log.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum ActorTypes
    {
        [global::ProtoBuf.ProtoEnum(Name = "UEM_ACTOR_TYPES_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_ACTOR_TYPES_SYSTEM_ADMIN")]
        SYSTEM_ADMIN = 1,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_ACTOR_TYPES_ADMIN")]
        ADMIN = 2,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_ACTOR_TYPES_USER")]
        USER = 3,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_ACTOR_TYPES_SYSTEM")]
        SYSTEM = 4,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_ACTOR_TYPES_DSM_SYSTEM")]
        DSM_SYSTEM = 5,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_ACTOR_TYPES_DEVICE")]
        DEVICE = 6,
    }
}
