/*
 * Deletes a workflow's whole subkey tree under SOFTWARE\LanvaRen\FreeStyle, named by the event's
 * WorkflowUuid, when the registry subscriber's factory returns this handler. A failure is logged,
 * raises the shared error flag through the registry helper, and yields false instead of an
 * exception.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Registry
{
    public class RegistryWorkflowDeleteEventHandler : IRegistrySubscriberEventHandler
    {
        private readonly IRegistryManager registryManager;
        private readonly ILogger<RegistryWorkflowDeleteEventHandler> logger;
        private readonly IRegistryWorkflowEventHelper registryWorkflowEventHelper;

        public RegistryWorkflowDeleteEventHandler(
            IRegistryManager registryManager,
            IRegistryWorkflowEventHelper registryWorkflowEventHelper,
            ILogger<RegistryWorkflowDeleteEventHandler> logger)
        {
            this.registryManager = registryManager;
            this.registryWorkflowEventHelper = registryWorkflowEventHelper;
            this.logger = logger;
        }

        public Task<bool> HandleWorkflowEventForRegistryAsync(WorkflowEvent workflowEvent)
        {
            try
            {
                // The subkey name is the Guid's default string form, lowercase and hyphenated. The
                // progress handler builds its key the same way, so both address the same key for a
                // given workflow.
                registryManager.DeleteSubKeyTree($"SOFTWARE\\LanvaRen\\FreeStyle\\{workflowEvent.WorkflowUuid.ToString()}", false);

                logger.LogDebug("Deleted workflow uuid from registry for workflow uuid:{workflow_uuid} status:{status}", workflowEvent.WorkflowUuid, workflowEvent.WorkflowStatus);

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while processing registry workflow delete event");
                registryWorkflowEventHelper.SetErrorFlag(true);
                return Task.FromResult(false);
            }
        }
    }
}
