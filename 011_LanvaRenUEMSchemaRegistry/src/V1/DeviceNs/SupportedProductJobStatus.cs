/*
 * Defines the status values of a device's supported product jobs as an enum that is serialized in
 * three ways. protobuf-net writes each member's number, while Newtonsoft.Json and System.Text.Json
 * write its C# name through their string enum converters. Both the numbers and the names are
 * therefore part of the data format, and changing either one breaks readers of data already
 * written. UNKNOWN is zero, so a field of this type that was never set reads as UNKNOWN.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedProductJobStatus", Origin = "device_ns.product.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedProductJobStatus
    {
        /// <summary>
        /// Each ProtoEnum name repeats the whole enum path because protobuf enum values share one
        /// scope per package, so a bare UNKNOWN here would clash with the UNKNOWN of each sibling
        /// enum.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_COMPLETED")]
        COMPLETED = 1,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_DELIVERED")]
        DELIVERED = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_FAILED")]
        FAILED = 3,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_DETACHED")]
        DETACHED = 4,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_QUEUED")]
        QUEUED = 5,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_DEFERRED")]
        DEFERRED = 6,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_STARTED")]
        STARTED = 7,
        /// <summary>
        /// The numbers do not follow a job's progress: DELETED at 8 comes after STARTED at 7 and
        /// before WAITING at 9, so no range check on this enum picks out finished or active jobs.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_DELETED")]
        DELETED = 8,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_WAITING")]
        WAITING = 9,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_CANCELLED")]
        CANCELLED = 10,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_ORPHANED")]
        ORPHANED = 11,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_INSTALLING")]
        INSTALLING = 12,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_PAUSED")]
        PAUSED = 13,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_YET_TO_CHECK_IN")]
        YET_TO_CHECK_IN = 14,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_SEEDING_IN_PROGRESS")]
        SEEDING_IN_PROGRESS = 15,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_HAS_DEPENDENCY")]
        HAS_DEPENDENCY = 16,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_MUST_PUSH")]
        MUST_PUSH = 17,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_INSTRUCTIONS_SENT")]
        INSTRUCTIONS_SENT = 18,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_DOWNLOAD_PENDING")]
        DOWNLOAD_PENDING = 19,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_INSTALL_PENDING")]
        INSTALL_PENDING = 20,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PRODUCT_JOB_STATUS_INSTALLED")]
        INSTALLED = 21,
    }

}
