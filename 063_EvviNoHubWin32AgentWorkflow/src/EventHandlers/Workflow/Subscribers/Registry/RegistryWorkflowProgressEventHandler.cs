/*
 * Records a workflow's progress under SOFTWARE\LanvaRen\FreeStyle\{WorkflowUuid} in three steps:
 * the status as a string, then the workflow's name if none is stored yet, then the shared
 * acknowledgement flag. Any exception stops the remaining steps, is logged, raises the error flag
 * and returns false. A status already written before the failure stays in place.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Registry
{
    public class RegistryWorkflowProgressEventHandler : IRegistrySubscriberEventHandler
    {
        public const string WfStatusKey = "Status";
        public const string WfNameKey = "Name";
        private readonly IRegistryManager registryManager;
        private readonly IWorkflowProvider workflowProvider;
        private readonly ILogger<RegistryWorkflowProgressEventHandler> logger;
        private readonly IRegistryWorkflowEventHelper registryWorkflowEventHelper;

        public RegistryWorkflowProgressEventHandler(
            IRegistryManager registryManager,
            IWorkflowProvider workflowProvider,
            IRegistryWorkflowEventHelper registryWorkflowEventHelper,
            ILogger<RegistryWorkflowProgressEventHandler> logger)
        {
            this.registryManager = registryManager;
            this.workflowProvider = workflowProvider;
            this.registryWorkflowEventHelper = registryWorkflowEventHelper;
            this.logger = logger;
        }

        public async Task<bool> HandleWorkflowEventForRegistryAsync(WorkflowEvent workflowEvent)
        {
            try
            {
                // The status is stored as the enum member name, for example "Completed" for
                // WorkflowStatus.Completed.
                registryManager.SetValue<string>($"SOFTWARE\\LanvaRen\\FreeStyle\\{workflowEvent.WorkflowUuid.ToString()}", WfStatusKey, workflowEvent.WorkflowStatus.ToString());

                await CreateWorkFlowNameIfNotExists(workflowEvent).ConfigureAwait(false);

                // Because acknowledgement comes last, the flag is set and the error flag cleared
                // only after both the status and the name writes succeeded.
                await registryWorkflowEventHelper.SetAcknowledgmentFlag(true).ConfigureAwait(false);

                logger.LogDebug("Reported workflow status to registry for workflow uuid:{workflow_uuid} status:{status}", workflowEvent.WorkflowUuid, workflowEvent.WorkflowStatus);

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while processing registry workflow progress event");
                registryWorkflowEventHelper.SetErrorFlag(true);

                return false;
            }
        }

        private async Task CreateWorkFlowNameIfNotExists(WorkflowEvent workflowEvent)
        {
            // The key is opened read-only just to read Name. An empty or missing value triggers
            // the lookup, so the workflow list is fetched only while no name is stored.
            var key = registryManager.OpenSubKey($"SOFTWARE\\LanvaRen\\FreeStyle\\{workflowEvent.WorkflowUuid.ToString()}", false);

            var value = registryManager.GetValue<string>(key, WfNameKey, string.Empty);

            if (string.IsNullOrEmpty(value))
            {
                var workflows = await workflowProvider.GetAllAsync().ConfigureAwait(false);
                // Matching is an ordinal string comparison against the Guid's lowercase hyphenated
                // form, so a provider Uuid in another casing or format finds nothing. With no
                // match, or a null list, value is null and is passed to SetValue unchanged.
                value = workflows?.Where(w => w.Uuid == workflowEvent.WorkflowUuid.ToString()).Select(w => w.Name).FirstOrDefault();

                registryManager.SetValue<string>($"SOFTWARE\\LanvaRen\\FreeStyle\\{workflowEvent.WorkflowUuid.ToString()}", WfNameKey, value);

                logger.LogDebug("Setting workflow name to registry for workflow uuid:{workflow_uuid} name:{name}", workflowEvent.WorkflowUuid, value);
            }
        }
    }
}
