/*
 * Removes workflows from a device for a batch of resource actions and returns one result per
 * action, in input order. Workflow statuses are read once up front. Then, for each action, the
 * workflow is deleted, its stored resource actions are run and cleared through the resource action
 * helper, and the user's and device's conflict states that name the workflow as a source are
 * deleted. After the loop, a selective Delete status for every processed workflow is sent together
 * with the statuses read up front.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using Core.Provider;
using EvviNo.Hub.Win32Agent.Common;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.WorkflowAdapters
{
    public class WorkflowRemoveAdapter : IResourceActionExecutor
    {
        private readonly IWorkflowActionsHelper workflowActionsHelper;
        private readonly ILogger<WorkflowRemoveAdapter> logger;
        private readonly IWorkflowSampleProcessor workflowSampleProcessor;
        private readonly IWorkflowStatusProvider workflowStatusProvider;
        private readonly IWorkflowResourceActionHelper workflowResourceActionHelper;
        private readonly IConflictStateRepository conflictStateRepository;

        public WorkflowRemoveAdapter(IWorkflowActionsHelper workflowActionsHelper, ILogger<WorkflowRemoveAdapter> logger, IWorkflowSampleProcessor workflowSampleProcessor, IWorkflowStatusProvider workflowStatusProvider, IWorkflowResourceActionHelper workflowResourceActionHelper, IConflictStateRepository conflictStateRepository)
        {
            this.workflowActionsHelper = workflowActionsHelper;
            this.logger = logger;
            this.workflowSampleProcessor = workflowSampleProcessor;
            this.workflowStatusProvider = workflowStatusProvider;
            this.workflowResourceActionHelper = workflowResourceActionHelper;
            this.conflictStateRepository = conflictStateRepository;
        }

        /// <inheritDoc />
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            var result = new List<ResourceActionResult>();

            // Read before any deletion, so the later selective send gets the statuses as they were
            // before removal.
            var workflowStatuses = await workflowStatusProvider.GetAllWorkflowStatusAsync();

            foreach (var action in resourceActions)
            {
                // A failed delete only marks this result as failed; the cleanup steps below still
                // run for the action.
                var isSuccessful = await workflowActionsHelper.DeleteWorkflowAsync(action.ResourceUuid, deviceUuid);

                logger.LogInformation("Removing workflow {WorkflowUuid} is {Status}", action.ResourceUuid, isSuccessful ? "succeeded" : "failed");

                // Runs and clears the workflow's stored resource actions, and its return value is
                // ignored. An exception here ends the whole batch, since nothing catches it.
                await workflowResourceActionHelper.ProcessAsync(action.ResourceUuid).ConfigureAwait(false);

                // Per action, fetches PROFILES conflict states for this user, device and the fixed
                // tenant. Only those with a source of type "Workflow" whose identifier parses to
                // this workflow's UUID are kept, and Guid.Parse throws on a malformed identifier.
                var conflictStatesToDelete = (await conflictStateRepository.GetStateAsync(new QueryFilterAttributeModel
                {
                    UserUuid = userUuid,
                    DeviceUuid = deviceUuid,
                    TenantUuid = EvviNo.Hub.Common.Constants.TenantUuid
                }, ResourceType.PROFILES, CancellationToken.None).ConfigureAwait(false))
                .Where(c => c.Sources.Any(s => s.Type == "Workflow" && Guid.Parse(s.SourceInfo.Identifier) == action.ResourceUuid));

                // The filtered sequence is lazy, so the predicate runs when DeleteStateAsync
                // enumerates it.
                await conflictStateRepository.DeleteStateAsync(conflictStatesToDelete, CancellationToken.None).ConfigureAwait(false);

                result.Add(new ResourceActionResult
                {
                    ResourceAction = action,
                    IsSuccessful = isSuccessful,
                    ActionStatus = isSuccessful ? ResourceActionStatus.SUCCESS : ResourceActionStatus.FAILED,
                });
            }

            // An empty input yields an empty list, and nothing is sent.
            if (result?.Count > 0)
            {
                // Each result is reported with the Delete operation, including those whose
                // deletion failed.
                await workflowSampleProcessor.SendSelectiveAsync(deviceUuid, result.Select(x => new WorkflowSelectiveStatusRequest { WorkflowUuid = x.ResourceAction.ResourceUuid.ToString(), Operation = WorkflowStatusOperation.Delete.ToString() }).ToList(), workflowStatuses).ConfigureAwait(false);
            }

            return result;
        }
    }
}
