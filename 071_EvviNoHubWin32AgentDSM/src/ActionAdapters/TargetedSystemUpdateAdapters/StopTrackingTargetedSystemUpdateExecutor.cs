/*
 * Stops tracking targeted system updates for a batch of resource actions and returns one result
 * per action. Requests are built from the actions, and the prepared results are held in a
 * dictionary keyed by resource UUID, so each returned item finds its result by lookup. The stopper
 * runs inside the same retry policy that the install executor uses. Each matched result is updated
 * with the stop-tracking-succeeded status code. Returned items whose UUID matches no action are
 * only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using Microsoft.Extensions.Logging;
using Polly;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.TargetedSystemUpdateAdapters
{
    /// <summary>
    ///     Executor for the removal of targeted system updates.
    /// </summary>
    public class StopTrackingTargetedSystemUpdateExecutor : IResourceActionExecutor
    {
        /// <summary>
        /// Receives the whole request list in one call, possibly more than once if the policy
        /// retries.
        /// </summary>
        private readonly ITargetedSystemUpdateTrackingStopper targetedSystemUpdateTrackingStopper;
        private readonly ILogger<StopTrackingTargetedSystemUpdateExecutor> logger;

        /// <summary>
        ///     Constructor of StopTrackingTargetedSystemUpdateExecutor.
        /// </summary>
        /// <param name="targetedSystemUpdateTrackingStopper"></param>
        /// <param name="logger"></param>
        public StopTrackingTargetedSystemUpdateExecutor(ITargetedSystemUpdateTrackingStopper targetedSystemUpdateTrackingStopper, ILogger<StopTrackingTargetedSystemUpdateExecutor> logger)
        {
            this.targetedSystemUpdateTrackingStopper = targetedSystemUpdateTrackingStopper;
            this.logger = logger;
        }

        /// <summary>
        ///     Executes to remove targeted system updates.
        /// </summary>
        /// <param name="resourceActions"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="userUuid"></param>
        /// <param name="resourceMetadata"></param>
        /// <returns></returns>
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(
            IReadOnlyCollection<ResourceAction> resourceActions,
            Guid deviceUuid,
            Guid userUuid,
            Dictionary<string, string> resourceMetadata)
        {
            // An empty batch is logged as an error and answered with an empty list, without
            // calling the stopper.
            if (resourceActions.Count == 0)
            {
                this.logger.LogError(
                    "There are no targeted system updates to stop tracking. Resource Actions - {@ResourceActions}",
                    resourceActions);
                return new List<ResourceActionResult>();
            }

            // The list is materialized once, so a retry resends the same requests.
            var stopTrackingRequests = resourceActions
                .Select(TargetedSystemUpdateProcessingRequest.CreateFromResourceAction)
                .ToList();

            // Keyed by ResourceUuid, so two actions with the same UUID make ToDictionary throw
            // ArgumentException before the stopper is called. Target falls back to String.Empty
            // when Properties is null or has no "target" key. For example, {"target":"x"} gives
            // "x".
            var resultMap = resourceActions.ToDictionary(x => x.ResourceUuid,
                x =>
                {
                    string value = null;
                    return new ResourceActionResult
                    {
                        ResourceAction = x,
                        Target = (x.Properties?.TryGetValue("target", out value) ?? false) ? value : String.Empty
                    };
                });

            (await TargetedSystemUpdateInstallRetryPolicy.GetWaitForSfdInstallRetryPolicy(TargetedSystemUpdateInstallRetryPolicy.OnRetryAsync, this.logger).ExecuteAsync(
                    async () =>
                    {
                        // This runs inside the policy's ExecuteAsync, so each retry repeats the
                        // full stop-tracking call.
                        return await this.targetedSystemUpdateTrackingStopper.StopTrackingAsync(
                            stopTrackingRequests);
                    }).ConfigureAwait(false))
                .ToList()
                .ForEach(
                    x =>
                    {
                        // A constant-time lookup by Uuid. For example, with actions A and B and
                        // returned items A and C, A is updated, C is logged and skipped, and B
                        // keeps its initial result.
                        if (!resultMap.TryGetValue(x.Uuid, out var resourceActionResult))
                        {
                            this.logger.LogInformation(
                                "Result from attempt to stop tracking targeted system update {UpdateIdentifier} is {Status}. Updating results failed because the UUID in the targeted system update result was not found.",
                                x.Uuid,
                                x.Status);

                            return;
                        }

                        // The returned item writes its status into the result object held in the
                        // dictionary, given the stop-tracking-succeeded code.
                        x.UpdateResourceActionResultStatus(TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateStopTrackingSucceeded, resourceActionResult);
                        this.logger.LogInformation(
                            "Result from stopping tracking of targeted system update {UpdateIdentifier} is {Status}",
                            x.Uuid, x.Status);
                    });
            // Dictionary<TKey,TValue> does not guarantee an enumeration order, so the order of
            // these results is not tied to the input order.
            return resultMap.Values.ToList();
        }
    }
}
