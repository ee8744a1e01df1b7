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
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name=@"UemSupportedBaselineTemplateType", Origin=@"uem.baseline.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedBaselineTemplateType
	{
			[ProtoEnum(Name =@"UEM_SUPPORTED_BASELINE_TEMPLATE_TYPE_NONE")]
			NONE,
			[ProtoEnum(Name =@"UEM_SUPPORTED_BASELINE_TEMPLATE_TYPE_UNKNOWN")]
			UNKNOWN,
			[ProtoEnum(Name =@"UEM_SUPPORTED_BASELINE_TEMPLATE_TYPE_GPO_SEEDED")]
			GPO_SEEDED,
			[ProtoEnum(Name =@"UEM_SUPPORTED_BASELINE_TEMPLATE_TYPE_LGPO_CUSTOM")]
			LGPO_CUSTOM,
			[ProtoEnum(Name =@"UEM_SUPPORTED_BASELINE_TEMPLATE_TYPE_LGPO_SEEDED")]
			LGPO_SEEDED,
	}
}
