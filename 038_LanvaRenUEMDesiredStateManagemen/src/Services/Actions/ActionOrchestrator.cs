/*
 * Runs a device's resource actions one resource type at a time, in the order set by
 * ResourceTypeOrder, and then records what happened. ExecuteAsync drops null actions, groups the
 * rest by type, and resolves a keyed IResourceAdapter for each type from the service provider. It
 * collects the results of every adapter into one list. When that list is not empty,
 * UpdateActionStatusAsync passes all results to the action service. It then sends to the server
 * only the results whose resource also appears in the entitlements' ResourceActions, after the
 * action store has filtered them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public class ActionOrchestrator : IActionOrchestrator
    {
        /// <summary>
        /// Order in which Resource Actions needs to be executed
        /// </summary>
        private static readonly List<ResourceType> ResourceTypeOrder = new()
        {
            ResourceType.TIME_WINDOW, ResourceType.PROFILES, ResourceType.APPS,
            ResourceType.WORKFLOWS, ResourceType.PROVISIONING_PRODUCT, ResourceType.UPDATE_POLICY
        };

        private readonly ILogger<ActionOrchestrator> logger;

        private readonly IServiceProvider serviceProvider;

        private readonly IActionService actionService;

        private readonly IActionStore actionStore;

        public ActionOrchestrator(IServiceProvider serviceProvider, IActionService actionService,
            IActionStore actionStore, ILogger<ActionOrchestrator> logger)
        {
            this.serviceProvider = serviceProvider;
            this.actionService = actionService;
            this.actionStore = actionStore;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task ExecuteAsync(ResourcesResponse entitlements, IEnumerable<ResourceAction> resourceActions,
             IEnumerable<DesiredResource> desiredResources, Guid deviceUuid, Guid userUuid,
                        Guid tenantUuid, CancellationToken cancellationToken)
        {
            // Group the resource actions by Resource Type
            var resourceActionsByResourceType = resourceActions.Where(r => r != null)
                                                .OrderBy(r => ResourceTypeOrder.IndexOf(r.Type))
                                                .GroupBy(r => r.Type)
                                                .Select(l => l.Select(x => x))
                                                .ToDictionary(x => x.First().Type);

            // Results from every resource type are gathered here. Because of the sort above, a
            // type missing from ResourceTypeOrder gets IndexOf -1 and is placed before
            // TIME_WINDOW.
            var results = new List<ResourceActionResult>();

            // Loop through the grouped resource actions and execute the actions for each grouped resource types.
            foreach (var resourceAction in resourceActionsByResourceType)
            {
                // The group is turned into a list once, so the same count goes to the adapter and
                // to both log messages, even when the adapter fails.
                ReadOnlyCollection<ResourceAction> resourceActionPerResourceTypeCollection = resourceAction.Value.ToList().AsReadOnly();
                int resourceActionCount = resourceActionPerResourceTypeCollection.Count;

                // Each type runs inside its own try. An exception from getting the keyed adapter
                // or from running it is logged, and the loop moves on to the next type, so that
                // type's results are missing from the status update.
                try
                {
                    // Get the resource adapter for the resource type
                    var adapter = this.serviceProvider.GetService<IResourceAdapter>(resourceAction.Key.ToString());

                    // Execute the actions by calling ExecuteAsync(), then wait for the response
                    var resultPerResourceType = await adapter.ExecuteAsync(resourceActionPerResourceTypeCollection, deviceUuid, userUuid, entitlements.MetaData).ConfigureAwait(false);
                    // Results are added only when the adapter finishes without throwing.
                    results.AddRange(resultPerResourceType);
                    logger.LogInformation("Actions executed for the resource type {ResourceType}, for a total number of resources {Count}. Details - {@Result}", resourceAction.Key, resourceActionCount, resultPerResourceType);
                }
                // Catch block will catch all exceptions
                catch (System.Exception ex)
                {
                    logger.LogError(ex, "Actions execution failed for resource type {ResourceType}, for a total number of resources {Count}.", resourceAction.Key, resourceActionCount);
                }
            }

            // This is true when no actions were given or when every adapter failed. In that case
            // neither the action service nor the server is updated.
            if (results.Count == 0)
            {
                this.logger.LogInformation("Empty actions collection, hence skipping the update of action status");
                return;
            }

            // Update the status of the actions
            await UpdateActionStatusAsync(entitlements, desiredResources, deviceUuid, userUuid, tenantUuid, results, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Public, so a caller that already has results can record them without running any
        /// adapters. The entitlements' MetaData is read without a null check.
        /// </summary>
        public async Task UpdateActionStatusAsync(ResourcesResponse entitlements, IEnumerable<DesiredResource> desiredResources,
        Guid deviceUuid, Guid userUuid, Guid tenantUuid, IReadOnlyCollection<ResourceActionResult> resourceActionsResult,
        CancellationToken cancellationToken)
        {
            await actionService.UpdateActionsAsync(resourceActionsResult, desiredResources, deviceUuid, userUuid, tenantUuid, entitlements.MetaData, cancellationToken).ConfigureAwait(false);
            // Server overrides are only considered when the entitlements list resource actions.
            if (entitlements.ResourceActions != null)
            {
                // For example, if the entitlements list only resource A and the results cover A
                // and B, only A's result is kept for the server.
                var resourceActionResults = resourceActionsResult.Where(x => entitlements.ResourceActions.Any(a => a.ResourceUuid == x.ResourceAction.ResourceUuid)).ToList();
                if (resourceActionResults.Any())
                {
                    this.logger.LogDebug("Updating Overrides on the server for the action results - {@ResourceActionResults}", resourceActionResults);
                    // The store may remove more results before the update, and the list is
                    // replaced with what it returns.
                    resourceActionResults = (await actionStore.FilterOutActionsForServerUpdateAsync(resourceActionResults).ConfigureAwait(false)).ToList();
                    // This call runs even if the store's filter left the list empty.
                    await actionStore.UpdateActionsOnServerAsync(resourceActionResults, deviceUuid, userUuid).ConfigureAwait(false);
                }
            }
        }
    }
}
