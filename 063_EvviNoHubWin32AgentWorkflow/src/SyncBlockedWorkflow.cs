/*
 * Resumes workflows that are in Blocked status for this device, except those waiting on a deferred
 * install. A first pass loads every Blocked workflow from the provider and keeps only those with
 * no blocked step whose status code equals the DEFERRED_INSTALL value. A second pass, for each
 * kept workflow, sets its in-progress steps to Blocked and asks the engine to resume it inside a
 * logging scope keyed by workflow and device. It then publishes a sync event for that workflow.
 * The same device id from the settings is used for every workflow.
 */
namespace EvviNo.Hub.Win32Agent.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine;
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using LanvaRen.UEM.WorkflowEngine.Extensions;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Device.Management.Models;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;
    using EvviNo.Hub.Win32Agent.Workflow.Entities;
    using WorkflowStatus = LanvaRen.UEM.WorkflowEngine.WorkflowStatus;
    using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;

    /// <summary>
    /// Implements syncing for workflows with Blocked status
    /// </summary>
    public class SyncBlockedWorkflow : ISyncWorkflow
    {
        private readonly ILogger<SyncBlockedWorkflow> logger;
        private readonly IWorkflowEngine workflowEngine;
        private readonly IWorkflowProvider provider;
        private readonly IWorkflowEventPublisher workflowEventPublisher;
        private readonly IWorkflowStatusRepository workflowStatusRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncBlockedWorkflow"/> class.
        /// </summary>
        /// <param name="workflowEngine">workflow engine interface</param>
        /// <param name="provider">provider</param>
        /// <param name="logger">logger</param>
        /// <param name="workflowEventPublisher">workflowEventPublisher</param>
        /// <param name="workflowStatusRepository">workflowStatusRepository for storing and retrieving workflow status.</param>
        public SyncBlockedWorkflow(IWorkflowEngine workflowEngine, IWorkflowProvider provider, ILogger<SyncBlockedWorkflow> logger, IWorkflowEventPublisher workflowEventPublisher, IWorkflowStatusRepository workflowStatusRepository)
        {
            this.workflowEngine = workflowEngine;
            this.provider = provider;
            this.logger = logger;
            this.workflowEventPublisher = workflowEventPublisher;
            this.workflowStatusRepository = workflowStatusRepository;
        }

        /// <inheritdoc/>
        public async Task<Result<Resources>> SyncWorkflowAsync(DeviceSettings deviceSettings)
        {
            this.logger.LogInformation("Started blocked workflow sync");
            var blockedWorkflows = await this.provider.GetAllWorkflowsByStatusAsync(WorkflowStatus.Blocked).ConfigureAwait(false);

            var filteredBlockedWorkflows = new List<Core.Model.WorkflowModel>();

            // Filtering finishes for every workflow before any resume starts, so the step lookups
            // see stored state as it was before this sync changed anything.
            foreach (var workflow in blockedWorkflows)
            {
                // A Uuid or DeviceId that is not a valid GUID throws here, and the exception ends
                // the whole sync because nothing in this method catches it.
                var workflowUuid = new Guid(workflow.Uuid);
                var deviceUuid = new Guid(deviceSettings.DeviceId);
                var blockedSteps = await this.workflowStatusRepository.GetWorkflowStepsByStatusAsync(workflowUuid, deviceUuid, WorkflowStepStatus.Blocked).ConfigureAwait(false);

                // Null execution info or status info makes the comparison false, so such steps
                // never cause a skip. One blocked step with the deferred-install code is enough:
                // that workflow is neither resumed nor announced by a sync event.
                if (blockedSteps.Any((stepStatus) =>
                    stepStatus.StepExecutionInfo?.StatusInfo?.Code == WorkflowStepStatusCode.DEFERRED_INSTALL.GetValue()))
                {
                    this.logger.LogInformation("Workflow uuid {workflowUuid} with name {workflowName} has a step with deferred install, skipping sync.", workflow.Uuid, workflow.Name);
                    continue;
                }

                filteredBlockedWorkflows.Add(workflow);
            }

            foreach (var blockedWorkflow in filteredBlockedWorkflows)
            {
                var workflowUuid = Guid.Parse(blockedWorkflow.Uuid);
                var deviceUuid = Guid.Parse(deviceSettings.DeviceId);

                var logContext = WorkflowLogContext.Initialize(workflowUuid, deviceUuid);
                using (this.logger.BeginScope("WorkflowLogContext", logContext))
                {
                    // This is awaited before the resume call, so steps left in progress already
                    // carry the Blocked status when the engine resumes the workflow.
                    await this.provider.UpdateInProgressStepsToStatus(workflowUuid, deviceUuid, WorkflowStepStatus.Blocked).ConfigureAwait(false);

                    await this.workflowEngine.ResumeBlockedWorkflowAsync(workflowUuid, deviceUuid).ConfigureAwait(false);
                }

                // The event is published outside the logging scope, once per resumed workflow and
                // only after its resume has completed.
                await this.workflowEventPublisher.PublishWorkflowSyncEventAsync(deviceUuid, workflowUuid).ConfigureAwait(false);
            }

            return Result.Ok(new Resources());
        }
    }
}
