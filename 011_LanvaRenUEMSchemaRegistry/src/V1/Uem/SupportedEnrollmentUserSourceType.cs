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
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedEnrollmentUserSourceType", Origin = "uem.enrollment_user.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedEnrollmentUserSourceType 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_ENROLLMENT_USER_SOURCE_TYPE_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_ENROLLMENT_USER_SOURCE_TYPE_AUTHENTICATION_PROXY")]
		AUTHENTICATION_PROXY = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_ENROLLMENT_USER_SOURCE_TYPE_BASIC")]
		BASIC = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_ENROLLMENT_USER_SOURCE_TYPE_DIRECTORY")]
		DIRECTORY = 3,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_ENROLLMENT_USER_SOURCE_TYPE_EXTERNAL")]
		EXTERNAL = 4,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_ENROLLMENT_USER_SOURCE_TYPE_SAML")]
		SAML = 5,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_ENROLLMENT_USER_SOURCE_TYPE_TOKEN_ONLY")]
		TOKEN_ONLY = 6,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_ENROLLMENT_USER_SOURCE_TYPE_UNINITIALIZED")]
		UNINITIALIZED = 7,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_ENROLLMENT_USER_SOURCE_TYPE_VIDM")]
		VIDM = 8,
	}
}
