using Avro;
using Avro.Specific;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Supported Device Compliance status
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedDeviceComplianceStatus", Origin = "uem.device.proto")]
	[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
	[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedDeviceComplianceStatus
	{
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_UNKNOWN")] UNKNOWN = 0,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_ALLOWED")] ALLOWED = 1,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_BLOCKED")] BLOCKED = 2,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_COMPLIANT")] COMPLIANT = 3,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_NON_COMPLIANT")] NON_COMPLIANT = 4,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_NOT_APPLICABLE")] NOT_APPLICABLE = 5,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_NOT_AVAILABLE")] NOT_AVAILABLE = 6,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_PENDING_COMPLIANCE_CHECK")] PENDING_COMPLIANCE_CHECK = 7,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_PENDING_COMPLIANCE_CHECK_FOR_A_POLICY")] PENDING_COMPLIANCE_CHECK_FOR_A_POLICY = 8,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_QUARANTINED")] QUARANTINED = 9,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_REGISTRATION_ACTIVE")] REGISTRATION_ACTIVE = 10,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_COMPLIANCE_STATUS_REGISTRATION_EXPIRED")] REGISTRATION_EXPIRED = 11,
	}
}
