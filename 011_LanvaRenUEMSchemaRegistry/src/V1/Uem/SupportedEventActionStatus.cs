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
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedEventActionStatus", Origin = "uem.event_action.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedEventActionStatus 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_EVENT_ACTION_STATUS_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_EVENT_ACTION_STATUS_PENDING_INSTALL")]
		PENDING_INSTALL = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_EVENT_ACTION_STATUS_UNCONFIRMED_INSTALL")]
		UNCONFIRMED_INSTALL = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_EVENT_ACTION_STATUS_CONFIRMED_INSTALL")]
		CONFIRMED_INSTALL = 3,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_EVENT_ACTION_STATUS_PENDING_REMOVAL")]
		PENDING_REMOVAL = 4,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_EVENT_ACTION_STATUS_UNCONFIRMED_REMOVAL")]
		UNCONFIRMED_REMOVAL = 5,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_EVENT_ACTION_STATUS_CONFIRMED_REMOVAL")]
		CONFIRMED_REMOVAL = 6,
	}
}
