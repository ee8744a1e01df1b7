using LanvaRen.UEM.Messaging;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

using ProtoBuf;
using Avro;
using Avro.IO;
using Avro.Reflect;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]	
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name=@"UemSupportedCertificateStatus", Origin=@"uem.certificate.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedCertificateStatus
	{
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_STATUS_UNKNOWN")]
			UNKNOWN,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_STATUS_ACTIVE")]
			ACTIVE,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_STATUS_NOT_IN_USE")]
			NOT_IN_USE,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_STATUS_NOT_REPORTED")]
			NOT_REPORTED,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_STATUS_PENDING_INSTALL")]
			PENDING_INSTALL,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_STATUS_REVOKED")]
			REVOKED,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_STATUS_REVOKE_ERROR")]
			REVOKE_ERROR,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_STATUS_REVOKE_PENDING")]
			REVOKE_PENDING,
	}
}
