using LanvaRen.UEM.Messaging;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

using ProtoBuf;
using Avro;
using Avro.IO;
using Avro.Reflect;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]	
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name=@"UemSupportedContentImportance", Origin=@"uem.content.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedContentImportance
	{
			[ProtoEnum(Name =@"UEM_SUPPORTED_CONTENT_IMPORTANCE_UNKNOWN")]
			UNKNOWN,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CONTENT_IMPORTANCE_HIGH")]
			HIGH,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CONTENT_IMPORTANCE_NORMAL")]
			NORMAL,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CONTENT_IMPORTANCE_LOW")]
			LOW,
	}
}
