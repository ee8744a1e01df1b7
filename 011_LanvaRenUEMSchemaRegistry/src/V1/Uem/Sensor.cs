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
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedSensorExecutionArchitecture", Origin = "uem.sensor.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedSensorExecutionArchitecture 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SENSOR_EXECUTION_ARCHITECTURE_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SENSOR_EXECUTION_ARCHITECTURE_ALWAYS_32BIT")]
		ALWAYS_32BIT = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SENSOR_EXECUTION_ARCHITECTURE_ONLY_32BIT")]
		ONLY_32BIT = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SENSOR_EXECUTION_ARCHITECTURE_ONLY_64BIT")]
		ONLY_64BIT = 3,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SENSOR_EXECUTION_ARCHITECTURE_EITHER_64BIT_OR_32BIT")]
		EITHER_64BIT_OR_32BIT = 4,
	}

	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedSensorExecutionContext", Origin = "uem.sensor.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedSensorExecutionContext 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SENSOR_EXECUTION_CONTEXT_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SENSOR_EXECUTION_CONTEXT_SYSTEM")]
		SYSTEM = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SENSOR_EXECUTION_CONTEXT_USER")]
		USER = 2,
	}
}
