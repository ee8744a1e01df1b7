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
	[Alias(@"uem.supported_certificate_authority_type", SchemaUri=@"avro://uem/supported_certificate_authority_type")]
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name=@"UemSupportedCertificateAuthorityType", Origin=@"uem.supported_certificate_authority_type.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedCertificateAuthorityType
	{
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_UNKNOWN")]
			UNKNOWN,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_LANVARENCA")]
			LANVARENCA,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_BLUECOAT")]
			BLUECOAT,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_CERTIFICATESERVICES")]
			CERTIFICATESERVICES,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_EJBCA")]
			EJBCA,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_ENTRUST")]
			ENTRUST,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_GLOBALSIGN")]
			GLOBALSIGN,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_JCCH")]
			JCCH,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_MICROSOFTCA")]
			MICROSOFTCA,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_OPENTRUST")]
			OPENTRUST,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_RSACERTIFICATEMANAGER")]
			RSACERTIFICATEMANAGER,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_SCEP")]
			SCEP,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_SECUREAUTH")]
			SECUREAUTH,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_SYMANTEC")]
			SYMANTEC,
			[ProtoEnum(Name =@"UEM_SUPPORTED_CERTIFICATE_AUTHORITY_TYPE_WEBSENSE")]
			WEBSENSE,
	}
}
