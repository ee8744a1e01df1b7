/*
 * Holds the shared strings and numbers the service uses as metadata keys, configuration key names,
 * enum-like values, message texts and defaults, grouped into nested static classes by resource
 * kind or concern. None of it runs logic; other code reads these members. Most members are const,
 * and the C# compiler copies a const's value into every assembly that uses it at build time, so a
 * changed value only reaches callers in other assemblies once they are rebuilt. The same raw
 * string often appears under several names, such as organization_group_uuid under nine members, so
 * changing one member leaves the others as they were.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class Constants
    {
        /// <summary>
        /// GlobalLocationGroupId and DefaultRateLimit are plain ints with no unit or meaning
        /// attached here, so their effect depends entirely on the code that reads them.
        /// </summary>
        public const int GlobalLocationGroupId = 7;
        public const int DefaultRateLimit = 300;
        /// <summary>
        /// This is message text rather than a key name, so changing its wording changes every
        /// message built from it.
        /// </summary>
        public const string ActionUuidProvidedIsNotValid = "Action UUID provided is not valid.";
        /// <summary>
        /// These four keys have PascalCase values equal to their member names, unlike the
        /// snake_case values of OrganizationGroupUuid and ApplicationOrProfileContextKey below.
        /// </summary>
        public const string IsInitialHydrationOfflineCheckin = "IsInitialHydrationOfflineCheckin";
        public const string IsDiagnosticResourceActionGeneration = "IsDiagnosticResourceActionGeneration";
        public const string IsPendingResourceActionGeneration = "IsPendingResourceActionGeneration";
        public const string ProfileUuidsOfImperativeProfilesToBeDeliveredViaDDMProtocol = "ProfileUuidsOfImperativeProfilesToBeDeliveredViaDDMProtocol";
        /// <summary>
        /// This has the same value as Common.ORGANIZATION_GROUP_UUID and the
        /// ORGANIZATION_GROUP_UUID member of each nested class, but each is a separate constant, so
        /// a rename has to be made in every one.
        /// </summary>
        public const string OrganizationGroupUuid = "organization_group_uuid";
        /// <summary>
        /// This equals Application.CONTEXT, Asset.CONTEXT, Profile.CONTEXT and
        /// TargetedSystemUpdate.CONTEXT, but not Book.RESOURCE_CONTEXT, whose key is
        /// resource_context.
        /// </summary>
        public const string ApplicationOrProfileContextKey = "context";
        
        public const int AutoMapperMaxDepth = 64;
        /// <summary>
        /// C# does not allow arrays to be const, so the segment lists are static readonly: the
        /// reference is fixed, and one array is created and shared by every caller.
        /// </summary>
        public static readonly string[] DefaultDesktopSegments =
            { "default_attribute", "system_information", "labels", "application" };

        /// <summary>
        /// This holds the same entries in the same order as DefaultDesktopSegments without the
        /// trailing application entry, giving three segments instead of four. The two lists are
        /// separate literals, so a segment added to one is not added to the other.
        /// </summary>
        public static readonly string[] DefaultDesktopSegmentsWithoutApps =
            { "default_attribute", "system_information", "labels" };

        /// <summary>
        /// Member names do not always match their values, for example APPLEOSX holds APPLE_OS_X and
        /// WINRT holds WIN_RT, so trace a runtime string by its value, not by the member name.
        /// </summary>
        public static class DeviceType
        {
            public const string UNKNOWN = "UNKNOWN";
            public const string ANDROID = "ANDROID";
            public const string APPLE = "APPLE";
            public const string LINUX = "LINUX";
            public const string APPLEOSX = "APPLE_OS_X";
            /// <summary>
            /// WIN_RT, APPLE, ANDROID and APPLE_OS_X are the keys of the map in
            /// DefaultResourceTypes, so changing any of these four values changes which device
            /// types get default resource types.
            /// </summary>
            public const string WINRT = "WIN_RT";
            public const string WINDOWS_MOBILE = "WINDOWS_MOBILE";
            public const string ZEBRAPRINTER = "ZEBRA_PRINTER";
            public const string DATAMAXONEILPRINTER = "DATA_MAX_O_NEIL_PRINTER";
            public const string EPSON = "EPSON";
            public const string TOSHIBAPRINTER = "TOSHIBA_PRINTER";
            public const string AVERYDENNISONPRINTER = "AVERY_DENNISON_PRINTER";
            public const string APPLE_VISION = "APPLE_VISION";
            public const string IOT_PRINTER = "IOT_PRINTER";
            /// <summary>
            /// This is static readonly because arrays cannot be const. It is built from the three
            /// Apple constants above, so it picks up any change to their values at the next build.
            /// </summary>
            public static readonly string[] ApplePlatforms = { APPLE, APPLEOSX, APPLE_VISION };
        }

        public static class OverrideSyncConstants
        {
            public const string SyncOverridesMetadataKey = "sync_overrides";
            public const string SyncModeMetadataKey = "override_sync_mode";
            public const string EsDrlMergeFeatureFlagMetadataKey = "es_drl_merge_enabled";
            public const int FullSyncRequiredErrorCode = 2116;
            public const int MaxBatchSize = 100;
            /// <summary>
            /// TimeSpan is a struct, not a primitive, so it cannot be const and is static readonly
            /// instead; its value is two minutes, that is 120 seconds.
            /// </summary>
            public static readonly TimeSpan FireAndForgetTimeout = TimeSpan.FromMinutes(2);
        }

        /// <summary>
        /// Every value here is an upper-case word with underscores that matches its member name,
        /// except NOOP, whose value is NO_OP.
        /// </summary>
        public static class ActionType
        {
            public const string UNKNOWN = "UNKNOWN";
            public const string INSTALL = "INSTALL";
            public const string REMOVE = "REMOVE";
            public const string RE_INSTALL = "RE_INSTALL";
            public const string UPGRADE = "UPGRADE";
            public const string ENTERPRISE_WIPE = "ENTERPRISE_WIPE";
            public const string BLOCK_OR_REMOVE = "BLOCK_OR_REMOVE";
            public const string DECLARATIVE_DEVICE_MANAGEMENT = "DECLARATIVE_DEVICE_MANAGEMENT";
            public const string NOOP = "NO_OP";
            public const string BULK_INSTALL_REMOVE = "BULK_INSTALL_REMOVE";
            public const string INVITE_TO_PROGRAM = "INVITE_TO_PROGRAM";
            public const string DEVICE_LOCK = "DEVICE_LOCK";
            public const string DEVICE_WIPE = "DEVICE_WIPE";
            public const string DELETE = "DELETE";
            public const string REBOOT = "REBOOT";
            public const string CLEAR_PASSCODE = "CLEAR_PASSCODE";
            public const string CHANGE_PASSCODE = "CHANGE_PASSCODE";
            public const string SIMULATED_REMOVE = "SIMULATED_REMOVE";
            public const string PROVISION_ESIM = "PROVISION_ESIM";
            public const string REMOVE_ESIM = "REMOVE_ESIM";
            public const string CLEAR_CONFIG = "CLEAR_CONFIG";
            public const string STOP_TRACKING = "STOP_TRACKING";
            public const string QUERY_DEVICE_INFORMATION = "QUERY_DEVICE_INFORMATION";
        }

       /// <summary>
       /// Most of these are snake_case key names, but a few must be used exactly as written:
       /// ByPassARPCheck has a PascalCase value, and EMPTY_APPLICATION_VERSION and PAUSED are
       /// values rather than key names.
       /// </summary>
       public static class Application
       {
           public const string ORGANIZATION_GROUP_UUID = "organization_group_uuid";
           public const string TARGET = "target";
           public const string VERSION = "version";
           public const string DEPLOYMENT_MODE = "deployment_mode";
           public const string KEEP_APP_UPDATED_AUTOMATICALLY = "keep_app_updated_automatically";
           public const string PACKAGE_IDENTIFIER = "package_identifier";
           public const string CONTEXT = "context";
           public const string APP_TARGET_IDENTIFIER = "app_target_identifier";
           public const string VERSION_IDENTIFIER = "version_identifier";
           public const string APPLICATION_SOURCE_TYPE = "application_source_type";
           public const string SYSTEM_APPLICATION = "is_system_app";
           public const string APPLICATION_CONFIGURATION_BLOB_UUID = "application_configuration_blob_uuid";
           public const string APPLICATION_TRACK_IDENTIFIER = "application_track_identifier";
           public const string APPLICATION_PRE_RELEASE_VERSION = "application_pre_release_version";
           public const string VPN_PROFILE_UUID = "vpn_profile_uuid";
           public const string AFW_VPN_PROFILE_UUID = "afw_vpn_profile_uuid";
           public const string SDK_SETTINGS_PROFILE_UUID = "sdk_settings_profile_uuid";
           public const string APP_SETTINGS_PROFILE_UUID = "app_settings_profile_uuid";
           public const string SIZE_IN_KB = "size_in_kb";
           public const string MODIFIED_ON = "modified_on";
           public const string MACOS_PKG_INFO_BLOB_UUID = "macos_pkg_info_blob_uuid";
           public const string EFFECTIVE_DATE = "effective_date";
           public const string APPLICATION_TYPE = "application_type";
           public const string APP_DEPLOYMENT_VERSION_UUID = "app_deployment_version_uuid";
           /// <summary>
           /// This has four dot-separated zero parts, one for each of the VERSION_MAJOR,
           /// VERSION_MINOR, VERSION_BUILD and VERSION_REVISION keys that follow.
           /// </summary>
           public const string EMPTY_APPLICATION_VERSION = "0.0.0.0";
           public const string VERSION_MAJOR = "version_major";
           public const string VERSION_MINOR = "version_minor";
           public const string VERSION_BUILD = "version_build";
           public const string VERSION_REVISION = "version_revision";
           public const string IS_RESOURCE_MANAGEMENT_ALLOWED = "is_resource_management_allowed";
           public const string ByPassARPCheck = "ByPassARPCheck";
           public const string IS_DEVICE_SCOPE = "is_device_scope";
           public const string SAMPLE_SOURCE = "sample_source";
           /// <summary>
           /// These two have PascalCase member names but snake_case values, unlike ByPassARPCheck
           /// above, whose value is PascalCase too.
           /// </summary>
           public const string RollbackAppBuildVersion = "rollback_app_build_version";
           public const string RollbackAppContext = "rollback_app_context";
           public const string ADP_PROPERTIES = "adp_properties";
           public const string PARENT_RESOURCE_UUID = "parent_resource_uuid";
           public const string ADP_SETTINGS = "adp_settings";
           public const string APP_DEPLOYMENT_POLICY_UUID = "app_deployment_policy_uuid";
           public const string ADP_SETTINGS_NAME = "adp_settings_name";
           public const string BUNDLE_IDENTIFIER = "bundle_identifier";
           public const string IS_BACKUP_PREVENTED = "is_backup_prevented";
           public const string IS_REMOVED_ON_UNENROLL = "is_removed_on_unenroll";
           public const string DEPLOYMENT_STATUS = "deployment_status";
           /// <summary>
           /// This is an upper-case value in the style of the ActionType strings, not a snake_case
           /// key.
           /// </summary>
           public const string PAUSED = "PAUSED";
       }

        /// <summary>
        /// ORGANIZATION_GROUP_UUID, TARGET, VERSION and CONTEXT here hold the same values as the
        /// Application members of the same names.
        /// </summary>
        public static class Asset
        {
            public const string ORGANIZATION_GROUP_UUID = "organization_group_uuid";
            public const string TARGET = "target";
            public const string VERSION = "version";
            public const string CONTEXT = "context";
            public const string PAYLOAD_TYPES = "payload_types";
        }

        /// <summary>
        /// These are type names rather than key names, and member names differ from values: UUID is
        /// guid, INT is integer, and LIST is only the bracket pair, not a word.
        /// </summary>
        public static class AttributeNames
        {
            public const string BOOL = "boolean";
            public const string UUID = "guid";
            public const string INT = "integer";
            public const string STRING = "string";
            public const string VERSION = "version";
            public const string LIST = "[]";
        }

        public static class Baseline
        {
            public const string BLOB_HASH = "blob_hash";
            public const string IS_RESOURCE_COMPLIANCE_NOT_APPLICABLE = "is_resource_compliance_not_applicable";
            public const string IS_LGPO_WITHOUT_CUSTOMIZATION = "is_lgpo_without_customization";
            public const string RESOURCE_TEMPLATE_NAME = "resource_template_name";
            public const string TEMPLATE_NAME = "template_name";
        }

       

        /// <summary>
        /// Some keys here differ from members with similar names elsewhere: BOOK_TYPE is type,
        /// ITUNE_STORE_ID is store_id, and RESOURCE_CONTEXT is resource_context rather than
        /// context.
        /// </summary>
        public static class Book
        {
            public const string ORGANIZATION_GROUP_UUID = "organization_group_uuid";
            public const string VERSION = "version";
            public const string BOOK_TYPE = "type";
            public const string PERSISTENT_IDENTIFIER = "persistent_identifier";
            /// <summary>
            /// Book.UUID is uuid, while AttributeNames.UUID is guid, so the member name alone does
            /// not tell which string is meant.
            /// </summary>
            public const string UUID = "uuid";
            public const string NAME = "name";
            public const string STATUS = "status";
            public const string FILE_TYPE = "file_type";
            public const string DEPLOYMENT_MODE = "deployment_mode";
            public const string ASSIGNMENT_TYPE = "assignment_type";
            public const string RESOURCE_CONTEXT = "resource_context";
			public const string RESOURCE_ASSIGNMENT_SOURCE = "resource_assignment_source";
            public const string ITUNE_STORE_ID = "store_id";
        }

        /// <summary>
        /// Common mixes display words such as Application and Time window, snake_case metadata
        /// keys, and setting names. Setting names with a colon use the section:key form that .NET
        /// configuration uses for nested settings, while the upper-case names without a colon are
        /// flat names.
        /// </summary>
        public static class Common
        {
            public const string SOURCE = "source";
            public const string TARGET = "target";
            public const string APPLICATION = "Application";
            public const string PROFILE = "Profile";
            public const string TIMEWINDOW = "Time window";
            public const string WORKFLOW = "Workflow";
            public const string VERSION = "version";
            public const string ENTITLEMENT_SOURCE = "Entitlement";
            public const string OVERRIDE = "Override";
            /// <summary>
            /// WORKFLOWS is upper-case and WORKFLOW is Workflow; these are distinct strings, not
            /// two spellings of one.
            /// </summary>
            public const string WORKFLOWS = "WORKFLOWS";
            public const string WORKFLOWSUBRESOURCE = "WorkflowSubresource";
            public const string PRODUCT_PROVISIONING_SUB_RESOURCE = "ProductProvisioningSubResource";
            public const string DSM_GENERATED = "DsmGenerated";
            public const string INITIAL_OFFLINE_HYDRATION = "InitialOfflineHydration";
            public const string IsGeneratedByOnetimeOverride = "IsGeneratedByOnetimeOverride";
            public const string UEM_TENANT_HEADER = "uem-tenant-uuid";
            public const string IncrementalAuthKey = "IncrementalAuthKey";
            /// <summary>
            /// The leading underscore is part of the value.
            /// </summary>
            public const string UserGroupUuidsKey = "_UserGroupUuidsKey";
            /// <summary>
            /// The member is named TelemetryHostname but its value is IP_ADDRESS.
            /// </summary>
            public const string TelemetryHostname = "IP_ADDRESS";
            public const string IncrementalHostingMode = "FeatureConfiguration:IncrementalHostingMode";
            public const string TokenServiceIssuer = "TokenService:Issuer";
            public const string PublishEventsToSeparateTopicKey = "KafkaConfiguration:PublishEventsToSeparateTopic";
            /// <summary>
            /// The three TopicConfigKey members are names of settings, while CommonTopicName holds
            /// a topic name itself, the dotted name ending in .v1.
            /// </summary>
            public const string ActionEventsTopicConfigKey = "DESIRED_STATE_MANAGEMENT_ACTION_EVENTS_TOPIC";
            public const string DesiredResourcesTopicConfigKey = "DESIRED_STATE_MANAGEMENT_DESIRED_RESOURCES_EVENTS_TOPIC";
            public const string CommonTopicConfigKey = "DESIRED_STATE_MANAGEMENT_TOPIC";
            public const string CommonTopicName = "uem.desired-state-management.resources-events.v1";
            /// <summary>
            /// These five name the settings that hold the cache connection details, not the details
            /// themselves; no host, user or password appears in this code.
            /// </summary>
            public const string RedisLeaderAddress = "REDIS_LEADER";
            public const string RedisUser = "REDIS_USER";
            public const string RedisDbId = "REDIS_DBID";
            public const string RedisPassword = "REDIS_PASSWORD";
            public const string RedisSslEnabled = "REDIS_SSL";
            /// <summary>
            /// These cache tuning names all sit under the RedisCacheConfiguration section, unlike
            /// the flat connection names above.
            /// </summary>
            public const string RedisRetryDelayInMs = "RedisCacheConfiguration:RetryDelayInMs";
            public const string RedisCacheRetryCount = "RedisCacheConfiguration:RetryCount";
            public const string RedisWorkerThreadCount = "RedisCacheConfiguration:WorkerThreadCount";
            public const string RedisPoolingStrategy = "RedisCacheConfiguration:WorkerPoolingStrategy";
            public const string RedisMinimumSegmentSize = "RedisCacheConfiguration:MinimumSegmentSize";
            public const string EnableFallbackToV1ForActionStatusV2 = "ActionStatusConfiguration:EnableFallbackToV1ForActionStatusV2";
            public const string ActionStatusV2FailureThreshold = "ActionStatusConfiguration:V2FailureThreshold";
            public const string NotificationBatchSize = "DeviceNotificationConfiguration:NotificationBatchSize";
            public const string UseCacheForEventsPublish = "UseCacheForEventsPublish";
            /// <summary>
            /// The event-hash timeout and its jitter are flat names, while the full-state cache
            /// settings below sit under the DsmFullStateCacheRecordSettings section, so the two
            /// groups are reached by different paths.
            /// </summary>
            public const string DesiredResourcesEventHashCacheTimeoutInHours = "DesiredResourcesEventHashCacheTimeoutInHours";
            public const string DesiredResourcesEventHashCacheTimeoutJitterInHours = "DesiredResourcesEventHashCacheTimeoutJitterInHours";
            public const string DsmFullStateCacheRecordTimeoutInHours = "DsmFullStateCacheRecordSettings:DsmFullStateCacheRecordTimeoutInHours";
            public const string DsmOverrideSyncCacheRecordExpiryInMinutes = "DsmFullStateCacheRecordSettings:DsmOverrideSyncCacheRecordExpiryInMinutes";
            public const string DsmFullStateCacheRecordTimeoutJitterInHours = "DsmFullStateCacheRecordSettings:DsmFullStateCacheRecordTimeoutJitterInHours";
            public const string ShouldEmitFullStatePostThreshold = "DsmFullStateCacheRecordSettings:ShouldEmitFullStatePostThreshold";
            public const string FullStateTimeThresholdInDays = "DsmFullStateCacheRecordSettings:FullStateTimeThresholdInDays";
            /// <summary>
            /// ThresholdToPublishBulkActionEvent names a setting, and the int beside it holds 100.
            /// </summary>
            public const string ThresholdToPublishBulkActionEvent = "ThresholdToPublishBulkActionEvent";
            public const int DefaultThresholdToPublishBulkActionEvent = 100;
            public const string DISPLAY_NAME = "display_name";
            public const string Device = "device";
            public const string User = "user";
            /// <summary>
            /// This is a message template with named holes, so it must go to a formatter that fills
            /// holes by name. string.Format throws a FormatException on {DeviceUuid}, and the @
            /// before Reason is part of the template syntax.
            /// </summary>
            public const string DeviceRequestFailedWithReason = "Request for deviceUuid {DeviceUuid} failed with reason {@Reason}";
            /// <summary>
            /// These name the settings for token client credentials, not the credentials
            /// themselves; ClientSecret is only the name of the setting that holds the secret.
            /// </summary>
            public const string AccessTokenIssuer = "AccessTokenServiceOptions:Issuer";
            public const string AccessTokenClientId = "AccessTokenServiceOptions:ClientId";
            public const string AccessTokenClientSecret = "AccessTokenServiceOptions:ClientSecret";
            public const string AccessTokenScopes = "AccessTokenServiceOptions:Scopes";
            public const string ResourceUniqueKey = "resource_unique_key";
            public const string EnableRequestSizeTelemetry = "Telemetry:EnableRequestSizeTelemetry";
            public const string EnableResponseSizeTelemetry = "Telemetry:EnableResponseSizeTelemetry";
            public const string WINDOWS_SFD_CLIENT = "com.lanvaren.appdeployment";
            public const string ORGANIZATION_GROUP_UUID = "organization_group_uuid";
            /// <summary>
            /// There are two cache-control header names, one per event kind, and one value,
            /// MUST_REVALIDATE, which the member name ties to full-state events.
            /// </summary>
            public const string DSMEventCacheControlHeaderKey = "uem.cache_control";
            public const string EntitlementEventCacheControlHeaderKey = "uem.device_entitlements.cache_control";
            public const string FullStateEventCacheControlHeaderValue = "MUST_REVALIDATE";
        }

        /// <summary>
        /// entitlement_status is shared with EsPublicSchemaPropertyBagConstants.EntitlementStatus,
        /// and assignment_type with Book, Profile and the property-bag AssignmentType.
        /// </summary>
        public static class DomainJoinConfig
        {
            public const string ENTITLEMENT_STATUS = "entitlement_status";
            public const string ORGANIZATION_GROUP_UUID = "organization_group_uuid";
            public const string DOMAIN_JOIN_CONFIG_NAME = "domain_join_config_name";
            public const string DOMAIN_NAME = "domain_name";
            public const string TARGET = "target";
            public const string MACHINE_NAME_FORMAT = "machine_name_format";
            public const string ENABLE_ADMIN_RIGHTS = "enable_admin_rights";
            public const string LOCAL_USERNAME = "local_username";
            public const string DOMAIN_JOIN_TYPE = "domain_join_type";
            public const string ORGANIZATION_UNIT = "organization_unit";
            public const string ASSIGNMENT_TYPE = "assignment_type";
            public const string MODIFIED_ON = "modified_on";
        }

        /// <summary>
        /// Most of these are application keys with a resource_ prefix, but several values do not
        /// follow their member names: KeepAppUpdatedAutomatically is keep_resource_updated,
        /// ResourceDeliveryMethod is delivery_method, and the member Resourcekind has a lower-case
        /// k.
        /// </summary>
        public static class EsPublicSchemaPropertyBagConstants
        {
            public const string ResourceName = "resource_name";
            /// <summary>
            /// The value adds managed_by, so it differs from the organization_group_uuid used
            /// everywhere else.
            /// </summary>
            public const string ResourceOrganizationGroupUuid = "resource_managed_by_organization_group_uuid";
            public const string ResourceTarget = "resource_target";
            public const string ResourceVersion = "resource_version";
            public const string AssignmentType = "assignment_type";
            public const string AssignmentUuid = "assignment_uuid";
            public const string KeepAppUpdatedAutomatically = "keep_resource_updated";
            public const string ResourceContext = "resource_context";
            public const string ResourceManagementType = "resource_management_type";
            public const string ResourceDeliveryMethod = "delivery_method";
            public const string ResourcePayloadTypes = "resource_payload_types";
            public const string IsEscrowGatewayResource = "is_escrow_gateway_resource";
            public const string IsTimeScheduleResource = "is_time_schedule_resource";
            public const string IsGeofenceResource = "is_geofence_resource";
            public const string IsDerivedCredentialsProfile = "is_derived_credentials_profile";
            public const string IsProvisionedForOobe = "is_provisioned_for_oobe";
            public const string ResourceMaxJobRetryCount = "resource_max_job_retry_count";
            public const string ResourceAutoRetry = "resource_auto_retry";
            /// <summary>
            /// The value is version_agnostic_identifier, the same as
            /// OsUpdate.VERSION_AGNOSTIC_IDENTIFIER, and not package_identifier as in
            /// Application.PACKAGE_IDENTIFIER.
            /// </summary>
            public const string ResourcePackageIdentifier = "version_agnostic_identifier";
            public const string ResourceVersionIdentifier = "resource_version_identifier";
            public const string ResourceSourceType = "resource_source_type";
            public const string ResourceEffectiveDate = "resource_effective_date";
            public const string ResourceConfigurationBlobUuid = "resource_configuration_blob_uuid";
            public const string ResourceTrackIdentifier = "resource_track_identifier";
            public const string ResourcePreReleaseVersion = "resource_pre_release_version";
            /// <summary>
            /// These keys end in config_uuid, where the matching Application keys end in
            /// profile_uuid.
            /// </summary>
            public const string VpnConfigUuid = "vpn_config_uuid";
            public const string AfwVpnConfigUuid = "afw_vpn_config_uuid";
            public const string SdkSettingsConfigUuid = "sdk_settings_config_uuid";
            public const string ResourceSettingsConfigUuid = "resource_settings_config_uuid";
            public const string ResourceSizeInKb = "resource_size_in_kb";
            public const string ResourceModifiedOn = "resource_modified_on";
            public const string ResourcePackageInfoBlobUuid = "resource_package_info_blob_uuid";
            public const string ResourceDeploymentVersionUuid = "resource_deployment_version_uuid";
            public const string ShowResourceInCatalog = "show_resource_in_catalog";
            public const string ResourceSubType = "resource_sub_type";
            public const string ResourceAssignmentSource = "resource_assignment_source";
            public const string ResourceOrchestrationTarget = "resource_orchestration_target";
            public const string SubResourceVersion = "sub_resource_version";
            public const string IsSubResourcePartOfChoiceStep = "is_sub_resource_part_of_choice_step";
            public const string SubResourceTargetIdentifier = "sub_resource_target_identifier";
            public const string ResourceConfigBundleId = "resource_config_bundle_id";
            public const string ResourceVersionMajor = "resource_version_major";
            public const string ResourceVersionMinor = "resource_version_minor";
            public const string ResourceVersionBuild = "resource_version_build";
            public const string ResourceVersionRevision = "resource_version_revision";
            public const string IsResourceManagementAllowed = "is_resource_management_allowed";
            public const string Resourcekind = "resource_kind";
            public const string ResourceItuneStoreId = "resource_itune_store_id";
            public const string AdpProperties = "adp_properties";
            public const string ResourceCreatedAt = "resource_created_at";
            public const string IsResourceBackupPrevented = "is_resource_backup_prevented";
            public const string IsResourceRemovedOnUnenroll = "is_resource_removed_on_unenroll";
            public const string ArticleId = "article_id";
            public const string EntitlementStatus = "entitlement_status";
            public const string PhaseUuid = "phase_uuid";
            public const string PhaseName = "phase_name";
            public const string PhaseDeploymentIsDeferred = "phase_deployment_is_deferred";
        }

        /// <summary>
        /// RESOURCE_UUID is resourceuuid with no underscore, unlike the snake_case keys elsewhere,
        /// and RESOURCE_TYPE is the bare word type.
        /// </summary>
        public static class EventAttribute
        {
            public const string VERSION = "version";
            public const string RESOURCE_TYPE = "type";
            public const string RESOURCE_UUID = "resourceuuid";
            public const string LAST_MODIFIED_TIME = "last_modified_time";
            public const string STATUS_REASON = "status_reason";
        }

        public static class EventConstant
        {
            public const string Module = "DSM";
        }

        public static class MetaDataValidatorConstants
        {
            public const string MISSING_KEYS = "missing_keys";
            public const string EXTRA_KEYS = "extra_keys";
        }

        public static class OsUpdate
        {
            public const string OS_VERSION = "os_version";
            public const string DETAILS_URL = "details_url";
            public const string DEPLOYMENT_START_TIME = "deployment_start_time";
            public const string DEVICE_UPDATE_DEPLOYMENT_UUID = "device_update_deployment_uuid";
            public const string DEPLOYMENT_DELAY_DAYS = "deployment_delay_days";
            public const string POST_DEPLOYMENT_ENFORCEMENT_DELAY_DAYS = "post_deployment_enforcement_delay_days";
            public const string VERSION_TYPE = "version_type";
            public const string VERSION_AGNOSTIC_IDENTIFIER = "version_agnostic_identifier";
            public const string TARGET = "target";
            public const string RELEASE_DATE = "release_date";
            public const string EXPIRATION_DATE = "expiration_date";
        }

        /// <summary>
        /// DECLARATIVE, USER and DEVICE are values rather than keys. USER and DEVICE are
        /// upper-case, while Common.User and Common.Device hold the lower-case user and device.
        /// </summary>
        public static class Profile
        {
            public const string ORGANIZATION_GROUP_UUID = "organization_group_uuid";
            public const string TARGET = "target";
            public const string VERSION = "version";
            public const string CONTEXT = "context";
            public const string ASSIGNMENT_TYPE = "assignment_type";
            public const string DEPLOYMENT_MODE = "deployment_mode";
            public const string IS_WORKFLOW_DELETED = "is_workflow_deleted";
            /// <summary>
            /// These flag keys end in profile, while the similarly named property-bag keys use
            /// resource. The exception is is_derived_credentials_profile, which is identical in
            /// both.
            /// </summary>
            public const string IS_ESCROW_GATEWAY_PROFILE = "is_escrow_gateway_profile";
            public const string IS_TIME_SCHEDULE_PROFILE = "is_time_schedule_profile";
            public const string IS_DERIVED_CREDENTIALS_PROFILE = "is_derived_credentials_profile";
            public const string IS_GEOFENCE_PROFILE = "is_geofence_profile";
            public const string RESOURCE_CREATED_AT = "resource_created_at";
            public const string PAYLOAD_TYPES = "payload_types";
            public const string RESOURCE_SUB_TYPE = "resource_sub_type";
            public const string IDENTIFIER = "identifier";
            public const string MANAGEMENT_TYPE = "management_type";
            public const string DECLARATIVE = "DECLARATIVE";
            public const string USER = "USER";
            public const string DEVICE = "DEVICE";
            public const string DELIVERY_METHOD = "delivery_method";
        }

        /// <summary>
        /// COMPLIANT and FAILED are status values beside the key names, and max_job_retry_count and
        /// auto_retry lack the resource_ prefix that the property-bag keys carry.
        /// </summary>
        public static class ProvisioningProduct
        {
            public const string COMPLIANT = "COMPLIANT";
            public const string FAILED = "FAILED";
            public const string MAX_JOB_RETRY_COUNT = "max_job_retry_count";
            public const string VERSION = "version";
            public const string TARGET = "target";
            public const string DEPLOYMENT_MODE = "deployment_mode";
            public const string PARENT_PRODUCT_UUID = "parent_product_uuid";
            public const string AUTO_RETRY = "auto_retry";
            public const string PREVIOUS_VERSION = "previous_version";
            public const string RESOURCE_NAME = "resource_name";
        }

        public static class ResourceSubTypes
        {
            public const string DEEM = "DEEM";
        }

        /// <summary>
        /// The values ScriptUUid, SensorUUid and VersionUUid each contain a capital U twice and
        /// must be written exactly so wherever strings are compared ordinally.
        /// </summary>
        public static class Script
        {
            public const string SCRIPTUUID = "ScriptUUid";
        }

        public static class Sensor
        {
            public const string SENSORUUID = "SensorUUid";
            public const string VERSIONUUID = "VersionUUid";
        }

        /// <summary>
        /// This pairs a numeric category with a name; no code here links one to the other.
        /// </summary>
        public static class SystemCodes
        {
            public const int DsmApiEndpointThrottleCategory = 77;
            public const string DsmApiEndpointThrottleName = "DsmEndpointThrottle";
        }

        /// <summary>
        /// DEPLOYMENT_VERSION_UUID is deployment_version_uuid, not the app_deployment_version_uuid
        /// used by Application.
        /// </summary>
        public static class TargetedSystemUpdate
        {
            public const string ORGANIZATION_GROUP_UUID = "organization_group_uuid";
            public const string TARGET = "target";
            public const string VERSION = "version";
            public const string DEPLOYMENT_MODE = "deployment_mode";
            public const string CONTEXT = "context";
            public const string ARTICLE_ID = "article_id";
            public const string EXTERNAL_UPDATE_UUID = "external_update_uuid";
            public const string DEPLOYMENT_VERSION_UUID = "deployment_version_uuid";
        }

        public static class TimeWindow
        {
            public const string VERSION = "version";
            public const string TARGET = "target";
        }

        /// <summary>
        /// These are plain ints with no unit stated in code. The device-state default of 5000 is
        /// five times the entitlement, sampling and user-management defaults of 1000, and the two
        /// API defaults are 2000.
        /// </summary>
        public static class Timeout
        {
            public const int DefaultEntitlementServiceTimeout = 1000;
            public const int DefaultDeviceStateTimeout = 5000;
            public const int DefaultDeviceSamplingTimeout = 1000;
            public const int DefaultUemApiTimeout = 2000;
            public const int DefaultConfigApiTimeout = 2000;
            public const int DefaultUserManagementServiceApiTimeout = 1000;
        }

        /// <summary>
        /// Member names here are PascalCase while values are snake_case; Version holds the same
        /// version value as the VERSION members elsewhere.
        /// </summary>
        public static class UpdatePolicy
        {
            public const string Version = "version";
            public const string PolicyTarget = "policy_target";
            public const string PolicyType = "policy_type";
        }

        /// <summary>
        /// SHOW_IN_CATALOG, CONFIG_BUNDLE_ID and IS_PART_OF_CHOICE_STEP lack the resource or
        /// sub_resource prefix of the similarly named property-bag keys.
        /// </summary>
        public static class Workflow
        {
            public const string ORGANIZATION_GROUP_UUID = "organization_group_uuid";
            public const string TARGET = "target";
            public const string VERSION = "version";
            public const string DEPLOYMENT_MODE = "deployment_mode";
            public const string WORKFLOW_SELECTED_VERSION = "workflow_selected_version";
            public const string CONFIG_BUNDLE_ID = "config_bundle_id";
            public const string SHOW_IN_CATALOG = "show_in_catalog";
            public const string WORKFLOW_TYPE = "workflow_type";
            public const string WORKFLOW_TARGET = "workflow_target";
            public const string IS_PART_OF_CHOICE_STEP = "is_part_of_choice_step";
        }
    }
}
