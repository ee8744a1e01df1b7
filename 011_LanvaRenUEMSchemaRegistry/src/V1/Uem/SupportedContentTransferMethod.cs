using Avro;
using Avro.Specific;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Supported Method of content transfer to device.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedContentTransferMethod", Origin = "uem.content.proto")]
	[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
	[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedContentTransferMethod
	{
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TRANSFER_METHOD_UNKNOWN")] UNKNOWN = 0,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TRANSFER_METHOD_ANY")] ANY = 1,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TRANSFER_METHOD_WIFI")] WIFI = 2,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TRANSFER_METHOD_THREE_G")] THREE_G = 3,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TRANSFER_METHOD_FOUR_G")] FOUR_G = 4,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TRANSFER_METHOD_EDGE")] EDGE = 5,
	}
}
