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
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedProductActivationType", Origin = "uem.product.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedProductActivationType 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_ACTIVATION_TYPE_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_ACTIVATION_TYPE_AUTO")]
		AUTO = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_ACTIVATION_TYPE_MANUAL")]
		MANUAL = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_ACTIVATION_TYPE_PARTIAL_AUTO")]
		PARTIAL_AUTO = 3,
	}

	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedProductDeploymentMode", Origin = "uem.product.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedProductDeploymentMode 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_DEPLOYMENT_MODE_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_DEPLOYMENT_MODE_RELAY_SERVER_ONLY")]
		RELAY_SERVER_ONLY = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_DEPLOYMENT_MODE_RELAY_SERVER_WITH_BACKUP")]
		RELAY_SERVER_WITH_BACKUP = 2,
	}

	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedProductStepType", Origin = "uem.product.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedProductStepType 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_STEP_TYPE_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_STEP_TYPE_INSTALL_APPLICATION")]
		INSTALL_APPLICATION = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_STEP_TYPE_INSTALL_EVENT_ACTION")]
		INSTALL_EVENT_ACTION = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_STEP_TYPE_INSTALL_FILE_ACTION")]
		INSTALL_FILE_ACTION = 3,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_STEP_TYPE_INSTALL_PROFILE")]
		INSTALL_PROFILE = 4,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_STEP_TYPE_REBOOT")]
		REBOOT = 5,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_STEP_TYPE_UNINSTALL_APPLICATION")]
		UNINSTALL_APPLICATION = 6,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_STEP_TYPE_UNINSTALL_EVENT_ACTION")]
		UNINSTALL_EVENT_ACTION = 7,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_STEP_TYPE_UNINSTALL_FILE_ACTION")]
		UNINSTALL_FILE_ACTION = 8,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_STEP_TYPE_UNINSTALL_PROFILE")]
		UNINSTALL_PROFILE = 9,
	}

	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedProductType", Origin = "uem.product.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedProductType 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_TYPE_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_TYPE_ELECTIVE")]
		ELECTIVE = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_PRODUCT_TYPE_REQUIRED")]
		REQUIRED = 2,
	}
}
