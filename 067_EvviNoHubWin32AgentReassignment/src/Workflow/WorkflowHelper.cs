/*
 * Cleans up the workflows recorded for a previous user. Each recorded workflow status is deleted
 * for this device, its resources are processed, and conflict-resolution states sourced from that
 * workflow are removed. An inner try contains failures per workflow, so one bad entry does not
 * stop the rest. A failure while fetching the status list or the device UUID ends the whole pass
 * and is only logged.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using VELVEREN.Win32.Unified.Handlers;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.WorkflowAdapters;

namespace EvviNo.Hub.Win32Agent.Reassignment.Workflow
{
    public class WorkflowHelper : IWorkflowHelper
    {
        private readonly IWorkflowStatusProvider workflowStatusProvider;
        private readonly IWorkflowActionsHelper workflowActionsHelper;
        private readonly IWorkflowResourceActionHelper workflowResourceActionHelper;
        private readonly IConflictStateRepository conflictStateRepository;
        private readonly IUnifiedHandler handler;
        private readonly ILogger<WorkflowHelper> logger;

        public WorkflowHelper(
            IWorkflowStatusProvider workflowStatusProvider,
            IWorkflowActionsHelper workflowActionsHelper,
            IWorkflowResourceActionHelper workflowResourceActionHelper,
            IConflictStateRepository conflictStateRepository,
            IUnifiedHandler handler,
            ILogger<WorkflowHelper> logger)
        {
            this.workflowStatusProvider = workflowStatusProvider;
            this.workflowActionsHelper = workflowActionsHelper;
            this.workflowResourceActionHelper = workflowResourceActionHelper;
            this.conflictStateRepository = conflictStateRepository;
            this.handler = handler;
            this.logger = logger;
        }

        public async Task RefreshWorkflowStatusAsync()
        {
            try
            {
                var workflowsForPreviousUser = await workflowStatusProvider.GetAllWorkflowStatusAsync().ConfigureAwait(false);
                var deviceUuidValue = await handler.FetchDeviceUuidAsync().ConfigureAwait(false);
                // Guid.Parse throws on a malformed device UUID, which lands in the outer catch
                // before any workflow is touched.
                Guid deviceUuid = Guid.Parse(deviceUuidValue);

                foreach (var workflowStatus in workflowsForPreviousUser)
                {
                    // Entries whose UUID cannot be parsed or equals Guid.Empty are logged and
                    // skipped, so they never reach the delete calls.
                    if (
                        !Guid.TryParse(workflowStatus.WorkflowUuid, out var workflowUuid) ||
                        workflowUuid == Guid.Empty)
                    {
                        logger.LogError(
                            "Failed to parse workflowUuid for workflow status entry : {@workflowStatus}",
                            workflowStatus);
                        continue;
                    }

                    try
                    {
                        // The delete result is only logged; resource processing and conflict-state
                        // removal still run when it returns false.
                        bool isDeleted = await workflowActionsHelper.DeleteWorkflowAsync(workflowUuid, deviceUuid);
                        logger.LogInformation(
                            "Removing workflow {WorkflowUuid} is {Status}",
                            workflowUuid,
                            isDeleted ? "succeeded" : "failed");

                        // Remove the ConflictResolutionState
                        await workflowResourceActionHelper.ProcessAsync(workflowUuid).ConfigureAwait(false);
                        // Keeps states that have a source of type "Workflow" whose identifier
                        // parses to this UUID. An identifier that is not a GUID makes Guid.Parse
                        // throw, and the inner catch logs that for this workflow only.
                        var conflictResolutionStateList = (await conflictStateRepository.GetStateAsync(null, ResourceType.WORKFLOWS, CancellationToken.None).ConfigureAwait(false))
                            .Where(c => c.Sources.Any(s => s.Type == "Workflow" && Guid.Parse(s.SourceInfo.Identifier) == workflowUuid));
                        await conflictStateRepository.DeleteStateAsync(conflictResolutionStateList, CancellationToken.None).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // Logged with the workflow UUID, after which the loop moves on to the next
                        // status entry.
                        logger.LogError(ex, "Error while deleting workflow status for previous user. Workflow Uuid : {WorkflowUuid}", workflowUuid);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while deleting workflow status for previous user.");
            }
        }
    }
}
