/*
 * Takes the DEEM profile resource actions from a desired-state batch and, for each one, saves its
 * resource UUID to the policy store as the pending policy ID, then asks the health monitor
 * coordinator to make sure a monitor is running. The store write comes first, so the monitor is
 * asked to start only after the policy ID has been saved. No result is added for any action, so
 * the returned list is always empty. The log text says profile status is reported once the pending
 * policy is applied.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.DSM.Deem;

namespace EvviNo.Hub.Win32Agent.DSM.Handlers
{
    /// <summary>
    /// Handler for processing DEEM profile resources.
    /// </summary>
    public class DeemDynamicConfigHandler : IProfileSubTypeHandler
    {
        private readonly ILogger<DeemDynamicConfigHandler> logger;
        private readonly IDeemPolicyStore policyStore;
        private readonly IDeemHealthMonitorCoordinator monitorCoordinator;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeemDynamicConfigHandler"/> class.
        /// </summary>
        public DeemDynamicConfigHandler(ILogger<DeemDynamicConfigHandler> logger,
            IDeemPolicyStore policyStore,
            IDeemHealthMonitorCoordinator monitorCoordinator)
        {
            this.logger = logger;
            this.policyStore = policyStore;
            this.monitorCoordinator = monitorCoordinator;
        }

        /// <summary>
        /// Handles a DEEM profile.
        /// </summary>
        public async Task<IReadOnlyCollection<ResourceActionResult>> HandleAsync(
            IReadOnlyCollection<LanvaRen.UEM.DesiredStateManagement.Entity.ResourceAction> resourceActions,
            Guid deviceUuid,
            Guid userUuid)
        {
            List<ResourceActionResult> actionResults = new List<ResourceActionResult>();

            // A null or empty batch returns the empty list right away, with a warning instead of
            // an exception.
            if (resourceActions == null || resourceActions.Count == 0)
            {
                this.logger.LogWarning("No Deem dynamic config profiles to process.");
                return actionResults;
            }

            this.logger.LogInformation("Processing {Count} Deem dynamic config profile(s) for device {DeviceUuid}.", resourceActions.Count, deviceUuid);

            foreach (LanvaRen.UEM.DesiredStateManagement.Entity.ResourceAction action in resourceActions)
            {
                // Null entries are skipped so that one bad item does not stop the batch; with
                // three actions where the second is null, the first and third are still processed.
                if (action == null)
                {
                    this.logger.LogWarning("ResourceAction is null in batch collection. Skipping this item.");
                    continue;
                }

                Guid policyId = action.ResourceUuid;
                try
                {
                    // The resource UUID is written under the fixed key "DeemPendingPolicyId"; a
                    // false return skips the monitor step for this action only.
                    if (!await this.policyStore.SaveStoredPolicyIdAsync(policyId, "DeemPendingPolicyId").ConfigureAwait(false))
                    {
                        this.logger.LogError("Failed to persist DEEM policy {PolicyId}. No UEM call made.", policyId);
                        continue;
                    }

                    // This runs once for each saved policy; a false return is only logged, and
                    // nothing here removes the ID that was just saved.
                    if (!this.monitorCoordinator.EnsureMonitorStarted())
                    {
                        this.logger.LogError("DEEM health monitor did not start for policy {PolicyId}. No UEM status sent.", policyId);
                        continue;
                    }

                    this.logger.LogInformation(
                        "Persisted DEEM policy {PolicyId}. Profile status is reported after the pending policy is applied.",
                        policyId);
                }
                catch (Exception ex)
                {
                    // An exception from the store or the coordinator is logged against this policy
                    // ID, and the loop moves on to the next action instead of failing the batch.
                    this.logger.LogError(ex, "Exception while processing DEEM configuration for profile {ProfileUuid}. No UEM status sent.", policyId);
                }
            }

            return actionResults;
        }
    }
}
