/*
 * Resumes every workflow the provider reports in Failed status for this device. For each one, it
 * marks steps still in progress as Failed and asks the engine to resume the failed workflow inside
 * a logging scope carrying the workflow and device ids. It then publishes a sync event for that
 * workflow. Unlike the blocked sync, no workflow is filtered out first.
 */
namespace EvviNo.Hub.Win32Agent.Workflow
{
    using System;
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Device.Management.Models;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;
    using EvviNo.Hub.Win32Agent.Workflow.Entities;
    using WorkflowStatus = LanvaRen.UEM.WorkflowEngine.WorkflowStatus;
    using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;

    /// <summary>
    /// Implements syncing for workflows with Failed status
    /// </summary>
    public class SyncFailedWorkflow : ISyncWorkflow
    {
        private readonly ILogger<SyncFailedWorkflow> logger;
        private readonly IWorkflowEngine workflowEngine;
        private readonly IWorkflowProvider provider;
        private readonly IWorkflowEventPublisher workflowEventPublisher;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncFailedWorkflow"/> class.
        /// </summary>
        /// <param name="workflowEngine">workflow engine interface</param>
        /// <param name="provider">provider</param>
        /// <param name="logger">logger</param>
        /// <param name="workflowEventPublisher">workflowEventPublisher</param>
        public SyncFailedWorkflow(IWorkflowEngine workflowEngine, IWorkflowProvider provider, ILogger<SyncFailedWorkflow> logger, IWorkflowEventPublisher workflowEventPublisher)
        {
            this.workflowEngine = workflowEngine;
            this.provider = provider;
            this.logger = logger;
            this.workflowEventPublisher = workflowEventPublisher;
        }

        /// <inheritdoc/>
        public async Task<Result<Resources>> SyncWorkflowAsync(DeviceSettings deviceSettings)
        {
            this.logger.LogInformation("Started failed workflow sync");
            var failedWorkflows = await this.provider.GetAllWorkflowsByStatusAsync(WorkflowStatus.Failed);

            // Workflows are handled one at a time; a GUID parse failure or a throwing call stops
            // the loop, so later workflows are not synced in this run.
            foreach (var failedWorkflow in failedWorkflows)
            {
                var workflowUuid = Guid.Parse(failedWorkflow.Uuid);
                var deviceUuid = Guid.Parse(deviceSettings.DeviceId);

                var logContext = WorkflowLogContext.Initialize(workflowUuid, deviceUuid);
                using (this.logger.BeginScope("WorkflowLogContext", logContext))
                {
                    // Step statuses are rewritten to Failed before the resume call, so no step is
                    // still marked in progress when the engine is asked to resume.
                    await this.provider.UpdateInProgressStepsToStatus(workflowUuid, deviceUuid, WorkflowStepStatus.Failed).ConfigureAwait(false);

                    await this.workflowEngine.ResumeFailedWorkflowAsync(workflowUuid, deviceUuid).ConfigureAwait(false);
                }

                // The event follows the completed resume and sits outside the log scope.
                await this.workflowEventPublisher.PublishWorkflowSyncEventAsync(deviceUuid, workflowUuid).ConfigureAwait(false);
            }

            // The result is always Ok with an empty Resources; problems reach the caller only as
            // exceptions.
            return Result.Ok(new Resources());
        }
    }
}
