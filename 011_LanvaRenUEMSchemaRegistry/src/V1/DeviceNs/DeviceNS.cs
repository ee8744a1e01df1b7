using System.CodeDom.Compiler;
using Newtonsoft.Json;

#nullable disable

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    #region Enums

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedOriginSourceTypes", Origin="device_ns.application.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedOriginSourceTypes
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_ORIGIN_SOURCE_TYPES_NONE")]
        NONE = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_ORIGIN_SOURCE_TYPES_P2P_BC")]
        P2P_BC = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_ORIGIN_SOURCE_TYPES_CDN")]
        CDN = 2,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_ORIGIN_SOURCE_TYPES_AW")]
        AW = 3,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_ORIGIN_SOURCE_TYPES_P2P")]
        P2P = 4,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_ORIGIN_SOURCE_TYPES_CDN_AW")]
        CDN_AW = 5,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_ORIGIN_SOURCE_TYPES_P2P_CDN_AW")]
        P2P_CDN_AW = 6,
    }
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedOsUpdateAndroidStatus", Origin="device_ns.os_update.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedOsUpdateAndroidStatus
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_CANCELLED")]
        CANCELLED = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_COMPLETED")]
        COMPLETED = 2,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_CREATED")]
        CREATED = 3,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_FAILED")]
        FAILED = 4,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_IN_PROGRESS")]
        IN_PROGRESS = 5,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_REJECTED")]
        REJECTED = 6,
    }
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedOsUpdateAndroidStatusDetail", Origin="device_ns.os_update.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedOsUpdateAndroidStatusDetail
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_CANCELLED")]
        CANCELLED = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_DATA_CLEARED")]
        DATA_CLEARED = 2,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_DOWNLOAD_COMPLETE")]
        DOWNLOAD_COMPLETE = 3,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_DOWNLOAD_FAILED")]
        DOWNLOAD_FAILED = 4,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_DOWNLOAD_FAILED_RETRY")]
        DOWNLOAD_FAILED_RETRY = 5,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_DOWNLOAD_IN_PROGRESS")]
        DOWNLOAD_IN_PROGRESS = 6,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_DOWNLOAD_PENDING")]
        DOWNLOAD_PENDING = 7,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_EXECUTE_ENTERPRISE_RESET")]
        EXECUTE_ENTERPRISE_RESET = 8,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_INCOMING_JSON_INVALID")]
        INCOMING_JSON_INVALID = 9,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_INCOMING_JSON_RCVD")]
        INCOMING_JSON_RCVD = 10,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_INSTALL_AW")]
        INSTALL_AW = 11,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_INSTALL_FAILED")]
        INSTALL_FAILED = 12,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_INSTALL_FAILURE")]
        INSTALL_FAILURE = 13,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_INSTALL_IN_PROGRESS")]
        INSTALL_IN_PROGRESS = 14,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_INSTALL_SUCCESS")]
        INSTALL_SUCCESS = 15,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_INSTALL_TRIGGER")]
        INSTALL_TRIGGER = 16,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_MANIFEST_FAILED")]
        MANIFEST_FAILED = 17,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_MANIFEST_IN_PROGRESS")]
        MANIFEST_IN_PROGRESS = 18,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_MX_SETTINGS_FAILED")]
        MX_SETTINGS_FAILED = 19,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_WAITING_FOR_REBOOT")]
        WAITING_FOR_REBOOT = 20,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_AUTO_UPDATE_ACTIVE")]
        AUTO_UPDATE_ACTIVE = 21,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_QUEUED")]
        QUEUED = 22,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_SENT_TO_OEM_VENDOR")]
        SENT_TO_OEM_VENDOR = 23,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_ACCEPTED_BY_OEM_VENDOR")]
        ACCEPTED_BY_OEM_VENDOR = 24,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_ANDROID_STATUS_DETAIL_DEPLOYMENT_CREATION_FAILED")]
        DEPLOYMENT_CREATION_FAILED = 25,
    }
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedOsUpdateApplePendingReason", Origin="device_ns.os_update.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedOsUpdateApplePendingReason
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_PENDING_REASON_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_PENDING_REASON_SYSTEM_SETTINGS")]
        SYSTEM_SETTINGS = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_PENDING_REASON_INSTALL_TONIGHT")]
        INSTALL_TONIGHT = 2,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_PENDING_REASON_AUTO_UPDATE")]
        AUTO_UPDATE = 3,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_PENDING_REASON_NOTIFICATION")]
        NOTIFICATION = 4,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_PENDING_REASON_SETUP_ASSISTANT")]
        SETUP_ASSISTANT = 5,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_PENDING_REASON_COMMAND_LINE")]
        COMMAND_LINE = 6,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_PENDING_REASON_MDM")]
        MDM = 7,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_PENDING_REASON_DECLARATION")]
        DECLARATION = 8,
    }
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedOsUpdateAppleStatus", Origin="device_ns.os_update.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedOsUpdateAppleStatus
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_STATUS_NONE")]
        NONE = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_STATUS_DOWNLOAD_IN_PROGRESS")]
        DOWNLOAD_IN_PROGRESS = 2,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_STATUS_PREPARED")]
        PREPARED = 3,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_STATUS_INSTALL_IN_PROGRESS")]
        INSTALL_IN_PROGRESS = 4,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_STATUS_FAILED")]
        FAILED = 5,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_STATUS_INSTALLED")]
        INSTALLED = 6,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_APPLE_STATUS_NOT_ELIGIBLE")]
        NOT_ELIGIBLE = 7,
    }
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedOsUpdateWindowsServer", Origin="device_ns.os_update.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedOsUpdateWindowsServer
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_SERVER_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_SERVER_WSUS")]
        WSUS = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_SERVER_MICROSOFT_UPDATE")]
        MICROSOFT_UPDATE = 2,
    }
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedOsUpdateWindowsSource", Origin="device_ns.os_update.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedOsUpdateWindowsSource
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_SOURCE_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_SOURCE_DISM")]
        DISM = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_SOURCE_WUA")]
        WUA = 2,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_SOURCE_WMI")]
        WMI = 3,
    }
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedOsUpdateWindowsStatus", Origin="device_ns.os_update.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedOsUpdateWindowsStatus
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_INSTALLED")]
        INSTALLED = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_NOT_STARTED")]
        NOT_STARTED = 2,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_IN_PROGRESS")]
        IN_PROGRESS = 3,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_INSTALLED_WITH_ERRORS")]
        INSTALLED_WITH_ERRORS = 4,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_FAILED")]
        FAILED = 5,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_ABORTED")]
        ABORTED = 6,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_SUPERSEDED")]
        SUPERSEDED = 7,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_REBOOT_PENDING")]
        REBOOT_PENDING = 8,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_UNINSTALL_PENDING")]
        UNINSTALL_PENDING = 9,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_INSTALL_PENDING")]
        INSTALL_PENDING = 10,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_STAGED")]
        STAGED = 11,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_REMOVED")]
        REMOVED = 12,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_NOT_PRESENT")]
        NOT_PRESENT = 13,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_OS_UPDATE_WINDOWS_STATUS_PARTIALLY_INSTALLED")]
        PARTIALLY_INSTALLED = 14,
    }
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedPowerAcLineStatus", Origin="device_ns.power.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedPowerAcLineStatus
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_AC_LINE_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_AC_LINE_STATUS_AC_POWER")]
        AC_POWER = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_AC_LINE_STATUS_ANY")]
        ANY = 2,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_AC_LINE_STATUS_BATTERY")]
        BATTERY = 3,
    }
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedPowerBatteryHealth", Origin="device_ns.power.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedPowerBatteryHealth
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_BATTERY_HEALTH_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_BATTERY_HEALTH_COLD")]
        COLD = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_BATTERY_HEALTH_DEAD")]
        DEAD = 2,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_BATTERY_HEALTH_GOOD")]
        GOOD = 3,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_BATTERY_HEALTH_HEALTH_OVER_VOLTAGE")]
        HEALTH_OVER_VOLTAGE = 4,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_BATTERY_HEALTH_OVERHEAT")]
        OVERHEAT = 5,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_BATTERY_HEALTH_UNSPECIFIED_FAILURE")]
        UNSPECIFIED_FAILURE = 6,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_BATTERY_HEALTH_NON_GENUINE")]
        NON_GENUINE = 7,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_BATTERY_HEALTH_SERVICE_RECOMMENDED")]
        SERVICE_RECOMMENDED = 8,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_POWER_BATTERY_HEALTH_UNSUPPORTED")]
        UNSUPPORTED = 9,
    }
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceSupportedProductComplianceStatus", Origin="device_ns.product.proto")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedProductComplianceStatus
    {
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_PRODUCT_COMPLIANCE_STATUS_UNKNOWN")]
        UNKNOWN = 0,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_PRODUCT_COMPLIANCE_STATUS_COMPLIANT")]
        COMPLIANT = 1,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_PRODUCT_COMPLIANCE_STATUS_NON_COMPLIANT")]
        NON_COMPLIANT = 2,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_PRODUCT_COMPLIANCE_STATUS_NON_COMPLIANT_DEPENDENT")]
        NON_COMPLIANT_DEPENDENT = 3,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_PRODUCT_COMPLIANCE_STATUS_NON_COMPLIANT_FAILED")]
        NON_COMPLIANT_FAILED = 4,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_PRODUCT_COMPLIANCE_STATUS_NON_COMPLIANT_IN_PROGRESS")]
        NON_COMPLIANT_IN_PROGRESS = 5,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_PRODUCT_COMPLIANCE_STATUS_NON_COMPLIANT_MUST_PUSH")]
        NON_COMPLIANT_MUST_PUSH = 6,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_PRODUCT_COMPLIANCE_STATUS_NON_COMPLIANT_OUT_RANK")]
        NON_COMPLIANT_OUT_RANK = 7,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_PRODUCT_COMPLIANCE_STATUS_NON_COMPLIANT_TIMED_OUT")]
        NON_COMPLIANT_TIMED_OUT = 8,
        [global::ProtoBuf.ProtoEnumAttribute(Name="DEVICE_NS_SUPPORTED_PRODUCT_COMPLIANCE_STATUS_UNDETERMINED_OFFLINE")]
        UNDETERMINED_OFFLINE = 9,
    }
    #endregion
}
