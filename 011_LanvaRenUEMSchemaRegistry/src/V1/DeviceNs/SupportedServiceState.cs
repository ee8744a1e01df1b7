/*
 * Lists the run states a device reports for a service, including the pending states between
 * stopped, running and paused. Protobuf writes the number and JSON the member name, and an unset
 * field reads as UNKNOWN at zero.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedServiceState", Origin = "device_ns.service.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedServiceState
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SERVICE_STATE_UNKNOWN")]
        UNKNOWN = 0,
        /// <summary>
        /// The pending states are not grouped by number: CONTINUE_PENDING is 1, START_PENDING is 5
        /// and STOP_PENDING is 7, so a test for any pending state must name each one rather than
        /// check a range.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SERVICE_STATE_CONTINUE_PENDING")]
        CONTINUE_PENDING = 1,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SERVICE_STATE_PAUSED")]
        PAUSED = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SERVICE_STATE_PAUSE_PENDING")]
        PAUSE_PENDING = 3,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SERVICE_STATE_RUNNING")]
        RUNNING = 4,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SERVICE_STATE_START_PENDING")]
        START_PENDING = 5,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SERVICE_STATE_STOPPED")]
        STOPPED = 6,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_SERVICE_STATE_STOP_PENDING")]
        STOP_PENDING = 7,
    }

}
