/*
 * Installs or refreshes the workflows named by a batch of resource actions on this device. It
 * fetches device settings and the definitions for all requested workflows, then decides per
 * definition whether to skip a running workflow, restart an unchanged one, or remove an outdated
 * one and install the new version, using the helper for each step. Installs and restarts are
 * started as tasks keyed by workflow uuid and awaited together, and each incoming action is then
 * reported as SUCCESS or FAILED by looking up its own task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Workflow;
using EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using WorkflowResource = EvviNo.Hub.Win32Agent.Workflow.Entities.WorkflowResource;
using WorkflowStatus = LanvaRen.UEM.WorkflowEngine.WorkflowStatus;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.WorkflowAdapters
{
    public class WorkflowInstallAdapter : IResourceActionExecutor
    {
        private readonly IDefinitionProvider definitionProvider;

        private readonly IDeviceSettingsProvider deviceSettingsProvider;

        private readonly IWorkflowActionsHelper workflowActionsHelper;

        private readonly IWorkflowRepository workflowRepository;

        private readonly IWorkflowStatusRepository workflowStatusRepository;

        private readonly ILogger<WorkflowInstallAdapter> logger;

        public WorkflowInstallAdapter(
            IDefinitionProvider definitionProvider,
            IDeviceSettingsProvider deviceSettingsProvider,
            IWorkflowActionsHelper workflowActionsHelper,
            IWorkflowRepository workflowRepository,
            IWorkflowStatusRepository workflowStatusRepository,
            ILogger<WorkflowInstallAdapter> logger)
        {
            this.definitionProvider = definitionProvider;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.workflowActionsHelper = workflowActionsHelper;
            this.workflowRepository = workflowRepository;
            this.workflowStatusRepository = workflowStatusRepository;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(
            IReadOnlyCollection<ResourceAction> resourceActions,
            Guid deviceUuid,
            Guid userUuid,
            Dictionary<string, string> resourceMetadata)
        {
            // Select is deferred, so this sequence is enumerated afresh wherever it is read: by
            // the definition provider and, on failure, by the error log.
            var workflowResources = resourceActions.Select(x => new WorkflowResource { ResourceId = x.ResourceUuid });

            var workflowDeviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

            var wfDefinitionResult = await this.definitionProvider.ProvideAsync(workflowResources, workflowDeviceSettings).ConfigureAwait(false);

            // Keyed by workflow uuid, and Add throws ArgumentException if the definitions contain
            // the same uuid twice; tasks are stored unawaited, so restarts and installs run
            // concurrently while the loop continues.
            Dictionary<Guid, Task<bool>> addorUpdateWorkflowsTasks = new Dictionary<Guid, Task<bool>>();

            if (wfDefinitionResult.IsSuccess)
            {
                foreach (var wf in wfDefinitionResult.Value)
                {
                    var workflowFromDb = await this.workflowRepository.GetWorkflowAsync(wf.WorkflowUuid).ConfigureAwait(false);

                    if (workflowFromDb != null)
                    {
                        var deviceWorkflow = await this.workflowStatusRepository.GetWorkflowStatusAsync(wf.WorkflowUuid, deviceUuid).ConfigureAwait(false);

                        // A workflow with no status row, or any status other than InProgress, is
                        // restarted or replaced; an InProgress one is left alone.
                        if (deviceWorkflow == null || (deviceWorkflow != null && deviceWorkflow.Status != WorkflowStatus.InProgress))
                        {
                            // Same version means restart instead of reinstall: stored version 2
                            // with incoming 2 restarts, while stored 1 with incoming 2 deletes and
                            // falls through to a fresh install.
                            if (workflowFromDb.Version == wf.Version)
                            {
                                this.logger.LogWarning("Workflow {WorkflowUuid} already present on the device, Restarting the workflow for execution.", wf.WorkflowUuid);

                                addorUpdateWorkflowsTasks.Add(
                                    wf.WorkflowUuid,
                                    this.workflowActionsHelper.RestartWorkflowAsync(wf.WorkflowUuid, deviceUuid));
                                continue;
                            }
                            else if (workflowFromDb.Version != wf.Version)
                            {
                                this.logger.LogWarning(
                                    "Workflow {WorkflowUuid} older version is detected, deleting the older version to install the new version.",
                                    wf.WorkflowUuid);

                                // Unlike the other helper calls, the delete is awaited, so the old
                                // version is removed before the new one is registered below; its
                                // result is not checked.
                                await this.workflowActionsHelper.DeleteWorkflowAsync(wf.WorkflowUuid, deviceUuid).ConfigureAwait(false);
                            }
                        }
                        else
                        {
                            this.logger.LogWarning("Workflow {WorkflowUuid} is already InProgress, skipping execution.", wf.WorkflowUuid);

                            // Skipping counts as success, so the action reports SUCCESS even
                            // though nothing was run.
                            addorUpdateWorkflowsTasks.Add(wf.WorkflowUuid, Task.FromResult(true));
                            continue;
                        }
                    }

                    var profileRes = resourceActions.FirstOrDefault(x => x.ResourceUuid == wf.WorkflowUuid);
                    string configBundleId = string.Empty;
                    // If no matching action exists or it has no properties, the null-conditional
                    // chain leaves this null and the workflow installs without a config.
                    bool? configTryGetStatus = profileRes?.Properties?.TryGetValue("config_bundle_id", out configBundleId);

                    if (configTryGetStatus.HasValue && configTryGetStatus.Value && !string.IsNullOrWhiteSpace(configBundleId))
                    {
                        // Guid.Parse runs here before the helper is called, so a config_bundle_id
                        // that is not a GUID throws out of ExecuteAsync instead of becoming false
                        // inside the helper.
                        addorUpdateWorkflowsTasks.Add(
                            wf.WorkflowUuid,
                            this.workflowActionsHelper.FetchConfigAndRegisterWorkflowsAsync(workflowDeviceSettings, wf, Guid.Parse(configBundleId)));
                    }
                    else
                    {
                        addorUpdateWorkflowsTasks.Add(
                            wf.WorkflowUuid,
                            this.workflowActionsHelper.RegisterAndStartWorkflowAsync(workflowDeviceSettings, wf));
                    }
                }
            }
            else
            {
                this.logger.LogError("Failed to retrieve the definitions for workflows '{WorkflowUuids}'", workflowResources.Select(w => w.ResourceId));
                // When the definitions cannot be fetched, every requested action is reported
                // FAILED and nothing is installed.
                return resourceActions.Select(
                        x => new ResourceActionResult { IsSuccessful = false, ActionStatus = ResourceActionStatus.FAILED, ResourceAction = x })
                    .ToList();
            }

            // The helper methods catch their own exceptions, so these tasks normally finish with
            // true or false instead of faulting.
            await Task.WhenAll(addorUpdateWorkflowsTasks.Values.ToList()).ConfigureAwait(false);

            var result = new List<ResourceActionResult>();

            foreach (var action in resourceActions)
            {
                // An action whose workflow got no definition has no task and reports FAILED; the
                // tasks are already complete, so this await only reads their result.
                var isSuccess = addorUpdateWorkflowsTasks.TryGetValue(action.ResourceUuid, out var task) && await task.ConfigureAwait(false);

                result.Add(
                    new ResourceActionResult
                    {
                        IsSuccessful = isSuccess,
                        ActionStatus = isSuccess ? ResourceActionStatus.SUCCESS : ResourceActionStatus.FAILED,
                        ResourceAction = action
                    });
            }

            return result;
        }
    }
}
