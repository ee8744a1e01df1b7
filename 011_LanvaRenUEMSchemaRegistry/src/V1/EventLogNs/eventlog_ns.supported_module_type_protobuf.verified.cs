namespace LanvaRen.UEM.SchemaRegistry.V1.EventLogNs
{
    using System.CodeDom.Compiler;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EventLogSupportedModuleType", Origin = "event_log_ns.supported_module_type.proto")]
    [Alias("event_log_ns.supported_module_type", SchemaUri = "avro://event_log_ns/supported_module_type")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedModuleType
    {
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_UNKNOWN")]
        UNKNOWN = 0,
        /// <summary>Dashboard</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_DASHBOARD")]
        DASHBOARD = 1,
        /// <summary>Devices</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_DEVICES")]
        DEVICES = 2,
        /// <summary>Administration</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ADMINISTRATION")]
        ADMINISTRATION = 3,
        /// <summary>Compliance</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_COMPLIANCE")]
        COMPLIANCE = 4,
        /// <summary>Profiles</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_PROFILES")]
        PROFILES = 5,
        /// <summary>Apps</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_APPS")]
        APPS = 6,
        /// <summary>Content</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_CONTENT")]
        CONTENT = 7,
        /// <summary>Reports</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_REPORTS")]
        REPORTS = 8,
        /// <summary>Alerts</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ALERTS")]
        ALERTS = 9,
        /// <summary>Settings</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_SETTINGS")]
        SETTINGS = 10,
        /// <summary>Troubleshooting</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_TROUBLESHOOTING")]
        TROUBLESHOOTING = 11,
        /// <summary>Provisioning</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_PROVISIONING")]
        PROVISIONING = 12,
        /// <summary>Advanced</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ADVANCED")]
        ADVANCED = 13,
        /// <summary>Enrollment</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ENROLLMENT")]
        ENROLLMENT = 14,
        /// <summary>Device details</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_DEVICE_DETAILS")]
        DEVICE_DETAILS = 15,
        /// <summary>Bulk management</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_BULK_MANAGEMENT")]
        BULK_MANAGEMENT = 16,
        /// <summary>Certificate management</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_CERTIFICATE_MANAGEMENT")]
        CERTIFICATE_MANAGEMENT = 17,
        /// <summary>Self service portal</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_SELF_SERVICE_PORTAL")]
        SELF_SERVICE_PORTAL = 18,
        /// <summary>App catalog</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_APP_CATALOG")]
        APP_CATALOG = 19,
        /// <summary>EIS</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_EIS")]
        EIS = 20,
        /// <summary>Email management</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_EMAIL_MANAGEMENT")]
        EMAIL_MANAGEMENT = 21,
        /// <summary>Scheduler</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_SCHEDULER")]
        SCHEDULER = 22,
        /// <summary>Eula</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_EULA")]
        EULA = 23,
        /// <summary>Mam enrollment</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_MAM_ENROLLMENT")]
        MAM_ENROLLMENT = 24,
        /// <summary>RelayServer</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_RELAY_SERVER")]
        RELAY_SERVER = 25,
        /// <summary>Staging</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_STAGING")]
        STAGING = 26,
        /// <summary>Condition</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_CONDITION")]
        CONDITION = 27,
        /// <summary>Smart groups</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_SMART_GROUPS")]
        SMART_GROUPS = 28,
        /// <summary>Education</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_EDUCATION")]
        EDUCATION = 29,
        /// <summary>Profile resources</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_PROFILE_RESOURCES")]
        PROFILE_RESOURCES = 30,
        /// <summary>Custom device events</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_CUSTOM_DEVICE_EVENTS")]
        CUSTOM_DEVICE_EVENTS = 31,
        /// <summary>Updates</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_UPDATES")]
        UPDATES = 32,
        /// <summary>Windows provisioning packages</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_WINDOWS_PROVISIONING_PACKAGES")]
        WINDOWS_PROVISIONING_PACKAGES = 33,
        /// <summary>Windows templates</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_WINDOWS_TEMPLATES")]
        WINDOWS_TEMPLATES = 34,
        /// <summary>Workflow</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_WORKFLOW")]
        WORKFLOW = 35,
        /// <summary>Device sensor</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_DEVICE_SENSOR")]
        DEVICE_SENSOR = 36,
        /// <summary>Baseline</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_BASELINE")]
        BASELINE = 37,
        /// <summary>Device attributes</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_DEVICE_ATTRIBUTES")]
        DEVICE_ATTRIBUTES = 38,
        /// <summary>Product policy engine</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_PRODUCT_POLICY_ENGINE")]
        PRODUCT_POLICY_ENGINE = 39,
        /// <summary>Telecom</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_TELECOM")]
        TELECOM = 40,
        /// <summary>Api</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_API")]
        API = 41,
        /// <summary>Intelligent hub</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_INTELLIGENT_HUB")]
        INTELLIGENT_HUB = 42,
        /// <summary>Scripts</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_SCRIPTS")]
        SCRIPTS = 43,
        /// <summary>Time window</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_TIME_WINDOW")]
        TIME_WINDOW = 44,
        /// <summary>Printers</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_PRINTERS")]
        PRINTERS = 45,
        /// <summary>Evvino assist</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_EVVINO_ASSIST")]
        EVVINO_ASSIST = 46,
        /// <summary>Removable drives</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_REMOVABLE_DRIVES")]
        REMOVABLE_DRIVES = 47,
        /// <summary>Apple business manager</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_APPLE_BUSINESS_MANAGER")]
        APPLE_BUSINESS_MANAGER = 48,
        /// <summary>Apple school manager</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_APPLE_SCHOOL_MANAGER")]
        APPLE_SCHOOL_MANAGER = 49,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_USER_BATCH_STATUS")]
        USER_BATCH_STATUS = 50,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_USER_BATCH_STATUS_DETAILS")]
        USER_BATCH_STATUS_DETAILS = 51,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_WIPE_LOG")]
        WIPE_LOG = 52,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_EXPORTS")]
        EXPORTS = 53,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ARP_LOG")]
        ARP_LOG = 54,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_LOGIN_HISTORY")]
        LOGIN_HISTORY = 55,
        /// <summary>app removal impacted devices log</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_APP_REMOVAL_IMPACTED_DEVICES_LOG")]
        APP_REMOVAL_IMPACTED_DEVICES_LOG = 56,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_APP_LOGS")]
        APP_LOGS = 57,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_SDK_ANALYTICS")]
        SDK_ANALYTICS = 58,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_DEVICE_CONSOLE_EVENTS")]
        DEVICE_CONSOLE_EVENTS = 59,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_CERTIFICATES")]
        CERTIFICATES = 60,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_EVENT_DATA")]
        EVENT_DATA = 61,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ADMIN_BATCH_STATUS")]
        ADMIN_BATCH_STATUS = 62,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ADMIN_BATCH_STATUS_DETAILS")]
        ADMIN_BATCH_STATUS_DETAILS = 63,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ADMIN_GROUPS")]
        ADMIN_GROUPS = 64,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ADMIN_GROUP_MEMBERS")]
        ADMIN_GROUP_MEMBERS = 65,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ADMIN_LIST_VIEW_TOS")]
        ADMIN_LIST_VIEW_TOS = 66,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ADMIN_LIST_VIEW")]
        ADMIN_LIST_VIEW = 67,
        /// <summary>connected provisioning</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_CONNECTED_PROVISIONING")]
        CONNECTED_PROVISIONING = 68,
        /// <summary>external service integration</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_EXTERNAL_SERVICE_INTEGRATION")]
        EXTERNAL_SERVICE_INTEGRATION = 69,
        /// <summary>workspace books</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_BOOKS")]
        BOOKS = 70,
        /// <summary>Tunnel</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_TUNNEL")]
        TUNNEL = 71,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_DEVICE_ENROLLMENT")]
        DEVICE_ENROLLMENT = 72,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_ASSETS")]
        ASSETS = 73,
        /// <summary>Targeted system updates</summary>
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_TARGETED_SYSTEM_UPDATES")]
        TARGETED_SYSTEM_UPDATES = 74,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_GOVERNANCE")]
        GOVERNANCE = 75,
        [global::ProtoBuf.ProtoEnum(Name = "EVENT_LOG_NS_SUPPORTED_MODULE_TYPE_MODULE_DEVICE_EVENT_LOG")]
        MODULE_DEVICE_EVENT_LOG = 76,
    }
}
