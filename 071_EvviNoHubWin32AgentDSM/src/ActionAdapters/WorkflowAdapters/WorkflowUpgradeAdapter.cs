/*
 * Upgrades workflows on a device by deleting them and re-registering them from freshly fetched
 * definitions. Device settings are read and definitions are requested for all actions at once; if
 * that request fails, every action is reported unsuccessful. Definitions whose version differs
 * from the action's "version" property are skipped. For each remaining definition, matching
 * conflict states are deleted, the workflow is deleted, and re-registration is started, with a
 * config bundle or without one depending on the "config_bundle_id" property. All registration
 * tasks are awaited together before one result per input action is built, in input order.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Common = EvviNo.Hub.Win32Agent.Common;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow;
using WorkflowResource = EvviNo.Hub.Win32Agent.Workflow.Entities.WorkflowResource;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.WorkflowAdapters
{
    public class WorkflowUpgradeAdapter : IResourceActionExecutor
    {
        private readonly IDefinitionProvider definitionProvider;

        private readonly IDeviceSettingsProvider deviceSettingsProvider;

        private readonly IWorkflowActionsHelper workflowActionsHelper;

        private readonly ILogger<WorkflowUpgradeAdapter> logger;

        private readonly IConflictStateRepository conflictStateRepository;

        public WorkflowUpgradeAdapter(IDefinitionProvider definitionProvider, IDeviceSettingsProvider deviceSettingsProvider, IWorkflowActionsHelper workflowActionsHelper, ILogger<WorkflowUpgradeAdapter> logger, IConflictStateRepository conflictStateRepository)
        {
            this.definitionProvider = definitionProvider;

            this.deviceSettingsProvider = deviceSettingsProvider;

            this.workflowActionsHelper = workflowActionsHelper;

            this.logger = logger;

            this.conflictStateRepository = conflictStateRepository;
        }

        /// <inheritDoc />
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            this.logger.LogDebug("Starting ExecuteAsync with {ResourceActionCount} resource actions for device {DeviceUuid} and user {UserUuid}", resourceActions.Count, deviceUuid, userUuid);

            // Lazy projection, re-evaluated each time it is enumerated, including by the error log
            // below.
            IEnumerable<WorkflowResource> workflowResources = resourceActions.Select(action => new WorkflowResource { ResourceId = action.ResourceUuid });

            var workflowDeviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

            var definitionsResult = await this.definitionProvider.ProvideAsync(workflowResources, workflowDeviceSettings).ConfigureAwait(false);

            if (!definitionsResult.IsSuccess)
            {
                this.logger.LogError("Failed to retrieve the definitions for workflows '{WorkflowUuids}'", workflowResources.Select(w => w.ResourceId));

                // Every action is reported unsuccessful. ActionStatus is not set on this path,
                // unlike the other failure results, which set FAILED.
                return resourceActions.Select(x => new ResourceActionResult { IsSuccessful = false, ResourceAction = x }).ToList();
            }

            // Synchronous call returning the UUIDs of definitions whose version disagrees with the
            // requested one.
            var workflowsWithVersionMismatch = GetWorkflowsWithVersionMisMatchAsync(resourceActions, definitionsResult);

            // Lazy filter, enumerated once by Count() in the log and again by the loop below.
            var validWorkflowDefinitions = definitionsResult.Value.Where(wf => !workflowsWithVersionMismatch.Contains(wf.WorkflowUuid));

            this.logger.LogDebug("DSM evaluated versions for Workflows - Matching Count:{ValidCount} and Mismatch Count: {MismatchCount}", validWorkflowDefinitions.Count(), workflowsWithVersionMismatch.Count());

            // Keyed by workflow UUID so outcomes can be matched back to actions. Add throws
            // ArgumentException if two definitions share a UUID.
            var upgradeWorkflowsTasks = new Dictionary<Guid, Task<bool>>();

            foreach (var wf in validWorkflowDefinitions)
            {
                this.logger.LogDebug("Processing Workflow:{WorkflowUuid} for Version:{Version}", wf.WorkflowUuid, wf.Version);

                // Same cleanup as on removal: PROFILES conflict states for this user, device and
                // tenant whose "Workflow" source identifier parses to this UUID. Guid.Parse throws
                // on a malformed identifier.
                var conflictStatesToDelete = (await conflictStateRepository.GetStateAsync(new QueryFilterAttributeModel
                {
                    UserUuid = userUuid,
                    DeviceUuid = deviceUuid,
                    TenantUuid = EvviNo.Hub.Common.Constants.TenantUuid
                }, ResourceType.PROFILES, CancellationToken.None).ConfigureAwait(false))
               .Where(c => c.Sources.Any(s => s.Type == "Workflow" && Guid.Parse(s.SourceInfo.Identifier) == wf.WorkflowUuid));

                await conflictStateRepository.DeleteStateAsync(conflictStatesToDelete, CancellationToken.None).ConfigureAwait(false);

                var configBundleId = string.Empty;

                // The bundle path is taken only when an action with this UUID exists, has
                // properties, holds "config_bundle_id", and that value is not blank. Guid.Parse
                // below throws if the value is not a GUID.
                if (resourceActions.FirstOrDefault(x => x.ResourceUuid == wf.WorkflowUuid)?.Properties?.TryGetValue("config_bundle_id", out configBundleId) == true && !string.IsNullOrWhiteSpace(configBundleId))
                {
                    this.logger.LogDebug("Workflow:{WorkflowUuid} - Delete and re-register with config bundle {ConfigBundleId}", wf.WorkflowUuid, configBundleId);

                    // The delete is awaited before re-registration starts, but its result is
                    // ignored, so registration proceeds even if the delete failed.
                    await workflowActionsHelper.DeleteWorkflowAsync(wf.WorkflowUuid, deviceUuid);

                    // The registration task is stored rather than awaited, so registrations of
                    // different workflows can overlap while the loop moves on.
                    upgradeWorkflowsTasks.Add(wf.WorkflowUuid, workflowActionsHelper.FetchConfigAndRegisterWorkflowsAsync(workflowDeviceSettings, wf, Guid.Parse(configBundleId)));
                }
                else
                {
                    this.logger.LogDebug("Workflow:{WorkflowUuid} - Delete and re-register without config bundle", wf.WorkflowUuid);

                    await workflowActionsHelper.DeleteWorkflowAsync(wf.WorkflowUuid, deviceUuid);

                    upgradeWorkflowsTasks.Add(wf.WorkflowUuid, workflowActionsHelper.RegisterAndStartWorkflowAsync(workflowDeviceSettings, wf));
                }
            }

            // If any registration task throws, WhenAll rethrows and no results are built.
            await Task.WhenAll(upgradeWorkflowsTasks.Values.ToList());

            var result = new List<ResourceActionResult>();

            foreach (var action in resourceActions)
            {
                if (workflowsWithVersionMismatch.Contains(action.ResourceUuid))
                {
                    this.logger.LogError("Workflow {WorkflowUuid} - Version mismatch", action.ResourceUuid);

                    result.Add(new ResourceActionResult
                    {
                        IsSuccessful = false,
                        ActionStatus = ResourceActionStatus.FAILED,
                        ResourceAction = action
                    });
                }
                else
                {
                    // An action with no stored task counts as failed, such as a requested workflow
                    // whose definition was not returned. The tasks are already complete here, so
                    // the await only retrieves the value.
                    var isSuccessful = upgradeWorkflowsTasks.TryGetValue(action.ResourceUuid, out var task) && await task.ConfigureAwait(false);

                    this.logger.LogDebug("Workflow:{WorkflowUuid} - Upgrade result:{IsSuccessful}", action.ResourceUuid, isSuccessful);

                    result.Add(new ResourceActionResult
                    {
                        IsSuccessful = isSuccessful,
                        ActionStatus = isSuccessful ? ResourceActionStatus.SUCCESS : ResourceActionStatus.FAILED,
                        ResourceAction = action
                    });
                }
            }

            this.logger.LogDebug("Completed ExecuteAsync for device {DeviceUuid} and user {UserUuid}", deviceUuid, userUuid);

            return result;
        }

        /// <summary>
        /// Compares each definition with the first action that has the same UUID. An action without
        /// properties or without a "version" key is never a mismatch. Example: an action version
        /// "2.0" against a definition version "2.1" adds that UUID and logs both values.
        /// </summary>
        private List<Guid> GetWorkflowsWithVersionMisMatchAsync(IReadOnlyCollection<ResourceAction> resourceActions, Common.FuncResult.Result<IEnumerable<WorkflowDefinition>> definitionsResult)
        {
            var workflowsWithVersionMismatch = new List<Guid>();

            string version = default;

            foreach (var wf in definitionsResult.Value)
            {
                if (resourceActions.FirstOrDefault(x => x.ResourceUuid == wf.WorkflowUuid)?.Properties?.TryGetValue("version", out version) == true
                    && version != wf.Version)
                {
                    workflowsWithVersionMismatch.Add(wf.WorkflowUuid);

                    this.logger.LogError("Workflow:{WorkflowUuid} - Version mismatch. Expected: {ExpectedVersion}, Actual: {ActualVersion}", wf.WorkflowUuid, version, wf.Version);
                }
            }

            return workflowsWithVersionMismatch;
        }
    }
}
