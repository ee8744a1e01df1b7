using Avro;
using Avro.Specific;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Supported Device Desired Resource Status Values
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedDeviceDesiredResourceEntitlementStatus", Origin = "uem.device_desired_resources.proto")]
	[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
	[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedDeviceDesiredResourceEntitlementStatus
	{
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_DESIRED_RESOURCE_ENTITLEMENT_STATUS_UNKNOWN")] UNKNOWN = 0,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_DESIRED_RESOURCE_ENTITLEMENT_STATUS_ASSIGNED")] ASSIGNED = 1,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_DESIRED_RESOURCE_ENTITLEMENT_STATUS_CONFLICTED")] CONFLICTED = 2,
	}
}
