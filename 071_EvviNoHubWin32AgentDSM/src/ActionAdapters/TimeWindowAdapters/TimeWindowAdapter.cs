/*
 * Applies time window actions by splitting them into INSTALL and REMOVE groups. It passes each
 * group's resource UUIDs to the time window handler, awaiting updates before deletions, and skips
 * a handler call when its list is empty. After both calls return, every INSTALL and REMOVE action
 * receives a successful result, while actions with any other Action value get no result. An
 * exception from the handler leaves the method before any results are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.TimeWindow.ResourceHandler;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.TimeWindowAdapters
{
    /// <summary>
    ///     Class to adapt time windows actions.
    /// </summary>
    public class TimeWindowAdapter : IResourceAdapter
    {
        /// <summary>
        /// Called at most twice per batch: once with the UUIDs to update and once with those to
        /// delete.
        /// </summary>
        private readonly ITimeWindowHandler timeWindowHandler;
        private readonly ILogger<TimeWindowAdapter> logger;

        /// <summary>
        ///     Adapter for time windows actions.
        /// </summary>
        /// <param name="timeWindowHandler"></param>
        /// <param name="logger"></param>
        public TimeWindowAdapter(ITimeWindowHandler timeWindowHandler, ILogger<TimeWindowAdapter> logger)
        {
            this.timeWindowHandler = timeWindowHandler;
            this.logger = logger;
        }

        /// <summary>
        ///     Method that executes action for the time windows.
        /// </summary>
        /// <param name="resourceActions"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="userUuid"></param>
        /// <param name="resourceMetadata"></param>
        /// <returns></returns>
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions,
                                                                                   Guid deviceUuid,
                                                                                   Guid userUuid,
                                                                                   Dictionary<string, string> resourceMetadata)
        {
            logger.LogInformation($"Starts syncing time windows");
            // Grouping once lets both filters reuse the same groups. The key comparisons below are
            // exact and case-sensitive, so "install" matches neither filter.
            var resourceActionsGroup = resourceActions.GroupBy(i => i.Action).ToList();

            // Within a group, GroupBy keeps the actions in input order, and SelectMany flattens
            // that group back into a list.
            var installActions = resourceActionsGroup
                    .Where((resourceAction) => resourceAction.Key == "INSTALL")
                    .SelectMany((resourceAction) => resourceAction)
                    .ToList();

            var deleteActions = resourceActionsGroup
                    .Where((resourceAction) => resourceAction.Key == "REMOVE")
                    .SelectMany((resourceAction) => resourceAction)
                    .ToList();

            var updateResourceUuids = installActions.Select(resource => resource.ResourceUuid).ToList();
            var deleteResourceUuids = deleteActions.Select(resource => resource.ResourceUuid).ToList();

            // An empty list skips the call entirely rather than sending the handler an empty
            // batch.
            if (updateResourceUuids.Count != 0)
            {
                await timeWindowHandler.UpdateTimeWindowAsync(updateResourceUuids);
            }

            // Runs only after the update has completed. A UUID present in both lists is therefore
            // updated first and then deleted.
            if (deleteResourceUuids.Count != 0)
            {
                await timeWindowHandler.DeleteTimeWindowAsync(deleteResourceUuids);
            }
            var actionResults = new List<ResourceActionResult>();
            // Results come only from the two filtered lists: installs first, then removals, each
            // group in input order. Each result is marked IsSuccessful with SUCCESS status.
            actionResults.AddRange(installActions.Select(x => new ResourceActionResult { IsSuccessful = true, ActionStatus = ResourceActionStatus.SUCCESS, ResourceAction = x }));
            actionResults.AddRange(deleteActions.Select(x => new ResourceActionResult { IsSuccessful = true, ActionStatus = ResourceActionStatus.SUCCESS, ResourceAction = x }));
            return actionResults;
        }
    }
}
