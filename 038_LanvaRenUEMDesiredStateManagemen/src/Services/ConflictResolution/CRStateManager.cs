/*
 * Gathers the stored conflict-resolution state records for one user, device and tenant across
 * every requested resource type, then deletes them all in a single repository call. Any exception
 * from the lookups or the delete, including cancellation, is logged and not rethrown, so the
 * caller carries on whether or not clearing worked.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    public class CRStateManager : ICRStateManager
    {
        private readonly IConflictStateRepository conflictStateRepository;

        private readonly ILogger<CRStateManager> logger;

        public CRStateManager(IConflictStateRepository conflictStateRepository, ILogger<CRStateManager> logger)
        {
            this.conflictStateRepository = conflictStateRepository;
            this.logger = logger;
        }

        public async Task ClearCRStateAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, IEnumerable<ResourceType> resourceTypes, CancellationToken cancellationToken)
        {
            this.logger.LogInformation("Attempting to clear CR State for {UserUuid} {DeviceUuid} and {@ResourceTypes}", userUuid, deviceUuid, resourceTypes);
            try
            {
                // Records from all resource types are collected here first so that the delete is
                // one batch call, not one call per type.
                var crStateForDeviceAndUser = new List<ConflictResolutionStateModel>();

                foreach (var resourceType in resourceTypes)
                {
                    var crState = await this.conflictStateRepository.GetStateAsync(new QueryFilterAttributeModel { DeviceUuid = deviceUuid, UserUuid = userUuid, TenantUuid = tenantUuid }, resourceType, cancellationToken).ConfigureAwait(false);
                    crStateForDeviceAndUser.AddRange(crState);
                }

                // An empty resourceTypes sequence, or types with no stored state, leaves the list
                // empty, and the delete call is skipped.
                if (crStateForDeviceAndUser.Count > 0)
                {
                    await this.conflictStateRepository.DeleteStateAsync(crStateForDeviceAndUser, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (System.Exception ex)
            {
                // Nothing is rethrown, so a failed lookup part way through the loop means no
                // records are deleted at all, even for types already fetched.
                this.logger.LogError(ex, "Error occurred while clearing CR state for {UserUuid} {DeviceUuid} and {ResourceType}", userUuid, deviceUuid, resourceTypes);
            }
        }
    }
}
