/*
 * Splits a batch of workflow resource actions by action kind and hands each group to the executor
 * resolved for that kind, collecting all their results into one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.WorkflowAdapters
{
    public class WorkflowAdapter : IResourceAdapter
    {
        private readonly IResolveActionExecutor actionExecutorResolver;

        public WorkflowAdapter(
            IResolveActionExecutor actionExecutorResolver)
        {
            this.actionExecutorResolver = actionExecutorResolver;
        }

        /// <summary>
        /// Resolves the action to be performed and calls the respective action executor
        /// </summary>
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(
            IReadOnlyCollection<ResourceAction> resourceActions,
            Guid deviceUuid,
            Guid userUuid,
            Dictionary<string, string> resourceMetadata)
        {
            var result = new List<ResourceActionResult>();

            // GroupBy yields unique keys, so ToDictionary cannot hit a duplicate key, and each
            // group keeps the input order: actions X on A, Y on B, X on C become X: [A, C] and Y:
            // [B].
            var actionGroups = resourceActions.GroupBy(r => r.Action).Select(l => l.Select(x => x)).ToDictionary(x => x.First().Action);

            foreach (var groupedActions in actionGroups)
            {
                var actionExecutor = this.actionExecutorResolver.GetResourceActionExecutor(ResourceType.WORKFLOWS, groupedActions.Key);
                // Groups are awaited one after another, not concurrently, and an exception from an
                // executor escapes this method and drops the results already gathered.
                result.AddRange(await actionExecutor.ExecuteAsync(groupedActions.Value.ToList().AsReadOnly(), deviceUuid, userUuid, resourceMetadata));
            }

            return result;
        }
    }
}
