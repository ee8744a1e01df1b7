/*
 * Runs a batch of application resource actions and reports their deployment status. The actions
 * are grouped by their action string, such as INSTALL or REMOVE. Each group goes to the executor
 * that the resolver returns for the APPS type and that action. All the results are gathered into
 * one list. A status request is then built for each result, and one more for each REMOVE action
 * that got no result, and the whole list is sent through the deployment status reporter. A group
 * whose executor fails is logged, and it adds nothing to the returned results.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory;
using ResourceActionStatus = EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities.ResourceActionStatus;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ApplicationAdapters
{
    /// <summary>
    /// Implementation of an <see cref="IResourceAdapter"/> to support the installation of applications.
    /// </summary>
    public class ApplicationAdapter : IResourceAdapter
    {
        #region --- Member Variables ---
        private readonly ILogger<ApplicationAdapter> logger;
        private readonly IResolveActionExecutor actionExecutorResolver;
        private readonly IDeploymentStatusReporter deploymentStatusReporter;
        #endregion --- Member Variables ---

        #region --- Constructors ---
        public ApplicationAdapter(ILogger<ApplicationAdapter> logger, IResolveActionExecutor actionExecutorResolver, IDeploymentStatusReporter deploymentStatusReporter)
        {
            this.logger = logger;
            this.actionExecutorResolver = actionExecutorResolver;
            this.deploymentStatusReporter = deploymentStatusReporter;
        }
        #endregion --- Constructors ---

        #region --- IResourceAdapter ---
        /// <inheritdoc/>
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            // Holds the results of all action groups, in the order the groups are enumerated.
            var resourceActionResults = new List<ResourceActionResult>();

            // Actions are set as Digital Assignment Action e.g. INSTALL, UPDATE, REMOVE.
            Dictionary<string, IEnumerable<ResourceAction>> resourceActionDictionary = resourceActions.GroupBy(r => r.Action)
                    .Select(l => l.Select(x => x)).ToDictionary(x => x.First().Action);

            // Each key is the exact action string of its group, since it is taken from the group's
            // first element. The default string comparer is case-sensitive, so "REMOVE" and
            // "remove" form separate groups and look up separate executors.
            foreach (KeyValuePair<string, IEnumerable<ResourceAction>> resourceAction in resourceActionDictionary)
            {
                try
                {
                    // If resolving the executor or running it throws, the catch below only logs
                    // the error. The loop then goes on with the next action group.
                    var resourceActionExecutor = actionExecutorResolver.GetResourceActionExecutor(ResourceType.APPS, resourceAction.Key);
                    // The group is copied into a list and wrapped as read-only to match the
                    // executor's parameter type.
                    var result = await resourceActionExecutor.ExecuteAsync(resourceAction.Value.ToList().AsReadOnly(), deviceUuid, userUuid, resourceMetadata);
                    resourceActionResults.AddRange(result);
                }
                catch (Exception ex)
                {
                    // No results are added for this group. Its REMOVE actions still get reported
                    // as UNKNOWN below, but actions of any other type go unreported.
                    logger.LogError(ex, "Error while executing the actions for the resources {@ResourceAction}.", resourceAction.Value);
                }
            }
            // The status is sent once, after every group has run. The full grouping is passed
            // along so that REMOVE actions left without a result can still be reported.
            await SendApplicationDeploymentStatus(resourceActionResults, resourceActionDictionary);

            // Holds only what the executors returned, so actions from failed groups are missing.
            return resourceActionResults;
        }
        #endregion --- IResourceAdapter ---

        #region --- Private Methods ---
        /// <summary>
        /// Maps each result to a status request: COMPLETED if it succeeded, otherwise FAILED. The
        /// name comes from the "display_name" property. Then it adds UNKNOWN entries for REMOVE
        /// actions that have no result, and sends the combined list.
        /// </summary>
        private async Task SendApplicationDeploymentStatus(IList<ResourceActionResult> resourceActionResults,IDictionary<string, IEnumerable<ResourceAction>> removeResourceActions)
        {
            var resourceStatusResult = resourceActionResults.Select(app => {
                // If "display_name" is absent, displayName keeps its default and the request
                // carries no name.
                app.ResourceAction.Properties.TryGetValue("display_name", out var displayName);
                Enum.TryParse(app.ResourceAction.Action, out ResourceActionType resourceActionType);
                return new ResourceStatusRequestV1Model
                {
                    Action = app.ResourceAction.Action.ToEnum<ResourceActionType>(),
                    Name = displayName,
                    Type = SupportedResourceType.APPS,
                    ResourceUuid = app.ResourceAction.ResourceUuid,
                    ResourceActionStatus = app.IsSuccessful ? ResourceActionStatus.COMPLETED : ResourceActionStatus.FAILED
                };
            }).ToList();
            // The lookup uses the exact key "REMOVE", so only that spelling of the action gets
            // UNKNOWN entries.
            if (removeResourceActions.TryGetValue("REMOVE", out var removeResourceAction))
            {
                var removeActionResult = resourceActionResults.Where(rar => rar.ResourceAction.Action == "REMOVE");
                // Keeps the REMOVE actions whose ResourceUuid appears in no REMOVE result. For
                // example, if actions A and B were sent but only A came back, B is reported
                // UNKNOWN. If the executor threw, both A and B are reported UNKNOWN.
                var removeActions = removeResourceAction
                    .Where(ra => removeActionResult.All(rar => rar.ResourceAction.ResourceUuid != ra.ResourceUuid));
                resourceStatusResult.AddRange(removeActions.Select(app => {
                    app.Properties.TryGetValue("display_name", out var displayName);
                    return new ResourceStatusRequestV1Model
                    {
                        Action = app.Action.ToEnum<ResourceActionType>(),
                        Name = displayName,
                        Type = SupportedResourceType.APPS,
                        ResourceUuid = app.ResourceUuid,
                        ResourceActionStatus = ResourceActionStatus.UNKNOWN
                    };
                }).ToList());
            }             

            // ConfigureAwait(false) lets the rest of the method continue without returning to the
            // captured synchronization context.
            await deploymentStatusReporter.SendStatus(resourceStatusResult).ConfigureAwait(false);

        }
        #endregion --- Private Methods ---
    }
}
