using Avro;
using Avro.Specific;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Supported Device Dep Token Source Values
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedDeviceDepTokenSource", Origin = "uem.device.proto")]
	[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
	[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedDeviceDepTokenSource
	{
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_DEP_TOKEN_SOURCE_UNKNOWN")] UNKNOWN = 0,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_DEP_TOKEN_SOURCE_APPLE_BUSINESS_MANAGER")] APPLE_BUSINESS_MANAGER = 1,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_DEP_TOKEN_SOURCE_APPLE_SCHOOL_MANAGER")] APPLE_SCHOOL_MANAGER = 2,
	}
}
