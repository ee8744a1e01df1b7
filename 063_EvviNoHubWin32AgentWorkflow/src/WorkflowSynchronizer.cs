namespace EvviNo.Hub.Win32Agent.Workflow
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Task = System.Threading.Tasks.Task;
    using LanvaRen.UEM.CorrelationManager.Correlator;
    using LanvaRen.UEM.WorkflowEngine.Entity;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Device.Management.Models;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;
    using EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator;
    using EvviNo.Hub.Win32Agent.Workflow.Entities;
    using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;

    /// <summary>
    /// Workflow synchronizer for Workflow related operations
    /// </summary>
    public class WorkflowSynchronizer : ISyncWorkflow
    {
        private readonly IMetadataProviderFactory metadataProviderFactory;
        private readonly IDesiredStateCalculator desiredStateCalculator;
        private readonly IWorkflowEngine workflowEngine;
        private readonly IDefinitionProvider definitionProvider;
        private readonly ILogger<WorkflowSynchronizer> logger;
        private readonly IScheduler scheduler;
        private readonly IAccessTokenProvider accessTokenProvider;
        private readonly IWorkflowEventPublisher workflowEventPublisher;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowSynchronizer"/> class.
        /// </summary>
        /// <param name="metadataProviderFactory">Meta data provider factory instance</param>
        /// <param name="desiredStateCalculator">Desired state calculator instance</param>
        /// <param name="workflowEngine"> Workflow Engine Instance for Start/Schedule/Cancel/Delete Workflow</param>
        /// <param name="definitionProvider"> Definition provider Instance to provide Workflow Definitions</param>
        /// <param name="correlatorProvider"> correlatorProvider Instance to provide Correaltor information</param>
        /// <param name="logger"> logger instance </param>
        /// <param name="scheduler"> scheduler Instance</param>
        /// <param name="accessTokenProvider"> accessToke provider</param>
        /// <param name="workflowEventPublisher">Workflow Event Publisher</param>
        public WorkflowSynchronizer(
            IMetadataProviderFactory metadataProviderFactory,
            IDesiredStateCalculator desiredStateCalculator,
            IWorkflowEngine workflowEngine,
            IDefinitionProvider definitionProvider,
            ICorrelatorProvider correlatorProvider,
            ILogger<WorkflowSynchronizer> logger,
            IScheduler scheduler,
            IAccessTokenProvider accessTokenProvider,
            IWorkflowEventPublisher workflowEventPublisher)
        {
            this.metadataProviderFactory = metadataProviderFactory;
            this.desiredStateCalculator = desiredStateCalculator;
            this.workflowEngine = workflowEngine;
            this.definitionProvider = definitionProvider;
            this.logger = logger;
            this.scheduler = scheduler;
            this.accessTokenProvider = accessTokenProvider;
            this.workflowEventPublisher = workflowEventPublisher;
        }

        /// <summary>
        /// Entitlement - This will sync <see cref="Response{Workflow}"/> to Apply Desired State Configuration
        /// and generate Parallel tasks for
        /// Delete scenario;
        ///     - delete directly
        ///     - publish a workflow sync event
        ///     - publish a delete workflow-event
        /// Changed workflow
        ///     - delete, publish a delete workflow-event and remove the schedule
        ///     - register definition and start workflow
        ///     - publish a workflow sync event
        /// New workflow
        ///     - register definition
        ///     - Start workflow
        ///     - publish a workflow sync event
        /// </summary>
        /// <returns>Status Of Sync Response</returns> 
        public async Task<Result<Resources>> SyncWorkflowAsync(DeviceSettings deviceSettings)
        {
            using var logScope = this.logger.BeginCorrelationIdScope();
            
            this.logger.LogInformation("Started workflow sync");
            var entitlementStateProvider = this.metadataProviderFactory.Create(MetadataProviderType.Entitlement);
            var currentStateProvider = this.metadataProviderFactory.Create(MetadataProviderType.CurrentState);

            Result<Resources> workflowEntitlement = await entitlementStateProvider.ProvideAsync(deviceSettings).ConfigureAwait(false);
            Result<Resources> currentState = await currentStateProvider.ProvideAsync(deviceSettings).ConfigureAwait(false);

            if (workflowEntitlement.IsSuccess && currentState.IsSuccess)
            {
                await this.accessTokenProvider.SaveTokenAsync(workflowEntitlement.Value.AccessToken).ConfigureAwait(false);
                DesiredState desiredState = this.desiredStateCalculator.CalculateDesiredState(workflowEntitlement.Value.Workflows, currentState.Value.Workflows);

                // Using linq to get the unique Ids and single entry for Workflows (merge equal workflow ids)
                var addOrUpdateList = desiredState.NewWorkflow.Concat(desiredState.Changed).GroupBy(d => d.ResourceId).Select(g => g.First()).ToList();

                // Define a Task List for Workflow(s)
                List<Task> addorUpdateWorkflowsTasks = new List<Task>();

                if (addOrUpdateList.Count > 0)
                {
                    // Fetch the WorkflowDefinition for new workflows and update
                    var definitions = await this.definitionProvider.ProvideAsync(addOrUpdateList, deviceSettings).ConfigureAwait(false);

                    if (definitions.IsSuccess)
                    {
                        var newWorkflowDefinitions = definitions.Value.Where(d => desiredState.NewWorkflow.Any(ds => ds.ResourceId == d.WorkflowUuid));
                        var updateWorkflowDefinitions = definitions.Value.Where(d => desiredState.Changed.Any(ds => ds.ResourceId == d.WorkflowUuid && ds.Version == d.Version));

                        // Spawning a new task for register/Start All the New Workflows.
                        addorUpdateWorkflowsTasks.AddRange(newWorkflowDefinitions.Select(async definition =>
                        {
                            var deviceUuid = Guid.Parse(deviceSettings.DeviceId);
                            await this.RegisterAndStartWorkflowAsync(deviceUuid, definition).ConfigureAwait(false);
                            await this.workflowEventPublisher.PublishWorkflowSyncEventAsync(deviceUuid, definition.WorkflowUuid).ConfigureAwait(false);
                        }));

                        // Spawning a new task for Delete and Register/Start Changed Workflows
                        addorUpdateWorkflowsTasks.AddRange(updateWorkflowDefinitions.Select(async definition =>
                        {
                            var deviceUuid = Guid.Parse(deviceSettings.DeviceId);
                            await this.DeleteRegisterAndStartWorkflowAsync(deviceUuid, definition).ConfigureAwait(false);
                            await this.workflowEventPublisher.PublishWorkflowSyncEventAsync(deviceUuid, definition.WorkflowUuid).ConfigureAwait(false);
                        }));                      
                    }
                    else
                    {
                        this.logger.LogError("Failed to retrieve the definitions for workflows '{WorkflowUuids}'", addOrUpdateList.Select(d => d.ResourceId));
                    }
                }

                var deviceUuid = Guid.Parse(deviceSettings.DeviceId);

                // Parallel Delete Workflows to save time
                await Task.WhenAll(
                    desiredState.Obsolete.Select(async workflowToBeDeleted =>
                    {
                        await this.workflowEngine.DeleteWorkflowAsync(workflowToBeDeleted.ResourceId, deviceUuid).ConfigureAwait(false);
                        await this.workflowEventPublisher.PublishWorkflowSyncEventAsync(deviceUuid, workflowToBeDeleted.ResourceId).ConfigureAwait(false);
                    })
                    .ToList())
                    .ConfigureAwait(false);

                await Task.WhenAll(addorUpdateWorkflowsTasks).ConfigureAwait(false);

                await this.PublishWorkflowDeleteEventAsync(desiredState.Obsolete.Select(r => r.ResourceId).ToList()).ConfigureAwait(false);
            }
            else
            {
                this.logger.LogError("Workflows synchronization failed. Workflow entitlement evaluation from server is {ServerState} with current state evaluation is {CurrentState}", workflowEntitlement.IsSuccess, currentState.IsSuccess);
            }

            return workflowEntitlement;
        }

        /// <summary>
        /// PublishWorkflowDeleteEventAsync publish delete event for the workflow
        /// </summary>
        /// <param name="workflowUuids">workflow uuids</param>
        /// <returns>task instance to Await</returns>
        private async Task PublishWorkflowDeleteEventAsync(IEnumerable<Guid> workflowUuids)
        {
            foreach (Guid workflowUuid in workflowUuids)
            {
                WorkflowEvent workflowEvent = new WorkflowEvent()
                {
                    WorkflowUuid = workflowUuid,
                    EventType = WorkflowEventType.Delete
                };
                await this.workflowEventPublisher.PublishWorkflowEventAsync(workflowEvent).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// API to delete, register and start the workflow
        /// </summary>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="definition">definition<see cref="WorkflowDefinition"/></param>
        /// <returns>Task instance</returns>
        private async Task DeleteRegisterAndStartWorkflowAsync(Guid deviceUuid, WorkflowDefinition definition)
        {
            IList<KeyValuePair<string, string>> workflowLogContexts = WorkflowLogContext.Initialize(definition.WorkflowUuid, deviceUuid, null);
            using (this.logger.BeginScope(nameof(WorkflowLogContext), workflowLogContexts))
            {
                await this.workflowEngine.DeleteWorkflowAsync(definition.WorkflowUuid, deviceUuid).ConfigureAwait(false);
                await this.PublishWorkflowDeleteEventAsync(new List<Guid> { definition.WorkflowUuid }).ConfigureAwait(false);
                await this.scheduler.RemoveAsync(definition.WorkflowUuid).ConfigureAwait(false);
                await this.RegisterAndStartWorkflowAsync(deviceUuid, definition).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// API To register and start the workflow via workflow engine
        /// </summary>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="definition">definition <see cref="WorkflowDefinition"/></param>
        /// <returns>Task instance</returns>
        private async Task RegisterAndStartWorkflowAsync(Guid deviceUuid, WorkflowDefinition definition)
        {
            IList<KeyValuePair<string, string>> workflowLogContexts = WorkflowLogContext.Initialize(definition.WorkflowUuid, deviceUuid, null);
            using (this.logger.BeginScope(nameof(WorkflowLogContext), workflowLogContexts))
            {
                await this.workflowEngine.RegisterWorkflowAsync(new WorkflowRequest()
                {
                    Definition = definition.Payload,
                    WorkflowName = definition.Name,
                    WorkflowUuid = definition.WorkflowUuid,
                    Version = definition.Version,
                    Type = definition.Type
                }).ConfigureAwait(false);

                this.logger.LogInformation("Starting workflow {WorkflowName} with workflow uuid {WorkflowUuid}", definition.Name, definition.WorkflowUuid);
                await this.workflowEngine.StartWorkflowAsync(definition.WorkflowUuid, deviceUuid).ConfigureAwait(false);
            }
        }
    }
}
