/*
 * Declares feature flag status lookups scoped to organization group identifiers, each result
 * wrapped in a Result.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Services.FeatureFlag
{
    public interface IFeatureFlagProvider
    {
        /// <summary>
        /// Looks up a single flag by organization groups alone.
        /// </summary>
        Task<Result<FeatureFlagStatus>> GetFeatureFlagStatusAsync(LanvaRen.UEM.DesiredStateManagement.Utilities.FeatureFlag featureFlag, OrganizationGroupIdentifiers ogUuids,
            CancellationToken cancellationToken);
        /// <summary>
        /// This overload also takes a tenant UUID.
        /// </summary>
        Task<Result<FeatureFlagStatus>> GetFeatureFlagStatusAsync(LanvaRen.UEM.DesiredStateManagement.Utilities.FeatureFlag featureFlag, OrganizationGroupIdentifiers ogUuids, Guid tenantUuid,
            CancellationToken cancellationToken);
        /// <summary>
        /// The batch form queries several flags at once and returns their statuses in a dictionary
        /// keyed by flag.
        /// </summary>
        Task<Result<IDictionary<LanvaRen.UEM.DesiredStateManagement.Utilities.FeatureFlag, FeatureFlagStatus>>> 
            QueryFeatureFlagsStatusAsync(OrganizationGroupIdentifiers ogUuids,
            List<LanvaRen.UEM.DesiredStateManagement.Utilities.FeatureFlag> featureFlags, CancellationToken cancellationToken);
    }
}
