using Avro;
using Avro.Specific;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Supported Device Category Values
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedDeviceCategoryName", Origin = "uem.device.proto")]
	[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
	[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedDeviceCategoryName
	{
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_CATEGORY_NAME_UNKNOWN")] UNKNOWN = 0,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_CATEGORY_NAME_GENERIC")] GENERIC = 1,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_CATEGORY_NAME_VEHICLE_MOUNT")] VEHICLE_MOUNT = 2,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_CATEGORY_NAME_HAND_HELD")] HAND_HELD = 3,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_CATEGORY_NAME_NETWORKING_EQUIPMENT")] NETWORKING_EQUIPMENT = 4,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_CATEGORY_NAME_PRINTERS")] PRINTERS = 5,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_CATEGORY_NAME_RFID_DEVICES")] RFID_DEVICES = 6,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_CATEGORY_NAME_SCANNERS")] SCANNERS = 7,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_CATEGORY_NAME_SMART_PHONES")] SMART_PHONES = 8,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_CATEGORY_NAME_TABLETS")] TABLETS = 9,
	}
}
