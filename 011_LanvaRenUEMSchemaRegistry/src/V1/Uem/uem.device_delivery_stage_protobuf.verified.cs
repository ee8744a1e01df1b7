namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System.CodeDom.Compiler;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemDeviceDeliveryStage", Origin = "uem.device.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum DeviceDeliveryStage
    {
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_APPLE_DELIVERY_STAGE_PRE_ONBOARDING")]
        SUPPORTED_APPLE_DELIVERY_STAGE_PRE_ONBOARDING = 1,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_APPLE_DELIVERY_STAGE_ONBOARDING")]
        SUPPORTED_APPLE_DELIVERY_STAGE_ONBOARDING = 2,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_APPLE_DELIVERY_STAGE_RESOURCE")]
        SUPPORTED_APPLE_DELIVERY_STAGE_RESOURCE = 3,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_APPLE_DELIVERY_STAGE_MAINTENANCE")]
        SUPPORTED_APPLE_DELIVERY_STAGE_MAINTENANCE = 4,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_ANDROID_DELIVERY_STAGE_ONBOARDING")]
        SUPPORTED_ANDROID_DELIVERY_STAGE_ONBOARDING = 5,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_ANDROID_DELIVERY_STAGE_RESOURCE")]
        SUPPORTED_ANDROID_DELIVERY_STAGE_RESOURCE = 6,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_ANDROID_DELIVERY_STAGE_MAINTENANCE")]
        SUPPORTED_ANDROID_DELIVERY_STAGE_MAINTENANCE = 7,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_ONBOARDING")]
        SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_ONBOARDING = 8,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_RESOURCE")]
        SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_RESOURCE = 9,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_WIN_RT_DELIVERY_STAGE_ONBOARDING")]
        SUPPORTED_WIN_RT_DELIVERY_STAGE_ONBOARDING = 10,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_SUPPORTED_WIN_RT_DELIVERY_STAGE_RESOURCE")]
        SUPPORTED_WIN_RT_DELIVERY_STAGE_RESOURCE = 11,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_DELIVERY_STAGE_UNLOCK_INIT")]
        DELIVERY_STAGE_UNLOCK_INIT = 12,
        [global::ProtoBuf.ProtoEnum(Name = "UEM_DEVICE_DELIVERY_STAGE_DELIVERY_STAGE_READ_OUT_OVERRIDES_COMPLETED")]
        DELIVERY_STAGE_READ_OUT_OVERRIDES_COMPLETED = 13,
    }
}
