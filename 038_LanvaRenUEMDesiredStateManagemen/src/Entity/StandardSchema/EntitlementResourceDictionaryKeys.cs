namespace LanvaRen.UEM.DesiredStateManagement.Entity.StandardSchema.DesiredStateInformation
{
    /// <summary>
    /// Keys of the property bag that an entitled resource carries (the snake_case names that the
    /// drift calculators and event mappers read back).
    /// </summary>
    public static class EntitlementResourceDictionaryKeys
    {
        public const string ADPPROPERTIES = "adp_properties";
        public const string AFW_VPN_PROFILE_UUID = "afw_vpn_profile_uuid";
        public const string APPLICATION_CONFIGURATION_BLOB_UUID = "application_configuration_blob_uuid";
        public const string APPLICATION_PRE_RELEASE_VERSION = "application_pre_release_version";
        public const string APPLICATION_SOURCE_TYPE = "application_source_type";
        public const string APPLICATION_TRACK_IDENTIFIER = "application_track_identifier";
        public const string APP_DEPLOYMENT_VERSION_UUID = "app_deployment_version_uuid";
        public const string APP_SETTINGS_PROFILE_UUID = "app_settings_profile_uuid";
        public const string APP_TARGET_IDENTIFIER = "app_target_identifier";
        public const string ARTICLE_ID = "article_id";
        public const string ASSIGNMENTTYPE = "assignment_type";
        public const string ASSIGNMENT_TYPE = "assignment_type";
        public const string BLOB_HASH = "blob_hash";
        public const string CONFIG_BUNDLE_ID = "config_bundle_id";
        public const string CONTEXT = "context";
        public const string DELIVERY_METHOD = "delivery_method";
        public const string DEPLOYMENT_DELAY_DAYS = "deployment_delay_days";
        public const string DEPLOYMENT_MODE = "deployment_mode";
        public const string DEPLOYMENT_START_TIME = "deployment_start_time";
        public const string DEPLOYMENT_STATUS = "deployment_status";
        public const string DETAILS_URL = "details_url";
        public const string DEVICE_UPDATE_DEPLOYMENT_UUID = "device_update_deployment_uuid";
        public const string DISPLAY_NAME = "display_name";
        public const string DOMAIN_JOIN_CONFIG_NAME = "domain_join_config_name";
        public const string DOMAIN_JOIN_TYPE = "domain_join_type";
        public const string DOMAIN_NAME = "domain_name";
        public const string EFFECTIVE_DATE = "effective_date";
        public const string ENABLE_ADMIN_RIGHTS = "enable_admin_rights";
        public const string ENTITLEMENT_STATUS = "entitlement_status";
        public const string FILE_TYPE = "file_type";
        public const string ISDERIVEDCREDENTIALSPROFILE = "is_derived_credentials_profile";
        public const string ISESCROWGATEWAYPROFILE = "is_escrow_gateway_profile";
        public const string ISTIMESCHEDULEPROFILE = "is_time_schedule_profile";
        public const string IS_BACKUP_PREVENTED = "is_backup_prevented";
        public const string IS_GEOFENCE_PROFILE = "is_geofence_profile";
        public const string IS_LGPO_WITHOUT_CUSTOMIZATION = "is_lgpo_without_customization";
        public const string IS_REMOVED_ON_UNENROLL = "is_removed_on_unenroll";
        public const string IS_RESOURCE_MANAGEMENT_ALLOWED = "is_resource_management_allowed";
        public const string IS_WORKFLOW_DELETED = "is_workflow_deleted";
        public const string KEEP_APP_UPDATED_AUTOMATICALLY = "keep_app_updated_automatically";
        public const string LOCAL_USERNAME = "local_username";
        public const string MACHINE_NAME_FORMAT = "machine_name_format";
        public const string MACOS_PKG_INFO_BLOB_UUID = "macos_pkg_info_blob_uuid";
        public const string MANAGEMENT_TYPE = "management_type";
        public const string MODIFIED_ON = "modified_on";
        public const string ORGANIZATION_GROUP_UUID = "organization_group_uuid";
        public const string ORGANIZATION_UNIT = "organization_unit";
        public const string OS_VERSION = "os_version";
        public const string PACKAGE_IDENTIFIER = "package_identifier";
        public const string PAYLOADTYPES = "payload_types";
        public const string PERSISTENT_IDENTIFIER = "persistent_identifier";
        public const string POLICY_TARGET = "policy_target";
        public const string POLICY_TYPE = "policy_type";
        public const string POST_DEPLOYMENT_ENFORCEMENT_DELAY_DAYS = "post_deployment_enforcement_delay_days";
        public const string RESOURCE_ASSIGNMENT_SOURCE = "resource_assignment_source";
        public const string RESOURCE_CONTEXT = "resource_context";
        public const string RESOURCE_CREATED_AT = "resource_created_at";
        public const string RESOURCE_NAME = "resource_name";
        public const string RESOURCE_SUB_TYPE = "resource_sub_type";
        public const string RESOURCE_UNIQUE_KEY = "resource_unique_key";
        public const string SDK_SETTINGS_PROFILE_UUID = "sdk_settings_profile_uuid";
        public const string SHOW_IN_CATALOG = "show_in_catalog";
        public const string SIZE_IN_KB = "size_in_kb";
        public const string STORE_ID = "store_id";
        public const string TARGET = "target";
        public const string TEMPLATE_NAME = "template_name";
        public const string TYPE = "type";
        public const string VERSION = "version";
        public const string VERSION_AGNOSTIC_IDENTIFIER = "version_agnostic_identifier";
        public const string VERSION_BUILD = "version_build";
        public const string VERSION_IDENTIFIER = "version_identifier";
        public const string VERSION_MAJOR = "version_major";
        public const string VERSION_MINOR = "version_minor";
        public const string VERSION_REVISION = "version_revision";
        public const string VERSION_TYPE = "version_type";
        public const string VPN_PROFILE_UUID = "vpn_profile_uuid";
        public const string WORKFLOW_TARGET = "workflow_target";
        public const string WORKFLOW_TYPE = "workflow_type";
    }
}
