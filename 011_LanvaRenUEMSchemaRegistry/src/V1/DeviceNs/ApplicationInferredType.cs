/*
 * Defines the inferred application types as an enum whose members carry no explicit values, so C#
 * numbers them by position from UNKNOWN = 0 up to BOOTSTRAP_PACKAGE = 10. The same type is bound
 * to System.Text.Json, Newtonsoft.Json and protobuf-net, so one value travels as a member name in
 * JSON and as its position number on the protobuf wire. Because the numbers come from order alone,
 * inserting, deleting or reordering members shifts every value after the change and alters what
 * already stored or sent numbers mean.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

/// <summary>
/// Both JSON converters write the C# member name, so PUBLIC becomes "PUBLIC" in JSON, while the
/// ProtoEnum name "DEVICE_NS_APPLICATION_INFERRED_TYPE_PUBLIC" is the name used in the protobuf
/// contract and the value itself is encoded as 2; a field left at its default holds 0 and therefore
/// reads as UNKNOWN.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceApplicationInferredType", Origin = "device_ns.application.proto")]
public enum ApplicationInferredType
{
    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_UNKNOWN"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_UNKNOWN")]
    UNKNOWN,

    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_INTERNAL"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_INTERNAL")]
    INTERNAL,

    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_PUBLIC"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_PUBLIC")]
    PUBLIC,

    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_PURCHASED"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_PURCHASED")]
    PURCHASED,

    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_CUSTOMB2B"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_CUSTOMB2B")]
    CUSTOMB2B,

    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_WEB"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_WEB")]
    WEB,

    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_PRODUCT"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_PRODUCT")]
    PRODUCT,

    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_UNMANAGED"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_UNMANAGED")]
    UNMANAGED,

    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_PERSONAL"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_PERSONAL")]
    PERSONAL,

    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_SYSTEM"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_SYSTEM")]
    SYSTEM,

    /// <summary>
    /// Value: "DEVICE_NS_APPLICATION_INFERRED_TYPE_BOOTSTRAP_PACKAGE"
    /// </summary>
    [global::ProtoBuf.ProtoEnum(Name = "DEVICE_NS_APPLICATION_INFERRED_TYPE_BOOTSTRAP_PACKAGE")]
    BOOTSTRAP_PACKAGE,
}
