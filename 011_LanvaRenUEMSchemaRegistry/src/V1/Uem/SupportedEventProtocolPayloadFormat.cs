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
	[Alias("uem.supported_event_protocol_payload_format", SchemaUri = "avro://uem/supported_event_protocol_payload_format")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedEventProtocolPayloadFormat", Origin = "uem.supported_event_protocol_payload_format.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedEventProtocolPayloadFormat 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_EVENT_PROTOCOL_PAYLOAD_FORMAT_NONE")]
		/// <summary>
		/// &lt;p&gt;Event contains no payload&lt;/p&gt;
		/// </summary>
		NONE = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_EVENT_PROTOCOL_PAYLOAD_FORMAT_JSON")]
		/// <summary>
		/// &lt;p&gt;Event contains a JSON encoded payload&lt;/p&gt;
		/// </summary>
		JSON = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_EVENT_PROTOCOL_PAYLOAD_FORMAT_PROTOBUF")]
		/// <summary>
		/// &lt;p&gt;Event contains a protobuf encoded payload&lt;/p&gt;
		/// </summary>
		PROTOBUF = 2,
	}
}
