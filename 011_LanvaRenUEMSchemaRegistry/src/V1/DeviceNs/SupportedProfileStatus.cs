/*
 * Lists the install and removal states reported for a device's supported profiles, in the same
 * pattern as its siblings: protobuf numbers, JSON member names, and UNKNOWN at zero for unset
 * fields. The using directive is needed only for the Obsolete attribute.
 */
using System;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSupportedProfileStatus", Origin = "device_ns.profile.proto")]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    [Obsolete]
    public enum SupportedProfileStatus
    {
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_STATUS_CORRUPTED")]
        CORRUPTED = 1,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_STATUS_INSTALLED")]
        INSTALLED = 2,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_STATUS_INSTALL_FAILED")]
        INSTALL_FAILED = 3,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_STATUS_PENDING_INFORMATION")]
        PENDING_INFORMATION = 4,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_STATUS_PENDING_INSTALL")]
        PENDING_INSTALL = 5,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_STATUS_PENDING_REMOVAL")]
        PENDING_REMOVAL = 6,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_STATUS_REMOVED")]
        REMOVED = 7,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_STATUS_UNCONFIRMED_INSTALL")]
        UNCONFIRMED_INSTALL = 8,
        [ProtoBuf.ProtoEnum(Name = "DEVICE_NS_SUPPORTED_PROFILE_STATUS_UNCONFIRMED_REMOVAL")]
        UNCONFIRMED_REMOVAL = 9,
    }
}
