/*
 * Registry side of workflow event handling. For each published event it reads a bool switch under
 * SOFTWARE\LanvaRen\FreeStyle. Only when the switch is on does it hand the event to the
 * IRegistrySubscriberEventHandler that the injected factory returns for the event's type, and that
 * handler's result becomes this subscriber's result.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Registry
{
    public class RegistryWorkflowEventSubscriber : IWorkflowEventSubscriber
    {
        public const string EnableWFStatusFlagKey = "EnableWFStatusFlag";

        private readonly Func<WorkflowEventType, IRegistrySubscriberEventHandler> registrySubscriberEventFactory;
        private readonly IRegistryManager registryManager;
        private readonly ILogger<RegistryWorkflowEventSubscriber> logger;

        public RegistryWorkflowEventSubscriber(
            Func<WorkflowEventType, IRegistrySubscriberEventHandler> registrySubscriberEventFactory,
            IRegistryManager registryManager,
            ILogger<RegistryWorkflowEventSubscriber> logger)
        {
            this.registrySubscriberEventFactory = registrySubscriberEventFactory;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        public async Task<bool> HandleWorkflowEventAsync(WorkflowEvent workflowEvent)
        {
            try
            {
                var freeStyleKey = registryManager.OpenSubKey("SOFTWARE\\LanvaRen\\FreeStyle", false);

                // The switch defaults to false when the value is absent, so registry reporting
                // stays off until EnableWFStatusFlag is set to true. While it is off, every event
                // returns false here, and the publisher does not inspect that.
                bool isWFStatusEnabled = registryManager.GetValue<bool>(freeStyleKey, EnableWFStatusFlagKey, false);

                if (!isWFStatusEnabled)
                {
                    return false;
                }

                // If the factory returns null or throws, the exception lands in the catch below
                // and the event yields false.
                return await registrySubscriberEventFactory(workflowEvent.EventType).HandleWorkflowEventForRegistryAsync(workflowEvent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while processing registry workflow event");
                return false;
            }
        }
    }
}
