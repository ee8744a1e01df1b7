namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	#pragma warning disable CS0105

	using System.Collections.Concurrent;
	using System.Collections.Immutable;
	using ProtoBuf;
	using ProtoBuf.Meta;
	using LanvaRen.UEM.SchemaRegistry;
	using global::Avro;
	using global::Avro.Generic;
	using global::Avro.IO;
	using global::Avro.Specific;
	using Newtonsoft.Json.Converters;
	using System.CodeDom.Compiler;
	using System.Runtime.CompilerServices;
	using System.Diagnostics.CodeAnalysis;
	using global::Microsoft.Extensions.DependencyInjection;

	// -------------------------------------------------------------------------
	// ENUMS
	// -------------------------------------------------------------------------

	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedDeviceFamily", Origin = "uem.device.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedDeviceFamily 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_FAMILY_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_FAMILY_MOBILE")]
		MOBILE = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_FAMILY_PERIPHERAL")]
		PERIPHERAL = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_FAMILY_INTERNAL")]
		INTERNAL = 3,
	}

	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedDeviceOwnership", Origin = "uem.device.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedDeviceOwnership 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_OWNERSHIP_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_OWNERSHIP_CORPORATE_DEDICATED")]
		CORPORATE_DEDICATED = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_OWNERSHIP_CORPORATE_SHARED")]
		CORPORATE_SHARED = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_OWNERSHIP_EMPLOYEE_OWNED")]
		EMPLOYEE_OWNED = 3,
	}
}
