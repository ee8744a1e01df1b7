/*
 * Lists the device recognition verdicts of a Play Integrity check, with UNKNOWN at zero for an
 * unset field; protobuf carries the number and JSON the member name.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedSecurityPlayIntegrityRecognitionVerdict", Origin = "device_ns.security.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedSecurityPlayIntegrityRecognitionVerdict
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_PLAY_INTEGRITY_RECOGNITION_VERDICT_UNKNOWN")]
        UNKNOWN = 0,
        /// <summary>
        /// The numbers do not rank the verdicts: MEETS_DEVICE_INTEGRITY is 1, MEETS_BASIC_INTEGRITY
        /// is 2 and MEETS_STRONG_INTEGRITY is 3, so sorting or comparing by value gives no ordering
        /// of the levels.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_PLAY_INTEGRITY_RECOGNITION_VERDICT_MEETS_DEVICE_INTEGRITY")]
        MEETS_DEVICE_INTEGRITY = 1,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_PLAY_INTEGRITY_RECOGNITION_VERDICT_MEETS_BASIC_INTEGRITY")]
        MEETS_BASIC_INTEGRITY = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_PLAY_INTEGRITY_RECOGNITION_VERDICT_MEETS_STRONG_INTEGRITY")]
        MEETS_STRONG_INTEGRITY = 3,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SECURITY_PLAY_INTEGRITY_RECOGNITION_VERDICT_MEETS_VIRTUAL_INTEGRITY")]
        MEETS_VIRTUAL_INTEGRITY = 4,
    }

}
