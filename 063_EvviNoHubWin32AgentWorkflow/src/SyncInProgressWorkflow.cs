/*
 * Resumes workflows the provider reports as InProgress, which may be stuck from an earlier run.
 * Unlike the blocked and failed syncs, it rewrites no step status before resuming. It only calls
 * the engine's in-progress resume inside a per-workflow logging scope, then publishes a sync event
 * for that workflow. The device id is logged once at the start and parsed again for each workflow.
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
    /// Implements syncing for workflows with In Progress status
    /// </summary>
    public class SyncInProgressWorkflow : ISyncWorkflow
    {
        private readonly ILogger<SyncInProgressWorkflow> logger;
        private readonly IWorkflowProvider provider;
        private readonly IWorkflowEngine workflowEngine;
        private readonly IWorkflowEventPublisher workflowEventPublisher;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncInProgressWorkflow"/> class.
        /// </summary>
        /// <param name="provider">provider</param>
        /// <param name="logger">logger</param>
        /// <param name="workflowEngine">workflow engine interface</param>
        /// <param name="workflowEventPublisher">workflowEventPublisher</param>
        public SyncInProgressWorkflow(IWorkflowProvider provider, ILogger<SyncInProgressWorkflow> logger, IWorkflowEngine workflowEngine, IWorkflowEventPublisher workflowEventPublisher)
        {
            this.provider = provider;
            this.logger = logger;
            this.workflowEngine = workflowEngine;
            this.workflowEventPublisher = workflowEventPublisher;
        }

        /// <inheritdoc/>
        public async Task<Result<Resources>> SyncWorkflowAsync(DeviceSettings deviceSettings)
        {
            this.logger.LogInformation("Syncing any workflow that may be stuck in progress {DeviceId}", deviceSettings.DeviceId);

            // An empty result skips the loop, and the method still returns Ok.
            var inProgressWorkflows = await this.provider.GetAllWorkflowsByStatusAsync(WorkflowStatus.InProgress).ConfigureAwait(false);

            foreach (var inProgressWorkflow in inProgressWorkflows)
            {
                // Guid.Parse throws a FormatException for a malformed device or workflow id, which
                // ends the loop for the remaining workflows.
                var deviceUuid = Guid.Parse(deviceSettings.DeviceId);

                var workflowUuid = Guid.Parse(inProgressWorkflow.Uuid);
                var logContext = WorkflowLogContext.Initialize(workflowUuid, deviceUuid);
                using (this.logger.BeginScope("WorkflowLogContext", logContext))
                {
                    //Note: We would refrain from marking any workflow as failed from this part of the code.
                    this.logger.LogDebug("Syncing workflow that may be stuck : {workflowName} {workflowUUID}", inProgressWorkflow.Name, inProgressWorkflow.Uuid);
                    
                    // This class changes no step status itself; any status change comes from this
                    // engine call.
                    await this.workflowEngine.ResumeInProgressWorkflowAsync(workflowUuid, deviceUuid).ConfigureAwait(false);
                }

                // Publishing waits for the resume to finish and sits outside the log scope, so the
                // event is sent once per workflow.
                await this.workflowEventPublisher.PublishWorkflowSyncEventAsync(deviceUuid, workflowUuid).ConfigureAwait(false);
            }

            return Result.Ok(new Resources());
        }
    }
}
