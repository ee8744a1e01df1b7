using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using Avro;
using Avro.Specific;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.BaselineNs {
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199"), ProtoContract(Name=@"BaselineSupportedBaselineClassName", UseProtoMembersOnly=true, Origin=@"baseline_ns.policy.proto"), Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter)), System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedBaselineClassName {
        [ProtoEnum(Name = @"BASELINE_NS_SUPPORTED_BASELINE_CLASS_NAME_UNKNOWN")]
        UNKNOWN = 0,

        [ProtoEnum(Name = @"BASELINE_NS_SUPPORTED_BASELINE_CLASS_NAME_MACHINE")]
        MACHINE = 1,

        [ProtoEnum(Name = @"BASELINE_NS_SUPPORTED_BASELINE_CLASS_NAME_USER")]
        USER = 2,
	}
}
