/*
 * Installs targeted system updates for a batch of resource actions and returns one result per
 * action. Each action becomes a processing request, and a result is prepared for each action in
 * input order, with its target taken from the "target" property. The installer call runs inside
 * the policy from TargetedSystemUpdateInstallRetryPolicy.GetWaitForSfdInstallRetryPolicy. Each
 * returned item is matched back to its prepared result by resource UUID and applied with the
 * queued-for-install status code. Returned items with no matching action are only logged, and
 * actions the installer reports nothing for keep their initial result.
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
    ///     Executor for the installation of targeted system updates.
    /// </summary>
    public class InstallTargetedSystemUpdateExecutor : IResourceActionExecutor
    {
        /// <summary>
        /// Receives the whole request list in one call, possibly more than once if the policy
        /// retries.
        /// </summary>
        private readonly ITargetedSystemUpdateInstaller targetedSystemUpdateInstaller;
        private readonly ILogger<InstallTargetedSystemUpdateExecutor> logger;

        /// <summary>
        ///     Constructor of InstallTargetedSystemUpdateExecutor.
        /// </summary>
        /// <param name="targetedSystemUpdateInstaller"></param>
        /// <param name="logger"></param>
        public InstallTargetedSystemUpdateExecutor(ITargetedSystemUpdateInstaller targetedSystemUpdateInstaller, ILogger<InstallTargetedSystemUpdateExecutor> logger)
        {
            this.targetedSystemUpdateInstaller = targetedSystemUpdateInstaller;
            this.logger = logger;
        }

        /// <summary>
        ///     Executes to install targeted system updates.
        /// </summary>
        /// <param name="resourceActions"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="userUuid"></param>
        /// <param name="resourceMetadata"></param>
        /// <returns></returns>
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(
            IReadOnlyCollection<ResourceAction> resourceActions,
            Guid deviceUuid, Guid userUuid,
            Dictionary<string, string> resourceMetadata)
        {
            // An empty batch is logged as an error and answered with an empty list, without
            // building requests or calling the installer.
            if (resourceActions.Count == 0)
            {
                this.logger.LogError(
                    "There are no targeted system updates to be installed. Resource Actions - {@ResourceActions}",
                    resourceActions);
                return new List<ResourceActionResult>();
            }

            // The list is built once and materialized, so every retry sends the same request
            // objects.
            var installRequests = resourceActions
                .Select(TargetedSystemUpdateProcessingRequest.CreateFromResourceAction)
                .ToList();

            // Builds one result per action, in input order. Target is the "target" property when
            // Properties exists and holds that key, and otherwise String.Empty. For example,
            // {"target":"x"} gives "x", and a null Properties gives "".
            var result = resourceActions.Select(x =>
            {
                string value = null;
                return new ResourceActionResult
                    { ResourceAction = x, Target = (x.Properties?.TryGetValue("target", out value) ?? false) ? value : String.Empty };
            }).ToList();

            (await TargetedSystemUpdateInstallRetryPolicy.GetWaitForSfdInstallRetryPolicy(TargetedSystemUpdateInstallRetryPolicy.OnRetryAsync, this.logger).ExecuteAsync(
                async () =>
                {
                    // This runs inside the policy's ExecuteAsync, so any retry calls the installer
                    // again with the same request list.
                    return await this.targetedSystemUpdateInstaller.InstallTargetedSystemUpdateAsync(installRequests);
                }).ConfigureAwait(false))
                .ToList()
                .ForEach(
                    x =>
                    {
                        // This is a linear search for each returned item. If two actions share a
                        // ResourceUuid, only the first one found is updated.
                        var resourceActionResult =
                            result.FirstOrDefault(a => a.ResourceAction.ResourceUuid == x.Uuid);

                        // An item whose Uuid matches no action is logged and skipped; the other
                        // items are still processed.
                        if (resourceActionResult == null)
                        {
                            this.logger.LogInformation(
                                "Result from installing targeted system update {UpdateIdentifier} is {Status}. Updating results failed in the return because the UUID in the targeted system update install result was not found.",
                                x.Uuid,
                                x.Status);

                            return;
                        }

                        // The returned item writes its status into the matched result, given the
                        // queued-for-install code. This changes the object held in the result
                        // list.
                        x.UpdateResourceActionResultStatus(TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateQueuedForInstall,
                            resourceActionResult);
                        this.logger.LogInformation(
                            "Result from installing targeted system update {UpdateIdentifier} is {Status}",
                            x.Uuid, x.Status);
                    });
            // Results keep the input order, including actions the installer did not report on.
            return result;
        }
    }
}
