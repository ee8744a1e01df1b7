/*
 * Handles Error events for the registry subscriber: it raises the shared WFStatusErrorFlag through
 * the helper, logs, and reports success.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Registry
{
    public class RegistryWorkflowErrorEventHandler : IRegistrySubscriberEventHandler
    {
        private readonly IRegistryWorkflowEventHelper registryWorkflowEventHelper;
        private readonly ILogger<RegistryWorkflowErrorEventHandler> logger;

        public RegistryWorkflowErrorEventHandler(
            IRegistryWorkflowEventHelper registryWorkflowEventHelper,
            ILogger<RegistryWorkflowErrorEventHandler> logger)
        {
            this.registryWorkflowEventHelper = registryWorkflowEventHelper;
            this.logger = logger;
        }

        public Task<bool> HandleWorkflowEventForRegistryAsync(WorkflowEvent workflowEvent)
        {
            // SetErrorFlag catches and logs its own registry failures, so this method needs no
            // catch. It returns true even when the flag could not be written.
            registryWorkflowEventHelper.SetErrorFlag(true);
            logger.LogDebug("Processed registry workflow error event");
            return Task.FromResult(true);
        }
    }
}
