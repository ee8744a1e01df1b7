/*
 * Groups sensor actions by Action and sends each group in turn to the executor that the resolver
 * returns for ResourceType.SENSORS and that action, joining the results. If resolving or executing
 * a group throws, the error is logged with that group's actions and the loop moves on. The
 * returned list can therefore hold fewer results than there were inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory;


namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.SensorAdapters
{
    public class SensorAdapter : IResourceAdapter
    {
        private readonly ILogger<SensorAdapter> logger;
        private readonly IResolveActionExecutor actionExecutorResolver;

        public SensorAdapter(ILogger<SensorAdapter> logger, IResolveActionExecutor actionExecutorResolver)
        {
            this.logger = logger;
            this.actionExecutorResolver = actionExecutorResolver;
        }
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            var resourceActionResults = new List<ResourceActionResult>();
            // The dictionary key comes from each group's first element because the inner Select
            // hides the grouping key. For example, actions X, X, Y lead to two executor calls, the
            // first with two actions.
            var grouped = resourceActions.GroupBy(r => r.Action)
                .Select(l => l.Select(x => x)).ToDictionary(x => x.First().Action, x => x);

            // With no actions there are no groups, so an empty list returns before the resolver is
            // used.
            if (!grouped.Any())
            {
                return resourceActionResults;
            }

            foreach (var resourceAction in grouped)
            {
                try
                {
                    var actionExecutor = this.actionExecutorResolver.GetResourceActionExecutor(ResourceType.SENSORS, resourceAction.Key);
                    // Groups are awaited one after another, and each executor receives a read-only
                    // copy of its own group.
                    resourceActionResults.AddRange(await actionExecutor.ExecuteAsync(resourceAction.Value.ToList().AsReadOnly(), deviceUuid, userUuid, resourceMetadata));
                }
                catch (Exception ex)
                {
                    // The exception is logged with the group's actions, and that group's results
                    // are left out while the remaining groups continue.
                    this.logger.LogError(ex, "Error while executing the actions for the resources {@ResourceAction}.", resourceAction.Value);
                }
            }

            return resourceActionResults;
        }
    }
}
