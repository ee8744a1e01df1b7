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
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedSmartGroupType", Origin = "uem.smart_group.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedSmartGroupType 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SMART_GROUP_TYPE_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SMART_GROUP_TYPE_REUSABLE")]
		REUSABLE = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SMART_GROUP_TYPE_ASSIGNMENT")]
		ASSIGNMENT = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SMART_GROUP_TYPE_ORGANIZATION_GROUP")]
		ORGANIZATION_GROUP = 3,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SMART_GROUP_TYPE_USER_GROUP")]
		USER_GROUP = 4,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_SMART_GROUP_TYPE_READ_ONLY")]
		READ_ONLY = 5,
	}
}
