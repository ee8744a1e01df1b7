/*
 * Carries out the workflow lifecycle steps used by the install adapter: fetching and saving a
 * workflow's config, registering it with the workflow engine, subscribing its trigger events in
 * the system process over IPC, starting or restarting it, and removing it again. The public
 * methods catch and log their own exceptions, and those returning bool report failure as false
 * instead of throwing. Installing with a config either starts the workflow at once or only
 * subscribes it to its triggers, while installing without one registers and starts it right away.
 * Deletion clears subscription, scripts, config, schedule and engine state in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Workflow;
using EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;
using Task = System.Threading.Tasks.Task;
using WorkflowDefinition = EvviNo.Hub.Win32Agent.Workflow.WorkflowDefinition;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.WorkflowAdapters
{
    using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample;

    public class WorkflowActionsHelper : IWorkflowActionsHelper
    {
        private readonly IWorkflowConfigProvider workflowConfigProvider;

        /// <summary>
        /// Stores workflow configs: written when a config is fetched, removed per workflow on
        /// delete, and listed to find the workflows for DeleteAllWorkflowsAsync.
        /// </summary>
        private readonly IWorfklowConfigRepositoryAsync workflowConfigDbProvider;

        private readonly IWorkflowEngine workflowEngine;

        /// <summary>
        /// Sends IPC requests to the system process to subscribe or unsubscribe a workflow's
        /// trigger events.
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        /// <summary>
        /// Used only on delete, to remove the workflow's entry from the scheduler.
        /// </summary>
        private readonly IScheduler scheduler;

        private readonly ILogger<WorkflowActionsHelper> logger;

        private readonly IWorkflowEventPublisher workflowEventPublisher;

        private readonly IHandleScriptData scriptDataHandler;

        public WorkflowActionsHelper(
            IWorkflowConfigProvider workflowConfigProvider,
            IWorfklowConfigRepositoryAsync workflowConfigDbProvider,
            IWorkflowEngine workflowEngine,
            IIpcHelper ipcHelper,
            IScheduler scheduler,
            ILogger<WorkflowActionsHelper> logger,
            IWorkflowEventPublisher workflowEventPublisher,
            IHandleScriptData scriptDataHandler)
        {
            this.workflowEngine = workflowEngine;
            this.workflowConfigProvider = workflowConfigProvider;
            this.workflowConfigDbProvider = workflowConfigDbProvider;
            this.ipcHelper = ipcHelper;
            this.scheduler = scheduler;
            this.logger = logger;
            this.workflowEventPublisher = workflowEventPublisher;
            this.scriptDataHandler = scriptDataHandler;
        }

        /// <summary>
        /// Returns true when the workflow was registered and subscribed to its triggers, the
        /// engine's start result when it is started at once, and false when no config comes back or
        /// any step throws; a null config skips the block below and reaches the failure log.
        /// </summary>
        public async Task<bool> FetchConfigAndRegisterWorkflowsAsync(Device.Management.Models.DeviceSettings deviceSettings, WorkflowDefinition definition, Guid configBundleId)
        {
            try
            {
                WorkflowConfig wfConfig = await this.workflowConfigProvider.ProvideAsync(definition.WorkflowUuid, configBundleId, deviceSettings).ConfigureAwait(false);

                this.logger.LogInformation("Config fetched for the workflow {WorkflowUuid} - {@WorkflowConfig}", definition.WorkflowUuid, wfConfig);

                if (wfConfig != null)
                {
                    // The config is saved before registration, so it stays stored even if
                    // registration or subscription later throws.
                    await this.workflowConfigDbProvider.SaveWorkflowConfigAsync(wfConfig).ConfigureAwait(false);

                    if (wfConfig.Triggers.Any())
                    {
                        await this.workflowEngine.RegisterWorkflowAsync(
                                                     new WorkflowRequest
                                                     {
                                                         Definition = definition.Payload,
                                                         WorkflowName = definition.Name,
                                                         WorkflowUuid = definition.WorkflowUuid,
                                                         Version = definition.Version,
                                                         Type = definition.Type
                                                     }).ConfigureAwait(false);
                        
                        // The workflow is started here only when no trigger is schedule-based;
                        // with any Schedule or ScheduleAndEvent trigger the code goes to the plain
                        // subscription below and returns true without starting.
                        if (!wfConfig.Triggers.Any(x => x.TriggerType == TriggerType.Schedule || x.TriggerType == TriggerType.ScheduleAndEvent))
                        {
                            // Example: triggers [Event with RunImmediately] subscribe and then
                            // start, returning the start result; triggers [Event without
                            // RunImmediately] or [Schedule] only subscribe and return true.
                            if (wfConfig.Triggers.Any(a => (a.TriggerType == TriggerType.Event || a.TriggerType == TriggerType.ScheduleAndEvent)
                                                           && a.TriggerEventValue == TriggerEvent.RunImmediately))
                            {
                                this.logger.LogInformation("RunImmediately configured for workflow with Events, Trigger workflow execution - {WorkflowUuid}", definition.WorkflowUuid);
                                // The subscription is awaited before the start, so it has
                                // completed by the time the engine run begins.
                                await
                                          this.ipcHelper.DelegateToSystemProcessIpcAsync(
                                              new IpcEntity { IpcTypes = IpcTypes.SubscribeTriggerEvents, RequestObject = definition.WorkflowUuid }).ConfigureAwait(false);
                                return await this.workflowEngine.StartWorkflowAsync(definition.WorkflowUuid, Guid.Parse(deviceSettings.DeviceId)).ConfigureAwait(false);
                            }
                        }

                        await
                                  this.ipcHelper.DelegateToSystemProcessIpcAsync(
                                      new IpcEntity { IpcTypes = IpcTypes.SubscribeTriggerEvents, RequestObject = definition.WorkflowUuid }).ConfigureAwait(false);
                        return true;
                    }
                    else
                    {
                        this.logger.LogInformation("There are no triggers defined for the workflow {WorkflowUuid} with Config {ConfigBundleId}", definition.WorkflowUuid, configBundleId);
                        // With no triggers nothing is subscribed; the workflow is registered and
                        // started at once and that result is returned.
                        return await this.RegisterAndStartWorkflowAsync(deviceSettings, definition).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception control falls through to the failure log below, so the error
                // is logged twice and false is returned.
                this.logger.LogError(ex, "Exception saving workflow");
            }

            this.logger.LogError("Failed to obtain config for the {WorkflowUuid} and {ConfigBundleId}", definition.WorkflowUuid, configBundleId);
            return false;
        }

        /// <summary>
        /// Registers the definition and starts it on this device, returning the engine's start
        /// result; a DeviceId that is not a GUID makes Guid.Parse throw, which is logged and gives
        /// false.
        /// </summary>
        public async Task<bool> RegisterAndStartWorkflowAsync(Device.Management.Models.DeviceSettings deviceSettings, WorkflowDefinition definition)
        {
            try
            {
                var workflowUuid = definition.WorkflowUuid;
                var deviceUuid = Guid.Parse(deviceSettings.DeviceId);

                // Log entries written through this logger inside the using block carry the
                // workflow and device ids from this scope.
                IList<KeyValuePair<string, string>> loggingScope = WorkflowLogContext.Initialize(workflowUuid, deviceUuid);

                using (this.logger.BeginScope("WorkflowLogContext", loggingScope))
                {
                    // Registration is awaited before the start, which refers to the workflow only
                    // by its uuid.
                    await this.workflowEngine.RegisterWorkflowAsync(
                                                 new WorkflowRequest
                                                 {
                                                     Definition = definition.Payload,
                                                     WorkflowName = definition.Name,
                                                     WorkflowUuid = definition.WorkflowUuid,
                                                     Version = definition.Version,
                                                     Type = definition.Type
                                                 }).ConfigureAwait(false);

                    return await this.workflowEngine.StartWorkflowAsync(workflowUuid, deviceUuid).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception registering and starting workflow");
            }

            return false;
        }

        /// <summary>
        /// Restarts the workflow under the same logging scope; the engine's result is returned and
        /// an exception gives false.
        /// </summary>
        public async Task<bool> RestartWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
        {
            try
            {
                IList<KeyValuePair<string, string>> loggingScope = WorkflowLogContext.Initialize(workflowUuid, deviceUuid);

                using (this.logger.BeginScope("WorkflowLogContext", loggingScope))
                {
                    return await this.workflowEngine.RestartWorkflowAsync(workflowUuid, deviceUuid).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception restarting workflow {WorkflowUuid}", workflowUuid);
            }

            return false;
        }

        /// <summary>
        /// Steps run one after another, so if one throws the later ones are skipped, an error event
        /// is published and false is returned.
        /// </summary>
        public async Task<bool> DeleteWorkflowAsync(Guid workflowUuid, Guid deviceUuid)
        {
            try
            {
                await
                          this.ipcHelper.DelegateToSystemProcessIpcAsync(
                              new IpcEntity { IpcTypes = IpcTypes.UnSubscribeTriggerEvents, RequestObject = workflowUuid.ToString() })
                      .ConfigureAwait(false);

                await this.scriptDataHandler.DeleteScriptsForWorkflowAsync(workflowUuid).ConfigureAwait(false);

                await this.workflowConfigDbProvider.DeleteWorkflowConfigAsync(workflowUuid).ConfigureAwait(false);

                await this.scheduler.RemoveAsync(workflowUuid).ConfigureAwait(false);

                // The Delete event is published only when the engine reports success; a false
                // result is returned with no event or log.
                var result = await this.workflowEngine.DeleteWorkflowAsync(workflowUuid, deviceUuid).ConfigureAwait(false);

                if (result)
                {
                    await this.workflowEventPublisher.PublishWorkflowEventAsync(
                                  new WorkflowEvent { EventType = WorkflowEventType.Delete, WorkflowUuid = workflowUuid }).ConfigureAwait(false);

                    this.logger.LogDebug("Deleted workflow {WorkflowUuid}", workflowUuid);
                }

                return result;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception deleting starting workflows {WorkflowUuid}", workflowUuid);
                await this.workflowEventPublisher.PublishWorkflowErrorEventAsync().ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Deletes each workflow that has a stored config, one at a time, so workflows without a
        /// config are not reached; DeleteWorkflowAsync turns most failures into false, so one
        /// failed workflow does not stop the loop, and its result is ignored here.
        /// </summary>
        public async Task DeleteAllWorkflowsAsync(Guid deviceUuid)
        {
            try
            {
                var wfConfigs = await this.workflowConfigDbProvider.LoadAllConfigAsync().ConfigureAwait(false);

                foreach (var wfConfig in wfConfigs)
                {
                    await this.DeleteWorkflowAsync(wfConfig.WorkflowUuid, deviceUuid).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occure while trying to delete all the workflows");
            }
        }
    }
}
