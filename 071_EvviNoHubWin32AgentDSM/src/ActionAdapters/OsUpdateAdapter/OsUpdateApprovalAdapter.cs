/*
 * Routes a batch of OS update resource actions to per-action executors. Actions are grouped by
 * their Action value, an executor is resolved for the OSUPDATE resource type and that action, and
 * each group's results are appended to one list. A group that throws is logged and skipped, so the
 * other groups still run.
 */
namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.OsUpdateAdapter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory;

    public class OsUpdateApprovalAdapter : IResourceAdapter
    {
        private readonly ILogger<OsUpdateApprovalAdapter> logger;
        private readonly IResolveActionExecutor actionExecutorResolver;

        public OsUpdateApprovalAdapter(ILogger<OsUpdateApprovalAdapter> logger, IResolveActionExecutor actionExecutorResolver)
        {
            this.logger = logger;
            this.actionExecutorResolver = actionExecutorResolver;
        }

        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            var result = new List<ResourceActionResult>();

            // Each distinct Action becomes one dictionary entry keyed by that action, so keys
            // cannot collide. Example: two installs and one uninstall give two entries, holding
            // two actions and one action.
            var actionGroups = resourceActions.GroupBy(r => r.Action)
                                                        .Select(l => l.Select(x => x))
                                                        .ToDictionary(x => x.First().Action);
            if (actionGroups.Any())
            {
                foreach (var resourceAction in actionGroups)
                {
                    try
                    {
                        var actionExecutor = this.actionExecutorResolver.GetResourceActionExecutor(ResourceType.OSUPDATE, resourceAction.Key);
                        result.AddRange(await actionExecutor.ExecuteAsync(resourceAction.Value.ToList().AsReadOnly(), deviceUuid, userUuid, resourceMetadata));
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the resolver or the executor land here. That group adds
                        // no results, so the returned list can be shorter than the input.
                        this.logger.LogError(ex, "Error while executing the actions for the resources {@ResourceAction}.", resourceAction.Value);
                    }
                }
            }

            return result;
        }
    }
}
