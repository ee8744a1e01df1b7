using Avro;
using Avro.Specific;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Supported Content Priority Values
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedContentPriority", Origin = "uem.content.proto")]
	[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
	[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedContentPriority
	{
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_PRIORITY_UNKNOWN")] UNKNOWN = 0,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_PRIORITY_FORCE")] FORCE = 1,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_PRIORITY_HIGH")] HIGH = 2,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_PRIORITY_NORMAL")] NORMAL = 3,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_PRIORITY_LOW")] LOW = 4,
	}
}
