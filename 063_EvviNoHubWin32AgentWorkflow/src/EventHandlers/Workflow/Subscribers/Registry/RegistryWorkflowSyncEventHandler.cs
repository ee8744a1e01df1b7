/*
 * Handles Sync events for the registry subscriber by setting the shared acknowledgement flag,
 * which also clears the error flag, and then reporting success.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Registry
{
    public class RegistryWorkflowSyncEventHandler : IRegistrySubscriberEventHandler
    {
        private readonly ILogger<RegistryWorkflowSyncEventHandler> logger;
        private readonly IRegistryWorkflowEventHelper registryWorkflowEventHelper;

        public RegistryWorkflowSyncEventHandler(
            IRegistryWorkflowEventHelper registryWorkflowEventHelper,
            ILogger<RegistryWorkflowSyncEventHandler> logger)
        {
            this.registryWorkflowEventHelper = registryWorkflowEventHelper;
            this.logger = logger;
        }

        public Task<bool> HandleWorkflowEventForRegistryAsync(WorkflowEvent workflowEvent)
        {
            try
            {
                // The task from SetAcknowledgmentFlag is not awaited and its bool is not read.
                // That method catches its own failures and raises the error flag itself, so this
                // handler returns true even when the acknowledgement write failed.
                registryWorkflowEventHelper.SetAcknowledgmentFlag(true);
                logger.LogDebug("Processed registry workflow sync event for workflow uuid {worklowUuid}", workflowEvent.WorkflowUuid);

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while processing registry workflow sync event");
                registryWorkflowEventHelper.SetErrorFlag(true);
                return Task.FromResult(false);
            }
        }
    }
}
