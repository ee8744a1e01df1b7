/*
 * Holds fixed metric names, tag keys and tag values for telemetry, plus two bucket-bound arrays.
 * Most names take the form '<component>.<measure>', where the measure is count, failure-count,
 * timer or unhandled-exception-count, so each component usually has a matching set. Because the
 * strings are const, their values are copied into each compiled caller, and a changed value
 * reaches a caller only after that caller is rebuilt. Nothing here computes anything; the class
 * only supplies shared values.
 */
using System;
using System.Text.RegularExpressions;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class TelemetryMetricNames
    {
        /// <summary>
        /// The three entitlements-api-provider names form a set: calls counted, failed calls
        /// counted, and call duration timed.
        /// </summary>
        public const string EntitlementsServiceApiCount = "entitlements-api-provider.count";
        public const string EntitlementsServiceApiFailureCount = "entitlements-api-provider.failure-count";
        public const string EntitlementsServiceApiTimer = "entitlements-api-provider.timer";
        /// <summary>
        /// The diagnostic names use their own prefix, so diagnostic calls are measured apart from
        /// regular entitlements calls.
        /// </summary>
        public const string EntitlementsServiceDiagnosticApiCount = "entitlements-diagnostic-api-provider.count";
        public const string EntitlementsServiceDiagnosticApiFailureCount = "entitlements-diagnostic-api-provider.failure-count";
        public const string EntitlementsServiceDiagnosticApiTimer = "entitlements-diagnostic-api-provider.timer";
        /// <summary>
        /// The workflow monitor stage has request, match and mismatch counts under one prefix; the
        /// profile and apps groups below repeat these three measures under their own prefixes.
        /// </summary>
        public const string MonitorStageMatchCount = "monitor-workflow-es-integration.match-count";
        public const string MonitorStageMismatchCount = "monitor-workflow-es-integration.mismatch-count";
        public const string MonitorStageRequestCount = "monitor-workflow-es-integration.request-count";

        /// <summary>
        /// Within a monitor group only the component segment differs, so
        /// 'monitor-profile-es-integration.match-count' and
        /// 'monitor-apps-es-integration.match-count' share the same measure suffix.
        /// </summary>
        public const string MonitorStageProfileMismatchCount = "monitor-profile-es-integration.mismatch-count";
        public const string MonitorStageProfileRequestCount = "monitor-profile-es-integration.request-count";
        public const string MonitorStageProfileMatchCount = "monitor-profile-es-integration.match-count";
        public const string MonitorStageAppsMismatchCount = "monitor-apps-es-integration.mismatch-count";
        public const string MonitorStageAppsRequestCount = "monitor-apps-es-integration.request-count";
        public const string MonitorStageAppsMatchCount = "monitor-apps-es-integration.match-count";

        // Entitlements
        public const string EntitlementsApiCount = "entitlements.count";
        /// <summary>
        /// This timer ends in '.queue' rather than '.timer', so a lookup on the '.timer' suffix
        /// does not pick it up.
        /// </summary>
        public const string EntitlementsApiProcessQueueTimer = "entitlements.process-messages.queue";

        // UserGroups
        public const string UserGroupsApiCount = "usergroups.count";
        /// <summary>
        /// User groups follow the usual set of count, failure-count and timer.
        /// </summary>
        public const string UserGroupsApiFailureCount = "usergroups.failure-count";
        public const string UserGroupsApiTimer = "usergroups.timer";

        // User Management Service
        public const string UserManagementServiceApiTimer = "user-management-service-api.timer";
        /// <summary>
        /// The user management service group has the same three measures as the groups around it,
        /// declared with the timer first.
        /// </summary>
        public const string UserManagementServiceApiCount = "user-management-service-api.count";
        public const string UserManagementServiceApiFailureCount = "user-management-service-api.failure-count";

        // SeededResources
        public const string SeededResourcesServiceApiCount = "seeded-resources-api-provider.count";
        public const string SeededResourcesServiceApiTimer = "seeded-resources-api-provider.timer";
        /// <summary>
        /// Seeded resources and the event log below each have a count, a timer and a failure count,
        /// and no unhandled-exception name.
        /// </summary>
        public const string SeededResourcesServiceApiFailureCount = "seeded-resources-api-provider.failure-count";
        // EventLog
        public const string EventLogServiceApiCount = "event-log-service-api-provider.count";
        public const string EventLogServiceApiTimer = "event-log-service-api-provider.timer";
        public const string EventLogServiceApiFailureCount = "event-log-service-api-provider.failure-count";
        // Query by device id
        public const string PostgressDbFailureCount = "postgress-db.failure-count";
        // DeviceState api call count
        public const string DeviceStateApiProviderCount = "device-state-api-provider.count";
        /// <summary>
        /// Patch calls to the device-state API get their own prefix, so each device-state measure
        /// below comes as a pair: one name for regular calls and one for patch calls.
        /// </summary>
        public const string DeviceStatePatchApiProviderCount = "device-state-patch-api-provider.count";
        // DeviceState api failure count
        public const string DeviceStateApiProviderFailureCount = "device-state-api-provider.failure-count";
        public const string DeviceStatePatchApiProviderFailureCount = "device-state-patch-api-provider.failure-count";
        // DeviceState api timer
        public const string DeviceStateApiProviderTimer = "device-state-api-provider.timer";
        public const string DeviceStatePatchApiProviderTimer = "device-state-patch-api-provider.timer";
        // DeviceState unhandled exception count
        public const string DeviceStateApiProviderExceptionCount = "device-state-api-provider.unhandled-exception-count";
        /// <summary>
        /// Unhandled-exception counts are kept apart from failure counts, so a failed response and
        /// a thrown exception are recorded under different names.
        /// </summary>
        public const string DeviceStatePatchApiProviderExceptionCount = "device-state-patch-api-provider.unhandled-exception-count";
        // MdmDeviceState api call count
        public const string MdmDeviceStateProviderCount = "mdm-device-state-provider.count";
        // MdmDeviceState api failure count
        public const string MdmDeviceStateProviderFailureCount = "mdm-device-state-provider.failure-count";
        // MdmDeviceState api timer
        public const string MdmDeviceStateProviderTimer = "mdm-device-state-provider.timer";
        // FeatureFlags
        public const string FeatureFlagApiProviderCount = "feature-flag-api-provider.count";
        /// <summary>
        /// Single feature-flag calls have all four measures, including an unhandled-exception
        /// count.
        /// </summary>
        public const string FeatureFlagApiProviderFailureCount = "feature-flag-api-provider.failure-count";
        public const string FeatureFlagApiProviderTimer = "feature-flag-api-provider.timer";
        public const string FeatureFlagApiProviderExceptionCount = "feature-flag-api-provider.unhandled-exception-count";

        // FeatureFlags Bulk
        public const string FeatureFlagBulkApiProviderCount = "feature-flag-bulk-api-provider.count";
        /// <summary>
        /// The bulk feature-flag group has count, failure and timer names but no
        /// unhandled-exception name, unlike the single-call group above.
        /// </summary>
        public const string FeatureFlagBulkApiProviderFailureCount = "feature-flag-bulk-api-provider.failure-count";
        public const string FeatureFlagBulkApiProviderTimer = "feature-flag-bulk-api-provider.timer";

        // Content Platform
        public const string DsmInCpResourcesV1SuccessCount = "cp.resourcesv1-success-count";
        /// <summary>
        /// Content Platform names use a 'cp.' prefix and fold the API version and the outcome into
        /// one hyphenated segment, such as 'resourcesv1-success-count', instead of the
        /// dot-separated '.count' form used elsewhere.
        /// </summary>
        public const string DsmInCpResourcesV1FailureCount = "cp.resourcesv1-failure-count";

        /// <summary>
        /// The 'by channel' variants insert 'channel' before the version, which gives a separate
        /// success and failure pair per version and per lookup style; resources and entitlements
        /// each have four such pairs.
        /// </summary>
        public const string DsmInCpResourcesByChannelV1SuccessCount = "cp.resources-channelv1-success-count";
        public const string DsmInCpResourcesByChannelV1FailureCount = "cp.resources-channelv1-failure-count";

        public const string DsmInCpResourcesV2SuccessCount = "cp.resourcesv2-success-count";
        public const string DsmInCpResourcesV2FailureCount = "cp.resourcesv2-failure-count";

        public const string DsmInCpResourcesByChannelV2SuccessCount = "cp.resources-channelv2-success-count";
        public const string DsmInCpResourcesByChannelV2FailureCount = "cp.resources-channelv2-failure-count";

        public const string DsmInCpEntitlementsV1SuccessCount = "cp.entitlementsv1-success-count";
        public const string DsmInCpEntitlementsV1FailureCount = "cp.entitlementsv1-failure-count";

        public const string DsmInCpEntitlementsByChannelV1SuccessCount = "cp.entitlements-channelv1-success-count";
        public const string DsmInCpEntitlementsByChannelV1FailureCount = "cp.entitlements-channelv1-failure-count";

        public const string DsmInCpEntitlementsV2SuccessCount = "cp.entitlementsv2-success-count";
        public const string DsmInCpEntitlementsV2FailureCount = "cp.entitlementsv2-failure-count";

        public const string DsmInCpEntitlementsByChannelV2SuccessCount = "cp.entitlements-channelv2-success-count";
        public const string DsmInCpEntitlementsByChannelV2FailureCount = "cp.entitlements-channelv2-failure-count";

        // Device Sampling
        public const string DeviceSamplingApiProviderCount = "device-sampling-api-provider.count";
        /// <summary>
        /// Device sampling carries all four measures, like the single feature-flag group.
        /// </summary>
        public const string DeviceSamplingApiProviderTimer = "device-sampling-api-provider.timer";
        public const string DeviceSamplingApiProviderFailureCount = "device-sampling-api-provider.failure-count";
        public const string DeviceSamplingApiProviderExceptionCount = "device-sampling-api-provider.unhandled-exception-count";

        // Canonical Event log
        public const string CanonicalEventLogServiceApiProviderCount = "canonical-event-log-service-api-provider.count";
        /// <summary>
        /// The canonical event log has its own prefix, distinct from the event-log-service names
        /// above, so the two are counted separately.
        /// </summary>
        public const string CanonicalEventLogServiceApiProviderTimer = "canonical-event-log-service-api-provider.timer";
        public const string CanonicalEventLogServiceApiProviderFailureCount = "canonical-event-log-service-api-provider.failure-count";

        // Migration API
        public const string MigrationStatusProviderCount = "migration-status-provider.count";
        /// <summary>
        /// The migration status, smart group, configuration update, configuration sync, MDM
        /// notification and notification groups that follow each use exactly count, failure-count
        /// and timer.
        /// </summary>
        public const string MigrationStatusProviderFailureCount = "migration-status-provider.failure-count";
        public const string MigrationStatusProviderTimer = "migration-status-provider.timer";

        // Smart Group API
        public const string SmartGroupProviderCount = "smart-group-provider.count";
        public const string SmartGroupProviderFailureCount = "smart-group-provider.failure-count";
        public const string SmartGroupProviderTimer = "smart-group-provider.timer";

        // Configuration Update Service
        public const string ConfigurationUpdateServiceCount = "configuration-update-service.count";
        public const string ConfigurationUpdateServiceFailureCount = "configuration-update-service.failure-count";
        public const string ConfigurationUpdateServiceTimer = "configuration-update-service.timer";

        // Configuration Sync Service
        public const string ConfigurationSyncServiceCount = "configuration-sync-service.count";
        public const string ConfigurationSyncServiceFailureCount = "configuration-sync-service.failure-count";
        public const string ConfigurationSyncServiceTimer = "configuration-sync-service.timer";

        //MDM notification Api Provider
        public const string MdmNotificationApiProviderCount = "mdm-notification-api-provider.count";
        public const string MdmNotificationApiProviderFailureCount = "mdm-notification-api-provider.failure-count";
        public const string MdmNotificationApiProviderTimer = "mdm-notification-api-provider.timer";

        //Notification Provider
        public const string NotificationProviderCount = "notification-provider.count";
        public const string NotificationProviderFailureCount = "notification-provider.failure-count";
        public const string NotificationProviderTimer = "notification-provider.timer";

        // Db Statistics
        public const string DbConnectionIntent = "db-connection-intent";
        /// <summary>
        /// This is a tag key, not a metric name; the two values below are shaped as its values and
        /// separate PostgreSQL reads from writes.
        /// </summary>
        public const string OperationSourceTagKey = "operation";
        public const string DbReadOperation = "postgresql.read";
        public const string DbWriteOperation = "postgresql.write";

        // Outbound Messaging
        public const string KafkaPublishOperationCount = "kafka-publish-operation.count";
        /// <summary>
        /// The deduplicated-event counter sits among the Kafka publish names but uses its own
        /// 'drl-deduplicated-event' prefix, so a query on the Kafka publish prefix does not return
        /// it.
        /// </summary>
        public const string KafkaDrlDeduplicatedEvents = "drl-deduplicated-event.count";
        public const string KafkaPublishOperationFailureCount = "kafka-publish-operation.failure-count";

        /// <summary>
        /// The publish timer completes the Kafka publish set of count, failure count and timer.
        /// </summary>
        public const string KafkaPublishOperationTimer = "kafka-publish-operation.timer";

        // DSM Cache
        public const string DsmFullStateCacheRecordUpdateFailureCount = "dsm-fullstate-cache-record-update.failure-count";

        // Sns Event log Metrics
        public const string KafkaEventCountTagName = "event-count";
        /// <summary>
        /// Like the key above it, this is a tag name rather than a metric name.
        /// </summary>
        public const string KafkaFullStateEventTagName = "full-state-event";

        /// <summary>
        /// These bounds have the shape TelemetryTagHelper.GetRangeTag accepts: with {5, 20}, a
        /// value of 3 gives '&lt;5', 12 gives '5-19' and 20 gives '&gt;=20'. The getter returns the
        /// same array instance on every read, so writing to one of its elements changes the bounds
        /// that all later readers see.
        /// </summary>
        public static int[] DeviceActionsBounds { get; } = { 5, 20 };
        /// <summary>
        /// These use the same {5, 20} bounds as the device actions, so both produce the same three
        /// bucket labels.
        /// </summary>
        public static int[] DesiredResourcesBounds { get; } = { 5, 20 };

        // BLockedResource Metrics
        public const string BlockedResourceDBReadCount = "blocked-resource-db-read.count";

        // MDM Validation
        public const string MdmResourceValidationApiCount = "mdm-resource-validation-api.count";
        /// <summary>
        /// MDM resource validation has the usual count, failure-count and timer names.
        /// </summary>
        public const string MdmResourceValidationApiFailureCount = "mdm-resource-validation-api.failure-count";
        public const string MdmResourceValidationApiTimer = "mdm-resource-validation-api.timer";

        //ReousrceDrift
        public const string ResourceDriftEvaluationTimer = "resource-drift-evaluation.timer";

        /// <summary>
        /// The force-sync cleanup timer uses the '.timer' suffix form; the two names after it are
        /// tag keys for labelling measures by device type and by resource type.
        /// </summary>
        public const string ActionsV2CleanupActionsOnForceSyncTimer = "actions-v2-cleanup-actions-on-force-sync.timer";
        public const string DeviceTypeTag = "device-type";
        public const string ResourceTypeTag = "resource-type";

        /// <summary>
        /// This name has no dot-separated measure suffix, so it does not belong to any count,
        /// failure or timer set.
        /// </summary>
        public const string DrlHashComparisonResult = "drl-hash-comparison-result";

        // Action Status V2 Fallback Metrics
        public const string ActionStatusV2FallbackInvalidStateTransitionCount = "action-status-v2.fallback-invalid-state-transition-count";
        /// <summary>
        /// Both fallback counters share the 'action-status-v2.' prefix, so a single query on that
        /// prefix returns both of them.
        /// </summary>
        public const string ActionStatusV2FallbackThresholdExceededCount = "action-status-v2.fallback-threshold-exceeded-count";
    }
}
