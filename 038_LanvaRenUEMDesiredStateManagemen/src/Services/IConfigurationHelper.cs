using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services
{
    /// <summary>
    /// Defines the methods required to return the configurations involved in DSM
    /// </summary>
    public interface IConfigurationHelper
    {
        /// <summary>
        /// Determines if the hosting environment is ICorehosting mode or not
        /// </summary>
        /// <returns>Boolean indicating if the hosting model is InCore or not</returns>
        bool IsIncrementalHostingEnvironment();

        /// <summary>
        /// Fetches if background job is avalable for CP analysis
        /// </summary>
        /// <param name="ogUuids"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<bool> BackgroundJobForCpAnalysisAvailableAsync(OrganizationGroupIdentifiers ogUuids, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves the reprocess time interval for actions in DSM
        /// </summary>
        /// <returns>Reprocess interval time</returns>
        double GetReprocessActionTimeInterval();

        /// <summary>
        /// Retrieves the retention period for override historical events.
        /// </summary>
        int GetGlobalOverrideRetentionPeriod();

        /// <summary>
        /// Retrieves the cleanup interval for override.
        /// </summary>
        /// <returns></returns>
        int GetGlobalOverrideCleanupInterval();

        /// <summary>
        /// Get the client rate limit configuration.
        /// </summary>
        /// <returns>Client rate limit configuration.</returns>
        Entity.Configuration.RateLimitConfiguration.ClientRateLimitOptions GetRateLimitConfiguration();

        /// <summary>
        /// Fetches the list of resources that are blocked for remove actions
        /// </summary>
        /// <param name="deviceType">Device type</param>
        /// <returns>List of resource types of the blocked resources</returns>
        List<ResourceType> GetBlockRemoveActionResourceTypes(string deviceType);

        /// <summary>
        /// Fetches the list of resources that can be forced offline on check-in.
        /// </summary>
        /// <param name="deviceType">Device type</param>
        /// <returns>List of resource types that can be forced offline</returns>
        List<ResourceType> GetForceOfflineCheckinResourceTypes(string deviceType);

        /// <summary>
        /// Determines if desired resource state should be persisted on
        /// Resource Drift detection.
        /// </summary>
        /// <param name="ogUuids"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<bool> ShouldPersistResourcesForDriftEvaluationAsync(OrganizationGroupIdentifiers ogUuids, CancellationToken cancellationToken);

        /// <summary>
        /// Determines if the batch-operation-orchestration-incore featue
        /// flag exists or not.
        /// </summary>
        /// <param name="ogUuids">OgUuid details</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>True if the feature flag exists.</returns>
        Task<bool> IsDSMHostedInCPFeatureFlagEnabledAsync(OrganizationGroupIdentifiers ogUuids, CancellationToken cancellationToken);

        /// <summary>
        /// Determines the batch size for resource drift queries.
        /// </summary>
        /// <param name="defaultDriftDetailsBatchSize"></param>
        /// <returns></returns>
        int RetrieveResourceDriftQueryBatchSize(int defaultDriftDetailsBatchSize);

        /// <summary>
        /// Determines the batch Evaluation Sleep Duration for Drift Detection.
        /// </summary>
        /// <param name="defaultBatchEvaluationIntervalInSeconds"></param>
        /// <returns></returns>
        int GetBatchEvaluationSleepDuration(int defaultBatchEvaluationIntervalInSeconds);

        /// <summary>
        /// Determines the interval for reporting progress for resource drift evaluation job.
        /// </summary>
        /// <param name="defaultProgressReportingIntervalInMins"></param>
        /// <returns></returns>
        int GetResourceDriftEvaluationProgressReportingInterval(int defaultProgressReportingIntervalInMins);

        /// <summary>
        /// Determines the interval for resource drift evaluation job completion.
        /// </summary>
        /// <param name="defaultCompletionReportingIntervalInMins"></param>
        /// <returns></returns>
        int GetResourceDriftEvaluationCompletionReportingInterval(int defaultCompletionReportingIntervalInMins);

        /// <summary>
        /// Determines if desired state resources should be persisted from DSM
        /// on CP server.
        /// </summary>
        /// <returns>True if enabled.</returns>
        bool ShouldPersistResourcesFromDSMOnCP();

        /// <summary>
        /// Determines if desired state resources should be persisted from DSM
        /// on IIS server.
        /// </summary>
        /// <returns>True if enabled.</returns>
        bool ShouldPersistResourcesFromDSMOnIIS();

        /// <summary>
        /// Fetches the resource types configured for offline check-in.
        /// </summary>
        /// <returns>The configured resource types.</returns>
        string FetchResourceTypesForOfflineCheckIn();

        /// <summary>
        /// Fetches the list of device types to be cleaned up for actions on force sync
        /// </summary>
        string[] FetchDeviceTypesToCleanupActionsOnForceSync();

        /// <summary>
        /// Determines if resource drift evaluation service is enabled.
        /// </summary>
        /// <returns>True if enabled.</returns>
        bool IsResourceDriftEvaluationServiceEnabled();

        /// <summary>
        /// Determines the maximum parallel execution limit for the processing
        /// of drifted resources for the driftevaluation job.
        /// </summary>
        /// <param name="defaultMaxParallelism">The default max degree of parallelism if not fetched from Config Set.</param>
        /// <returns>The max parallel limit</returns>
        int GetMaxParallelProcessingLimitForResourceDriftEvaluation(int defaultMaxParallelism);

        /// <summary>
        /// Determines if ReadReplica is enabled or not.
        /// </summary>
        /// <returns></returns>
        bool IsReadReplicaEnabled();

        /// <summary>
        /// Determines if to skip migration status calls to deployment service.
        /// </summary>
        /// <returns></returns>
        bool IsMigrationStatusCallsDisabled();

        /// <summary>
        /// Determines if we should use STJ over NJ for deserialization.
        /// </summary>
        /// <returns></returns>
        bool ShouldUseStjForDeSerialization();

        /// <summary>
        /// Returns the value configured as Absolute Timeout for Cache Records for Full Sync in the Config Service.
        /// </summary>
        /// <returns>TimeSpan</returns>
        TimeSpan DsmFullStateCacheRecordTimeoutInHours();

        /// <summary>
        /// Returns the value configured as Absolute Timeout for Cache Records for Override Sync in the Config Service.
        /// </summary>
        /// <returns>TimeSpan</returns>
        TimeSpan DsmOverrideSyncCacheRecordExpiryInMinutes();

        /// <summary>
        /// Returns the value configured as Absolute Timeout Jitter value for Cache Records for Full Sync in the Config Service.
        /// </summary>
        /// <returns>TimeSpan</returns>
        TimeSpan DsmFullStateCacheRecordTimeoutJitterInHours();

        /// <summary>
        /// Determines whether to send the full state data or not
        /// </summary>
        /// <returns></returns>
        bool ShouldEmitFullStatePostThreshold();

        /// <summary>
        /// Gets the full state sync threshold time in days
        /// </summary>
        /// <returns></returns>
        int FullStateTimeThresholdInDays();

        /// <summary>
        /// Determines whether to call app intents or not
        /// </summary>
        /// <returns></returns>
        bool ShouldEnableAppFetchingForDDM();

        /// <summary>
        /// Determines whether to split resources by type for DRL in state response for device server
        /// </summary>
        /// <returns></returns>
        bool ShouldEnableDRLSplitByResourceType();

        /// <summary>
        /// Determines if the dsm-read-write-feature-incore
        /// flag exists or not.
        /// </summary>
        /// <param name="ogUuids">OgUuid details</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>True if the feature flag exists.</returns>
        Task<bool> IsDSMReadWriteEnabledInCPFeatureFlagEnabledAsync(OrganizationGroupIdentifiers ogUuids, CancellationToken cancellationToken);

        /// <summary>
        /// Determines if the dsm-read-write-feature-incore
        /// flag exists or not for a given tenant.
        /// </summary>
        /// <param name="ogUuids">OgUuid details</param>
        /// <param name="tenantUuid">Tenant</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>True if the feature flag exists.</returns>
        Task<bool> IsDSMReadWriteEnabledInCPFeatureFlagEnabledAsync(OrganizationGroupIdentifiers ogUuids, Guid tenantUuid, CancellationToken cancellationToken);
    }
}
