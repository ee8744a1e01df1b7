using System;
using Avro;
using Avro.Specific;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Supported Device Action Status Values
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedDeviceActionStatus", Origin = "uem.device_action.proto")]
	[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
	[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedDeviceActionStatus
	{
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ACTION_STATUS_UNKNOWN")] UNKNOWN = 0,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ACTION_STATUS_INITIALIZED")] INITIALIZED = 1,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ACTION_STATUS_SUCCESS")] SUCCESS = 2,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ACTION_STATUS_FAILED")] FAILED = 3,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ACTION_STATUS_BLOCKED")] BLOCKED = 4,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ACTION_STATUS_DEVICE_STATE_CONFIRMED")] DEVICE_STATE_CONFIRMED = 5,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ACTION_STATUS_IN_PROGRESS")] IN_PROGRESS = 6,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ACTION_STATUS_PENDING")] PENDING = 7,
	}
}
